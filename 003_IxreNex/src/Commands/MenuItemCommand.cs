using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using StringResources;
using UBotPlugin;
using ZipTextUtilities;

namespace Commands
{
	/// <summary>
	/// Plugin command that clicks an application menu item chosen by its header text, using the
	/// single option parameter defined in the constructor.
	/// </summary>
	internal class MenuItemCommand : IUBotCommand
	{
		public MenuItemCommand()
		{
			this.returnValue = "";
			this.menuHeader = "";
			this.currentMenuItem = new MenuItem();
			this.lastSeparator = new Separator();
			this.parameters = new List<UBotParameterDefinition>();
			// The parameter name doubles as the key that Execute reads from its parameter
			// dictionary, so both calls must use the same string id.
			this.parameters.Add(new UBotParameterDefinition(StringTable.Get(24630), UBotType.String)
			{
				Options = new string[]
				{
					StringTable.Get(25502),
					StringTable.Get(25554),
					StringTable.Get(25584),
					StringTable.Get(25598),
					StringTable.Get(25638),
					StringTable.Get(25690),
					StringTable.Get(4200),
					StringTable.Get(25726),
					StringTable.Get(25748)
				},
				DefaultValue = ""
			});
		}

		/// <summary>
		/// Stores the requested header and queues ClickMenuItem on the UI dispatcher, so Execute
		/// returns before the click happens. A missing parameter key throws here and goes to the
		/// error reporter.
		/// </summary>
		public void Execute(IUBotStudio Studio, Dictionary<string, string> parameters)
		{
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				this.menuHeader = parameters[StringTable.Get(24630)];
				Application.Current.Dispatcher.BeginInvoke(new Action(this.ClickMenuItem), new object[0]);
			}
			catch (Exception ex)
			{
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		public string Category
		{
			get
			{
				// Appends one of two suffixes, chosen by whether this runtime type implements the
				// interface whose name the string table supplies.
				return StringTable.Get(9240) + (base.GetType().GetInterface(StringTable.Get(7318)) == null ? StringTable.Get(7372) : StringTable.Get(7348));
			}
		}

		public string CommandName
		{
			get
			{
				return StringTable.Get(25770);
			}
		}

		public string FunctionName
		{
			get
			{
				return StringTable.Get(25804);
			}
		}

		public object GetCurrentValue()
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
				return this.parameters;
			}
		}

		public UBotVersion UBotVersion
		{
			get
			{
				return UBotVersion.Professional;
			}
		}

		/// <summary>
		/// Maps the runtime type name of returnValue to a UBot type by substring match, falling
		/// back to String.
		/// </summary>
		public UBotType GetParameterType()
		{
			string name = this.returnValue.GetType().Name;
			if (name.Contains(StringTable.Get(7500)))
			{
				return UBotType.UBotList;
			}
			if (name.Contains(StringTable.Get(7522)))
			{
				return UBotType.UBotVariable;
			}
			return UBotType.String;
		}

		/// <summary>
		/// Runs on the UI thread. It scans the direct Items of every MenuItem in the main window's
		/// visual tree and invokes only the first header match.
		/// </summary>
		private void ClickMenuItem()
		{
			try
			{
				foreach (MenuItem menuItem in UtilityHelpers.GetVisualDescendants<MenuItem>(Application.Current.MainWindow))
				{
					foreach (object obj in menuItem.Items)
					{
						try
						{
							if (obj is MenuItem)
							{
								// Only MenuItem entries update currentMenuItem, so any other item
								// is compared using the last MenuItem seen, possibly one from an
								// earlier parent.
								this.currentMenuItem = (MenuItem)obj;
							}
							else if (obj is Separator)
							{
								this.lastSeparator = (Separator)obj;
							}
							// Two substrings are stripped from the header before the exact
							// comparison. A null Header, as on the initial placeholder MenuItem,
							// throws, and the empty catch below moves on to the next item.
							if (this.menuHeader != this.currentMenuItem.Header.ToString().Replace(StringTable.Get(2546), "").Replace(StringTable.Get(2552), ""))
							{
								continue;
							}
							MenuItemAutomationPeer menuItemAutomationPeer = new MenuItemAutomationPeer(this.currentMenuItem);
							IInvokeProvider iinvokeProvider = menuItemAutomationPeer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
							if (iinvokeProvider != null)
							{
								iinvokeProvider.Invoke();
							}
							// Returns after the first match even when no invoke provider was
							// found, so later matches are never tried.
							return;
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		private object returnValue;

		private string menuHeader;

		/// <summary>
		/// Holds the most recently seen MenuItem across the whole scan and across calls.
		/// </summary>
		private MenuItem currentMenuItem;

		private Separator lastSeparator;

		private readonly List<UBotParameterDefinition> parameters;
	}
}
