/*
 * Event data that pairs a value with an ErrorContext; StepBase.ReportError passes it to OnError
 * while the error is still unhandled.
 */
using System;

internal sealed class ResultEventArgs : EventArgs
{
    private readonly object _value;
    private readonly ErrorContext _state;

    public ResultEventArgs(object value, ErrorContext state)
    {
        this._value = value;
        this._state = state;
    }

    public object GetValue()
    {
        return this._value;
    }

    public ErrorContext GetState()
    {
        return this._state;
    }
}
