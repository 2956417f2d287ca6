/*
 * Holds one 16-bit column value per row. SetBuffer either marks null, reads raw binary, or sends
 * text bytes to the decoder, which is given this reader as its CharSink. ReadValue returns the
 * short for type codes 10, 13 and -99, and for other codes converts its lk text form. There is no
 * type-code mapping here. Reset must come before each value because ParseChars adds to the current
 * value.
 */
namespace Archiving
{
	internal sealed class SmallIntColumnReader : Wqx, CharSink
	{
		private readonly DataValue converter;

		private readonly ColumnDefinition column;

		private readonly StreamingTextDecoder decoder;

		private short value;

		private bool isNull;

		private bool isRaw;

		public SmallIntColumnReader(string a, ColumnDefinition c, DataValue d)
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
				bool flag2 = (a == 10 || a == 13 ? false : a != -99);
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
			return obj;
		}

		public void Reset()
		{
			this.value = 0;
			this.isNull = false;
		}

		/// <summary>
		/// A negative length means null. In raw mode, length 1 reads through j and length 2 through
		/// M, each cast to short, and length 0 also means null. Any other raw length leaves value
		/// as it was.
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
						if (flag3)
						{
							bool flag4 = d != 2;
							if (!flag4)
							{
								this.value = (short)IPacketReader.M(a, c);
							}
						}
						else
						{
							this.value = (short)IPacketReader.j(a, c);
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
		/// Each step is done in int and cast back to short, so out-of-range text wraps. For
		/// "40000", the last step gives 40000, which casts to -25536. The sign is applied only
		/// after all digits are read.
		/// </summary>
		public void ParseChars(char[] a, int c, int d)
		{
			short sign = 1;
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
				this.value = (short)(this.value * 10 + (chr - '0'));
			}
			this.value = (short)(this.value * sign);
		}
	}
}
