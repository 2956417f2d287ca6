using System;

namespace rys220G
{
	internal class Hdl
	{
		/// <summary>
		/// djx is the type code that H and C branch on. K is the maximum length, and a negative K
		/// means no limit in both.
		/// </summary>
		public int djx;

		public int K;

		public int g;

		public int t;

		public int J;

		/// <summary>
		/// m sets djy to -1; it is read and written only through o and D(int).
		/// </summary>
		public int djy;

		public bool djz;

		public string B = "";

		public byte[] E = new byte[0];

		public string djw = "";

		public Hdl()
		{
			this.B = "";
			this.djx = 0;
			this.K = 0;
			this.g = 0;
			this.djz = false;
			this.t = 0;
			this.J = 0;
		}

		public Hdl(string name, int maxLength, int type, int decimals, int typeLength, int digits, bool order)
		{
			this.m(name, maxLength, type, decimals, typeLength, digits, order);
		}

		public int m(string name, int maxLength, int type, int decimals, int typeLength, int digits, bool order)
		{
			this.B = name;
			this.djx = type;
			this.K = maxLength;
			this.g = decimals;
			this.t = typeLength;
			this.djz = order;
			this.djy = -1;
			this.J = digits;
			int result = 0;
			return result;
		}

		/// <summary>
		/// Sets the metadata, then stores data in E, converted by type when convert is true. A
		/// dataLength of 0 returns at once, and E keeps whatever it held before.
		/// </summary>
		public int H(string name, int maxLength, int type, int decimals, int typeLength, int digits, bool order, byte[] data, int dataLength, HRx baseData, bool convert)
		{
			this.m(name, maxLength, type, decimals, typeLength, digits, order);
			bool flag = dataLength == 0;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				// Without conversion, E becomes the very array passed in, so later changes the
				// caller makes to it show in E.
				flag = !convert;
				if (flag)
				{
					this.E = data;
					result = 0;
				}
				else
				{
					// Types 8, 9, 10 and 7 are converted only when dataLength is 4, 2, 1 and 8
					// bytes respectively. Any other length returns 0 and leaves E unchanged.
					flag = (type == 8);
					if (flag)
					{
						flag = (dataLength == 4);
						if (flag)
						{
							this.E = HdW.Y(string.Concat(HdK.a(data, this.g, this.djz)));
							result = 0;
						}
						else
						{
							result = 0;
						}
					}
					else
					{
						flag = (type == 9);
						if (flag)
						{
							flag = (dataLength == 2);
							if (flag)
							{
								this.E = HdW.Y(string.Concat(HdK.X(data, this.g, this.djz)));
								result = 0;
							}
							else
							{
								result = 0;
							}
						}
						else
						{
							flag = (type == 10);
							if (flag)
							{
								flag = (dataLength == 1);
								if (flag)
								{
									this.E = HdW.Y(string.Concat(HdK.I(data)));
									result = 0;
								}
								else
								{
									result = 0;
								}
							}
							else
							{
								flag = (type == 7);
								if (flag)
								{
									flag = (dataLength == 8);
									if (flag)
									{
										this.E = HdW.T(Convert.ToString(HdK.r(data)));
										result = 0;
									}
									else
									{
										result = 0;
									}
								}
								else
								{
									// For these types, HRv.a() on baseData decides whether djw
									// also gets the text form. With the order flag set, the bytes
									// go through HdK.a and HdK.p into text. Otherwise they are cut
									// to maxLength before HdK.f, so 10 bytes with maxLength 6 keep
									// the first 6.
									flag = (type == 0 || type == 29 || type == 28 || type == 1 || type == 3);
									if (flag)
									{
										// baseData must be an HRv here; any other object makes
										// this cast throw InvalidCastException.
										HRv v = (HRv)(object)baseData;
										bool flag2 = v.a();
										flag = this.djz;
										string text;
										if (flag)
										{
											data = HdK.a(data, dataLength);
											text = HdK.p(data, 0, data.Length, true);
											flag = flag2;
											if (flag)
											{
												this.djw = text;
											}
											this.E = HdW.T(text);
										}
										else
										{
											flag = (maxLength >= 0 && maxLength < dataLength);
											if (flag)
											{
												data = WK.K(data, 0, maxLength);
											}
											this.E = HdK.f(data);
											flag = flag2;
											if (flag)
											{
												this.djw = HdW.X(this.E);
											}
										}
										result = 0;
									}
									else
									{
										flag = (type == 6);
										if (flag)
										{
											string text = HdK.p(data, 0, dataLength, this.djz);
											// Leading zeros are dropped while more than one char
											// remains, so "00120" becomes "120" and "000" becomes
											// "0".
											while (text.StartsWith("0") && text.Length > 1)
											{
												text = PbT.U(text, 1);
											}
											this.E = HdW.T(text);
											result = 0;
										}
										else
										{
											flag = (type == 2);
											if (flag)
											{
												// baseData.Ud writes into a fixed 128-byte buffer,
												// which is then read as text and trimmed of
												// surrounding whitespace.
												byte[] array = new byte[128];
												baseData.Ud(data, data.Length, t, array, 128);
												string text = HdK.p(array, 0, 128, this.djz);
												text = text.Trim();
												this.E = HdW.T(text);
												result = 0;
											}
											else
											{
												// Other types are cut to maxLength. A negative
												// maxLength means no limit.
												this.E = WK.K(data, 0, (maxLength >= 0 && dataLength > maxLength) ? maxLength : dataLength);
												result = 0;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public string Y()
		{
			string name = this.B;
			return name;
		}

		public int T()
		{
			int length = this.B.Length;
			return length;
		}

		public int b()
		{
			int type = this.djx;
			return type;
		}

		/// <summary>
		/// Returns K, the maximum length.
		/// </summary>
		public int w()
		{
			int pos = this.K;
			return pos;
		}

		public int L()
		{
			int digits = this.J;
			return digits;
		}

		public int N()
		{
			int typelen = this.t;
			return typelen;
		}

		public int o()
		{
			int tail = this.djy;
			return tail;
		}

		public int D(int tail)
		{
			this.djy = tail;
			int result = 0;
			return result;
		}

		public byte[] V()
		{
			byte[] value = this.E;
			return value;
		}

		/// <summary>
		/// Decodes E with HdW.X. By contrast, C() returns djw, which only H (when HRv.a() is true)
		/// or p fills.
		/// </summary>
		public string U()
		{
			string text = HdW.X(this.E);
			return text;
		}

		public string C()
		{
			string text = this.djw;
			return text;
		}

		public void p(string s)
		{
			this.djw = s;
		}

		/// <summary>
		/// Checks data against the column type and stores a copy made with WK.K. It returns 0 on
		/// success and throws HdA with code -1 on bad input. An empty array is stored without any
		/// check.
		/// </summary>
		public int C(byte[] data)
		{
			int num = data.Length;
			bool flag = num == 0;
			int result;
			if (flag)
			{
				this.E = WK.K(data, 0, num);
				result = 0;
			}
			else
			{
				int i = 0;
				int type = this.b();
				switch (type)
				{
				case 8:
				case 9:
				case 10:
					i = 0;
					// Types 8, 9 and 10 accept one optional leading '+' or '-' (bytes 43 and 45)
					// and then only the digits 48 to 57, so "-42" passes and "4.2" throws.
					flag = data[i] == 43 || data[i] == 45;
					if (flag)
					{
						i++;
					}
					while (i < num)
					{
						flag = (data[i] < 48 || data[i] > 57);
						if (flag)
						{
							throw new HdA(-1, "This column may only contain integer data.");
						}
						i++;
					}
					break;
				// Types 2, 5 and 7 are stored without any check.
				case 2:
				case 5:
				case 7:
					break;
				default:
					// Types 0, 28, 29 and 30 skip the length check. Every other type is limited to
					// K bytes when K is non-negative, so a K of 5 rejects a 6-byte value.
					flag = (type == 0 || type == 28 || type == 29 || type == 30);
					if (!flag)
					{
						flag = (this.K >= 0 && num > this.K);
						if (flag)
						{
							throw new HdA(-1, "Value exceeds maximum length for this column.");
						}
					}
					break;
				}
				this.E = WK.K(data, 0, num);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Turns s into bytes with HdW.T, then validates and stores them through C.
		/// </summary>
		public int L(string s)
		{
			int result = this.C(HdW.T(s));
			return result;
		}

		public int I(string s, int encoding)
		{
			int result = this.C(HdW.T(s));
			return result;
		}

		/// <summary>
		/// Copies len bytes from offset in h and hands them to C, which copies them again before
		/// storing.
		/// </summary>
		public int D(byte[] h, int offset, int len)
		{
			int result = this.C(WK.K(h, offset, len));
			return result;
		}
	}
}
