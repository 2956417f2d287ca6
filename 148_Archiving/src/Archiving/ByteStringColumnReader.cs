/*
 * Holds one text value per row. In SetBuffer a negative length marks null; raw mode builds the
 * string from IPacketReader.P, and text mode decodes with the encoding. ReadValue maps type codes
 * 13 and -99 to 8 and converts with rawConverter or textConverter, matching the mode. Reset is
 * needed between rows because isNull is never cleared here.
 */
using System.Text;

namespace Archiving
{
	internal sealed class ByteStringColumnReader : Wqx
	{
		private readonly DataValue textConverter;

		private readonly DataValue rawConverter;

		private readonly ColumnDefinition column;

		private readonly Encoding encoding;

		private string value;

		private bool isNull;

		private bool isRaw;

		public ByteStringColumnReader(Encoding a, ColumnDefinition c, DataValue e, DataValue g)
		{
			this.encoding = a;
			this.column = c;
			this.textConverter = e;
			this.rawConverter = g;
		}

		public object ReadValue(int a)
		{
			object obj;
			bool flag = !this.isNull;
			if (!flag)
			{
				obj = null;
			}
			else
			{
				bool flag1 = a != 13;
				if (!flag1)
				{
					// The substitution happens before conversion, so both converters receive 8 for
					// these codes.
					a = 8;
				}
				else
				{
					bool flag2 = a != -99;
					if (!flag2)
					{
						a = 8;
					}
				}
				bool flag3 = !this.isRaw;
				if (!flag3)
				{
					obj = this.rawConverter.iW(this.value, a, this.column.Rank());
				}
				else
				{
					obj = this.textConverter.iW(this.value, a, this.column.Rank());
				}
			}
			return obj;
		}

		public void Reset()
		{
			this.value = null;
			this.isNull = false;
		}

		/// <summary>
		/// In raw mode only the offset reaches IPacketReader.P. The length matters only in text
		/// mode and for the null check.
		/// </summary>
		public void SetBuffer(byte[] a, int c, int e)
		{
			bool flag = e < 0;
			if (!flag)
			{
				bool flag1 = !this.isRaw;
				if (!flag1)
				{
					this.value = string.Concat(IPacketReader.P(a, c));
				}
				else
				{
					this.value = this.encoding.GetString(a, c, e);
				}
			}
			else
			{
				this.isNull = true;
			}
		}

		public void SetRaw(bool a)
		{
			this.isRaw = a;
		}
	}
}
