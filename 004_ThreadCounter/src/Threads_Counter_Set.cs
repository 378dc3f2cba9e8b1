/*
 * Keeps one process-wide integer counter that this UBot function reads, increments, decrements or
 * resets according to its Operation parameter. The result is stored as text for ReturnValue. The
 * counter is static, so all instances share it, while each instance keeps its own last result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using UBotPlugin;

namespace Thread_Counter
{
    public class PluginInfo
    {
        public static string HashCode => "e917d78ba8fdd3ff5f13fa7a0a7da657f7f53c4f";
    }

    public class Threads_Counter_Set : IUBotFunction
    {
        private readonly List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

		/// <summary>
		/// Increment and decrement change this through Interlocked, so concurrent callers each get
		/// a distinct new value.
		/// </summary>
		private static int threadsCounter;
        /// <summary>
        /// Stays "0" until Execute runs, whatever the shared counter holds.
        /// </summary>
        private string _returnValue = "0";

        public Threads_Counter_Set()
        {
            _parameters.Add(
               new UBotParameterDefinition("Operation", UBotType.String)
               {
                   Options = new []{"read", "increment", "decrement", "reset"},
                   DefaultValue = "read"
               });
        }

        #region IUBotFunction Members

        public string FunctionName => "threads counter";

        public object ReturnValue => _returnValue;

        public UBotType ReturnValueType => UBotType.String;

        public string Category => "Math Functions";
        
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
			// Matched exactly below, so case matters.
			string operation = parameters["Operation"];
			
			if (operation == "increment")
			{
				// Returns the updated value: a count of 2 becomes 3, and "3" is returned.
				_returnValue = (Interlocked.Increment(ref threadsCounter)).ToString();
			}
			else if (operation == "decrement")
			{
				_returnValue = (Interlocked.Decrement(ref threadsCounter)).ToString();
			}
			else if (operation == "reset")
			{
				threadsCounter=0;
				_returnValue = threadsCounter.ToString();
			}
			else if (operation == "read")
			{
				_returnValue = threadsCounter.ToString();
			} else {
				// The previous result is left unchanged when this is thrown.
				throw new System.Exception("Operation not recognized. Allowed operations are \"reset\", \"increment\", \"decrement\" and \"read\".");
			}
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions => _parameters;

        public UBotVersion UBotVersion => UBotVersion.Standard;
        #endregion
    }
}
