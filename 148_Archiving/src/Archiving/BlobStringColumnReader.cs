/*
 * Holds one text value per row. In SetBuffer a negative length marks null; raw mode builds the
 * string from IPacketReader.t, and text mode decodes with the encoding. ReadValue maps type codes
 * 13 and -99 to 15 and converts with rawConverter or textConverter, matching the mode. Reset is
 * needed between rows because isNull is never cleared here.
 */
using System.Text;

namespace Archiving
{
	internal sealed class BlobStringColumnReader : Wqx
	{
		private readonly DataValue textConverter;

		private readonly DataValue rawConverter;

		private readonly ColumnDefinition column;

		private readonly Encoding encoding;

		private string value;

		private bool isNull;

		private bool isRaw;

		public BlobStringColumnReader(Encoding a, ColumnDefinition c, DataValue f, DataValue g)
		{
			this.encoding = a;
			this.column = c;
			this.textConverter = f;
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
					// The substitution happens before conversion, so both converters receive 15
					// for these codes.
					a = 15;
				}
				else
				{
					bool flag2 = a != -99;
					if (!flag2)
					{
						a = 15;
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
		/// In raw mode only the offset reaches IPacketReader.t. The length matters only in text
		/// mode and for the null check.
		/// </summary>
		public void SetBuffer(byte[] a, int c, int f)
		{
			bool flag = f < 0;
			if (!flag)
			{
				bool flag1 = !this.isRaw;
				if (!flag1)
				{
					this.value = string.Concat(IPacketReader.t(a, c));
				}
				else
				{
					this.value = this.encoding.GetString(a, c, f);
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
