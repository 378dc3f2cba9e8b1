/// <summary>
/// Subclasses define Matches. The scope is only stored here and starts as None.
/// </summary>
internal abstract class FilterRule
{
    protected FilterRule()
    {
    }

    public ExecutionScope GetScope()
    {
        return this.scope;
    }

    public void SetScope(ExecutionScope value)
    {
        this.scope = value;
    }

    public abstract bool Matches(SchemaValue item, SchemaValue candidate);

    private ExecutionScope scope;
}
