/*
 * Checks whether the current Windows user holds the built-in Administrator role. If not, it starts
 * the entry assembly again through the shell with the "runas" verb so Windows asks for elevation,
 * then ends the current process. When the process is already elevated, Execute does nothing beyond
 * the activation check. The other members describe the command to the host: no parameters, not a
 * container, and a return value that stays an empty string.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;

namespace Elevation.Commands
{
    class ElevatedRestartCommand : IUBotCommand
    {
        private object returnValue;
        private readonly List<UBotParameterDefinition> parameterDefinitions;

        public ElevatedRestartCommand()
        {
            returnValue = "";
            parameterDefinitions = new List<UBotParameterDefinition>();
        }

        public void Execute(IUBotStudio briroTia, Dictionary<string, string> parameters)
        {
// When this check returns true the command stops before any elevation attempt.
if (Guards.UpdateManager.WarnIfNotActivated())
return;

try
{
if (!IsRunningAsAdministrator())
{
// Location of the entry assembly is the host program's file path, so the elevated process is this
// same program.
System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
// The "runas" verb only takes effect through the shell, so UseShellExecute has to be true.
proc.UseShellExecute = true;
proc.Verb = "runas";
try
{
System.Diagnostics.Process.Start(proc);
}
catch (Exception)
{
// Process.Start throws when the elevation prompt is declined or the launch fails, so the user is
// told to restart by hand instead.
System.Windows.MessageBox.Show("UBot Studio must be run in Administrator mode, please restart BriroTia as Administrator.");
}
// Exit runs whether or not the new process started, so the non-elevated instance never continues
// past this point.
Environment.Exit(0);
}
}
catch (Exception e)
{
 // Failures in the role check or in building the start info are reported here instead of being
 // thrown back to the host.
 ErrorReporter.ErrorReporter.Report(this, e, "", true);
return;
}
        }
        private bool IsRunningAsAdministrator()
{
   System.Security.Principal.WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent();
   System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(identity);
   return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
}    

        /// <summary>
        /// Adds " - Custom" only when the runtime type implements an interface named
        /// IUBotCustomLoader.
        /// </summary>
        public string Category
        {get { return "Data: Lists & Dictionaries" + (GetType().GetInterface("IUBotCustomLoader") == null ? "" : " - Custom"); }}

        public string CommandName
        {get { return "Create_New_ListOrVariableOrTable"; }}

        public string FunctionName
        {get { return ""; }}
        public object GetValue()
        {
            return returnValue;
        }

        public bool IsContainer
        {get { return false; }}

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {get { return parameterDefinitions; }}

        public UBotVersion UBotVersion
        {get { return UBotVersion.Standard; }}

        public UBotType GetValueType()
        {
            // returnValue is only ever set to "", so its type name is "String" and this returns
            // UBotVariable; "List" is tested first, so a type such as List`1 would map to
            // UBotList.
            string typeName = returnValue.GetType().Name;
            if (typeName.Contains("List"))
            {
                return UBotType.UBotList;
            }
            else if (typeName.Contains("String"))
            {
                return UBotType.UBotVariable;
            }
            return UBotType.String;
        }
    }
}
