using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

/// <summary>
/// Keys come from fie() and are compared ordinally, so "Name" and "name" are separate keys.
/// </summary>
internal sealed class KeyedItemCollection : KeyedCollection<string, KeyedItem>
{
	public KeyedItemCollection(Type type) : base(StringComparer.Ordinal)
	{
		ArgumentGuard.ThrowIfNull(type, "type");
		collectionType = type;
		// Collection<T> stores its items in a List<T>, so the cast succeeds. This gives indexed
		// access in insertion order.
		items = (List<KeyedItem>)Items;
	}


	protected override string GetKeyForItem(KeyedItem item)
	{
		return item.fie();
	}

	/// <summary>
	/// On a key clash, the more derived fig() type wins. A less derived newcomer is ignored, and
	/// any other clash throws JsonSerializationException.
	/// </summary>
	public void AddItem(KeyedItem newItem)
	{
		if (Contains(newItem.fie()))
		{
			// A newcomer whose fiw() is true never displaces an existing item with the same key.
			if (newItem.fiw())
			{
				return;
			}
			KeyedItem item = base[newItem.fie()];
			bool flag = true;
			// An existing item whose fiw() is true is always replaced by the newcomer.
			if (item.fiw())
			{
				Remove(item);
				flag = false;
			}
			else if (newItem.fig() != null && item.fig() != null)
			{
				// The newcomer replaces the existing item when it derives from it or implements
				// the existing interface.
				if (newItem.fig().IsSubclassOf(item.fig()) || (ReflectionExtensions.IsInterfaceType(item.fig()) && ReflectionExtensions.ImplementsInterface(newItem.fig(), item.fig())))
				{
					Remove(item);
					flag = false;
				}
				// The existing item stays and the newcomer is dropped when the existing item is
				// the more derived one.
				if (item.fig().IsSubclassOf(newItem.fig()) || (ReflectionExtensions.IsInterfaceType(newItem.fig()) && ReflectionExtensions.ImplementsInterface(item.fig(), newItem.fig())))
				{
					return;
				}
				if (ReflectionExtensions.ImplementsInterface(collectionType, item.fig()) && ReflectionExtensions.ImplementsInterface(collectionType, newItem.fig()))
				{
					return;
				}
			}
			if (flag)
			{
				throw new JsonSerializationException(TextHelpers.FormatWith("Duplicate {1} '{0}' found.", CultureInfo.InvariantCulture, newItem.fie(), collectionType));
			}
		}
		Add(newItem);
	}

	/// <summary>
	/// An exact ordinal match is preferred. Only when none exists does the first case-insensitive
	/// match, in insertion order, win.
	/// </summary>
	public KeyedItem Find(string type)
	{
		KeyedItem item = FindByName(type, StringComparison.Ordinal);
		if (item == null)
		{
			item = FindByName(type, StringComparison.OrdinalIgnoreCase);
		}
		return item;
	}

	private bool TryGetItem(string key, out KeyedItem item)
	{
		// KeyedCollection builds its lookup dictionary on the first add, so a null Dictionary
		// means the collection is empty.
		if (Dictionary == null)
		{
			item = null;
			return false;
		}
		return Dictionary.TryGetValue(key, out item);
	}

	public KeyedItem FindByName(string type, StringComparison comparisonType)
	{
		if (comparisonType == StringComparison.Ordinal)
		{
			KeyedItem result;
			if (TryGetItem(type, out result))
			{
				return result;
			}
			return null;
		}
		// The case-insensitive search is a linear scan, O(n) per lookup.
		for (int i = 0; i < items.Count; i++)
		{
			KeyedItem item = items[i];
			if (string.Equals(type, item.fie(), comparisonType))
			{
				return item;
			}
		}
		return null;
	}

	private readonly Type collectionType;

	private readonly List<KeyedItem> items;
}
