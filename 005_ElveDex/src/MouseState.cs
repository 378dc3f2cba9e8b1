namespace ElveDex
{
    /// <summary>
    /// MouseState tracker. This object is passed to the handlers rather
    /// than the native mouse structure.
    /// </summary>
    public class MouseState
    {
        /// <summary>
        /// A value indicating whether the left mouse button is down.
        /// </summary>
        public static bool LeftButton;
        /// <summary>
        /// A value indicating whether the middle mouse button is down.
        /// </summary>
        public static bool MiddleButton;
        /// <summary>
        /// A value indicating whether the right mouse button is down.
        /// </summary>
        public static bool RightButton;
    }
}
