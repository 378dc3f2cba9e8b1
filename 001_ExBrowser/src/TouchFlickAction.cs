/*
 * Touch flick action with two modes chosen by the constructor: a speed-only flick with no target,
 * or an offset flick from a required element. Perform picks the mode by whether the base holds a
 * target, so only the matching set of fields is used.
 */
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

internal sealed class TouchFlickAction : TouchActionBase, IAction {
	private int _offsetX;
	private int _offsetY;
	private int _speed;
	private int _speedX;
	private int _speedY;

	public TouchFlickAction(ITouchScreen touchScreen, int speedX, int speedY) : base(touchScreen, null) {
		_speedX = speedX;
		_speedY = speedY;
	}

	public TouchFlickAction(ITouchScreen touchScreen, ILocatable actionTarget, int offsetX, int offsetY, int speed) : base(touchScreen, actionTarget) {
		if (actionTarget == null) {
			throw new ArgumentException(ResourceStringLoader.ResolveString(2017512952), ResourceStringLoader.ResolveString(2017512506));
		}
		_offsetX = offsetX;
		_offsetY = offsetY;
		_speed = speed;
	}

	public void Perform() {
		if (GetActionTarget() != null) {
			GetTouchScreen().Flick(GetActionTarget(), _offsetX, _offsetY, _speed);
			return;
		}
		GetTouchScreen().Flick(_speedX, _speedY);
	}
}
