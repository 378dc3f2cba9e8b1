/*
 * Holds a list of schemas and looks one up by name, matching first on its id and then on its
 * GetNot value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class NamedItemCollection
{
    private IList<JsonSchema> items;

    public NamedItemCollection()
    {
        SetItems(new List<JsonSchema>());
    }

    public IList<JsonSchema> Items()
    {
        return items;
    }

    protected void SetItems(IList<JsonSchema> items)
    {
        this.items = items;
    }

    public JsonSchema FindByName(string name)
    {
        // attempt to locate by internal identifier
        JsonSchema firstOrDefault = Items().SingleOrDefault(item => string.Equals(item.GetId(), name, StringComparison.Ordinal));

        // Both lookups use ordinal comparison and SingleOrDefault, so two items sharing the name
        // throw InvalidOperationException instead of returning either one.
        if (firstOrDefault == null)
        {
            firstOrDefault = Items().SingleOrDefault(item => string.Equals(item.GetNot(), name, StringComparison.Ordinal));
        }

        return firstOrDefault;
    }
}
