/*
 * Adapts a .NET SerializationBinder to the ISerializationBinder interface. Both the name-to-type
 * and type-to-name lookups are forwarded unchanged to the wrapped binder.
 */
using System;
using System.Runtime.Serialization;
namespace ExBrowser
{
    internal sealed class SerializationBinderAdapter : ISerializationBinder
    {
        /// <summary>
        /// Set once in the constructor and readable by callers afterwards.
        /// </summary>
        public readonly SerializationBinder Binder;
        public SerializationBinderAdapter(SerializationBinder binder)
        {
            this.Binder = binder;
        }
        public Type BindToType(string assemblyName, string typeName)
        {
            return this.Binder.BindToType(assemblyName, typeName);
        }
        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            this.Binder.BindToName(serializedType, out assemblyName, out typeName);
        }
    }
}
