// Host example: stands in for the host program that loads UBotPlugin plug-ins, which is not to be
// had. It loads the plug-in assemblies named on the command line, creates every command and
// function in them, then reads script lines "name|param=value|param=value" from standard input and
// runs each on one script thread, printing a function's return value or an exception's message.
// A "|" inside a value is kept where what follows it names no parameter. A line "?" lists what
// was loaded; lines starting with "#" are comments.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UBotPlugin;

namespace PluginHost
{
    public class Host : IUBotStudio
    {
        public readonly List<object> Plugins = new List<object>();
        public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();
        public readonly Dictionary<string, List<string>> Lists = new Dictionary<string, List<string>>();
        public readonly Dictionary<string, string[,]> Tables = new Dictionary<string, string[,]>();
        public TextWriter Output = Console.Out;
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread scriptThread;

        public Host(params Assembly[] assemblies)
        {
            foreach (Type type in assemblies.SelectMany(LoadableTypes))
            {
                try
                {
                    // A type whose fields need an assembly this system lacks fails already here.
                    if (type.IsAbstract || type.ContainsGenericParameters || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                        || !(typeof(IUBotCommand).IsAssignableFrom(type) || typeof(IUBotFunction).IsAssignableFrom(type)))
                        continue;
                    Plugins.Add(Activator.CreateInstance(type, true));
                }
                catch (Exception e) { Console.Error.WriteLine(type.FullName + ": " + (e.InnerException ?? e).Message); }
            }
            scriptThread = new Thread(() => { foreach (Action action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            scriptThread.SetApartmentState(ApartmentState.STA);
            scriptThread.Start();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(type => type != null); }
        }

        public static string NameOf(object plugin) => (plugin as IUBotCommand)?.CommandName ?? ((IUBotFunction)plugin).FunctionName;

        /// <summary>Runs one script line on the script thread and returns what it prints.</summary>
        public string Run(string line)
        {
            if (Thread.CurrentThread == scriptThread)
                return Execute(line);
            string result = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() => { result = Execute(line); done.Set(); });
                done.Wait();
            }
            return result;
        }

        private string Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return null;
            if (line == "?")
                return string.Join(Environment.NewLine, Plugins.Select(p => (p is IUBotFunction ? "function " : "command ") + NameOf(p) + " ("
                    + string.Join(", ", ParametersOf(p).Select(d => d.Name)) + ")"));
            string[] parts = line.Split('|');
            object plugin = Plugins.FirstOrDefault(p => NameOf(p) == parts[0]);
            if (plugin == null)
                return "unknown command or function: " + parts[0];
            var parameters = new Dictionary<string, string>();
            foreach (UBotParameterDefinition definition in ParametersOf(plugin))
                parameters[definition.Name] = definition.DefaultValue?.ToString() ?? "";
            string last = null;
            foreach (string part in parts.Skip(1))
            {
                int equals = part.IndexOf('=');
                string name = equals < 0 ? part : part.Substring(0, equals);
                // A part that names no parameter belongs to the previous value, '|' and all.
                if (last != null && !ParametersOf(plugin).Any(d => d.Name == name))
                    parameters[last] += "|" + part;
                else
                    parameters[last = name] = equals < 0 ? "" : part.Substring(equals + 1);
            }
            try
            {
                if (plugin is IUBotFunction function)
                {
                    function.Execute(this, parameters);
                    return function.ReturnValue is IEnumerable<string> list
                        ? "[" + string.Join(", ", list) + "]" : Convert.ToString(function.ReturnValue);
                }
                ((IUBotCommand)plugin).Execute(this, parameters);
                return null;
            }
            catch (Exception e)
            {
                return (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
            }
        }

        private static IEnumerable<UBotParameterDefinition> ParametersOf(object plugin) =>
            ((plugin as IUBotCommand)?.ParameterDefinitions ?? ((IUBotFunction)plugin).ParameterDefinitions) ?? Enumerable.Empty<UBotParameterDefinition>();

        public string GetVariable(string name) => Variables.TryGetValue(name, out string value) ? value : "";

        public void SetVariable(string name, string value)
        {
            Variables[name] = value;
            Output.WriteLine(name + " = " + value);
        }

        public void SetList(string name, List<string> list)
        {
            Lists[name] = list;
            Output.WriteLine(name + " = [" + string.Join(", ", list) + "]");
        }

        public void SetTable(string name, string[,] table)
        {
            Tables[name] = table;
            Output.WriteLine(name + " = table " + table.GetLength(0) + "x" + table.GetLength(1));
            for (int row = 0; row < table.GetLength(0); row++)
                Output.WriteLine("  " + string.Join(" | ", Enumerable.Range(0, table.GetLength(1)).Select(column => table[row, column])));
        }

        /// <summary>Runs each line of a script, as lines from standard input are run.</summary>
        public void RunScript(string script)
        {
            foreach (string line in script.Split('\n'))
            {
                string output = Run(line);
                if (output != null)
                    Output.WriteLine(output);
            }
        }

        public static void Main(string[] args)
        {
            var host = new Host(args.Select(path => Assembly.LoadFrom(Path.GetFullPath(path))).ToArray());
            Console.Error.WriteLine("loaded " + host.Plugins.Count + " commands and functions; '?' lists them");
            string line;
            while ((line = Console.ReadLine()) != null)
                host.RunScript(line);
        }
    }
}
