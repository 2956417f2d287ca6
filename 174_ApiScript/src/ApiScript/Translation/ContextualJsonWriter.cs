/*
 * Turns streamed BSON documents into rows whose columns follow a FieldPathNode tree. BsonReader
 * callbacks move currentNode down by element name and back up on close, and each leaf field's
 * value lands in row at that node's index. A leaf whose value is itself a document or array is not
 * walked; its contents are rendered as JSON text into nestedJson and stored as one string. A null
 * element name marks a top-level document: BeginElement starts a fresh row, and its CloseContainer
 * hands the row to the sink.
 */
using System;

namespace ApiScript.Translation {
internal sealed class ContextualJsonWriter : ValueWriterBase, IBsonReaderHandler {
	/// <summary>
	/// Sized by the field count of the document built from rootNode; fields absent from a document
	/// stay null.
	/// </summary>
	private object[] row;
	/// <summary>
	/// Last scalar seen; CloseContainer copies it into row when a leaf element ends.
	/// </summary>
	private object currentValue;
	private FieldPathNode currentNode;
	private readonly DocumentBuilder document;
	private readonly FieldContextStack fieldStack;
	private readonly BsonReader reader;
	private readonly FieldPathNode rootNode;
	private readonly ExtendedJsonFormatter formatter;
	private readonly PathBuilder nestedJson = new PathBuilder();
	/// <summary>
	/// True while a leaf's document or array value is being rendered as JSON text.
	/// </summary>
	private bool inNestedValue = false;
	public ContextualJsonWriter(ConnectionSettings settings, IMessageBuffer output, FieldPathNode root, ByteKeyedCache cache) : base(settings, output) {
		fieldStack = new FieldContextStack();
		document = root.ToDocument();
		this.reader = new BsonReader((IBsonReaderHandler)this, cache);
		rootNode = root;
		formatter = new ExtendedJsonFormatter(options.StrictMode, options.SerializeDateTimeAsUnixTs, options.DocumentMapper);
	}
	public override void WriteBuffer(byte[] buffer, int offset, int count) {
		this.reader.Read(buffer, offset, count);
	}
	public void WriteReserved(int type, string name) {
	}
	public void WriteString(string value) {
		this.currentValue = value;
		// Type 7 values become a function-call string when ObjectIdFormat is Function; the nested
		// JSON path still gets the raw value.
		bool skip = this.reader.GetElementType() != 7 || !(options.ObjectIdFormat == JsonMode.Function);
		if (!skip) {
			this.currentValue = ExtendedJsonFormatter.FormatFunctionCall(ExtendedJsonFormatter.ObjectIdTypeName, value, true);
		}
		skip = !inNestedValue;
		if (!skip) {
			formatter.WriteValue(nestedJson, this.reader.GetElementType(), this.reader.GetSubtype(), (object)value, true);
		}
	}
	public void CloseContainer(string name) {
		int type;
		bool skip = !inNestedValue;
		if (!skip) {
			skip = !(this.reader.GetElementType() == 3);
			if (!skip) {
				nestedJson.Append("}");
			} else {
				skip = !(this.reader.GetElementType() == 4);
				if (!skip) {
					nestedJson.Append("]");
				}
			}
		}
		// Every element, scalar or container, ends here, so this is where a leaf's value is
		// committed to its column.
		skip = this.currentNode == null || !this.currentNode.isLeaf;
		if (!skip) {
			// Closing a container while capturing commits the built JSON text and clears the
			// capture buffer; otherwise the last scalar is used.
			skip = !inNestedValue || this.reader.GetElementType() != 3 && !(this.reader.GetElementType() == 4);
			if (!skip) {
				row[this.currentNode.index] = nestedJson.ToString();
				inNestedValue = false;
				nestedJson.SetLength(0);
			} else {
				row[this.currentNode.index] = this.currentValue;
			}
		}
		skip = name == null;
		if (!skip) {
			type = this.reader.GetElementType();
			// Containers pair with the StoreField call made when they began; scalars only step up
			// to the parent node.
			skip = type != 3 && !(type == 4);
			if (!skip) {
				this.currentNode = fieldStack.ReleaseField();
				skip = this.currentNode == null;
				if (!skip) {
					this.currentNode = this.currentNode.parent;
				}
			} else {
				skip = this.currentNode == null;
				if (!skip) {
					this.currentNode = this.currentNode.parent;
				}
			}
			// If stepping up leaves no node, one is taken back from fieldStack.
			skip = !(this.currentNode == null);
			if (!skip) {
				this.currentNode = fieldStack.AcquireField();
			}
		} else {
			skip = sink == null;
			if (!skip) {
				sink.AddRow(row);
			}
		}
	}
	public void BeginElement(string name, int type) {
		bool skip = !(name == null);
		if (!skip) {
			row = new object[document.FieldCount()];
			this.currentNode = rootNode;
			fieldStack.StoreField(this.currentNode);
		} else {
			skip = this.currentNode == null;
			if (!skip) {
				// Moves down to the field matching this element's name; CloseContainer moves back
				// up to the parent.
				this.currentNode = this.currentNode.FindChild(name);
			}
			skip = type != 3 && !(type == 4);
			if (!skip) {
				fieldStack.StoreField(this.currentNode);
				// A container at a leaf opens the capture. Its own name is not written, only its
				// braces or brackets and its contents.
				skip = this.currentNode == null || !this.currentNode.isLeaf;
				if (!skip) {
					inNestedValue = true;
					skip = !(type == 3);
					if (!skip) {
						nestedJson.Append("{");
					} else {
						nestedJson.Append("[");
					}
					return;
				}
			}
			skip = !inNestedValue;
			if (!skip) {
				// Inside a capture, the separator is skipped when the reader flags the element,
				// and member names are written only when the reader reports a document.
				skip = this.reader.IsFlagged();
				if (!skip) {
					nestedJson.Append(", ");
				}
				skip = !this.reader.IsDocument();
				if (!skip) {
					nestedJson.Append("\"").Append(name).Append("\"").Append(": ");
				}
				skip = !(type == 3);
				if (!skip) {
					nestedJson.Append("{");
				} else {
					skip = !(type == 4);
					if (!skip) {
						nestedJson.Append("[");
					}
				}
			}
		}
	}
	public void WriteInt64(long value) {
		this.currentValue = value;
		bool skip = !inNestedValue;
		if (!skip) {
			formatter.WriteValue(nestedJson, this.reader.GetElementType(), this.reader.GetSubtype(), this.currentValue, true);
		}
	}
	public void WriteInt32(int value) {
		this.currentValue = value;
		bool skip = !inNestedValue;
		if (!skip) {
			formatter.WriteValue(nestedJson, this.reader.GetElementType(), this.reader.GetSubtype(), this.currentValue, true);
		}
	}
	public void WriteDecimal(System.Nullable<decimal> value) {
		this.currentValue = value;
		bool skip = !inNestedValue;
		if (!skip) {
			formatter.WriteValue(nestedJson, this.reader.GetElementType(), this.reader.GetSubtype(), this.currentValue, true);
		}
	}
	public void WriteDouble(System.Nullable<double> value) {
		this.currentValue = value;
		bool skip = !inNestedValue;
		if (!skip) {
			formatter.WriteValue(nestedJson, this.reader.GetElementType(), this.reader.GetSubtype(), this.currentValue, true);
		}
	}
	public void WriteBoolean(bool value) {
		this.currentValue = value;
		bool skip = !inNestedValue;
		if (!skip) {
			formatter.WriteValue(nestedJson, this.reader.GetElementType(), this.reader.GetSubtype(), this.currentValue, true);
		}
	}
	private sealed class FieldContextStack {
		private ObjectPool<FieldPathNode> pool;
		public FieldContextStack() {
			pool = new ObjectPool<FieldPathNode>();
		}
		public FieldPathNode AcquireField() {
			FieldPathNode node = pool.Acquire();
			return node;
		}
		public FieldPathNode ReleaseField() {
			FieldPathNode node = pool.Release();
			return node;
		}
		public void StoreField(FieldPathNode node) {
			pool.Store(node);
		}
	}
}
}
