/*
 * Registers a named script under a caption and adds a clickable entry for it to a menu in the
 * host's main window; clicking the entry runs that script. Execute reads the caption, script and
 * padding parameters, stores the script in the static CachedPages dictionary keyed by caption, and
 * queues MenuBuildContext.BuildMenu on the WPF dispatcher. BuildMenu creates the item and wires
 * its Click to OnMenuItemClick. OnMenuItemClick turns the clicked header back into a caption,
 * looks the script up in CachedPages and runs it on a new thread through the stored Studio.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UBotPlugin;

namespace ScriptMenuPlugin
{
	internal class ScriptMenuCommand : IUBotCommand
	{
		private object returnValue = "";

		public object Studio;

		public Dictionary<string, string> Arguments;

		/// <summary>
		/// Static, so every command instance shares it; the menu click handler maps a cleaned
		/// header back to its script here.
		/// </summary>
		public static Dictionary<string, string> CachedPages = new Dictionary<string, string>();

		private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

		public ScriptMenuCommand()
		{
			// The order is caption, script, then padding, and each definition's name is the key
			// Execute reads from the parameters dictionary.
			this.parameterDefinitions.Add(new UBotParameterDefinition(ScriptMenuCommand.GetLocalizedString(24630), UBotType.String));
			this.parameterDefinitions.Add(new UBotParameterDefinition(ScriptMenuCommand.GetLocalizedString(24662), UBotType.String));
			UBotParameterDefinition ubotParameterDefinition = new UBotParameterDefinition(ScriptMenuCommand.GetLocalizedString(24742), UBotType.String);
			ubotParameterDefinition.Options = new string[]
			{
				"",
				ScriptMenuCommand.GetLocalizedString(24764),
				ScriptMenuCommand.GetLocalizedString(24784)
			};
			ubotParameterDefinition.DefaultValue = ScriptMenuCommand.GetLocalizedString(24764);
			this.parameterDefinitions.Add(ubotParameterDefinition);
		}

		public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
		{
			// Nothing is stored or built when the guard reports true.
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			this.Studio = ubotStudio;
			this.Arguments = parameters;
			try
			{
				ScriptMenuCommand.MenuBuildContext context = new ScriptMenuCommand.MenuBuildContext();
				context.Command = this;
				// When the lowercased process name equals the looked-up string, the command stops
				// before caching or building anything.
				if (Process.GetCurrentProcess().ProcessName.ToLower() == ScriptMenuCommand.GetLocalizedString(7228))
				{
					return;
				}
				context.caption = parameters[ScriptMenuCommand.GetLocalizedString(24630)];
				string script = parameters[ScriptMenuCommand.GetLocalizedString(24662)].Trim();
				context.thickness = parameters[ScriptMenuCommand.GetLocalizedString(24742)].Trim();
				// Appends the suffix only when it is missing, so a script that already ends with
				// it is not extended twice.
				if (!script.EndsWith(ScriptMenuCommand.GetLocalizedString(9226)))
				{
					script += ScriptMenuCommand.GetLocalizedString(9226);
				}
				// Only the first script for a caption is kept; a later Execute with the same
				// caption still builds a new item, but that item runs the first script.
				if (!ScriptMenuCommand.CachedPages.ContainsKey(context.caption))
				{
					ScriptMenuCommand.CachedPages.Add(context.caption, script);
				}
				// Queued rather than run inline because the menu controls belong to the UI thread,
				// so Execute returns before the item exists.
				System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(context.BuildMenu), new object[0]);
			}
			catch (Exception caught)
			{
				ErrorReporter.ErrorReporter.Report(this, caught, "", true);
			}
		}

		private void OnMenuItemClick(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = e.OriginalSource as MenuItem;
			if (menuItem == null)
			{
				return;
			}
			ScriptMenuCommand.ScriptRunContext context = new ScriptMenuCommand.ScriptRunContext();
			context.Owner = this;
			// Both strings are removed so the header can equal the caption key used in
			// CachedPages.
			context.header = menuItem.Header.ToString().Replace(ScriptMenuCommand.GetLocalizedString(2546), "").Replace(ScriptMenuCommand.GetLocalizedString(24542), "");
			// Keys are unique, so at most one entry matches; with none, the default pair's null
			// Value reaches RunScript.
			context.singleOrDefault = ScriptMenuCommand.CachedPages.SingleOrDefault(new Func<KeyValuePair<string, string>, bool>(context.MatchesHeader));
			// A separate thread keeps the UI responsive while the script runs.
			Thread thread = new Thread(new ThreadStart(context.RunScript));
			thread.Start();
		}

		public string Category
		{
			get
			{
				return ScriptMenuCommand.GetLocalizedString(7254) + (this.GetType().GetInterface(ScriptMenuCommand.GetLocalizedString(7318)) == null ? ScriptMenuCommand.GetLocalizedString(7372) : ScriptMenuCommand.GetLocalizedString(7348));
			}
		}

		public string CommandName
		{
			get
			{
				return ScriptMenuCommand.GetLocalizedString(24842);
			}
		}

		public string FunctionName
		{
			get
			{
				return ScriptMenuCommand.GetLocalizedString(24910);
			}
		}

		public object GetDefaultValue()
		{
			return this.returnValue;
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
				return this.parameterDefinitions;
			}
		}

		public UBotVersion UBotVersion
		{
			get
			{
				return UBotVersion.Developer;
			}
		}

		public UBotType GetParameterType()
		{
			// returnValue is always the empty string here, so this resolves to UBotType.String.
			string text = this.returnValue.GetType().Name;
			if (text.Contains(ScriptMenuCommand.GetLocalizedString(7500)))
			{
				return UBotType.UBotTable;
			}
			if (text.Contains(ScriptMenuCommand.GetLocalizedString(7522)))
			{
				return UBotType.UBotList;
			}
			return UBotType.String;
		}

		internal static string GetLocalizedString(int id)
		{
			return StringResources.StringTable.Get(id);
		}

		private sealed class MenuBuildContext
		{
			internal void BuildMenu()
			{
				// With no menu of that name found, no item is added.
				Menu menu = System.Windows.Application.Current.MainWindow.FindName(ScriptMenuCommand.GetLocalizedString(24610)) as Menu;
				if (menu == null)
				{
					return;
				}
				MenuItem menuItem = new MenuItem();
				menuItem.Header = this.caption;
				menuItem.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
				List<int> list;
				try
				{
					// For example "2, 4,2,0" parses to [2,4,2,0]; an empty value splits to [""],
					// which throws FormatException and falls back to an empty list.
					list = this.thickness.Split(new char[]
					{
						','
					}).Select(ScriptMenuCommand.IntegerParser.ParseDelegate ?? (ScriptMenuCommand.IntegerParser.ParseDelegate = new Func<string, int>(ScriptMenuCommand.IntegerParser.Instance.ParseValue))).ToList();
				}
				catch (FormatException)
				{
					list = new List<int>();
				}
				// Any count other than four, such as three values, uses the fixed default padding.
				if (list.Count == 4)
				{
					menuItem.Padding = new Thickness(list[0], list[1], list[2], list[3]);
				}
				else
				{
					menuItem.Padding = new Thickness(0.0, 0.0, 0.0, -4.0);
				}
				menuItem.Click -= new RoutedEventHandler(this.Command.OnMenuItemClick);
				menuItem.Click += new RoutedEventHandler(this.Command.OnMenuItemClick);
				// Places the item just before the last two entries; the menu must already hold at
				// least two items, or the index is negative and Insert throws.
				menu.Items.Insert(menu.Items.Count - 2, menuItem);
			}

			public string caption;

			public string thickness;

			public ScriptMenuCommand Command;
		}

		[Serializable]
		private sealed class IntegerParser
		{
			/// <summary>
			/// Trimming allows spaces after commas in the padding text.
			/// </summary>
			internal int ParseValue(string a)
			{
				return int.Parse(a.Trim());
			}

			public static readonly ScriptMenuCommand.IntegerParser Instance = new ScriptMenuCommand.IntegerParser();

			/// <summary>
			/// Filled on the first BuildMenu and reused afterwards.
			/// </summary>
			public static Func<string, int> ParseDelegate;
		}

		private sealed class ScriptRunContext
		{
			internal bool MatchesHeader(KeyValuePair<string, string> a)
			{
				return a.Key == this.header;
			}

			internal void RunScript()
			{
				// Failures from the studio call, including a thread abort, go to the error
				// reporter with the owning command.
				try
				{
					((IUBotStudio)this.Owner.Studio).RunScript(this.singleOrDefault.Value);
				}
				catch (ThreadAbortException caught)
				{
					ErrorReporter.ErrorReporter.Report(this.Owner, caught, "", true);
				}
				catch (Exception caught2)
				{
					ErrorReporter.ErrorReporter.Report(this.Owner, caught2, "", true);
				}
			}

			public string header;

			public KeyValuePair<string, string> singleOrDefault;

			public ScriptMenuCommand Owner;
		}
	}
}
