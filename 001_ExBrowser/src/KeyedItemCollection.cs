using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

/// <summary>
/// Keys come from GetName() and are compared ordinally, so "Name" and "name" are separate keys.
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
		return item.GetName();
	}

	/// <summary>
	/// On a key clash, the more derived GetDeclaringType() type wins. A less derived newcomer is ignored, and
	/// any other clash throws JsonSerializationException.
	/// </summary>
	public void AddItem(KeyedItem newItem)
	{
		if (Contains(newItem.GetName()))
		{
			// A newcomer whose IsIgnored() is true never displaces an existing item with the same key.
			if (newItem.IsIgnored())
			{
				return;
			}
			KeyedItem item = base[newItem.GetName()];
			bool flag = true;
			// An existing item whose IsIgnored() is true is always replaced by the newcomer.
			if (item.IsIgnored())
			{
				Remove(item);
				flag = false;
			}
			else if (newItem.GetDeclaringType() != null && item.GetDeclaringType() != null)
			{
				// The newcomer replaces the existing item when it derives from it or implements
				// the existing interface.
				if (newItem.GetDeclaringType().IsSubclassOf(item.GetDeclaringType()) || (ReflectionExtensions.IsInterfaceType(item.GetDeclaringType()) && ReflectionExtensions.ImplementsInterface(newItem.GetDeclaringType(), item.GetDeclaringType())))
				{
					Remove(item);
					flag = false;
				}
				// The existing item stays and the newcomer is dropped when the existing item is
				// the more derived one.
				if (item.GetDeclaringType().IsSubclassOf(newItem.GetDeclaringType()) || (ReflectionExtensions.IsInterfaceType(newItem.GetDeclaringType()) && ReflectionExtensions.ImplementsInterface(item.GetDeclaringType(), newItem.GetDeclaringType())))
				{
					return;
				}
				if (ReflectionExtensions.ImplementsInterface(collectionType, item.GetDeclaringType()) && ReflectionExtensions.ImplementsInterface(collectionType, newItem.GetDeclaringType()))
				{
					return;
				}
			}
			if (flag)
			{
				throw new JsonSerializationException(TextHelpers.FormatWith("Duplicate {1} '{0}' found.", CultureInfo.InvariantCulture, newItem.GetName(), collectionType));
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
			if (string.Equals(type, item.GetName(), comparisonType))
			{
				return item;
			}
		}
		return null;
	}

	private readonly Type collectionType;

	private readonly List<KeyedItem> items;
}
