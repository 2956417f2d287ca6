/*
 * Base for mappers that turn metadata objects into rows of a cache table and back again. A
 * subclass supplies the column descriptors, the values to write for each object and a reader for
 * one record. The shared helpers read typed values with defaults and convert name/value info to
 * XML and back.
 */
using System;

namespace DataProvider
{
	internal abstract class ColumnMapperBase
	{
		public abstract bl[] GetColumnDescriptors();

		public abstract NodeList ToSqlValue(object item);

		public abstract object ReadRecord(CacheAdapter adapter);

		/// <summary>
		/// Null and DBNull both come back as null, so the typed readers below fall back to their
		/// default.
		/// </summary>
		protected internal object ReadValue(CacheAdapter adapter, int index)
		{
			object obj = adapter.W(index);
			if (obj == null || obj == DBNull.Value)
			{
				obj = null;
			}
			return obj;
		}

		protected internal int ReadInt(CacheAdapter adapter, int index, int defaultValue)
		{
			object value = ReadValue(adapter, index);
			if (value == null)
			{
				return defaultValue;
			}
			// A non-null value is cast to string and parsed by NameUtil, with defaultValue passed
			// along.
			return NameUtil.l((string)value, defaultValue);
		}

		protected internal bool ReadBool(CacheAdapter adapter, int index, bool defaultValue)
		{
			object value = ReadValue(adapter, index);
			if (value == null)
			{
				return defaultValue;
			}
			return NameUtil.TT((string)value, defaultValue);
		}

		protected internal string ReadString(CacheAdapter adapter, int index, string defaultValue)
		{
			object value = ReadValue(adapter, index);
			if (value == null)
			{
				return defaultValue;
			}
			return (string)value;
		}

		protected internal ColumnConverter CreateInfoNode(string xml)
		{
			// Input that NameUtil.qp flags gives null, and no parse is attempted.
			if (NameUtil.qp(xml))
			{
				return null;
			}
			bZ reader = new bZ();
			reader.A("/Root/Info");
			reader.Y(xml);
			return reader.D();
		}

		/// <summary>
		/// Writes each entry as &lt;Info name="..."&gt;value&lt;/Info&gt; inside &lt;Root&gt;,
		/// escaping names and values through NameUtil.qy; this is the /Root/Info shape that
		/// CreateInfoNode reads back. A null info gives null, not an empty root.
		/// </summary>
		protected internal string SerializeInfo(ColumnConverter info)
		{
			if (info != null)
			{
				TextBuilder builder = new TextBuilder();
				builder.tx("<Root>");
				ItemEnumerator enumerator = info.l();
				while (enumerator.PR())
				{
					string name = (string)enumerator.Pa();
					string text = (string)info.C(name);
					builder.tx("<Info name=\"").tx(NameUtil.qy(name))
						.tx("\">");
					builder.tx(NameUtil.qy(text));
					builder.tx("</Info>");
				}
				builder.tx("</Root>");
				return builder.ToString();
			}
			return null;
		}
	}
}
