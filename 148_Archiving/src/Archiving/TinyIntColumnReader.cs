/*
 * Holds one signed 8-bit column value per row. SetBuffer either marks null, reads one raw byte, or
 * sends text bytes to the decoder, which is given this reader as its CharSink. ReadValue returns
 * the sbyte for type codes 14, 13 and -99, and for other codes converts its lk text form. Reset
 * must come before each value because ParseChars adds to the current value.
 */
namespace Archiving
{
	internal sealed class TinyIntColumnReader : Wqx, CharSink
	{
		private readonly DataValue converter;

		private readonly ColumnDefinition column;

		private readonly StreamingTextDecoder decoder;

		private bool isNull;

		private bool isRaw;

		private sbyte value;

		public TinyIntColumnReader(string a, ColumnDefinition c, DataValue d)
		{
			this.decoder = new StreamingTextDecoder(a, this);
			this.column = c;
			this.converter = d;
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
				bool flag1 = a != 14;
				if (!flag1)
				{
					obj = this.value;
				}
				else
				{
					bool flag2 = a != 13;
					if (!flag2)
					{
						obj = this.value;
					}
					else
					{
						flag2 = a != -99;
						if (!flag2)
						{
							obj = this.value;
						}
						else
						{
							str = StringUtil.lk((int)this.value);
							obj = this.converter.iW(str, a, this.column.Rank());
						}
					}
				}
			}
			return obj;
		}

		public void Reset()
		{
			this.value = 0;
			this.isNull = false;
		}

		/// <summary>
		/// A negative length means null. In raw mode, length 0 also means null and length 1 reads
		/// through j cast to sbyte. Any other raw length leaves value as it was.
		/// </summary>
		public void SetBuffer(byte[] a, int c, int d)
		{
			bool flag = d < 0;
			if (flag)
			{
				this.isNull = true;
			}
			else
			{
				bool flag1 = this.isRaw;
				if (!flag1)
				{
					this.decoder.Write(a, c, d);
				}
				else
				{
					bool flag2 = d != 0;
					if (flag2)
					{
						bool flag3 = d != 1;
						if (!flag3)
						{
							this.value = (sbyte)IPacketReader.j(a, c);
							return;
						}
					}
					else
					{
						this.isNull = true;
					}
				}
			}
		}

		public void SetRaw(bool a)
		{
			this.isRaw = a;
		}

		/// <summary>
		/// Each step is cast back to sbyte, so values beyond the range wrap. For "200", the last
		/// step gives 200, which casts to -56. A '-' at index 0 flips the sign only after all
		/// digits are read.
		/// </summary>
		public void ParseChars(char[] a, int c, int d)
		{
			int sign = 1;
			for (int index = 0; index < d; index++)
			{
				char chr = a[c + index];
				if (index == 0)
				{
					if (chr == '-')
					{
						sign = -1;
						continue;
					}
					if (chr == '+')
					{
						continue;
					}
				}
				this.value = (sbyte)(this.value * 10 + (chr - '0'));
			}
			this.value = (sbyte)(this.value * sign);
		}
	}
}
