/*
 * Rebuilds BSON bytes into BsonNode trees. Bytes passed to WriteBytes go to a BsonReader, which
 * calls back BeginElement, the Write* value methods and CloseContainer for each element. Every
 * element is pushed on a stack when it begins and popped when it closes, so value callbacks land
 * on the innermost open node. A null element name marks a top-level document. When that document
 * closes, its finished tree is queued, and callers drain the queue with HasElements and
 * TakeElement in completion order.
 */
using System;
using System.Collections.Generic;

namespace ApiScript.Translation {
internal sealed class BsonTreeWriter : IBsonReaderHandler {
	private BsonReader reader;
	/// <summary>
	/// IsEmpty reports an id of 0 as empty.
	/// </summary>
	private long id;
	private ElementStack stack = null;
	private ChunkList<BsonNode> elements = new ChunkList<BsonNode>();
	public BsonTreeWriter(long id) {
		this.reader = new BsonReader((IBsonReaderHandler)this);
		stack = new ElementStack();
		this.id = id;
	}
	public bool IsEmpty() {
		bool result = id == 0L;
		return result;
	}
	public long GetId() {
		long result = id;
		return result;
	}
	public bool HasElements() {
		bool result = elements.Size() > 0;
		return result;
	}
	/// <summary>
	/// Removes and returns the oldest queued document; callers check HasElements first.
	/// </summary>
	public BsonNode TakeElement() {
		BsonNode first = elements.Get(0);
		elements.RemoveAt(0);
		BsonNode result = first;
		return result;
	}
	public void WriteBytes(byte[] buffer, int offset, int count) {
		this.reader.Read(buffer, offset, count);
	}
	public void WriteString(string value) {
		BsonNode node = stack.Peek();
		node.Value = value;
		// Only binary values (type 5) have a subtype worth recording on the node.
		bool skip = !(this.reader.GetElementType() == 5);
		if (!skip) {
			node.Subtype = this.reader.GetSubtype();
		}
	}
	public void CloseContainer(string name) {
		BsonNode node = stack.Pop();
		// Nested elements were already linked into their parent by BeginElement, so only the root
		// is queued.
		bool skip = !(null == name);
		if (!skip) {
			elements.Add(node);
		}
	}
	public void WriteReserved(int type, string name) {
	}
	public void BeginElement(string name, int type) {
		BsonNode node = new BsonNode();
		node.Name = name;
		node.Type = type;
		BsonNode parent;
		// A root has no parent to attach to, so it is only pushed.
		bool skip = name == null;
		if (!skip) {
			parent = stack.Peek();
			parent.AddChild(node);
			node.Parent = parent;
		}
		stack.Push(node);
	}
	public void WriteInt64(long value) {
		BsonNode node = stack.Peek();
		node.Value = value;
	}
	public void WriteInt32(int value) {
		BsonNode node = stack.Peek();
		node.Value = value;
	}
	public void WriteDecimal(System.Nullable<decimal> value) {
		BsonNode node = stack.Peek();
		bool skip = !value.HasValue;
		if (!skip) {
			node.Value = value;
		}
	}
	public void WriteDouble(System.Nullable<double> value) {
		BsonNode node = stack.Peek();
		bool skip = !value.HasValue;
		if (!skip) {
			node.Value = value;
		}
	}
	public void WriteBoolean(bool value) {
		BsonNode node = stack.Peek();
		node.Value = value;
	}
	private sealed class ElementStack {
		private System.Collections.Generic.LinkedList<BsonNode> items;
		public ElementStack() {
			items = new System.Collections.Generic.LinkedList<BsonNode>();
		}
		public BsonNode Peek() {
			BsonNode result = items.Last.Value;
			return result;
		}
		public BsonNode Pop() {
			BsonNode last = items.Last.Value;
			items.RemoveLast();
			BsonNode result = last;
			return result;
		}
		public void Push(BsonNode node) {
			items.AddLast(node);
		}
	}
}
}
