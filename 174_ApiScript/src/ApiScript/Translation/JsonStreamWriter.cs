/*
 * Converts each streamed BSON document into one JSON string and hands it to the sink as a
 * one-column row. Every document and array gets its own context with a text buffer. Values and
 * member names go to current, the innermost buffer. When a container closes, its text is wrapped
 * in braces or brackets and appended to the enclosing buffer. A null element name marks the
 * top-level document: BeginElement creates the row and the root context, and its CloseContainer
 * wraps the root text and emits the row. Special types are written as $-wrapper objects in strict
 * mode and as shell-style calls otherwise.
 */
using System;
using System.Collections.Generic;

namespace ApiScript.Translation {
internal sealed class JsonStreamWriter : ValueWriterBase, IBsonReaderHandler {
	private readonly BsonReader reader;
	private readonly ContextStack contexts;
	private object[] row;
	/// <summary>
	/// Buffer of the innermost open document or array; every value is appended here.
	/// </summary>
	private PathBuilder current;
	private readonly DateFormatter dateFormatter;
	public JsonStreamWriter(ConnectionSettings settings, IMessageBuffer output) : base(settings, output) {
		reader = new BsonReader((IBsonReaderHandler)this);
		this.contexts = new ContextStack();
		dateFormatter = settings.DocumentMapper;
	}
	public override void WriteBuffer(byte[] buffer, int offset, int count) {
		reader.Read(buffer, offset, count);
	}
	private void WriteStringValue(object value, PathBuilder target) {
		bool skip = !(value == null);
		if (!skip) {
			target.Append("null");
		} else {
			// null prints as null, an empty string as two quotes, and anything else goes through
			// ToJsonString with escaping.
			skip = !(((string)value).Length == 0);
			if (!skip) {
				target.Append("\"\"");
			} else {
				target.Append(StringHelper.ToJsonString((string)value, true));
			}
		}
	}
	private void WriteObjectId(object value, PathBuilder target) {
		bool skip = !options.StrictMode;
		if (!skip) {
			ExtendedJsonFormatter.WriteObjectIdValue(target, (string)value);
		} else {
			ExtendedJsonFormatter.WriteFunctionCall(target, ExtendedJsonFormatter.ObjectIdTypeName, value, true);
		}
	}
	private void WriteNumberLong(object value, PathBuilder target) {
		bool skip = !options.StrictMode;
		if (!skip) {
			ExtendedJsonFormatter.WriteNumberLongValue(target, (long)value);
		} else {
			// Non-strict NumberLong passes the value into the quoted call unchanged.
			ExtendedJsonFormatter.WriteFunctionCall(target, ExtendedJsonFormatter.NumberLongTypeName, value, true);
		}
	}
	private void WriteNumberDecimal(object value, PathBuilder target) {
		bool skip = !options.StrictMode;
		if (!skip) {
			ExtendedJsonFormatter.WriteNumberDecimalValue(target, value);
		} else {
			ExtendedJsonFormatter.WriteFunctionCall(target, ExtendedJsonFormatter.NumberDecimalTypeName, value, true);
		}
	}
	private void WriteDate(object value, PathBuilder target) {
		string formatted;
		// Strict mode writes the raw value into {"$date": ...}; otherwise the value is formatted
		// as a date inside ISODate("...").
		bool skip = !options.StrictMode;
		if (!skip) {
			ExtendedJsonFormatter.WriteDateValue(target, value);
		} else {
			try {
				formatted = BsonDateTimeUtility.FormatDateTime((long)value, dateFormatter);
				ExtendedJsonFormatter.WriteFunctionCall(target, ExtendedJsonFormatter.ISODateTypeName, (object)formatted, true);
			} catch (System.Exception ex) {
				// Formatting errors are rethrown with a null message and the original as the inner
				// exception.
				throw new System.Exception((string)null, ex);
			}
		}
	}
	private void WriteTimestamp(object value, PathBuilder target) {
		int[] parts = ExtendedJsonFormatter.SplitInt64((long)value);
		bool skip = !options.StrictMode;
		if (!skip) {
			ExtendedJsonFormatter.WriteTimestampValue(target, parts[0], parts[1]);
		} else {
			ExtendedJsonFormatter.WriteFunctionCall(target, ExtendedJsonFormatter.TimestampTypeName, (object)string.Concat((object)parts[0], (object)", ", (object)parts[1]), false);
		}
	}
	private void WriteBinary(object value, PathBuilder target) {
		// The subtype comes from the element the reader is currently on.
		int subtype = reader.GetSubtype();
		string data = (string)value;
		bool skip = !options.StrictMode;
		if (!skip) {
			ExtendedJsonFormatter.WriteBinaryValue(target, data, subtype);
		} else {
			PathBuilder output = target;
			string typeName = ExtendedJsonFormatter.BinDataTypeName;
			object[] parts = new object[4];
			parts[0] = subtype;
			parts[1] = ", \"";
			parts[2] = data;
			parts[3] = "\"";
			ExtendedJsonFormatter.WriteFunctionCall(output, typeName, (object)string.Concat(parts), false);
		}
	}
	private void WriteRawValue(object value, PathBuilder target) {
		bool skip = !(value == null);
		if (!skip) {
			target.Append("null");
		} else {
			target.Append(value);
		}
	}
	private void WriteTypedValue(object value, int type, PathBuilder target) {
		int code = type;
		// Cases follow the element type reported by the reader; unlisted types write nothing.
		switch (code) {
		case 1:
			WriteRawValue(value, target);
			break;
		case 2:
			this.WriteStringValue(value, target);
			break;
		case 5:
			WriteBinary(value, target);
			break;
		case 6:
			target.Append(value);
			break;
		case 7:
			WriteObjectId(value, target);
			break;
		case 8:
			target.Append(value);
			break;
		case 9:
			this.WriteDate(value, target);
			break;
		case 10:
			target.Append("null");
			break;
		case 11:
		case 12:
		case 13:
		case 14:
		case 15:
		case 16:
			target.Append(value);
			break;
		case 17:
			WriteTimestamp(value, target);
			break;
		case 18:
			WriteNumberLong(value, target);
			break;
		case 19:
			WriteNumberDecimal(value, target);
			break;
		case 127:
		case 255:
			target.Append(value);
			break;
		case 65535:
			this.WriteStringValue(value, target);
			break;
		}
	}
	public void WriteString(string value) {
		int type = reader.GetElementType();
		PathBuilder target = current;
		WriteTypedValue(value, type, target);
	}
	public void CloseContainer(string name) {
		JsonContext closed;
		int type;
		JsonContext inner, outer;
		// Only the root context remains here; its buffer already holds every member, nested
		// containers included.
		bool skip = !(null == name);
		if (!skip) {
			closed = this.contexts.PopContext();
			this.row[0] = "{" + closed.buffer.ToString() + "}";
			sink.AddRow(this.row);
			// Buffers of closed contexts are dropped once their text has been copied out.
			closed.buffer = null;
		} else {
			type = reader.GetElementType();
			skip = !(type == 3);
			if (!skip) {
				inner = this.contexts.PopContext();
				outer = this.contexts.PeekContext();
				// The member name and separator were already written to outer when the child
				// began, so only the wrapped text is added here.
				outer.buffer.Append("{").Append(inner.buffer.ToString()).Append("}");
				inner.buffer = null;
				current = outer.buffer;
			} else {
				skip = !(type == 4);
				if (!skip) {
					inner = this.contexts.PopContext();
					outer = this.contexts.PeekContext();
					outer.buffer.Append("[").Append(inner.buffer.ToString()).Append("]");
					inner.buffer = null;
					current = outer.buffer;
				}
			}
		}
	}
	public void WriteReserved(int type, string name) {
	}
	public void BeginElement(string name, int type) {
		JsonContext root, parent, child;
		bool skip = !(null == name);
		if (!skip) {
			this.row = new object[1];
			root = new JsonContext();
			root.typeCode = type;
			this.contexts.PushContext(root);
			// The root's braces are not in its buffer; CloseContainer adds them.
			current = root.buffer;
		} else {
			// A comma goes before every member except the first one written into the current
			// buffer. For example, after "a": 1, starting b appends ", ".
			skip = current.GetLength() <= 0;
			if (!skip) {
				current.Append(", ");
			}
			parent = this.contexts.PeekContext();
			// Array items are written without names.
			skip = parent.typeCode == 4;
			if (!skip) {
				current.Append("\"").Append(name).Append("\"").Append(": ");
			}
			// Containers push a new context and redirect current. Scalars stay in the current
			// buffer, and their value callbacks append to it.
			skip = !(type == 3);
			if (!skip) {
				child = new JsonContext();
				child.typeCode = type;
				this.contexts.PushContext(child);
				current = child.buffer;
			} else {
				skip = !(type == 4);
				if (!skip) {
					child = new JsonContext();
					child.typeCode = type;
					this.contexts.PushContext(child);
					current = child.buffer;
				}
			}
		}
	}
	/// <summary>
	/// Every value callback delegates to WriteTypedValue, using the element type from the reader.
	/// </summary>
	public void WriteInt64(long value) {
		int type = reader.GetElementType();
		PathBuilder target = current;
		WriteTypedValue((object)value, type, target);
	}
	public void WriteInt32(int value) {
		int type = reader.GetElementType();
		PathBuilder target = current;
		WriteTypedValue((object)value, type, target);
	}
	public void WriteDecimal(System.Nullable<decimal> value) {
		int type = reader.GetElementType();
		PathBuilder target = current;
		WriteTypedValue((object)value, type, target);
	}
	public void WriteDouble(System.Nullable<double> value) {
		int type = reader.GetElementType();
		PathBuilder target = current;
		WriteTypedValue((object)value, type, target);
	}
	public void WriteBoolean(bool value) {
		int type = reader.GetElementType();
		PathBuilder target = current;
		WriteTypedValue((object)value, type, target);
	}
	private sealed class ContextStack {
		private System.Collections.Generic.LinkedList<JsonContext> contexts;
		public ContextStack() {
			contexts = new System.Collections.Generic.LinkedList<JsonContext>();
		}
		public JsonContext PeekContext() {
			JsonContext result = contexts.Last.Value;
			return result;
		}
		public JsonContext PopContext() {
			JsonContext last = contexts.Last.Value;
			contexts.RemoveLast();
			JsonContext result = last;
			return result;
		}
		public void PushContext(JsonContext context) {
			contexts.AddLast(context);
		}
	}
	private sealed class JsonContext {
		/// <summary>
		/// Element type of the container, checked by BeginElement to decide whether members get
		/// names.
		/// </summary>
		public int typeCode;
		public PathBuilder buffer = new PathBuilder();
		public JsonContext() {
		}
	}
}
}
