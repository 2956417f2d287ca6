/*
 * Holds one 32-bit column value per row. SetBuffer either marks null, reads raw binary chosen by
 * width, or sends text bytes to the decoder, which is given this reader as its CharSink. ReadValue
 * returns the int for type codes 11, 13 and -99, and for other codes converts its lk text form,
 * optionally under TypeCodeMapper.X. Reset must come before each value because ParseChars adds to
 * the current value.
 */
namespace Archiving
{
	internal sealed class IntColumnReader : Wqx, CharSink
	{
		private readonly DataValue converter;

		private readonly ColumnDefinition column;

		private readonly StreamingTextDecoder decoder;

		private bool isNull;

		private int value;

		private bool isRaw;

		private bool mapTypeCode;

		public IntColumnReader(string a, ColumnDefinition c, DataValue d, bool h)
		{
			this.decoder = new StreamingTextDecoder(a, this);
			this.column = c;
			this.converter = d;
			this.mapTypeCode = h;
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
				// This is true for every code except 11, 13 and -99, and only those three return
				// the raw int.
				bool flag2 = (a == 11 || a == 13 ? false : a != -99);
				if (!flag2)
				{
					obj = this.value;
				}
				else
				{
					str = StringUtil.lk(this.value);
					bool flag3 = !this.mapTypeCode;
					if (!flag3)
					{
						obj = this.converter.iW(str, TypeCodeMapper.X(a), this.column.Rank());
					}
					else
					{
						obj = this.converter.iW(str, a, this.column.Rank());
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
		/// A negative length means null. In raw mode, lengths 1, 2 and 4 read through j, M and f
		/// respectively, and length 0 also means null. Any other raw length leaves value as it was.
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
							if (flag4)
							{
								bool flag5 = d != 4;
								if (!flag5)
								{
									this.value = IPacketReader.f(a, c);
								}
							}
							else
							{
								this.value = IPacketReader.M(a, c);
							}
						}
						else
						{
							this.value = IPacketReader.j(a, c);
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
		/// A leading '+' or '-' is handled only at index 0, so "+7" gives 7. Digits are added onto
		/// the existing value, so without Reset an earlier 12 followed by "3" would give 123.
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
				this.value = this.value * 10 + (chr - '0');
			}
			this.value = this.value * sign;
		}
	}
}
