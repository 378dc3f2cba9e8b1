/// <summary>
/// Abstract node whose parent link and index are only stored and returned here; subclasses produce
/// a BsonType through BuildNode.
/// </summary>
internal abstract class NodeBase {
	private NodeBase _parent;
	private int _index;

	public abstract BsonType BuildNode();

	protected NodeBase() {
	}

	public NodeBase GetParent() {
		return _parent;
	}

	public void SetParent(NodeBase parent) {
		_parent = parent;
	}

	public int GetIndex() {
		return _index;
	}

	public void SetIndex(int index) {
		_index = index;
	}
}
