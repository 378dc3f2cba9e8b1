// Stand-in for Selenium WebDriver's internal base of touch actions (internal in Selenium.WebDriver
// 3.141.0, so not reachable from here). Compiled into 001_ExBrowser; only the members its files use.
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions.Internal;

internal abstract class TouchActionBase
{
    private readonly ITouchScreen touchScreen;
    private readonly ILocatable actionTarget;

    protected TouchActionBase(ITouchScreen touchScreen, ILocatable actionTarget)
    {
        this.touchScreen = touchScreen;
        this.actionTarget = actionTarget;
    }

    protected ITouchScreen GetTouchScreen()
    {
        return touchScreen;
    }

    /// <summary>Where the action's target element is, or null when it has none.</summary>
    protected ICoordinates GetActionTarget()
    {
        return actionTarget == null ? null : actionTarget.Coordinates;
    }
}
