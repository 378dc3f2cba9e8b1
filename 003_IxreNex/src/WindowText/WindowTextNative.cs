using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowText
{
	internal class WindowTextNative
	{
		/// <summary>
		/// Handles are marshalled as 32-bit int; zero means no match.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		public static extern int FindWindow(string p0, string p1);

		[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		public static extern int SetForegroundWindow(int p0);

		/// <summary>The callback EnumChildWindows calls for each child window.</summary>
		public delegate int WindowEnumProc(int windowHandle, int reserved);

		[DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
		public static extern bool EnumChildWindows(int p0, Delegate p1, int p2);

		[DllImport("user32.dll", EntryPoint = "GetWindowText")]
		public static extern int GetWindowText(int p0, StringBuilder p1, int p2);

		[DllImport("user32.dll", EntryPoint = "GetWindowTextLength")]
		public static extern int GetWindowTextLength(int p0);

		[DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
		public static extern int GetDesktopWindow();

		/// <summary>
		/// Fills a fixed 256-char buffer; longer captions come back cut short. The result of the
		/// read is dropped and the method returns 1 on every call, whatever the text or handle.
		/// </summary>
		public static int ReadWindowText(int windowHandle, int reserved)
		{
			StringBuilder stringBuilder = new StringBuilder(256);
			GetWindowText(windowHandle, stringBuilder, 256);
			TrimText(stringBuilder.ToString());
			return 1;
		}

		internal static object TrimText(object value)
		{
			// Throws InvalidCastException for a non-string argument and NullReferenceException for
			// null.
			return ((string)value).Trim();
		}
	}
}
