/*
 * Base for path-query steps that map a set of current values to a result set. It provides helpers
 * for indexed child access and for stepping through a tree in document order.
 */
using System.Collections.Generic;
using System.Globalization;

// ReSharper disable once CheckNamespace
internal abstract class ParentNavigator
{
    public abstract IEnumerable<SchemaValue> Evaluate(SchemaValue root, IEnumerable<SchemaValue> current, bool errorWhenNoMatch);

    /// <summary>
    /// Returns the child at index from an array or other container. An index at or past Count, or a
    /// value that holds no children, throws when throwOnIndexOutOfRange is set and gives null
    /// otherwise. For example, index 3 on a three-item array gives an error or null.
    /// </summary>
    protected static SchemaValue GetChildAt(SchemaValue t, bool throwOnIndexOutOfRange, int index)
    {
        // Arrays are matched before the general container case and get their own message.
        if (t is JsonArrayNode a)
        {
            if (a.Count <= index)
            {
                if (throwOnIndexOutOfRange)
                {
                    throw new FormattedException(TextHelpers.FormatWith("Index {0} outside the bounds of JArray.", CultureInfo.InvariantCulture, index));
                }

                return null;
            }

            return a[index];
        }

        if (t is JsonContainerNode c)
        {
            if (c.Count <= index)
            {
                if (throwOnIndexOutOfRange)
                {
                    throw new FormattedException(TextHelpers.FormatWith("Index {0} outside the bounds of JContainer.", CultureInfo.InvariantCulture, index));
                }

                return null;
            }

            return c[index];
        }

        if (throwOnIndexOutOfRange)
        {
            throw new FormattedException(TextHelpers.FormatWith("Index {0} not valid on {1}.", CultureInfo.InvariantCulture, index, t.GetType().Name));
        }

        return null;
    }

    /// <summary>
    /// One step of a depth-first walk bounded by root. If container has children, the walk moves to
    /// its first child. Otherwise it climbs while value is its parent's last child, then moves to
    /// the next sibling. Reaching root, or a null value, ends the walk with null.
    /// </summary>
    protected static SchemaValue GetNextSibling(SchemaValue root, SchemaValue container, SchemaValue value)
    {
        if (container != null && container.HasValues)
        {
            value = container.First;
        }
        else
        {
            while (value != null && value != root && value == value.Parent.Last)
            {
                value = value.Parent;
            }

            if (value == null || value == root)
            {
                return null;
            }

            value = value.Next;
        }

        return value;
    }
}
