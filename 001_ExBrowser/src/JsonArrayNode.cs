using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

/// <summary>
/// Represents a JSON array.
/// </summary>
internal sealed class JsonArrayNode : SchemaContainer, IList<SchemaValue>, ICollection<SchemaValue>, IEnumerable<SchemaValue>, IEnumerable
{
	/// <summary>
	/// Returned by GetItemList, so the base container's item operations act on this list.
	/// </summary>
	private readonly List<SchemaValue> items = new List<SchemaValue>();

	/// <summary>
	/// Gets the node type for this value.
	/// </summary>
	/// <value>The type.</value>
	public override ValueKind Type
	{
		get
		{
			return ValueKind.Array;
		}
	}

	/// <summary>
	/// Gets an element by its key, which must be an index.
	/// </summary>
	public override SchemaValue this[object key]
	{
		get
		{
			ArgumentGuard.ThrowIfNull(key, ResourceStringLoader.ResolveString(2017477126));
			// Only boxed int keys are accepted. A long or string key throws even if it holds a
			// valid index.
			if (!(key is int))
			{
				throw new ArgumentException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017527240), CultureInfo.InvariantCulture, ValueFormatter.FormatValue(key)));
			}
			return this.GetItem((int)key);
		}
		set
		{
			ArgumentGuard.ThrowIfNull(key, ResourceStringLoader.ResolveString(2017477126));
			if (!(key is int))
			{
				throw new ArgumentException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017526910), CultureInfo.InvariantCulture, ValueFormatter.FormatValue(key)));
			}
			this.SetItem((int)key, value);
		}
	}

	/// <summary>
	/// Gets an element at the specified index.
	/// </summary>
	/// <value>The element at the specified index.</value>
	public SchemaValue this[int index]
	{
		get
		{
			return this.GetItem(index);
		}
		set
		{
			this.SetItem(index, value);
		}
	}

	/// <summary>
	/// Matches by reference, so a structurally equal but distinct value gives -1.
	/// </summary>
	internal override int IndexOfItem(SchemaValue item)
	{
		return ListHelper.IndexOfReference<SchemaValue>(this.items, item);
	}

	internal override void PopulateFrom(object content, MergeSettings settings)
	{
		// Content that is neither multi-content nor another JsonArrayNode is ignored without
		// error.
		IEnumerable enumerable = (this.IsMultiContent(content) || content is JsonArrayNode) ? (IEnumerable)content : null;
		if (enumerable == null)
		{
			return;
		}
		SchemaContainer.MergeEnumerableContent(this, enumerable, settings);
	}

	/// <summary>
	/// Determines the index of a specific item in a <see cref="JsonArrayNode"/>.
	/// </summary>
	/// <param name="item">The object to locate in a <see cref="JsonArrayNode"/>.</param>
	/// <returns>The index of <paramref name="item"/> if found in the list; otherwise, -1.</returns>
	public int IndexOf(SchemaValue item)
	{
		return this.IndexOfItem(item);
	}

	/// <summary>
	/// Inserts an item to a <see cref="JsonArrayNode"/> at the specified index.
	/// </summary>
	/// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
	/// <param name="item">The object to insert into a <see cref="JsonArrayNode"/>.</param>
	public void Insert(int index, SchemaValue item)
	{
		this.InsertItem(index, item, false);
	}

	/// <summary>
	/// Removes the <see cref="JsonArrayNode"/> item at the specified index.
	/// </summary>
	/// <param name="index">The zero-based index of the item to remove.</param>
	public void RemoveAt(int index)
	{
		this.RemoveItemAt(index);
	}

	/// <summary>
	/// Returns an enumerator that iterates through the collection.
	/// </summary>
	/// <returns>
	/// A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.
	/// </returns>
	public IEnumerator<SchemaValue> GetEnumerator()
	{
		// Enumerates through Children() rather than the raw list.
		return this.Children().GetEnumerator();
	}

	/// <summary>
	/// Adds an item to a <see cref="JsonArrayNode"/>.
	/// </summary>
	/// <param name="item">The object to add to a <see cref="JsonArrayNode"/>.</param>
	public void Add(SchemaValue item)
	{
		this.AddContent(item);
	}

	/// <summary>
	/// Removes all items from a <see cref="JsonArrayNode"/>.
	/// </summary>
	public void Clear()
	{
		this.ClearItems();
	}

	/// <summary>
	/// Determines whether a <see cref="JsonArrayNode"/> contains a specific value.
	/// </summary>
	/// <param name="item">The object to locate in a <see cref="JsonArrayNode"/>.</param>
	/// <returns>
	/// 	<c>true</c> if item is found in the list; otherwise, <c>false</c>.
	/// </returns>
	public bool Contains(SchemaValue item)
	{
		return this.ContainsItem(item);
	}

	/// <summary>
	/// Copies to.
	/// </summary>
	/// <param name="array">The array.</param>
	/// <param name="arrayIndex">Index of the array.</param>
	public void CopyTo(SchemaValue[] array, int arrayIndex)
	{
		this.CopyItemsTo(array, arrayIndex);
	}

	/// <summary>
	/// Gets a value indicating whether this instance is read only.
	/// </summary>
	/// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
	public bool IsReadOnly
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Removes the first occurrence of a specific object from a <see cref="JsonArrayNode"/>.
	/// </summary>
	/// <param name="item">The object to remove from a <see cref="JsonArrayNode"/>.</param>
	/// <returns>
	/// true if item was successfully removed from a <see cref="JsonArrayNode"/>; otherwise, false.
	/// </returns>
	public bool Remove(SchemaValue item)
	{
		return this.RemoveItem(item);
	}

	internal override int ComputeHashCode()
	{
		return this.ContentsHashCode();
	}

	/// <summary>
	/// Writes this array to a writer.
	/// </summary>
	public override void WriteTo(JsonWriter writer, params JsonConverterBase[] converters)
	{
		writer.WriteStartArray();
		// Children are written in list order between the start and end array tokens.
		for (int i = 0; i < this.items.Count; i++)
		{
			this.items[i].WriteTo(writer, converters);
		}
		writer.WriteEndArray();
	}

	/// <summary>
	/// Asynchronously writes this array to a writer.
	/// </summary>
	public override async Task WriteItemsAsync(JsonWriter writer, CancellationToken cancellationToken, params JsonConverterBase[] converters)
	{
		await writer.WriteStartArrayAsync(cancellationToken).ConfigureAwait(false);
		for (int i = 0; i < this.items.Count; i++)
		{
			await this.items[i].WriteItemsAsync(writer, cancellationToken, converters).ConfigureAwait(false);
		}
		await writer.WriteEndArrayAsync(cancellationToken).ConfigureAwait(false);
	}

	/// <summary>
	/// Asynchronously loads a <see cref="JsonArrayNode"/> from a reader.
	/// </summary>
	public static Task<JsonArrayNode> ReadAsync(JsonReader reader, CancellationToken cancellationToken)
	{
		return JsonArrayNode.ReadAsync(reader, null, cancellationToken);
	}

	/// <summary>
	/// Asynchronously loads a <see cref="JsonArrayNode"/> from a reader using the given settings.
	/// </summary>
	public static async Task<JsonArrayNode> ReadAsync(JsonReader reader, LoadSettings settings, CancellationToken cancellationToken)
	{
		// A reader that has not started is advanced once. If nothing can be read, loading fails
		// before any node is created.
		if (reader.TokenType == JsonToken.None && !(await reader.ReadAsync(cancellationToken).ConfigureAwait(false)))
		{
			throw ReaderException.Create(reader, ResourceStringLoader.ResolveString(2017527049));
		}
		// Moves to the first content token, then requires StartArray. Any other token type is
		// reported in the error.
		await reader.MoveToContentAsync(cancellationToken).ConfigureAwait(false);
		if (reader.TokenType != JsonToken.StartArray)
		{
			throw ReaderException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017527125), CultureInfo.InvariantCulture, reader.TokenType));
		}
		JsonArrayNode result = new JsonArrayNode();
		// Line info is taken from the reader's position at the opening token, before any children
		// are read.
		result.SetLineInfo(reader as ILineInfo, settings);
		await result.ReadTokenFromAsync(reader, settings, cancellationToken).ConfigureAwait(false);
		return result;
	}

	/// <summary>
	/// Loads a <see cref="JsonArrayNode"/> from a reader.
	/// </summary>
	public static JsonArrayNode Load(JsonReader reader)
	{
		return JsonArrayNode.Load(reader, null);
	}

	/// <summary>
	/// Loads a <see cref="JsonArrayNode"/> from a reader using the given settings.
	/// </summary>
	public static JsonArrayNode Load(JsonReader reader, LoadSettings settings)
	{
		// Same start-up rule as ReadAsync: an unstarted reader gets one Read, and empty input
		// fails.
		if (reader.TokenType == JsonToken.None && !reader.Read())
		{
			throw ReaderException.Create(reader, ResourceStringLoader.ResolveString(2017527049));
		}
		reader.MoveToContent();
		if (reader.TokenType != JsonToken.StartArray)
		{
			throw ReaderException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017527125), CultureInfo.InvariantCulture, reader.TokenType));
		}
		JsonArrayNode result = new JsonArrayNode();
		result.SetLineInfo(reader as ILineInfo, settings);
		result.ReadTokenFrom(reader, settings);
		return result;
	}

	/// <summary>
	/// Load a <see cref="JsonArrayNode"/> from a string that contains JSON.
	/// </summary>
	/// <param name="json">A <see cref="T:System.String"/> that contains JSON.</param>
	/// <returns>A <see cref="JsonArrayNode"/> populated from the string that contains JSON.</returns>
	public static JsonArrayNode Parse(string json)
	{
		return JsonArrayNode.Parse(json, null);
	}

	/// <summary>
	/// Load a <see cref="JsonArrayNode"/> from a string that contains JSON.
	/// </summary>
	/// <param name="json">A <see cref="T:System.String"/> that contains JSON.</param>
	/// <param name="settings">The settings used to load the JSON.</param>
	/// <returns>A <see cref="JsonArrayNode"/> populated from the string that contains JSON.</returns>
	public static JsonArrayNode Parse(string json, LoadSettings settings)
	{
		JsonReader jsonReader = new JsonTextReader(new StringReader(json));
		JsonArrayNode result;
		// The finally block disposes the reader even when Load throws.
		try
		{
			JsonArrayNode jarray = JsonArrayNode.Load(jsonReader, settings);
			// Drains the remaining tokens, so content after the closing bracket is still read
			// before returning.
			while (jsonReader.Read())
			{
			}
			result = jarray;
		}
		finally
		{
			((IDisposable)jsonReader).Dispose();
		}
		return result;
	}

	/// <summary>
	/// Creates a <see cref="JsonArrayNode"/> from an object.
	/// </summary>
	/// <param name="o">The object that will be used to create <see cref="JsonArrayNode"/>.</param>
	/// <returns>A <see cref="JsonArrayNode"/> with the values of the specified object</returns>
	public static JsonArrayNode FromObject(object o)
	{
		return JsonArrayNode.FromObject(o, SerializerOptions.CreateDefault());
	}

	/// <summary>
	/// Creates a <see cref="JsonArrayNode"/> from an object using the specified serializer options.
	/// </summary>
	/// <param name="o">The object that will be used to create <see cref="JsonArrayNode"/>.</param>
	/// <param name="jsonSerializer">The options that will be used to read the object.</param>
	/// <returns>A <see cref="JsonArrayNode"/> with the values of the specified object</returns>
	public static JsonArrayNode FromObject(object o, SerializerOptions jsonSerializer)
	{
		// The object is converted first and only then checked. Input that does not become an array
		// is fully converted before the ArgumentException.
		SchemaValue token = SchemaValue.FromObjectInternal(o, jsonSerializer);
		if (token.Type != ValueKind.Array)
		{
			throw new ArgumentException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017527182), CultureInfo.InvariantCulture, token.Type));
		}
		return (JsonArrayNode)token;
	}

	/// <summary>
	/// Returns false for null and for any node that is not a JsonArrayNode, whatever its contents.
	/// </summary>
	internal override bool DeepEquals(SchemaValue other)
	{
		JsonArrayNode jarray = other as JsonArrayNode;
		return jarray != null && this.ContentsEqual(jarray);
	}

	internal override SchemaValue DeepClone()
	{
		// Deep copy goes through the copy constructor, which passes the source to the base class.
		return new JsonArrayNode(this);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="JsonArrayNode"/> class.
	/// </summary>
	public JsonArrayNode()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="JsonArrayNode"/> class from another <see cref="JsonArrayNode"/> object.
	/// </summary>
	/// <param name="other">A <see cref="JsonArrayNode"/> object to copy from.</param>
	public JsonArrayNode(JsonArrayNode other) : base(other)
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="JsonArrayNode"/> class with the specified content.
	/// </summary>
	/// <param name="content">The contents of the array.</param>
	public JsonArrayNode(params object[] content) : this((object)content)
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="JsonArrayNode"/> class with the specified content.
	/// </summary>
	/// <param name="content">The contents of the array.</param>
	public JsonArrayNode(object content)
	{
		// Hands the whole object to AddContent. The params overload forwards its array as a single
		// object, so the base container decides how to expand it.
		this.AddContent(content);
	}

	protected override IList<SchemaValue> GetItemList()
	{
		return this.items;
	}
}
