/*
 * Query step that picks named properties from each object in the current set and yields matches in
 * name order for each object. Missing names and non-object values are skipped, or they throw when
 * errorWhenNoMatch is set. Evaluate is an iterator, so those errors appear only while the results
 * are enumerated.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

// ReSharper disable once CheckNamespace
internal sealed class ValueSelector : ParentNavigator
{
    /// <summary>
    /// Names to select, read on every evaluation. A duplicate name yields the same property value
    /// twice.
    /// </summary>
    private List<string> _parts;

    public List<string> GetSelectedNames()
    {
        return _parts;
    }

    public void SetSelectedNames(List<string> names)
    {
        _parts = names;
    }

    public override IEnumerable<SchemaValue> Evaluate(SchemaValue root, IEnumerable<SchemaValue> current, bool errorWhenNoMatch)
    {
        foreach (SchemaValue token in current)
        {
            JsonObjectNode objectNode = token as JsonObjectNode;
            if (objectNode != null)
            {
                foreach (string part in GetSelectedNames())
                {
                    SchemaValue item = objectNode[part];
                    if (item != null)
                    {
                        yield return item;
                    }
                    else if (errorWhenNoMatch)
                    {
                        throw new FormattedException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017531316), CultureInfo.InvariantCulture, part));
                    }
                }
            }
            else if (errorWhenNoMatch)
            {
                // The error lists every selected name wrapped in the quote string and joined by a
                // separator, together with the value's type name.
                string quote = ResourceStringLoader.ResolveString(2017485696);
                string names = string.Join(ResourceStringLoader.ResolveString(2017476910), GetSelectedNames().Select(n => quote + n + quote));
                throw new FormattedException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017531371), CultureInfo.InvariantCulture, names, token.GetType().Name));
            }
        }
    }
}
