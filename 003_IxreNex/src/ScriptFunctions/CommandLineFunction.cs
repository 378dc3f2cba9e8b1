/*
 * Reports whether the host process's command line contains a fixed text, returning one of two
 * table strings as the function's result. The static constructor runs runtime and dependency
 * setup, then joins the process arguments into one string shared by all instances. Each instance
 * constructor repeats dependency setup, seeds the result and registers itself with the
 * bootstrapper. Execute checks activation, stores the studio and parameters, then sets the result,
 * which ReturnValueType classifies by its runtime type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UBotPlugin;
using System.Runtime.CompilerServices;


namespace ScriptFunctions
{
	internal partial class CommandLineFunction : IUBotFunction
	{
		
		private object returnValue;
		
		public static object Studio;
		
		public Dictionary<string, string> executionParameters;
		
		private static object commandLine;
		
		private readonly List<UBotParameterDefinition> parameterDefinitions;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
		{
			// When the activation check warns, Execute returns before storing the studio or
			// parameters, so the previous result stays in place.
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			
			Studio = studio;
			
			executionParameters = parameters;
			
			try
			
			{
				// The cast holds because the static constructor stored a string here; any
				// exception is passed to the reporter and leaves returnValue unchanged.
				returnValue = ((string)commandLine).Contains(StringResources.StringTable.Get(17492)) ? StringResources.StringTable.Get(7086) : StringResources.StringTable.Get(7098);
			}
			
			catch (Exception ex)
			
			{
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
			
		}

		
		public string Category
		
		{
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			
			get
			
			{
				// The suffix depends on whether this class implements the interface named by a
				// table entry.
				return StringResources.StringTable.Get(9240) + (this.GetType().GetInterface(StringResources.StringTable.Get(7318)) == null ? StringResources.StringTable.Get(7372) : StringResources.StringTable.Get(7348));
			}

		}

		
		public string CommandName
		
		{
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			
			get
			
			{
				return StringResources.StringTable.Get(17518);
			}

		}

		
		public string FunctionName
		
		{
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			
			get
			
			{
				return StringResources.StringTable.Get(17548);
			}

		}

		
		public object ReturnValue
		
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			
			get
			
			{
				return returnValue;
			}

		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsDisabled()
		{
			return false;
		}
		
		
		public IEnumerable<UBotParameterDefinition> ParameterDefinitions
		
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			
			{
				return parameterDefinitions;
			}

		}

		
		public UBotType ReturnValueType
		
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			
			get
			
			{
				// Type names are matched by substring, checking the table pattern before the list
				// pattern, and anything else counts as String.
				string typeName = returnValue.GetType().Name;
				
				if (typeName.Contains(StringResources.StringTable.Get(7500)))
				return UBotType.UBotTable;
				
				if (typeName.Contains(StringResources.StringTable.Get(7522)))
				return UBotType.UBotList;
				
				return UBotType.String;
			}

		}

		
		public UBotVersion UBotVersion
		
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			
			get
			
			{
				return UBotVersion.Standard;
			}

		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineFunction()
		
		{
			InitializeDependencies();
			// Seeding with an empty string keeps ReturnValueType from dereferencing null before
			// the first Execute.
			returnValue = "";
			parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		static CommandLineFunction()
		
		{
			InitializeRuntime();
			InitializeDependencies();
			commandLine = string.Join(StringResources.StringTable.Get(5136), Environment.GetCommandLineArgs());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			Startup.Bootstrapper.Initialize();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			Bootstrap.ModuleInitializer.Initialize();
		}
		
	}
	
}
