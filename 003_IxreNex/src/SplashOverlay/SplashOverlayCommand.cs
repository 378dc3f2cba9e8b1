/*
 * Shows an image as a borderless, centred, always-on-top splash window for a set number of
 * seconds, as a plugin command with a fixed list of parameters. Execute reads the parameters,
 * works out the window size and loads the image from a file path or from base64 text matched by a
 * regex. It then runs ShowSplash either on a new background STA thread or on the caller's thread.
 * ShowSplash shows the form modally, and the form's Shown event starts the thread that sleeps and
 * then closes it. For a GIF, FrameAnimator pushes the frames into the picture box every 100 ms
 * while the static isShowing flag stays true, and the static fields are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Forms;
using IxreNex;
using Application = System.Windows.Application;
using Form = System.Windows.Forms.Form;
using Image = System.Drawing.Image;
using PictureBox = System.Windows.Forms.PictureBox;
using ProgressBar = System.Windows.Forms.ProgressBar;
using Timer = System.Timers.Timer;

namespace SplashOverlay
{
	class SplashOverlayCommand: UBotPlugin.IUBotCommand, IDisposable
	{
		object returnValue;
		object heightText;
		object widthText;
		object imageSource;
		object base64Data;
		/// <summary>
		/// Set in Execute from the screen or the parameters, or filled in ShowSplash from the image
		/// when left at the default option.
		/// </summary>
		int formWidth;
		int formHeight;
		/// <summary>
		/// Whole seconds the window stays up; 3 becomes a 3000 ms sleep in CloseAfterDelay.
		/// </summary>
		int displaySeconds;
		object splashThread;
		object closeThread;
		/// <summary>
		/// Static, so a later Execute replaces the image and form that any other instance sees.
		/// </summary>
		public static object LoadedImage;
		bool fullScreen;
		public static bool IsPreviewMode;
		public static object SplashForm;
		/// <summary>
		/// Starts true from the static constructor; the GIF animation loop runs only while it stays
		/// true.
		/// </summary>
		static bool isShowing;
		static object closeTimer;
		readonly List<UBotPlugin.UBotParameterDefinition> parameterDefinitions;

		[DllImport("user32.dll")]
		public static extern int FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);

		/// <summary>
		/// Releases the shared static image and form, so disposing any instance affects all of
		/// them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			if (LoadedImage != null)
			{
				((Image)LoadedImage).Dispose();
				LoadedImage = null;
			}
			if (SplashForm != null)
			{
				((Component)SplashForm).Dispose();
			}
		}

		/// <summary>
		/// Builds the parameter list in display order; Execute looks each value up by the same
		/// string-table entries, so a renamed entry must change in both places.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SplashOverlayCommand()
		{
			global::Startup.Bootstrapper.Initialize();
			this.returnValue = "";
			this.parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

			this.parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(18036), global::UBotPlugin.UBotType.String));
			UBotPlugin.UBotParameterDefinition widthDefinition = new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(18098), global::UBotPlugin.UBotType.String);
			// Width and height offer an empty choice and a default option; the default makes
			// ShowSplash take that side from the image.
			widthDefinition.Options = new string[] { "", global::StringResources.StringTable.Get(18126) };
			widthDefinition.DefaultValue = global::StringResources.StringTable.Get(18126);
			this.parameterDefinitions.Add(widthDefinition);

			UBotPlugin.UBotParameterDefinition heightDefinition = new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(18138), global::UBotPlugin.UBotType.String);
			heightDefinition.Options = new string[] { "", global::StringResources.StringTable.Get(18126) };
			heightDefinition.DefaultValue = global::StringResources.StringTable.Get(18126);
			this.parameterDefinitions.Add(heightDefinition);

			UBotPlugin.UBotParameterDefinition secondsDefinition = new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(18168), global::UBotPlugin.UBotType.String);
			// Execute reads this through Convert.ToInt32, so the default must be whole-number
			// text.
			secondsDefinition.DefaultValue = global::StringResources.StringTable.Get(10328);
			this.parameterDefinitions.Add(secondsDefinition);

			UBotPlugin.UBotParameterDefinition topMostDefinition = new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(18198), global::UBotPlugin.UBotType.String);
			// Execute passes the chosen value to Boolean.Parse, so each option must be text that
			// Boolean.Parse accepts.
			topMostDefinition.Options = new string[] { global::StringResources.StringTable.Get(7086), global::StringResources.StringTable.Get(7098) };
			topMostDefinition.DefaultValue = global::StringResources.StringTable.Get(7086);
			this.parameterDefinitions.Add(topMostDefinition);

			UBotPlugin.UBotParameterDefinition previewDefinition = new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(18242), global::UBotPlugin.UBotType.String);
			previewDefinition.Options = new string[] { global::StringResources.StringTable.Get(7086), global::StringResources.StringTable.Get(7098) };
			previewDefinition.DefaultValue = global::StringResources.StringTable.Get(7098);
			this.parameterDefinitions.Add(previewDefinition);

			UBotPlugin.UBotParameterDefinition fullScreenDefinition = new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(18282), global::UBotPlugin.UBotType.String);
			fullScreenDefinition.Options = new string[] { global::StringResources.StringTable.Get(7086), global::StringResources.StringTable.Get(7098) };
			fullScreenDefinition.DefaultValue = global::StringResources.StringTable.Get(7098);
			this.parameterDefinitions.Add(fullScreenDefinition);

			UBotPlugin.UBotParameterDefinition allowInStudioDefinition = new UBotPlugin.UBotParameterDefinition(global::StringResources.StringTable.Get(7058), global::UBotPlugin.UBotType.String);
			allowInStudioDefinition.Options = new string[] { global::StringResources.StringTable.Get(7086), global::StringResources.StringTable.Get(7098) };
			allowInStudioDefinition.DefaultValue = global::StringResources.StringTable.Get(7098);
			this.parameterDefinitions.Add(allowInStudioDefinition);
		}

		/// <summary>
		/// The suffix depends on whether GetInterface finds an interface with the looked-up name on
		/// the runtime type.
		/// </summary>
		public string Category => global::StringResources.StringTable.Get(9240) + (GetType().GetInterface(global::StringResources.StringTable.Get(7318)) == null ? global::StringResources.StringTable.Get(7372) : global::StringResources.StringTable.Get(7348));
		public string CommandName => global::StringResources.StringTable.Get(18386);
		public string FunctionName => global::StringResources.StringTable.Get(18416);
		public object GetCommandValue() => this.returnValue;
		public bool IsContainer => false;
		public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => this.parameterDefinitions;
		public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.Standard;

		/// <summary>
		/// Maps the runtime type name of returnValue to a plugin type by substring; returnValue is
		/// set to an empty string in the constructor and is not reassigned here, so its type name
		/// is String.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UBotPlugin.UBotType GetValueType()
		{
			String typeName = this.returnValue.GetType().Name;

			if (typeName.Contains(global::StringResources.StringTable.Get(7500)))
			{
				return global::UBotPlugin.UBotType.UBotList;
			}

			if (typeName.Contains(global::StringResources.StringTable.Get(7522)))
			{
				return global::UBotPlugin.UBotType.UBotVariable;
			}

			return global::UBotPlugin.UBotType.String;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(UBotPlugin.IUBotStudio ubotStudio, Dictionary<string, string> parameters)
		{
			if (global::Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				// Leaves without showing when the allow parameter parses false and the lower-cased
				// process name equals a fixed name from the string table.
				if ((!Boolean.Parse(parameters[global::StringResources.StringTable.Get(7058)]) && Process.GetCurrentProcess().ProcessName.ToLower() == global::StringResources.StringTable.Get(7228)))
				{
					return;
				}
				this.imageSource = parameters[global::StringResources.StringTable.Get(18036)];
				this.widthText = parameters[global::StringResources.StringTable.Get(18098)];
				this.heightText = parameters[global::StringResources.StringTable.Get(18138)];
				SplashOverlayCommand.IsPreviewMode = Boolean.Parse(parameters[global::StringResources.StringTable.Get(18242)]);
				bool splashTopMost = Boolean.Parse(parameters[global::StringResources.StringTable.Get(18198)]);
				this.fullScreen = Boolean.Parse(parameters[global::StringResources.StringTable.Get(18282)]);
				// Full screen ignores the width and height parameters and uses the primary screen
				// bounds.
				if (this.fullScreen)
				{
					this.formWidth = Screen.PrimaryScreen.Bounds.Width;
					this.formHeight = Screen.PrimaryScreen.Bounds.Height;
				}
				else
				{
					// Any value other than the default option must be integer text; an empty
					// string makes Convert.ToInt32 throw, and the catch below reports it. For
					// example, width "400" with height at the default and a 640x480 image gives a
					// 400x480 window.
					if ((String)this.widthText != global::StringResources.StringTable.Get(18126))
					{
						this.formWidth = Convert.ToInt32((String)this.widthText);
					}
					if ((String)this.heightText != global::StringResources.StringTable.Get(18126))
					{
						this.formHeight = Convert.ToInt32((String)this.heightText);
					}
				}

				this.displaySeconds = Convert.ToInt32(parameters[global::StringResources.StringTable.Get(18168)]);

				// Text that is not an existing file is treated as base64 image data somewhere
				// inside the string.
				if (!File.Exists((String)this.imageSource))
				{
					// If the regex finds no match, indexing [0] throws; invalid base64 makes
					// FromBase64String throw, and both reach the catch below.
					Match image64 = new Regex(global::StringResources.StringTable.Get(18322)).Matches((String)this.imageSource)[0];
					this.base64Data = image64.Value;
					Byte[] imageBytes = Convert.FromBase64String((String)this.base64Data);
					LoadedImage = Image.FromStream(new MemoryStream(imageBytes, 0, imageBytes.Length), true);
				}
				else
				{
					// The memory stream stays open because an image loaded with Image.FromStream
					// needs its stream for its lifetime.
					LoadedImage = Image.FromStream(new MemoryStream(File.ReadAllBytes((String)this.imageSource)));
				}

				// The close countdown is started by ShowSplash once the window is shown, so the
				// form it closes exists even with a display time of zero.
				closeThread = new Thread(CloseAfterDelay)
				{
					IsBackground = true,
				};

				((Thread)closeThread).SetApartmentState(ApartmentState.STA);

				// The top-most option only decides the thread: a background STA thread lets
				// Execute return at once, while the other branch blocks Execute until the window
				// closes.
				if (splashTopMost)
				{
					this.splashThread = new Thread(ShowSplash)
					{
						IsBackground = true,
					};

					((Thread)this.splashThread).SetApartmentState(ApartmentState.STA);
					((Thread)this.splashThread).Start();
				}
				else
				{
					ShowSplash();
				}
			}
			catch (Exception ex)
			{
				// Every failure in reading parameters or loading the image ends here, and no
				// window is shown.
				global::ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ShowSplash()
		{
			// Fills a side left at the default option from the image's own pixel size.
			if (!this.fullScreen)
			{
				if ((String)this.widthText == global::StringResources.StringTable.Get(18126))
				{
					this.formWidth = ((Image)LoadedImage).Width;
				}
				if ((String)this.heightText == global::StringResources.StringTable.Get(18126))
				{
					this.formHeight = ((Image)LoadedImage).Height;
				}
			}

			// The using block disposes the form once ShowDialog returns, after the window has
			// closed.
			using (global::IxreNex.SplashScreenShow loadingForm = new IxreNex.SplashScreenShow())
			{
				SplashOverlayCommand.SplashForm = loadingForm;

				((Form)SplashOverlayCommand.SplashForm).Width = this.formWidth;

				((Form)SplashOverlayCommand.SplashForm).Height = this.formHeight;

				((Form)SplashOverlayCommand.SplashForm).BackColor = Color.FromArgb(255, 255, 255);

				((Form)SplashOverlayCommand.SplashForm).TransparencyKey = Color.White;

				((Form)SplashOverlayCommand.SplashForm).BackgroundImageLayout = ImageLayout.Stretch;

				((Form)SplashOverlayCommand.SplashForm).StartPosition = FormStartPosition.CenterScreen;

				((Form)SplashOverlayCommand.SplashForm).FormBorderStyle = FormBorderStyle.None;

				((Form)SplashOverlayCommand.SplashForm).TopMost = true;

				((Form)SplashOverlayCommand.SplashForm).TopLevel = true;

				((Form)SplashOverlayCommand.SplashForm).ShowInTaskbar = false;

				((Form)SplashOverlayCommand.SplashForm).ShowIcon = false;

				// Shown fires once per form, so the close thread, which may only be started once,
				// begins counting only when the window is visible.
				loadingForm.Shown += (sender, e) => ((Thread)closeThread).Start();

				// Non-GIF images are set once; a GIF needs its frames copied out and cycled by
				// hand.
				if (!ImageFormat.Gif.Equals(((Image)LoadedImage).RawFormat))
				{
					((SplashScreenShow)SplashOverlayCommand.SplashForm).pictureBox1.Image = (Image)LoadedImage;
				}
				else
				{
					FrameAnimator animator = new FrameAnimator();
					// Set before the animator thread starts so its while loop does not exit at
					// once.
					SplashOverlayCommand.isShowing = true;
					animator.frames = GetFrames((Bitmap)LoadedImage);
					Thread animationThread = new Thread(new ThreadStart(animator.PlayAnimation));
					animationThread.SetApartmentState(ApartmentState.STA);
					animationThread.Start();
				}

				((Form)SplashOverlayCommand.SplashForm).ShowDialog();
			}
			// Clears the flag on every way out of the modal loop, so the animator stops after its
			// current pass.
			SplashOverlayCommand.isShowing = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void CloseAfterDelay()
		{
			{
				// With a display time of 0 the sleep is zero and the window closes as soon as it
				// has been shown.
				Thread.Sleep(this.displaySeconds * 1000);
			}

			// Close is handed to the form's own thread. Any exception, such as a form the user
			// already closed, is ignored so the thread still clears isShowing.
			try
			{
				((Form)SplashForm).BeginInvoke(new Action(((Form)SplashForm).Close));
			}
			catch
			{
			}
			isShowing = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartCloseTimer()
		{
			// The 10000 ms given here is replaced by the Interval below before the timer is
			// enabled; 5 seconds gives 5000 ms.
			closeTimer = new Timer(10000);

			((Timer)closeTimer).Elapsed += new ElapsedEventHandler(OnCloseTimerElapsed);

			((Timer)closeTimer).Interval = this.displaySeconds * 1000;

			((Timer)closeTimer).Enabled = true;
		}

		/// <summary>
		/// Runs on a timer thread and calls Close directly; any exception, such as from a form
		/// already gone, is swallowed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void OnCloseTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				SplashOverlayCommand.isShowing = false;
				((Form)SplashForm).Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies each time frame into its own bitmap so every frame keeps its pixels after the
		/// source's active frame changes; a 12-frame GIF gives 12 bitmaps.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		Bitmap[] GetFrames(Bitmap image)
		{
			Int32 frameCount = image.GetFrameCount(FrameDimension.Time);
			Bitmap[] frames = new Bitmap[frameCount];

			for (Int32 i = 0; i < frameCount; i++)
			{
				image.SelectActiveFrame(FrameDimension.Time, i);

				frames[i] = new Bitmap(image.Size.Width, image.Size.Height);

				// Drawing at the origin into a bitmap of the same size copies the whole selected
				// frame.
				Graphics.FromImage(frames[i]).DrawImage(image, new Point(0, 0));
			}
			return frames;
		}

		/// <summary>
		/// Cycles the frame array into the splash form's picture box on its own thread.
		/// </summary>
		sealed class FrameAnimator
		{
			public Bitmap[] frames;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public FrameAnimator()
			{
				global::Startup.Bootstrapper.Initialize();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal void PlayAnimation()
			{
				// The flag is only checked between full passes, so a window closed part-way
				// through a pass still gets the rest of that pass attempted.
				while (isShowing)
				{
					Bitmap[] x = this.frames;

					for (Int32 i = 0; i < x.Length; i++)
					{
						Bitmap frame = x[i];
						PictureBox box = ((SplashScreenShow)SplashForm).pictureBox1;

						// The frame is set on the form's own thread; before the window is shown or
						// after it is gone there is no such thread and the frame is skipped.
						try
						{
							box.BeginInvoke(new Action(() => box.Image = frame));
						}
						catch
						{
						}

						// Fixed 100 ms per frame regardless of the GIF's own delays; 12 frames
						// take 1.2 s per pass.
						Thread.Sleep(100);
					}
				}

				// Drops the frame references once the loop ends.
				this.frames = null;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			static FrameAnimator()
			{
				global::Bootstrap.ModuleInitializer.Initialize();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SplashOverlayCommand()
		{
			global::Bootstrap.ModuleInitializer.Initialize();
			global::Startup.Bootstrapper.Initialize();

			SplashOverlayCommand.IsPreviewMode = false;

			// The flag starts true, so it is already true before the first splash is shown.
			SplashOverlayCommand.isShowing = true;
		}
	}
}
