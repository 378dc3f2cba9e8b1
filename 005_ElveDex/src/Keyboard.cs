/*
 * Records whether each key is down in one static map shared by the whole process; a key that was
 * never reported reads as not down.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace ElveDex
{
	public class Keyboard
	{
		static Dictionary<Key, bool> keys = new Dictionary<Key, bool>();

		public static void SetKey(Key code, bool isDown)
		{
			if (keys.ContainsKey (code))
				keys[code] = isDown;
			else
				keys.Add (code, isDown);
		}
		public static bool IsKeyDown(Key code)
		{
			if (keys.ContainsKey (code))
				return keys [code];
			else
				return false;
		}
	}
}
