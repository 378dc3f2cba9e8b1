/*
 * Pairs a mouse with a locatable element so subclasses can move the pointer onto the element. When
 * GetLocatable returns null there are no coordinates, and MoveMouseToTarget does nothing.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions.Internal;

internal class ElementMouseHelper : LocatableElementBase
{
    private IMouse mouse = null;

    public ElementMouseHelper(IMouse mouse, ILocatable locatable)
        : base(locatable)
    {
        this.mouse = mouse;
    }

    protected ICoordinates GetTargetCoordinates()
    {
        if (GetLocatable() == null)
        {
            return null;
        }
        return GetLocatable().Coordinates;
    }

    protected IMouse GetMouse()
    {
        return mouse;
    }

    protected void MoveMouseToTarget()
    {
        if (GetTargetCoordinates() != null)
        {
            mouse.MouseMove(GetTargetCoordinates());
        }
    }
}
