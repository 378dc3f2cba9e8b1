#pragma warning disable 1591
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

/// <summary>
/// Holds exactly one of _list or _genericCollection. The first constructor prefers the generic view
/// whenever the list also implements ICollection&lt;T&gt;.
/// </summary>
internal sealed class ListWrapper<T> : ICollection<T>, IEnumerable<T>, IEnumerable, ICollectionWrapper, IList, ICollection
{
	private readonly IList _list;
	private readonly ICollection<T> _genericCollection;
	private object _syncRoot;

	public ListWrapper(IList list)
	{
		ArgumentGuard.ThrowIfNull(list, ResourceStringLoader.ResolveString(2017576698));
		ICollection<T> collection = list as ICollection<T>;
		if (collection != null) {
			_genericCollection = collection;
			return;
		}
		_list = list;
	}

	public ListWrapper(ICollection<T> list)
	{
		ArgumentGuard.ThrowIfNull(list, ResourceStringLoader.ResolveString(2017576698));
		_genericCollection = list;
	}

	public void Add(T item)
	{
		if (_genericCollection != null) {
			_genericCollection.Add(item);
			return;
		}
		_list.Add(item);
	}

	public void Clear()
	{
		if (_genericCollection != null) {
			_genericCollection.Clear();
			return;
		}
		_list.Clear();
	}

	public bool Contains(T item)
	{
		if (_genericCollection != null) {
			return _genericCollection.Contains(item);
		}
		return _list.Contains(item);
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		if (_genericCollection != null) {
			_genericCollection.CopyTo(array, arrayIndex);
			return;
		}
		_list.CopyTo(array, arrayIndex);
	}

	public int Count {
		get {
			if (_genericCollection != null) {
				return _genericCollection.Count;
			}
			return _list.Count;
		}
	}

	public bool IsReadOnly {
		get {
			if (_genericCollection != null) {
				return _genericCollection.IsReadOnly;
			}
			return _list.IsReadOnly;
		}
	}

	public bool Remove(T item)
	{
		if (_genericCollection != null) {
			return _genericCollection.Remove(item);
		}
		// IList.Remove returns nothing, so Contains is checked first to report whether an item was
		// removed.
		bool contains = _list.Contains(item);
		if (contains) {
			_list.Remove(item);
		}
		return contains;
	}

	public IEnumerator<T> GetEnumerator()
	{
		IEnumerable<T> source = _genericCollection;
		return (source ?? _list.Cast<T>()).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		IEnumerable source = _genericCollection;
		if (source == null) {
			source = _list;
		}
		return source.GetEnumerator();
	}

	int IList.Add(object value)
	{
		VerifyValueType(value);
		Add((T)value);
		// Assumes the item was appended at the end, which matches List semantics but not every
		// collection.
		return Count - 1;
	}

	bool IList.Contains(object value)
	{
		return IsCompatibleObject(value) && Contains((T)value);
	}

	int IList.IndexOf(object value)
	{
		if (_genericCollection != null) {
			// Index-based IList members throw on the generic path, since ICollection<T> has no
			// positions.
			throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576677));
		}
		if (IsCompatibleObject(value)) {
			return _list.IndexOf((T)value);
		}
		return -1;
	}

	void IList.RemoveAt(int index)
	{
		if (_genericCollection != null) {
			throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576252));
		}
		_list.RemoveAt(index);
	}

	void IList.Insert(int index, object value)
	{
		if (_genericCollection != null) {
			throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576308));
		}
		VerifyValueType(value);
		_list.Insert(index, (T)value);
	}

	bool IList.IsFixedSize {
		get {
			if (_genericCollection != null) {
				// The generic path has no fixed-size notion, so read-only is used in its place.
				return _genericCollection.IsReadOnly;
			}
			return _list.IsFixedSize;
		}
	}

	void IList.Remove(object value)
	{
		if (IsCompatibleObject(value)) {
			Remove((T)value);
		}
	}

	object IList.this[int index] {
		get {
			if (_genericCollection != null) {
				throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576266));
			}
			return _list[index];
		}
		set {
			if (_genericCollection != null) {
				throw new InvalidOperationException(ResourceStringLoader.ResolveString(2017576266));
			}
			VerifyValueType(value);
			_list[index] = (T)value;
		}
	}

	void ICollection.CopyTo(Array array, int arrayIndex)
	{
		// The cast throws InvalidCastException unless the array is a T[].
		CopyTo((T[])array, arrayIndex);
	}

	bool ICollection.IsSynchronized {
		get {
			return false;
		}
	}

	object ICollection.SyncRoot {
		get {
			if (_syncRoot == null) {
				// CompareExchange makes concurrent first callers all see one lock object.
				Interlocked.CompareExchange(ref _syncRoot, new object(), null);
			}
			return _syncRoot;
		}
	}

	private static void VerifyValueType(object value)
	{
		if (!IsCompatibleObject(value)) {
			throw new ArgumentException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017576321), CultureInfo.InvariantCulture, value, typeof(T)), ResourceStringLoader.ResolveString(2017575995));
		}
	}

	private static bool IsCompatibleObject(object value)
	{
		if (!(value is T)) {
			// Null counts as compatible unless T is a non-nullable value type, so it can be stored
			// only where T can hold it.
			if (value != null || ReflectionExtensions.IsStructType(typeof(T)) && !TypeHelper.IsNullableType(typeof(T))) {
				return false;
			}
		}
		return true;
	}

	public object UnderlyingCollection()
	{
		object collection = _genericCollection;
		if (collection == null) {
			collection = _list;
		}
		return collection;
	}
}
#pragma warning restore 1591
