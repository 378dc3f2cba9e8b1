/*
 * Queued touch action that, when performed, moves the touch screen by the x and y offsets fixed at
 * construction.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

internal sealed class TouchMoveAction : TouchActionBase, IAction
{
    private int xOffset;
    private int yOffset;

    public TouchMoveAction(ITouchScreen touchScreen, int xOffset, int yOffset)
        : base(touchScreen, null)
    {
        this.xOffset = xOffset;
        this.yOffset = yOffset;
    }

    public void Perform()
    {
        GetTouchScreen().Move(xOffset, yOffset);
    }
}
