/*
 * Keeps an ordered list of RfcField columns and offers index-based access to it. SetSequence and
 * SetEnabled store values that AddRow and AddRowWithData copy into each new field when it is
 * created, so they must be called before adding the fields they should affect. An out-of-range
 * index gives a fallback value in the plain getters but throws an RfcException in GetBytes,
 * ReadBytes and ReadInt.
 */
using System;

namespace SapConnector
{
	internal sealed class QueryResult : RfcParamBase
	{
		private int sequence;

		private bool enabled;

		private ObjectList rows = new ObjectList();

		public QueryResult()
		{
			this.sequence = 0;
			this.enabled = false;
		}

		/// <summary>
		/// Removes all fields and always returns 0.
		/// </summary>
		public int Reset()
		{
			this.ClearRows();
			int result = 0;
			return result;
		}

		public int SetSequence(int value)
		{
			this.sequence = value;
			int result = 0;
			return result;
		}

		public int SetEnabled(bool value)
		{
			this.enabled = value;
			int result = 0;
			return result;
		}

		/// <summary>
		/// Creates a field with metadata only; later changes to sequence or enabled do not reach
		/// fields already added.
		/// </summary>
		public int AddRow(string name, int dataType, int length, int precision, int scale)
		{
			int result = 0;
			RfcField field = new RfcField();
			field.SetMetadata(name, dataType, length, this.sequence, precision, scale, this.enabled);
			this.rows.Add(field);
			return result;
		}

		public int AddRowWithData(string name, int dataType, int length, int precision, int scale, byte[] data, RfcNativeBinding binding, bool convert)
		{
			int result = 0;
			RfcField field = new RfcField();
			field.FillValue(name, dataType, length, this.sequence, precision, scale, this.enabled, data, binding, convert);
			this.rows.Add(field);
			return result;
		}

		/// <summary>
		/// Returns the live list rather than a copy, so a caller's changes affect this instance.
		/// </summary>
		public ObjectList GetRows()
		{
			return this.rows;
		}

		/// <summary>
		/// Keeps the fields but blanks each value, unlike ClearRows, which removes them.
		/// </summary>
		public int ResetAllRows()
		{
			for (int i = 0; i < this.rows.GetCount(); i++)
			{
				((RfcField)this.rows.GetAt(i)).SetValueText("", 0);
			}
			return 0;
		}

		public int ClearRows()
		{
			this.rows.Clear();
			return 0;
		}

		/// <summary>
		/// Returns 0 when 0 &lt;= index &lt; GetCount() and 432 otherwise; for example, with 3
		/// fields, index 3 yields 432.
		/// </summary>
		public int CheckColumnIndex(int index)
		{
			if (index < 0 || index >= this.GetCount())
			{
				return 432;
			}
			return 0;
		}

		public int GetCount()
		{
			return this.rows.GetCount();
		}

		/// <summary>
		/// Returns the field's name, or "" for a bad index or a null entry.
		/// </summary>
		public string GetString(int index)
		{
			if (this.CheckColumnIndex(index) != 0)
			{
				return "";
			}
			RfcField field = (RfcField)this.rows.GetAt(index);
			if (field == null)
			{
				return "";
			}
			return field.GetName();
		}

		public int GetInt(int index)
		{
			if (this.CheckColumnIndex(index) != 0)
			{
				return 0;
			}
			RfcField field = (RfcField)this.rows.GetAt(index);
			if (field == null)
			{
				return 0;
			}
			return field.GetDataType();
		}

		/// <summary>
		/// Returns the field's GetIndex value, or -1 for a bad index or a null entry.
		/// </summary>
		public int GetColumnSize(int index)
		{
			if (this.CheckColumnIndex(index) != 0)
			{
				return -1;
			}
			RfcField field = (RfcField)this.rows.GetAt(index);
			if (field == null)
			{
				return -1;
			}
			return field.GetIndex();
		}

		/// <summary>
		/// A bad index throws, but a null entry returns null.
		/// </summary>
		public byte[] GetBytes(int index)
		{
			if (this.CheckColumnIndex(index) != 0)
			{
				throw new RfcException(432, "Invalid column index.");
			}
			RfcField field = (RfcField)this.rows.GetAt(index);
			if (field == null)
			{
				return null;
			}
			return field.GetValueBytes();
		}

		public int GetColumnFlags(int index)
		{
			if (this.CheckColumnIndex(index) != 0)
			{
				return 0;
			}
			RfcField field = (RfcField)this.rows.GetAt(index);
			if (field == null)
			{
				return 0;
			}
			return field.GetBufferSize();
		}

		/// <summary>
		/// Passes buffer to the field's SetValueBytes and returns its result; a null entry throws
		/// with code 508.
		/// </summary>
		public int ReadBytes(int index, byte[] buffer)
		{
			if (this.CheckColumnIndex(index) != 0)
			{
				throw new RfcException(432, "Invalid column index.");
			}
			RfcField field = (RfcField)this.rows.GetAt(index);
			if (field == null)
			{
				throw new RfcException(508, "Invalid column index.");
			}
			return field.SetValueBytes(buffer);
		}

		public int ReadInt(int index, int value)
		{
			if (this.CheckColumnIndex(index) != 0)
			{
				throw new RfcException(432, "Invalid column index.");
			}
			RfcField field = (RfcField)this.rows.GetAt(index);
			if (field == null)
			{
				throw new RfcException(508, "Invalid column index.");
			}
			return field.SetIndex(value);
		}

		/// <summary>
		/// Searches the fields in order by name through GetString and converts the first match's
		/// value bytes with BufferHelper.BytesToString. Returns "" when nothing matches. name must
		/// not be null, because Equals is called on it.
		/// </summary>
		public string FindColumn(string name)
		{
			for (int i = 0; i < this.GetCount(); i++)
			{
				if (name.Equals(this.GetString(i)))
				{
					return BufferHelper.BytesToString(this.GetBytes(i));
				}
			}
			return "";
		}
	}
}
