// Stand-in for the Win32 mouse-input helper that the window-drag command calls to send a left
// button press or release. It passes the press or release to user32's mouse_event, which only
// Windows has.
using System.Runtime.InteropServices;

namespace MouseInput
{
    public enum CursorKind
    {
        down,
        up
    }

    public static class MouseButton
    {
        private const uint LeftDown = 0x0002;
        private const uint LeftUp = 0x0004;

        [DllImport("user32.dll", EntryPoint = "mouse_event")]
        private static extern void mouse_event(uint flags, int dx, int dy, uint data, System.UIntPtr extraInfo);

        public static void Send(CursorKind kind)
        {
            mouse_event(kind == CursorKind.down ? LeftDown : LeftUp, 0, 0, 0, System.UIntPtr.Zero);
        }
    }
}
