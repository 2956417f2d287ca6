/*
 * Holds one 64-bit column value per row. SetBuffer either marks the value null, reads raw binary
 * chosen by byte width, or sends text bytes to the decoder, which is given this reader as its
 * CharSink. ParseChars builds the number from characters. ReadValue returns the long for type
 * codes 12, 13 and -99, and for other codes converts its string form through the converter. Reset
 * must run before each new value, because parsing adds to the current value and isNull is only
 * ever set, never cleared, by SetBuffer.
 */
namespace Archiving
{
	internal sealed class BigIntColumnReader : Wqx, CharSink
	{
		private readonly DataValue converter;

		private readonly ColumnDefinition column;

		private readonly StreamingTextDecoder decoder;

		private bool isNull;

		private bool isRaw;

		private long value;

		/// <summary>
		/// When true, the type code is passed through TypeCodeMapper.X before it reaches the
		/// converter.
		/// </summary>
		private bool mapTypeCode;

		public BigIntColumnReader(string a, ColumnDefinition d, DataValue e, bool f)
		{
			this.decoder = new StreamingTextDecoder(a, this);
			this.column = d;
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
				bool flag1 = a != 12;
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
							// For any other code the number is turned into text with lR and
							// converted, optionally under a mapped type code.
							str = StringUtil.lR(this.value);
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
				}
			}
			return obj;
		}

		public void Reset()
		{
			this.value = (long)0;
			this.isNull = false;
		}

		/// <summary>
		/// A negative length means null. In raw mode, lengths 1, 2, 4 and 8 pick j, M, ReadUInt32
		/// and r respectively, and length 0 also means null. Any other raw length leaves value as
		/// it was.
		/// </summary>
		public void SetBuffer(byte[] a, int d, int e)
		{
			bool flag = e < 0;
			if (flag)
			{
				this.isNull = true;
			}
			else
			{
				bool flag1 = this.isRaw;
				if (!flag1)
				{
					this.decoder.Write(a, d, e);
				}
				else
				{
					bool flag2 = e != 0;
					if (flag2)
					{
						bool flag3 = e != 1;
						if (flag3)
						{
							bool flag4 = e != 2;
							if (flag4)
							{
								bool flag5 = e != 4;
								if (flag5)
								{
									bool flag6 = e != 8;
									if (!flag6)
									{
										this.value = IPacketReader.r(a, d);
									}
								}
								else
								{
									this.value = this.ReadUInt32(a, d);
								}
							}
							else
							{
								this.value = IPacketReader.M(a, d);
							}
						}
						else
						{
							this.value = IPacketReader.j(a, d);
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
		/// A sign is recognised only at index 0. Every other character adds its digit without being
		/// checked as one. For "-42", the digits give 4 and then 42, and the sign makes it -42.
		/// </summary>
		public void ParseChars(char[] a, int d, int e)
		{
			int sign = 1;
			for (int index = 0; index < e; index++)
			{
				char chr = a[d + index];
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
				this.value = this.value * 10L + (chr - '0');
			}
			this.value = this.value * (long)sign;
		}

		/// <summary>
		/// Assembles four bytes with the least significant one at offset d, and masks the top byte
		/// so the result stays non-negative. For example, bytes 1, 0, 0, 128 give 2147483649.
		/// </summary>
		private long ReadUInt32(byte[] a, int d)
		{
			long num = 4278190080L & (long)a[3 + d] << 24 | (long)(16711680 & a[2 + d] << 16) | (long)(65280 & a[1 + d] << 8) | (long)(255 & a[d]);
			return num;
		}
	}
}
