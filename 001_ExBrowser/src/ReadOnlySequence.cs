using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal readonly struct ReadOnlySequence<T> : ISequence<T>, IEnumerable<T>, IEnumerable, IEquatable<ReadOnlySequence<T>> where T : SchemaValue
{
	private readonly IEnumerable<T> _source;

	public ReadOnlySequence(IEnumerable<T> source)
	{
		ArgumentGuard.ThrowIfNull(source, ResourceStringLoader.ResolveString(2017529850));
		_source = source;
	}

	public static readonly ReadOnlySequence<T> Empty = new ReadOnlySequence<T>(Enumerable.Empty<T>());

	public IEnumerator<T> GetEnumerator()
	{
		// Empty always wraps a non-null source, so falling back to it cannot recurse. This
		// fallback lets a default-constructed sequence, whose _source is null, enumerate as empty.
		return (_source ?? Empty).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public ISequence<SchemaValue> this[object key] {
		get {
			if (_source == null) {
				return ReadOnlySequence<SchemaValue>.Empty;
			}
			return new ReadOnlySequence<SchemaValue>(SequenceUtils.Values<T, SchemaValue>(_source, key));
		}
	}

	public bool Equals(ReadOnlySequence<T> other)
	{
		// Equality compares the wrapped sources, not their contents. Two sequences over different
		// collections holding the same items are unequal.
		return object.Equals(_source, other._source);
	}

	public override bool Equals(object obj)
	{
		if (obj is ReadOnlySequence<T>) {
			return Equals((ReadOnlySequence<T>)obj);
		}
		return false;
	}

	public override int GetHashCode()
	{
		// Returns 0 for a null source so the hash agrees with Equals for default instances.
		if (_source == null) {
			return 0;
		}
		return _source.GetHashCode();
	}
}
