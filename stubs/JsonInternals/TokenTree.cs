// Stand-in for Json.NET's internal token-tree bases (a JSON value and a container of values),
// which 001_ExBrowser's JsonArrayNode and JsonPropertyNode extend under other names and whose
// internal members NuGet's Newtonsoft.Json does not let other assemblies override. Only the
// members those files use; a container's items live in the list its subclass hands in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal abstract class SchemaValue
{
    public static readonly IEqualityComparer<SchemaValue> EqualityComparer = new DeepComparer();

    public SchemaContainer Parent { get; internal set; }

    public abstract ValueKind Type { get; }

    public virtual SchemaValue this[object key]
    {
        get { throw new InvalidOperationException("Cannot access child value on " + GetType().Name); }
        set { throw new InvalidOperationException("Cannot set child value on " + GetType().Name); }
    }

    public abstract void WriteTo(DataSetWriter writer, params JsonConverterBase[] converters);

    public virtual Task WriteItemsAsync(DataSetWriter writer, CancellationToken cancellationToken, params JsonConverterBase[] converters)
    {
        WriteTo(writer, converters);
        return Task.FromResult(0);
    }

    internal abstract bool DeepEquals(SchemaValue node);

    internal abstract SchemaValue DeepClone();

    internal abstract int ComputeHashCode();

    internal static SchemaValue FromObjectInternal(object o, SerializerOptions serializer)
    {
        if (o is SchemaValue token)
        {
            return token;
        }
        throw new NotSupportedException("Only values that are already JSON nodes convert here");
    }

    private sealed class DeepComparer : IEqualityComparer<SchemaValue>
    {
        public bool Equals(SchemaValue x, SchemaValue y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && x.DeepEquals(y));
        }

        public int GetHashCode(SchemaValue obj)
        {
            return obj == null ? 0 : obj.ComputeHashCode();
        }
    }
}

internal abstract class SchemaContainer : SchemaValue
{
    protected SchemaContainer()
    {
    }

    protected SchemaContainer(SchemaContainer other)
    {
        foreach (SchemaValue item in other.GetItemList())
        {
            AddContent(item);
        }
    }

    protected abstract IList<SchemaValue> GetItemList();

    public IEnumerable<SchemaValue> Children()
    {
        return GetItemList();
    }

    internal virtual SchemaValue GetItem(int index)
    {
        return GetItemList()[index];
    }

    internal virtual void SetItem(int index, SchemaValue item)
    {
        IList<SchemaValue> list = GetItemList();
        SchemaValue adopted = Adopt(item);
        list[index].Parent = null;
        list[index] = adopted;
    }

    internal virtual void InsertItem(int index, SchemaValue item, bool skipParentCheck)
    {
        GetItemList().Insert(index, Adopt(item));
    }

    internal virtual bool RemoveItem(SchemaValue item)
    {
        int index = IndexOfItem(item);
        if (index < 0)
        {
            return false;
        }
        RemoveItemAt(index);
        return true;
    }

    internal virtual void RemoveItemAt(int index)
    {
        IList<SchemaValue> list = GetItemList();
        list[index].Parent = null;
        list.RemoveAt(index);
    }

    internal virtual int IndexOfItem(SchemaValue item)
    {
        return GetItemList().IndexOf(item);
    }

    internal virtual bool ContainsItem(SchemaValue item)
    {
        return IndexOfItem(item) >= 0;
    }

    internal virtual void ClearItems()
    {
        foreach (SchemaValue item in GetItemList())
        {
            item.Parent = null;
        }
        GetItemList().Clear();
    }

    internal void CopyItemsTo(SchemaValue[] array, int arrayIndex)
    {
        GetItemList().CopyTo(array, arrayIndex);
    }

    internal abstract void PopulateFrom(object content, MergeSettings settings);

    internal bool ContentsEqual(SchemaContainer other)
    {
        return GetItemList().SequenceEqual(other.GetItemList(), EqualityComparer);
    }

    internal int ContentsHashCode()
    {
        int hash = 0;
        foreach (SchemaValue item in GetItemList())
        {
            hash ^= item.ComputeHashCode();
        }
        return hash;
    }

    /// <summary>Adds a value, or each value of an enumerable that is not a string or a JSON node.</summary>
    internal void AddContent(object content)
    {
        if (IsMultiContent(content))
        {
            foreach (object item in (IEnumerable)content)
            {
                AddContent(item);
            }
            return;
        }
        InsertItem(GetItemList().Count, CreateFromContent(content), false);
    }

    internal bool IsMultiContent(object content)
    {
        return content is IEnumerable && !(content is string) && !(content is SchemaValue) && !(content is byte[]);
    }

    internal static SchemaValue CreateFromContent(object content)
    {
        return content as SchemaValue ?? throw new ArgumentException("Only JSON nodes can be added: " + content);
    }

    internal static bool IsValueUnchanged(SchemaValue current, SchemaValue replacement)
    {
        return ReferenceEquals(current, replacement);
    }

    internal static void MergeEnumerableContent(SchemaContainer target, IEnumerable content, MergeSettings settings)
    {
        foreach (object item in content)
        {
            target.AddContent(item is SchemaValue token ? token.DeepClone() : item);
        }
    }

    private SchemaValue Adopt(SchemaValue item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(nameof(item));
        }
        if (item.Parent != null)
        {
            item = item.DeepClone();
        }
        item.Parent = this;
        return item;
    }
}

internal sealed class MergeSettings
{
}
