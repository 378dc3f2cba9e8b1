/*
 * Adapts a tree of SchemaValue nodes to Newtonsoft's JsonReader token stream, walking it depth
 * first without a stack. _current is the node just emitted, and _parent marks the container most
 * recently entered or closed. Read starts at the root, descends into a container it has not yet
 * entered, otherwise moves to the next sibling, and emits an end token when a container's children
 * run out. Line info comes from the current node, and Path prefixes the base path with the root's
 * own path.
 */
using System;
using Newtonsoft.Json;

internal sealed class TokenNodeReader : JsonReader, SourceContext {
	private readonly SchemaValue _root;
	private string _initialPath;
	private SchemaValue _parent;
	private SchemaValue _current;

	public TokenNodeReader(SchemaValue root) {
		ArgumentGuard.ThrowIfNull(root, ResourceStringLoader.ResolveString(2017527717));
		_root = root;
	}

	internal TokenNodeReader(SchemaValue root, string initialPath) : this(root) {
		_initialPath = initialPath;
	}

	public SchemaValue GetCurrent() {
		return _current;
	}

	public override bool Read() {
		// Before the first Read the state is Start; once _current is null the walk has ended, and
		// every later call returns false.
		if (CurrentState != State.Start) {
			if (_current == null) {
				return false;
			}
			ItemGroup container = _current as ItemGroup;
			// If _parent equals this container, its end token was just emitted, so the walk must
			// step past it rather than descend again.
			if (container != null && _parent != container) {
				return ReadInto(container);
			}
			return ReadOver(_current);
		}
		_current = _root;
		SetTokenFromNode(_current);
		return true;
	}

	private bool ReadOver(SchemaValue node) {
		if (node == _root) {
			return ReadToEnd();
		}
		SchemaValue next = node.Next;
		// The sibling chain ends on null, on a self-link or at the parent's Last node, so a
		// circular child list stops after the last child.
		if (next == null || next == node || node == node.Parent.Last) {
			if (node.Parent == null) {
				return ReadToEnd();
			}
			return SetEnd(node.Parent);
		}
		_current = next;
		SetTokenFromNode(_current);
		return true;
	}

	private bool ReadToEnd() {
		_current = null;
		SetToken(JsonToken.None);
		return false;
	}

	private JsonToken? GetEndToken(ItemGroup container) {
		switch (container.Type) {
			case NodeType.Object:
				return JsonToken.EndObject;
			case NodeType.Array:
				return JsonToken.EndArray;
			case NodeType.Constructor:
				return JsonToken.EndConstructor;
			case NodeType.Property:
				// A property has no end token, so SetEnd moves straight on to the property's next
				// sibling.
				return null;
			default:
				throw ArgumentHelper.CreateArgumentOutOfRangeException(ResourceStringLoader.ResolveString(2017550948), container.Type, ResourceStringLoader.ResolveString(2017531719));
		}
	}

	private bool ReadInto(ItemGroup container) {
		SchemaValue first = container.First;
		// An empty container yields its end token right after its start token, so [] reads as
		// StartArray, then EndArray.
		if (first == null) {
			return SetEnd(container);
		}
		SetTokenFromNode(first);
		_current = first;
		_parent = container;
		return true;
	}

	private bool SetEnd(ItemGroup container) {
		JsonToken? endToken = GetEndToken(container);
		if (endToken.HasValue) {
			SetToken(endToken.GetValueOrDefault());
			_current = container;
			_parent = container;
			return true;
		}
		return ReadOver(container);
	}

	private void SetTokenFromNode(SchemaValue node) {
		switch (node.Type) {
			case NodeType.Object:
				SetToken(JsonToken.StartObject);
				return;
			case NodeType.Array:
				SetToken(JsonToken.StartArray);
				return;
			case NodeType.Constructor:
				SetToken(JsonToken.StartConstructor, ((JsonConstructorNode)node).Name);
				return;
			case NodeType.Property:
				SetToken(JsonToken.PropertyName, ((JsonPropertyNode)node).Name);
				return;
			case NodeType.Comment:
				SetToken(JsonToken.Comment, ((JsonValueNode)node).Value);
				return;
			case NodeType.Integer:
				SetToken(JsonToken.Integer, ((JsonValueNode)node).Value);
				return;
			case NodeType.Float:
				SetToken(JsonToken.Float, ((JsonValueNode)node).Value);
				return;
			case NodeType.String:
				SetToken(JsonToken.String, ((JsonValueNode)node).Value);
				return;
			case NodeType.Boolean:
				SetToken(JsonToken.Boolean, ((JsonValueNode)node).Value);
				return;
			case NodeType.Null:
				SetToken(JsonToken.Null, ((JsonValueNode)node).Value);
				return;
			case NodeType.Undefined:
				SetToken(JsonToken.Undefined, ((JsonValueNode)node).Value);
				return;
			case NodeType.Date:
				SetToken(JsonToken.Date, ((JsonValueNode)node).Value);
				return;
			case NodeType.Raw:
				SetToken(JsonToken.Raw, ((JsonValueNode)node).Value);
				return;
			case NodeType.Bytes:
				SetToken(JsonToken.Bytes, ((JsonValueNode)node).Value);
				return;
			// Guid and TimeSpan values are emitted as String tokens via ToString, while a Uri uses
			// OriginalString so its text stays as given.
			case NodeType.Guid:
				SetToken(JsonToken.String, SafeToString(((JsonValueNode)node).Value));
				return;
			case NodeType.Uri: {
				object value = ((JsonValueNode)node).Value;
				Uri uri = value as Uri;
				SetToken(JsonToken.String, uri != null ? uri.OriginalString : SafeToString(value));
				return;
			}
			case NodeType.TimeSpan:
				SetToken(JsonToken.String, SafeToString(((JsonValueNode)node).Value));
				return;
			default:
				throw ArgumentHelper.CreateArgumentOutOfRangeException(ResourceStringLoader.ResolveString(2017550948), node.Type, ResourceStringLoader.ResolveString(2017531817));
		}
	}

	private string SafeToString(object value) {
		if (value == null) {
			return null;
		}
		return value.ToString();
	}

	/// <summary>
	/// Line info is unavailable before the first Read and after the end, when _current is null;
	/// positions then read as 0.
	/// </summary>
	bool SourceContext.HasLineInfo() {
		if (CurrentState == State.Start) {
			return false;
		}
		SourceContext lineInfo = _current;
		return lineInfo != null && lineInfo.HasLineInfo();
	}

	int SourceContext.GetLineNumber() {
		if (CurrentState == State.Start) {
			return 0;
		}
		SourceContext lineInfo = _current;
		if (lineInfo != null) {
			return lineInfo.GetLineNumber();
		}
		return 0;
	}

	int SourceContext.GetLinePosition() {
		if (CurrentState == State.Start) {
			return 0;
		}
		SourceContext lineInfo = _current;
		if (lineInfo != null) {
			return lineInfo.GetLinePosition();
		}
		return 0;
	}

	public override string Path {
		get {
			string path = base.Path;
			// The root's path is fetched lazily on first use when no initial path was passed in.
			if (_initialPath == null) {
				_initialPath = _root.Path;
			}
			if (!string.IsNullOrEmpty(_initialPath)) {
				if (string.IsNullOrEmpty(path)) {
					return _initialPath;
				}
				// An index segment joins directly and any other segment takes the separator. With
				// initial path a.b, base path [0] gives a.b[0], and base path c gives a.b, then
				// the separator, then c.
				if (TextHelpers.StartsWithChar(path, '[')) {
					path = _initialPath + path;
				} else {
					path = _initialPath + ResourceStringLoader.ResolveString(2017478480) + path;
				}
			}
			return path;
		}
	}
}
