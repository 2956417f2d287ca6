/*
 * Base for the cache-table row mappers. Subclasses declare their columns and convert objects to
 * and from rows, while the helpers here read typed cell values and turn attribute maps into XML
 * and back.
 */
using System;

namespace QueryEngine {
abstract class SchemaRowMapper {
	public abstract ColumnDescriptor[] GetDescriptors();
	public abstract ObjectKindList ToRow(object t);
	public abstract object ReadRow(ParameterBinder cursor);

	/// <summary>
	/// Both null and DBNull.Value come back as null, so the typed readers below handle a single
	/// empty case.
	/// </summary>
	protected internal object ReadObject(ParameterBinder cursor, int index) {
		object ret = cursor.GetValue(index);
		if (ret == null || ret == System.DBNull.Value) {
			ret = null;
		}
		return ret;
	}

	protected internal int ReadInt(ParameterBinder cursor, int index, int defval) {
		object val = ReadObject(cursor, index);
		if (val == null) {
			return defval;
		} else {
			// The cell is cast to string before parsing, so a non-string cell throws
			// InvalidCastException. The provider's read methods catch it and treat it as a cache
			// miss; ReadBool does the same.
			return MetadataHelper.ParseInt((string)val, defval);
		}
	}

	protected internal bool ReadBool(ParameterBinder cursor, int index, bool defval) {
		object val = ReadObject(cursor, index);
		if (val == null) {
			return defval;
		} else {
			return MetadataHelper.ParseBool((string)val, defval);
		}
	}

	protected internal string ReadString(ParameterBinder cursor, int index, string defval) {
		object val = ReadObject(cursor, index);
		if (val == null) {
			return defval;
		} else {
			return (string)val;
		}
	}

	/// <summary>
	/// Reads the Info elements under Root, the shape SerializeExtraInfo writes; null or empty input
	/// gives null.
	/// </summary>
	protected internal ColumnOptions ParseExtraInfo(String ex) {
		if (!MetadataHelper.IsNullOrEmpty(ex)) {
			ExtraInfoBuilder i = new ExtraInfoBuilder();
			i.SetPath("/Root/Info");
			i.Parse(ex);
			
			return i.GetResult();
		}

		return null;
	}

	/// <summary>
	/// Writes Root with one Info element per entry, the key as its name attribute and the value as
	/// its text, both passed through EscapeXml. A null map gives null; an empty map gives an empty
	/// Root element.
	/// </summary>
	protected internal string SerializeExtraInfo(ColumnOptions exMap) {
		if (exMap != null) {
			SqlBuilder buf = new SqlBuilder();
			buf.Append("<Root>");

			ConnectionStringEntries keys = exMap.GetKeys();
			string k, v;
			while (keys.HasNext()) {
				k = (string)keys.Next();
				v = (string)exMap.Get(k);
				buf.Append("<Info name=\"").Append(MetadataHelper.EscapeXml(k)).Append("\">");
				buf.Append(MetadataHelper.EscapeXml(v));
				buf.Append("</Info>");
			}

			buf.Append("</Root>");
			return buf.ToString();
		}
		return null;
	}
}
}
