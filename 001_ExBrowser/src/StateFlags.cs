/// <summary>
/// Holds four independent boolean flags, each false until set, with plain getter and setter pairs
/// and no checks. DisableFlagAction uses SetActive(false).
/// </summary>
internal sealed class StateFlags
{
    private bool _active;
    private bool _visible;
    private bool _locked;
    private bool _recording;

    public bool IsActive()
    {
        return this._active;
    }

    public void SetActive(bool value)
    {
        this._active = value;
    }

    public bool IsVisible()
    {
        return this._visible;
    }

    public void SetVisible(bool value)
    {
        this._visible = value;
    }

    public bool IsLocked()
    {
        return this._locked;
    }

    public void SetLocked(bool value)
    {
        this._locked = value;
    }

    public bool IsRecording()
    {
        return this._recording;
    }

    public void SetRecording(bool value)
    {
        this._recording = value;
    }
}
