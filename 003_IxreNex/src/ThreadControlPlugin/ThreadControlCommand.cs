/*
 * Finds the entries of the shared IxreNex.NodeThread.BotThreads map whose key starts with a chosen
 * name prefix and whose thread is not null. It then suspends, resumes or aborts those threads, or
 * it registers the calling thread under that prefix. The constructor defines two string parameters
 * whose names come from a string table. Execute reads the chosen values back by looking up those
 * same names, so each parameter must be defined and read with the same id. Display text such as
 * the category and command name comes from that table too, through thin static helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UBotPlugin;

namespace ThreadControlPlugin
{
	[Obsolete("Thread.Suspend has been deprecated.  Please use other internal classes in System.Threading, such as Monitor, Mutex, Event, and Semaphore, to synchronize Threads or protect resources.  http://go.microsoft.com/fwlink/?linkid=14202", false)]
	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, ControlThread = true)]
	internal partial class ThreadControlCommand : IUBotCommand
	{
		private const int BehaviorParameterId = 18596;
		private const int RegisterOptionId = 18628;
		private const int SuspendOptionId = 9376;
		private const int ResumeOptionId = 18680;
		private const int AbortOptionId = 9390;
		private const int ThreadNameParameterId = 18696;
		private const int ThreadNameOptionId = 18728;
		private const int CategoryPrefixId = 18754;
		private const int CategoryInterfaceId = 7318;
		private const int CategoryWithInterfaceId = 7348;
		private const int CategoryWithoutInterfaceId = 7372;
		private const int CommandNameId = 18788;
		private const int FunctionNameId = 18822;
		private const int TableTypeMarkerId = 7500;
		private const int ListTypeMarkerId = 7522;

		/// <summary>
		/// Set only in the constructor, to an empty string, so GetTarget returns that string and
		/// ResolveTargetType inspects the name of type String.
		/// </summary>
		private object target;

		public static bool Enabled;

		private readonly List<UBotParameterDefinition> parameterDefinitions;

		public ThreadControlCommand()
		{
			target = "";
			parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);

			// The first option is empty. Choosing it gives Execute a behaviour that matches
			// neither register nor any action, so every matched thread is left untouched.
			UBotParameterDefinition behaviorParameter = new UBotParameterDefinition((string)LookupString(BehaviorParameterId), UBotType.String);
			behaviorParameter.Options = new[]
			{
				"",
				(string)LookupString(RegisterOptionId),
				(string)LookupString(SuspendOptionId),
				(string)LookupString(ResumeOptionId),
				(string)LookupString(AbortOptionId)
			};
			SetDefaultValue(behaviorParameter, "");
			parameterDefinitions.Add(behaviorParameter);

			UBotParameterDefinition threadNameParameter = new UBotParameterDefinition((string)LookupString(ThreadNameParameterId), UBotType.String);
			threadNameParameter.Options = new[]
			{
				"",
				(string)LookupString(ThreadNameOptionId)
			};
			// An empty prefix would match every non-null entry, because StartsWith with an empty
			// string is true.
			SetDefaultValue(threadNameParameter, LookupString(ThreadNameOptionId));
			parameterDefinitions.Add(threadNameParameter);
		}

		public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameterValues)
		{
			// The query below reads the prefix from this object, so the prefix is assigned before
			// the query runs.
			ThreadControlCommand.PrefixFilter filter = new ThreadControlCommand.PrefixFilter();
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			// These lookups are outside the try, so a missing parameter name throws
			// KeyNotFoundException to the caller and is not reported.
			string obj = parameterValues[(string)LookupString(BehaviorParameterId)];
			filter.threadsPrefix = parameterValues[(string)LookupString(ThreadNameParameterId)];
			try
			{
				// The matches are copied into a list, so removing entries during the abort loop
				// does not change what is iterated.
				List<KeyValuePair<string, Thread>> list = (from kvp in IxreNex.NodeThread.BotThreads
				                                           where filter.MatchesPrefix(kvp)
				                                           select kvp).ToList<KeyValuePair<string, Thread>>();
				// Every value other than register takes this branch, including the empty option
				// and any unrecognised text.
				if (obj != (string)LookupString(RegisterOptionId))
				{
					foreach (KeyValuePair<string, Thread> threadEntry in list)
					{
						// A failure on one thread is swallowed, so the remaining matched threads
						// are still handled.
						try
						{
							Thread thread = threadEntry.Value;
							// Entries whose thread is null or already finished are skipped, not
							// removed, so they stay in the map. The calling thread is skipped too,
							// so it never suspends or aborts itself and leaves the rest unhandled.
							if (thread == null || !thread.IsAlive || thread == Thread.CurrentThread)
							{
								continue;
							}
							if (obj == (string)LookupString(SuspendOptionId))
							{
								thread.Suspend();
							}
							else if (obj == (string)LookupString(ResumeOptionId))
							{
								thread.Resume();
							}
							else if (obj == (string)LookupString(AbortOptionId))
							{
								// The thread is suspended before the abort. Abort throws on a
								// suspended thread and leaves the abort pending until the thread
								// is resumed, so it is resumed then; the entry is removed after.
								thread.Suspend();
								try
								{
									thread.Abort();
								}
								catch (ThreadStateException)
								{
									thread.Resume();
								}
								// The entry is removed whether or not Abort threw.
								IxreNex.NodeThread.BotThreads.TryRemove(threadEntry.Key, out thread);
							}
						}
						catch (Exception)
						{
						}
					}
				}
				else
				{
					// The key is the prefix plus the count of live entries already matching it, so
					// with two matches the name becomes prefix followed by 2. If earlier entries
					// were removed that name can be taken, and the number is raised until the key
					// is free, so no other thread's entry is overwritten.
					int index = list.Count;
					while (!IxreNex.NodeThread.BotThreads.TryAdd(filter.threadsPrefix + index.ToString(), Thread.CurrentThread))
					{
						index++;
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// Errors from the query or from TryAdd are reported here. ThreadAbortException is
				// caught separately above so it is not reported, but the runtime raises it again
				// at the end of that handler.
				global::ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		public string Category
		{
			get
			{
				// The result is the prefix followed by one of two suffixes. GetInterface returns
				// null when the runtime type does not implement the looked-up interface name, and
				// that case picks the without-interface text.
				return (string)ConcatStrings(LookupString(CategoryPrefixId), AreTypesEqual(GetObjectType(this).GetInterface((string)LookupString(CategoryInterfaceId)), null) ? LookupString(CategoryWithoutInterfaceId) : LookupString(CategoryWithInterfaceId));
			}
		}

		public string CommandName
		{
			get
			{
				return (string)LookupString(CommandNameId);
			}
		}

		public string FunctionName
		{
			get
			{
				return (string)LookupString(FunctionNameId);
			}
		}

		public object GetTarget()
		{
			return target;
		}

		public bool IsContainer
		{
			get
			{
				return false;
			}
		}

		public IEnumerable<UBotParameterDefinition> ParameterDefinitions
		{
			get
			{
				return parameterDefinitions;
			}
		}

		public UBotVersion UBotVersion
		{
			get
			{
				return UBotVersion.Standard;
			}
		}

		public UBotType ResolveTargetType()
		{
			// This uses the short type name, not the full name. The table marker is tested first,
			// so a name containing both markers yields UBotTable.
			string text = (string)GetMemberName(target.GetType());
			if (StringContains(text, LookupString(TableTypeMarkerId)))
			{
				return UBotType.UBotTable;
			}
			if (StringContains(text, LookupString(ListTypeMarkerId)))
			{
				return UBotType.UBotList;
			}
			return UBotType.String;
		}

		/// <summary>
		/// Every parameter name, option and display string comes from this table by id, so defining
		/// and reading a parameter with the same id keeps the keys equal.
		/// </summary>
		internal static object LookupString(int id)
		{
			return StringResources.StringTable.Get(id);
		}

		internal static void SetDefaultValue(object parameter, object value)
		{
			((UBotParameterDefinition)parameter).DefaultValue = value;
		}

		internal static Type GetObjectType(object value)
		{
			return value.GetType();
		}

		internal static bool AreTypesEqual(Type left, Type right)
		{
			return left == right;
		}

		internal static object ConcatStrings(object left, object right)
		{
			return (string)left + (string)right;
		}

		internal static object GetMemberName(object member)
		{
			return ((MemberInfo)member).Name;
		}

		internal static bool StringContains(object text, object value)
		{
			return ((string)text).Contains((string)value);
		}

		/// <summary>
		/// Holds the prefix as state, so the LINQ predicate can test each entry against it.
		/// </summary>
		private sealed class PrefixFilter
		{
			internal bool MatchesPrefix(KeyValuePair<string, Thread> kvp)
			{
				// Entries with a null thread never match. Matching is by prefix only, so the
				// prefix bot also matches bot10 and botnet0.
				return kvp.Value != null && kvp.Key.StartsWith(threadsPrefix);
			}

			public string threadsPrefix;
		}
	}
}
