/*
 * Three values: Blend is 0, so Main is 1 and Popup is 2.
 */
namespace ElveDex
{
    public enum PopupBlending
    {
        Blend = 0,
        Main,
        Popup
    }

}
