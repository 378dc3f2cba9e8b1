/*
 * Looks up a serialized type by comparing only the text before the first comma of the assembly
 * name with the assemblies already loaded in the current domain. Version, culture and key are
 * ignored, and any exception produces null.
 */
using System;
using System.Reflection;

internal sealed class AssemblyTypeBinder : global::System.Runtime.Serialization.SerializationBinder {
    public override global::System.Type BindToType(string assemblyName, string typeName) {
        global::System.Type result = null;
        try {
            string shortName = assemblyName.Split(',')[0];
            global::System.Reflection.Assembly[] assemblies = global::System.AppDomain.CurrentDomain.GetAssemblies();
            foreach (global::System.Reflection.Assembly assembly in assemblies) {
                if (assembly.FullName.Split(',')[0] != shortName) continue;
                result = assembly.GetType(typeName);
                // The loop stops at the first name match, even when GetType returns null for that
                // assembly.
                break;
            }
        }
        catch (global::System.Exception) {
        }
        return result;
    }
}
