/*
 * Keeps a reference to each row's date-time bytes and decodes them in ReadValue. Type code 17
 * yields null. Codes 5, 6, 13 and -99 yield a DateTime, which is passed through timeZoneConverter
 * together with convertToGmt. Any other code yields a string. In raw mode the byte length (0, 4, 7
 * or 11) decides which fields are read. In text mode the bytes are decoded with the encoding and
 * either parsed or returned as they are.
 */
using System;
using System.Text;

namespace Archiving
{
	internal sealed class DateTimeColumnReader : Wqx
	{
		private readonly DataValue converter;

		private readonly ColumnDefinition column;

		private readonly bool zeroDateAsNull;

		private TimeZoneConverter timeZoneConverter;

		private readonly Encoding encoding;

		private readonly bool optionFlag;

		private byte[] buffer;

		private int offset;

		private int length;

		private bool isNull;

		private bool isRaw;

		/// <summary>
		/// Sent to ConvertDateTime with every DateTime this reader produces.
		/// </summary>
		private bool convertToGmt;

		public DateTimeColumnReader(Encoding a, ColumnDefinition c, DataValue f, bool h, bool j, bool o, TimeZoneConverter r)
		{
			this.column = c;
			this.converter = f;
			this.zeroDateAsNull = h;
			this.encoding = a;
			this.optionFlag = j;
			this.timeZoneConverter = r;
			this.convertToGmt = o;
		}

		public object ReadValue(int a)
		{
			object obj;
			bool flag = !this.isNull;
			if (!flag)
			{
				obj = null;
			}
			else if (a == 17)
			{
				obj = null;
			}
			else if (a == 5 || a == 6 || a == 13 || a == -99)
			{
				bool flag1 = !this.isRaw;
				if (!flag1)
				{
					obj = this.ReadBinaryDateTime(this.buffer, this.offset, this.length);
				}
				else
				{
					obj = this.ParseTextDateTime(this.buffer, this.offset, this.length, this.encoding);
				}
			}
			else
			{
				bool flag2 = !this.isRaw;
				if (!flag2)
				{
					obj = this.FormatBinaryDateTime(this.buffer, this.offset, this.length);
				}
				else
				{
					obj = this.ReadText(this.buffer, this.offset, this.length);
				}
			}
			return obj;
		}

		/// <summary>
		/// Clears isNull, which the binary paths may also set on a zero-length value. Without this
		/// reset, later rows would read as null.
		/// </summary>
		public void Reset()
		{
			this.buffer = null;
			this.offset = 0;
			this.length = 0;
			this.isNull = false;
		}

		public void SetBuffer(byte[] a, int c, int f)
		{
			bool flag = f < 0;
			if (!flag)
			{
				this.buffer = a;
				this.offset = c;
				this.length = f;
				return;
			}
			this.isNull = true;
		}

		/// <summary>
		/// The first 19 characters must match "yyyy-MM-dd HH:mm:ss". Any text after index 19 is
		/// read as a fraction of a second. For example, ".25" gives "25", and 25 × 10^5 = 2,500,000
		/// ticks, which is 0.25 s. When zeroDateAsNull is set, IsZeroDate is checked first using
		/// the provider-type entry passed through Nc with a default of -1.
		/// </summary>
		private object ParseTextDateTime(byte[] a, int c, int f, Encoding h)
		{
			object obj;
			string str1 = h.GetString(a, c, f);
			bool flag = !this.zeroDateAsNull;
			if (!flag)
			{
				bool flag1 = !StringColumnReader.IsZeroDate(str1, StringUtil.Nc(this.column.LookupValue("MySQLProviderType"), -1));
				if (!flag1)
				{
					obj = null;
					return obj;
				}
			}
			DateTime dateTime = DateTime.ParseExact(str1.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", null);
			bool num = str1.Length <= 19;
			if (!num)
			{
				string str2 = str1.Substring(20);
				dateTime = dateTime.AddTicks((long)(int.Parse(str2) * (int)Math.Pow(10, (double)(7 - str2.Length))));
			}
			obj = this.timeZoneConverter.ConvertDateTime(this.convertToGmt, dateTime);
			return obj;
		}

		/// <summary>
		/// Length 0 gives null, and with zeroDateAsNull it also sets isNull. Length 4 reads the
		/// date, 7 adds hours, minutes and seconds from c+4 to c+6, and 11 adds a fraction at c+7
		/// that is multiplied by 10 to get ticks, so 500000 becomes 0.5 s. Any other length leaves
		/// every field at 0, which the DateTime constructor rejects with an exception.
		/// </summary>
		private object ReadBinaryDateTime(byte[] a, int c, int f)
		{
			bool flag = false;
			bool flag1 = false;
			bool flag2 = false;
			object obj;
			bool flag3 = f != 0;
			if (!flag3)
			{
				bool flag4 = !this.zeroDateAsNull;
				if (!flag4)
				{
					this.isNull = true;
				}
				obj = null;
				return obj;
			}
			else
			{
				bool flag5 = f != 4;
				if (!flag5)
				{
					flag = true;
				}
				else
				{
					bool flag6 = f != 7;
					if (!flag6)
					{
						flag = true;
						flag1 = true;
					}
					else
					{
						bool flag7 = f != 11;
						if (!flag7)
						{
							flag = true;
							flag1 = true;
							flag2 = true;
						}
					}
				}
				int num = 0;
				int num1 = 0;
				int num2 = 0;
				int num3 = 0;
				int num4 = 0;
				int num5 = 0;
				int num6 = 0;
				bool flag8 = !flag;
				if (!flag8)
				{
					num = IPacketReader.M(a, c);
					num1 = IPacketReader.j(a, c + 2);
					num2 = IPacketReader.j(a, c + 3);
				}
				bool flag9 = !flag1;
				if (!flag9)
				{
					num3 = IPacketReader.j(a, c + 4);
					num4 = IPacketReader.j(a, c + 5);
					num5 = IPacketReader.j(a, c + 6);
				}
				bool flag10 = !flag2;
				if (!flag10)
				{
					num6 = IPacketReader.f(a, c + 7);
				}
				DateTime dateTime = new DateTime(num, num1, num2, num3, num4, num5);
				bool num7 = num6 <= 0;
				if (!num7)
				{
					dateTime = dateTime.AddTicks((long)num6 * 10L);
				}
				obj = this.timeZoneConverter.ConvertDateTime(this.convertToGmt, dateTime);
			}
			return obj;
		}

		private string ReadText(byte[] a, int c, int f)
		{
			string str = this.encoding.GetString(a, c, f);
			return str;
		}

		/// <summary>
		/// Uses the same length rules as ReadBinaryDateTime but builds text instead. Length 0 gives
		/// "0000-00-00 00:00:00" unless zeroDateAsNull is set, in which case it gives null. Length
		/// 11 produces something like "2024-03-05 14:07:09.000123", with the fraction padded to six
		/// digits.
		/// </summary>
		private string FormatBinaryDateTime(byte[] a, int c, int f)
		{
			string str;
			bool flag = false;
			bool flag1 = false;
			bool flag2 = false;
			bool flag3 = f != 0;
			if (!flag3)
			{
				bool flag4 = !this.zeroDateAsNull;
				if (!flag4)
				{
					this.isNull = true;
					str = null;
					return str;
				}
				str = "0000-00-00 00:00:00";
				return str;
			}
			else
			{
				bool flag5 = f != 4;
				if (!flag5)
				{
					flag = true;
				}
				else
				{
					bool flag6 = f != 7;
					if (!flag6)
					{
						flag = true;
						flag1 = true;
					}
					else
					{
						bool flag7 = f != 11;
						if (!flag7)
						{
							flag = true;
							flag1 = true;
							flag2 = true;
						}
					}
				}
				HtmlWriter item = new HtmlWriter();
				bool flag8 = !flag;
				if (!flag8)
				{
					item.pF(this.Pad(IPacketReader.M(a, c), 4)).pF("-");
					item.pF(this.Pad(IPacketReader.j(a, c + 2), 2)).pF("-");
					item.pF(this.Pad(IPacketReader.j(a, c + 3), 2));
				}
				bool flag9 = !flag1;
				if (!flag9)
				{
					item.pF(" ");
					item.pF(this.Pad(IPacketReader.j(a, c + 4), 2)).pF(":");
					item.pF(this.Pad(IPacketReader.j(a, c + 5), 2)).pF(":");
					item.pF(this.Pad(IPacketReader.j(a, c + 6), 2));
				}
				bool flag10 = !flag2;
				if (!flag10)
				{
					item.pF(".");
					item.pF(this.Pad(IPacketReader.f(a, c + 7), 6));
				}
				str = item.ToString();
			}
			return str;
		}

		public void SetRaw(bool a)
		{
			this.isRaw = a;
		}

		/// <summary>
		/// Adds leading zeros up to width c and never truncates.
		/// </summary>
		private string Pad(int a, int c)
		{
			string empty = a.ToString().PadLeft(c, '0');
			return empty;
		}
	}
}
