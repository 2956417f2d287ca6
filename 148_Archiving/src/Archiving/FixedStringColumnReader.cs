/*
 * Decodes each row's bytes into a string with the encoding, or marks the value null when the
 * length is negative. ReadValue maps type codes 13 and -99 to 7, passes the text through
 * StringUtil.ll, and converts it, optionally mapping the type code with TypeCodeMapper.X first.
 */
using System.Text;

namespace Archiving
{
	internal sealed class FixedStringColumnReader : Wqx
	{
		private readonly DataValue converter;

		private readonly ColumnDefinition column;

		private readonly Encoding encoding;

		private string value;

		private bool isNull;

		private bool mapTypeCode;

		public FixedStringColumnReader(Encoding a, ColumnDefinition c, DataValue e, bool f)
		{
			this.encoding = a;
			this.column = c;
			this.converter = e;
			this.mapTypeCode = f;
		}

		public object ReadValue(int a)
		{
			string str;
			object obj;
			bool flag = !this.isNull;
			if (!flag)
			{
				obj = null;
			}
			else
			{
				// The change to 7 happens before the optional mapping, so with mapTypeCode set
				// TypeCodeMapper.X receives 7.
				bool flag1 = a != 13 && a != -99;
				if (!flag1)
				{
					a = 7;
				}
				str = StringUtil.ll(this.value);
				bool flag2 = !this.mapTypeCode;
				if (!flag2)
				{
					obj = this.converter.iW(str, TypeCodeMapper.X(a), this.column.Rank());
				}
				else
				{
					obj = this.converter.iW(str, a, this.column.Rank());
				}
			}
			return obj;
		}

		/// <summary>
		/// Needed between rows because SetBuffer sets isNull but never clears it.
		/// </summary>
		public void Reset()
		{
			this.value = null;
			this.isNull = false;
		}

		public void SetBuffer(byte[] a, int c, int e)
		{
			bool flag = e < 0;
			if (!flag)
			{
				this.value = this.encoding.GetString(a, c, e);
			}
			else
			{
				this.isNull = true;
			}
		}
	}
}
