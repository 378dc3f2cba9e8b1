/*
 * Ordered list of TemplateNode items owned by a TemplateReader, with null-rejecting add,
 * insert-at-front and remove-by-node. Lookup compares references, not values. The enumerator walks
 * the live list by position, so changing the collection during enumeration shifts what it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class NodeCollection : IEnumerable {
	private TemplateReader _owner;
	private IList<TemplateNode> _items = new List<TemplateNode>();

	internal NodeCollection(TemplateReader owner) {
		_owner = owner;
	}

	public TemplateReader GetOwner() {
		return _owner;
	}

	public int GetCount() {
		return _items.Count;
	}

	public TemplateNode this[int index] {
		get { return _items[index]; }
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetItemEnumerator();
	}

	public void Add(TemplateNode node) {
		if (node == null) {
			throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017547633));
		}
		_items.Add(node);
	}

	public NodeCollection.ItemEnumerator GetItemEnumerator() {
		return new NodeCollection.ItemEnumerator(_items);
	}

	public void InsertFirst(TemplateNode node) {
		if (node == null) {
			throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017547644));
		}
		_items.Insert(0, node);
	}

	/// <summary>
	/// Throws IndexOutOfRangeException when the node is not in the list, rather than doing nothing.
	/// </summary>
	public void RemoveItem(TemplateNode node) {
		if (node == null) {
			throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017547623));
		}
		int index = IndexOfItem(node);
		if (index == -1) {
			throw new IndexOutOfRangeException();
		}
		RemoveAt(index);
	}

	public void ClearItems() {
		_items.Clear();
	}

	public void RemoveAt(int index) {
		_items.RemoveAt(index);
	}

	internal void ClearInternal() {
		_items.Clear();
	}

	internal int IndexOfItem(TemplateNode node) {
		if (node == null) {
			throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017547602));
		}
		for (int i = 0; i < _items.Count; i++) {
			// Uses reference equality, so an equal but distinct node is not found, and with
			// duplicates the first occurrence wins.
			if (_items[i] == node) {
				return i;
			}
		}
		return -1;
	}

	public sealed class ItemEnumerator : IEnumerator {
		private int _position;
		private IList<TemplateNode> _items;

		internal ItemEnumerator(IList<TemplateNode> items) {
			_items = items;
			_position = -1;
		}

		public TemplateNode GetCurrentItem() {
			return _items[_position];
		}

		object IEnumerator.Current {
			get { return GetCurrentItem(); }
		}

		/// <summary>
		/// Position starts at -1, so the first MoveNext lands on index 0. Reading GetCurrentItem
		/// before that, or after MoveNext returns false, throws from the list indexer.
		/// </summary>
		public bool MoveNext() {
			_position++;
			return _position < _items.Count;
		}

		public void Reset() {
			_position = -1;
		}
	}
}
