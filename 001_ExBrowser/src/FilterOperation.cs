using System.Collections.Generic;

internal sealed class FilterOperation : ParentNavigator
{
    private FilterRule rule;

    public FilterOperation()
    {
    }

    public FilterRule GetRule()
    {
        return this.rule;
    }

    public void SetRule(FilterRule value)
    {
        this.rule = value;
    }

    /// <summary>
    /// Evaluated lazily, so the rule is read during enumeration and must be set by then. ItemGroup
    /// candidates are flattened one level: their members are tested, but the group itself is never
    /// yielded.
    /// </summary>
    public override IEnumerable<SchemaValue> Evaluate(SchemaValue elementMethodGrammarNode, IEnumerable<SchemaValue> parameters, bool spansMultipleLines)
    {
        foreach (SchemaValue candidate in parameters)
        {
            ItemGroup group = candidate as ItemGroup;
            if (group != null)
            {
                foreach (SchemaValue member in group.Children())
                {
                    if (this.GetRule().Matches(elementMethodGrammarNode, member))
                    {
                        yield return member;
                    }
                }
            }
            else if (this.GetRule().Matches(elementMethodGrammarNode, candidate))
            {
                yield return candidate;
            }
        }
    }
}
