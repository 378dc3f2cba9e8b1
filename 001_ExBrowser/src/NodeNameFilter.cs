internal sealed class NodeNameFilter : ParentNavigator
{
    private string nodeName;

    public NodeNameFilter() { }

    public string GetNodeName()
    {
        return nodeName;
    }

    public void SetNodeName(string name)
    {
        nodeName = name;
    }

    public override System.Collections.Generic.IEnumerable<SchemaValue> Evaluate(SchemaValue root, System.Collections.Generic.IEnumerable<SchemaValue> current, bool errorWhenNoMatch)
    {
        foreach (SchemaValue item in current)
        {
            // A null name acts as a wildcard: each input item is yielded itself, along with every
            // non-property node found after it.
            if (GetNodeName() == null)
            {
                yield return item;
            }
            SchemaValue value = item;
            while (true)
            {
                value = ParentNavigator.GetNextSibling(item, value as ItemGroup, value);
                if (value == null)
                {
                    break;
                }
                JsonPropertyNode property = value as JsonPropertyNode;
                if (property != null)
                {
                    // Only properties whose name matches exactly yield their values, never the
                    // property nodes themselves.
                    if (property.Name == GetNodeName())
                    {
                        yield return property.Value;
                    }
                }
                else if (GetNodeName() == null)
                {
                    yield return value;
                }
            }
        }
    }
}
