/*
 * Renders BsonNode trees and single BSON values as JSON text. In strict mode, special types use
 * $-prefixed wrapper objects such as {"$oid": ...}; otherwise they use shell-style function calls
 * such as ObjectId("..."). WriteDocument walks a tree through WriteNode and WriteElement into a
 * reused buffer and keeps the text for GetResult. The streaming writers also call WriteValue and
 * the static helpers directly to format one value into their own builder.
 */
using System;

namespace ApiScript.Translation
{
internal sealed class ExtendedJsonFormatter : DocumentFormatterBase {
	public static string ObjectIdTypeName = "ObjectId";
	public static string ISODateTypeName = "ISODate";
	public static string TimestampTypeName = "Timestamp";
	public static string NumberLongTypeName = "NumberLong";
	public static string NumberIntTypeName = "NumberInt";
	public static string BinDataTypeName = "BinData";
	public static string NumberDecimalTypeName = "NumberDecimal";
	private readonly bool strictMode;
	/// <summary>
	/// Text of the last WriteDocument call, returned by GetResult.
	/// </summary>
	private string result;
	private readonly PathBuilder buffer;
	private readonly DateFormatter dateFormatter;
	private bool datesAsUnixTimestamp = false;
	public ExtendedJsonFormatter(bool strictMode, bool datesAsUnixTimestamp, DateFormatter dateFormatter) {
		this.strictMode = strictMode;
		this.datesAsUnixTimestamp = datesAsUnixTimestamp;
		buffer = new PathBuilder();
		this.dateFormatter = dateFormatter;
	}
	public void WriteDocument(BsonNode node) {
		// The buffer is reused, so it is cleared first; the top-level node is written without
		// escaping.
		buffer.SetLength(0);
		this.WriteNode(buffer, node, false);
		result = buffer.ToString();
	}
	public object GetResult() {
		object value = result;
		return value;
	}
	private void WriteElement(PathBuilder target, BsonNode node) {
		// A null child writes nothing; a named child gets its quoted name and ": " before its
		// value.
		bool skip = !(null == node);
		if (!skip) {
		} else {
			skip = node.Name == null;
			if (!skip) {
				target.Append("\"").Append(node.Name).Append("\"").Append(": ");
			}
			this.WriteNode(target, node, true);
		}
	}
	public static void WriteObjectIdValue(PathBuilder target, string value) {
		target.Append("{ \"$oid\": \"").Append(value).Append("\" }");
	}
	public static void WriteNumberLongValue(PathBuilder target, long value) {
		target.Append("{ \"$numberLong\": \"").Append(StringHelper.FormatInt64(value)).Append("\" }");
	}
	public static void WriteNumberDecimalValue(PathBuilder target, object value) {
		target.Append("{ \"$numberDecimal\": \"").Append(StringHelper.FormatInvariant(value)).Append("\" }");
	}
	public static void WriteDateValue(PathBuilder target, object value) {
		target.Append("{ \"$date\": \"").Append(value).Append("\" }");
	}
	public static void WriteTimestampValue(PathBuilder target, int time, int increment) {
		target.Append("{ \"$timestamp\": { \"t\": ").Append((object)time).Append("").Append((object)increment).Append(" } }");
	}
	public static void WriteBinaryValue(PathBuilder target, string data, int subtype) {
		target.Append("{ \"$binary\": \"").Append(data).Append("\", \"$type\": \"").Append((object)subtype).Append("\" }");
	}
	private void WriteNode(PathBuilder target, BsonNode node, bool escape) {
		// The low 8 bits select the case, but scalar cases pass the unmasked Type to WriteValue. A
		// type with high bits set therefore matches there only as 65535 or not at all.
		int baseType = node.Type & 255;
		bool first;
		int index;
		bool firstItem;
		int type = baseType;
		bool skip;
		switch (type) {
		case 1:
		case 2:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
		case 12:
		case 13:
		case 14:
		case 15:
		case 16:
		case 17:
		case 18:
		case 19:
		case 127:
		case 255:
		case 65535:
			this.WriteValue(target, node.Type, node.Subtype, node.Value, escape);
			break;
		case 3:
			target.Append("{");
			first = true;
			// Object members are separated by ", " and carry their names; array items below are
			// written without names.
			for (index = 0; index < node.ChildCount(); index++) {
				skip = first;
				if (!skip) {
					target.Append(", ");
				}
				this.WriteElement(target, node.GetChildAt(index));
				first = false;
			}
			target.Append("}");
			break;
		case 4:
			target.Append("[");
			firstItem = true;
			for (index = 0; index < node.ChildCount(); index++) {
				skip = firstItem;
				if (!skip) {
					target.Append(", ");
				}
				this.WriteNode(target, node.GetChildAt(index), true);
				firstItem = false;
			}
			target.Append("]");
			break;
		}
	}
	/// <summary>
	/// Switches on the full type code; escape only affects text values.
	/// </summary>
	public void WriteValue(PathBuilder target, int type, int subtype, object value, bool escape) {
		long millis;
		System.Exception error;
		long timestamp;
		int[] parts;
		int binarySubtype;
		string data;
		int code = type;
		bool skip;
		switch (code) {
		case 2:
		case 65535:
			// null prints as null and an empty string as two quotes; other text goes through
			// AppendJsonString with the escape flag.
			skip = !(value == null);
			if (!skip) {
				target.Append("null");
			} else {
				skip = !(((string)value).Length == 0);
				if (!skip) {
					target.Append("\"\"");
				} else {
					StringHelper.AppendJsonString((string)value, escape, target);
				}
			}
			break;
		case 7:
			skip = !strictMode;
			if (!skip) {
				WriteObjectIdValue(target, (string)value);
			} else {
				WriteFunctionCall(target, ObjectIdTypeName, value, true);
			}
			break;
		case 18:
			skip = !strictMode;
			if (!skip) {
				WriteNumberLongValue(target, (long)value);
			} else {
				// Non-strict NumberLong gets its value formatted invariantly as a quoted argument.
				WriteFunctionCall(target, NumberLongTypeName, (object)StringHelper.FormatInvariant(value), true);
			}
			break;
		case 19:
			skip = !strictMode;
			if (!skip) {
				WriteNumberDecimalValue(target, value);
			} else {
				WriteFunctionCall(target, NumberDecimalTypeName, (object)StringHelper.FormatInvariant(value), true);
			}
			break;
		case 9:
			// When dates are kept as Unix timestamps in strict mode, the raw value goes into
			// {"$date": ...} unformatted.
			skip = !datesAsUnixTimestamp || !strictMode;
			if (!skip) {
				WriteDateValue(target, value);
			} else {
				millis = (long)value;
				skip = !strictMode;
				if (!skip) {
					// Negative milliseconds are written raw in the wrapper rather than formatted.
					skip = millis < 0L;
					if (!skip) {
						target.Append("{ \"$date\": \"");
						try {
							target.Append(BsonDateTimeUtility.FormatDateTime(millis, dateFormatter));
						} catch (System.Exception ex) {
							error = ex;
							// Formatting failures are rethrown with a null message, keeping the
							// original as the inner exception.
							throw new System.Exception((string)null, error);
						}
						target.Append("\" }");
					} else {
						WriteDateValue(target, (object)millis);
					}
				} else {
					// Non-strict mode writes ISODate("...") around the formatted date.
					BeginFunctionCall(target, ISODateTypeName, true);
					try {
						target.Append(BsonDateTimeUtility.FormatDateTime(millis, dateFormatter));
					} catch (System.Exception ex) {
						error = ex;
						throw new System.Exception((string)null, error);
					}
					EndFunctionCall(target, true);
				}
			}
			break;
		case 17:
			timestamp = (long)value;
			// The value is split into high and low 32-bit halves, written as time then increment.
			parts = SplitInt64(timestamp);
			skip = !strictMode;
			if (!skip) {
				WriteTimestampValue(target, parts[0], parts[1]);
			} else {
				WriteFunctionCall(target, TimestampTypeName, (object)string.Concat((object)parts[0], (object)", ", (object)parts[1]), false);
			}
			break;
		case 5:
			binarySubtype = subtype;
			data = (string)value;
			skip = !strictMode;
			if (!skip) {
				WriteBinaryValue(target, data, binarySubtype);
			} else {
				// BinData takes the subtype unquoted and the data quoted, as in BinData(0, "...").
				PathBuilder output = target;
				string typeName = BinDataTypeName;
				object[] pieces = new object[4];
				pieces[0] = binarySubtype;
				pieces[1] = ", \"";
				pieces[2] = data;
				pieces[3] = "\"";
				WriteFunctionCall(output, typeName, (object)string.Concat(pieces), false);
			}
			break;
		case 10:
			target.Append("null");
			break;
		case 1:
			skip = !(value == null);
			if (!skip) {
				target.Append("null");
			} else {
				target.Append(StringHelper.FormatInvariant(value));
			}
			break;
		case 16:
			target.Append(StringHelper.FormatInvariant(value));
			break;
		case 6:
		case 8:
		case 11:
		case 12:
		case 13:
		case 14:
		case 15:
		case 127:
		case 255:
			// The remaining listed types are appended as the value itself; unlisted types write
			// nothing.
			target.Append(value);
			break;
		}
	}
	public static void BeginFunctionCall(PathBuilder target, string name, bool quoted) {
		bool skip = !quoted;
		if (!skip) {
			target.Append(name).Append("(\"");
		} else {
			target.Append(name).Append("(");
		}
	}
	public static void EndFunctionCall(PathBuilder target, bool quoted) {
		bool skip = !quoted;
		if (!skip) {
			target.Append("\")");
		} else {
			target.Append(")");
		}
	}
	/// <summary>
	/// quoted puts the argument in double quotes inside the parentheses; the argument itself is not
	/// escaped.
	/// </summary>
	public static void WriteFunctionCall(PathBuilder target, string name, object argument, bool quoted) {
		BeginFunctionCall(target, name, quoted);
		target.Append(argument);
		EndFunctionCall(target, quoted);
	}
	public static string FormatFunctionCall(string name, string argument, bool quoted) {
		PathBuilder target = new PathBuilder();
		WriteFunctionCall(target, name, (object)argument, quoted);
		string text = target.ToString();
		return text;
	}
	/// <summary>
	/// Example: 21474836483 (5 × 2^32 + 3) splits into [5, 3]. A low half of 2^31 or more comes out
	/// negative after the cast to int.
	/// </summary>
	public static int[] SplitInt64(long value) {
		int high = (int)(value >> 32 & 4294967295L);
		int low = (int)(value & 4294967295L);
		int[] result;
		int[] parts = new int[2];
		parts[0] = high;
		parts[1] = low;
		result = parts;
		return result;
	}
}
}
