/*
 * Keeps a reference to each row's date bytes and decodes them only when ReadValue asks. Type codes
 * 5, 6, 17, 13 and -99 produce a DateTimeValue, which holds only the year when Nu matches "13"
 * against the column's provider-type entry. Other codes produce a formatted string for the
 * converter. The raw flag chooses binary field reads over text parsing. zeroDateAsNull and
 * invalidDateAsNull decide whether a zero or out-of-range date becomes null instead of an error.
 */
using System.Text;

namespace Archiving
{
	internal sealed class DateColumnReader : Wqx
	{
		private readonly DataValue converter;

		private readonly ColumnDefinition column;

		private readonly Encoding encoding;

		private readonly bool zeroDateAsNull;

		private readonly bool invalidDateAsNull;

		/// <summary>
		/// This is the caller's array, not a copy, so its contents must not change between
		/// SetBuffer and ReadValue.
		/// </summary>
		private byte[] buffer;

		private int offset;

		private int length;

		private bool isNull;

		private bool isRaw;

		public DateColumnReader(Encoding a, ColumnDefinition c, DataValue d, bool f, bool g)
		{
			this.encoding = a;
			this.column = c;
			this.converter = d;
			this.zeroDateAsNull = f;
			this.invalidDateAsNull = g;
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
                bool num = StringUtil.Nu("13", this.column.LookupValue("MySQLProviderType"));
				bool flag1 = a != 5 && a != 6 && a != 17 && a != 13 && a != -99;
				if (!flag1)
				{
					bool flag6 = !num;
					if (!flag6)
					{
						// Passing true makes FormatDate write only the first field in raw mode,
						// which is then parsed with the "yyyy" pattern.
						string str1 = this.FormatDate(this.buffer, this.offset, this.length, this.encoding, true);
						obj = DateTimeValue.e(str1, "yyyy");
					}
					else
					{
						obj = this.ReadDate(this.buffer, this.offset, this.encoding);
					}
				}
				else
				{
					// The year-only flag also applies here, so those columns hand the converter
					// just the year.
					string str = this.FormatDate(this.buffer, this.offset, this.length, this.encoding, num);
					obj = this.converter.iW(str, a, this.column.Rank());
				}
			}
			return obj;
		}

		public void Reset()
		{
			this.buffer = null;
			this.isNull = false;
		}

		public void SetBuffer(byte[] a, int c, int d)
		{
			bool flag = d < 0;
			if (!flag)
			{
				this.buffer = a;
				this.offset = c;
				this.length = d;
				return;
			}
			this.isNull = true;
		}

		/// <summary>
		/// Text mode expects "yyyy-MM-dd" and reads digits at offsets 0, 5 and 8. Raw mode reads
		/// the year through M at c, and the month and day through j at c+2 and c+3. An all-zero
		/// date returns null early only with zeroDateAsNull; otherwise it fails the range check
		/// below because its year is 0.
		/// </summary>
		private DateTimeValue ReadDate(byte[] a, int c, Encoding d)
		{
			int num;
			int num1;
			int num2;
			if (!this.isRaw)
			{
				num = int.Parse(d.GetString(a, c, 4));
				num1 = int.Parse(d.GetString(a, c + 5, 2));
				num2 = int.Parse(d.GetString(a, c + 8, 2));
			}
			else
			{
				num = IPacketReader.M(a, c);
				num1 = IPacketReader.j(a, c + 2);
				num2 = IPacketReader.j(a, c + 3);
			}
			bool x = !this.zeroDateAsNull;
			if (!x)
			{
				bool flag = num != 0;
				if (!flag)
				{
					bool flag1 = num1 != 0;
					if (!flag1)
					{
						bool flag2 = num2 != 0;
						if (!flag2)
						{
							return null;
						}
					}
				}
			}
			// Valid dates need a nonzero year, a month from 1 to 12 and a day from 1 to 31. The
			// day is not checked against the month.
			bool flag3 = false;
			if (num != 0)
			{
				if (num1 != 0)
				{
					if (num1 <= 12)
					{
						if (num2 != 0)
						{
							flag3 = !(num2 > 31);
						}
					}
				}
			}
			if (!flag3)
			{
				bool flag4 = this.invalidDateAsNull;
				if (!flag4)
				{
					throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetFormattedMessage("Date value [{0}] is invalid.", new object[] { string.Concat(new object[] { num, "-", num1, "-", num2 }) }).SetCategory(ErrorCode.Ya).SetCode(0).GetReport());
				}
				return null;
			}
			return new DateTimeValue(num, num1, num2);
		}

		/// <summary>
		/// Text mode returns the decoded bytes unchanged and ignores g. Raw mode with length 0
		/// gives "0000-00-00". Otherwise it pads the fields, so 2024, 3 and 5 become "2024-03-05",
		/// or just "2024" when g is true.
		/// </summary>
		private string FormatDate(byte[] a, int c, int d, Encoding f, bool g)
		{
			string str;
			HtmlWriter wry = new HtmlWriter();
			bool flag = !this.isRaw;
			if (!flag)
			{
				bool flag1 = d != 0;
				if (!flag1)
				{
					str = "0000-00-00";
					return str;
				}
				else
				{
					bool flag2 = !g;
					if (!flag2)
					{
						wry.pF(IPacketReader.M(a, c));
					}
					else
					{
						wry.pF(this.Pad(IPacketReader.M(a, c), 4)).pF("-");
						wry.pF(this.Pad(IPacketReader.j(a, c + 2), 2)).pF("-");
						wry.pF(this.Pad(IPacketReader.j(a, c + 3), 2));
					}
				}
			}
			else
			{
				wry.pF(this.encoding.GetString(a, c, d));
			}
			str = wry.ToString();
			return str;
		}

		public void SetRaw(bool a)
		{
			this.isRaw = a;
		}

		/// <summary>
		/// Adds leading zeros up to width c but never shortens the value, so 7 at width 2 gives
		/// "07" and 123 stays "123".
		/// </summary>
		private string Pad(int a, int c)
		{
			string num = a.ToString().PadLeft(c, '0');
			return num;
		}
	}
}
