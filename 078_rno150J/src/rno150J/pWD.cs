/*
 * Writes parameter values to a pXK stream through one static writer per column type. Each writer
 * checks for null, converts the object with a pWv helper, then passes a length or intype value and
 * the data to tds calls in a fixed order. Null is handled in different ways: plain typed writers
 * refuse it, nullable-type writers send H(0), and the long and fixed-length writers send one of
 * the pWi arrays. Some writers refuse every value and others accept only null. Every writer with a
 * catch turns any failure, its own pWR included, into a new pWR built from XTv.c, at severity 20
 * except in the Unicode variable writer.
 */
using System;

namespace rno150J
{
	//
	//	This class converts the object into the requested T-SQL type.
	//
	internal class pWD
	{
		/// <summary>
		/// Sends the array length to H and then the array to N; null sends only H(0), the same
		/// first call an empty array makes.
		/// </summary>
		public static void i(pXK tds, byte[] val)
		{
			if(val != null)
			{
				// write length
				tds.H(val.Length);
				// write bytes
				tds.N(val);
			}
			else// treat as null
			{
				tds.H(0);
			}
			return;
		}

		/// <summary>
		/// The length given to H is val.Length, a count of UTF-16 code units rather than of encoded
		/// bytes; the characters go through l.
		/// </summary>
		public static void v(pXK tds, string val)
		{
			if(val != null)
			{
				// write length
				tds.H(val.Length);
				// write chars
				tds.l(val);
			}
			else // insert null
			{
				tds.H(0);
			}
			return;
		}


		/// <summary>
		/// Same as the string writer above but the length goes through the two-byte writer, the
		/// null case included.
		/// </summary>
		public static void X(pXK tds, string val)
		{
			if(val != null)
			{
				// write length
				tds.w(val.Length);
				// write chars
				tds.l(val);
			}
			else // insert null
			{
				tds.w(0);
			}
			return;
		}

		/// <summary>
		/// Refuses every value, null included: the catch wraps the inner pWR again, so the caller
		/// sees severity 20, not 1.
		/// </summary>
		public static void w(pXK tds, object val)
		{
			try
			{
				throw new pWR(1, pWK.E("TYPE_NULLTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// A null value is refused with an error naming INT1 instead of being encoded; otherwise
		/// pWv.j converts the value to int and H receives it.
		/// </summary>
		public static void r(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("INT1"));
				}
				int ival = pWv.j(val);
				tds.H(ival);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// The converted bool reaches H as 1 or 0.
		/// </summary>
		public static void b(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("BIT"));
				}
				bool oval = pWv.N(val);
				tds.H((oval ? 1 : 0));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
			return ;
		}

		/// <summary>
		/// Differs from the INT1 writer only in passing the int to w; the INT4 and INT8 writers
		/// below follow the same pattern with c and with pWv.b and A.
		/// </summary>
		public static void u(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("INT2"));
				}
				int ival = pWv.j(val);
				tds.w(ival);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void m(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("INT4"));
				}
				int ival = pWv.j(val);
				tds.c(ival);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Both date-time writers convert with pWv.fl and differ only in the encoder, pWv.p here
		/// and pWv.A in the DATETIME writer; the bytes go to N with nothing before them.
		/// </summary>
		public static void K(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("DATETIM4"));
				}
				System.DateTime dval = pWv.fl(val);
				byte[] ival = pWv.p(dval);
				tds.N(ival);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// The double from pWv.o is narrowed to float, so digits beyond float precision, about
		/// seven, are lost before E sees the value.
		/// </summary>
		public static void A(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("FLT4"));
				}
				float fval = (float) pWv.o(val);
				tds.E(fval);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Refuses all input: null with the u message, anything else with the E message, both
		/// rewrapped at severity 20.
		/// </summary>
		public static void p(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("MONEY"));
				}
				throw new pWR(20, pWK.E("MONEY"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void f(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("DATETIME"));
				}
				System.DateTime dval = pWv.fl(val);
				byte[] ival = pWv.A(dval);
				tds.N(ival);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void Ce(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("FLT8"));
				}
				double dval = pWv.o(val);
				tds.i(dval);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Has the same all-refusing shape as the MONEY writer.
		/// </summary>
		public static void CC(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("MONEY4"));
				}
				throw new pWR(20, pWK.E("MONEY4"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void Ci(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					throw new pWR(20, pWK.u("INT8"));
				}
				long ival = pWv.b(val);
				tds.A(ival);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Null sends just H(0). Otherwise H(0x10) is called before the array length is checked, so
		/// a converted array that isn't 16 long fails after that call.
		/// </summary>
		public static void Cv(pXK tds, object val)
		{
			try
			{
				if (val == null)
				{
					tds.H(0);
					return; 
				}

				byte[] guidVal = pWv.E(val);
				tds.H(0x10);			// write intype length
				if(guidVal.Length != 0x10)	// verify guid is correct length
				{
					throw new pWR(20, pWK.l(val, "GUID"));
				}
				
				tds.N(guidVal);	// write out bytes
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Sends intype to H and then the value at that width; intype must be 1, 2, 4 or 8.
		/// </summary>
		public static void K(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return;		// don't encode null any further
				}
				else
				{
					tds.H(intype);
				}
			

				// write the int out according to the requested size
				int ival;		// temp int
				long lval;		// temp long
				switch(intype)
				{
					case 1: 
						ival = pWv.j(val);
						// The byte cast keeps only the low 8 bits, so 300 becomes 44 and -1
						// becomes 255.
						tds.H((byte) ival);
						break;

					case 2:
						ival = pWv.j(val);
						// The mask keeps the low 16 bits, so -1 reaches w as 65535 and 70000 as
						// 4464.
						tds.w(ival & 0xffff);
						break;

					case 4:
						ival = pWv.j(val);
						tds.c(ival);
						break;

					case 8:
						lval = pWv.b(val);
						tds.A(lval);
						break;

					// Any other width throws at severity 16, which is rewrapped as 20 below; by
					// then intype has already been passed to H.
					default:
						throw new pWR(16, pWK.E("int(" + intype + ")"));
				}
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Accepts only null, sent as H(0); any number is refused.
		/// </summary>
		public static void O(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0x0);
					return ;
				}
				throw new pWR(20, pWK.E("DECIMALTYPE and NUMERICTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Null gives H(0); otherwise intype and then 1 or 0 go to H.
		/// </summary>
		public static void m(pXK tds, int intype, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0x0);
					return ;
				}
				bool bval = pWv.N(val);
				tds.H(intype);
				tds.H((bval ? 1 : 0));
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Encodes the magnitude and the sign apart. The absolute value times 10^scale is rounded
		/// with Math.Round's default round-to-even rule, so 2.5 at scale 0 becomes 2.
		/// </summary>
		public static void g(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}

				// convert
				double dval = pWv.o(val);

				// adjust for sign
				bool neg = dval < 0;
				if(neg)
				{
					dval *= -1;
				}

				// Example: -2.5 with scale 1 gives 2.5, then 25.0, so lval is 25, size is 4, and
				// the calls are H(5), H(0), c(25).
				dval = System.Math.Pow(10, scale) * dval;
				long lval = (long) System.Math.Round(dval);

				// write data
				byte size = 0;

				// Only 1 through 999999999 take size 4. Zero and larger values take size 8, so 0.4
				// at scale 0 rounds to 0 and is sent with size 8.
				if((1 <= lval && lval <= 999999999))
				{
					size = 4;
				}
				else
				{
					size = 8;
				}
				// write out
				tds.H(size + 1);				// write out length
				// The flag is 0 for negative and 1 otherwise, so zero counts as positive.
				tds.H((neg ? 0 : 1));
				if(size == 4)
				{
					tds.c((int) lval);
				}
				else
				{
					tds.A((long) lval);
				}
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// intype 4 sends H(4) and a float; any other intype, not only 8, sends H(8) and a double.
		/// </summary>
		public static void J(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}

				// convert
				double dval = pWv.o(val);

				// just write out normally
				if(intype == 4)
				{
					tds.H(4);
					tds.E((float) dval);
				}
				else
				{
					tds.H(8);
					tds.i((double) dval);
				}
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// This writer and the DATETIMEOFFSET, CHAR, VARCHAR, BINARY and VARBINARY writers below
		/// accept only null, which they send as H(0), and refuse any other value.
		/// </summary>
		public static void p(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				throw new pWR(20, pWK.E("MONEYNTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// intype 4 picks pWv.p and size 4; anything else picks pWv.A and size 8. S is given only
		/// the first size bytes of the result.
		/// </summary>
		public static void W(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				System.DateTime dt = pWv.fl(val);

				byte[] bytes;
				int size;
				if(intype == 4)
				{
					bytes = pWv.p(dt);
					size = 4;
				}
				else
				{
					bytes = pWv.A(dt);
					size = 8;
				}
				tds.H(size);
				tds.S(bytes, 0, size);
				return ;			
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Sends H(3) and then the first three bytes from pWv.X.
		/// </summary>
		public static void CX(pXK tds, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				System.DateTime dt = pWv.fl(val);
				byte[] bytes = pWv.X(dt);
				tds.H(3);	// write length
				tds.S(bytes, 0, 3);
				return ;			
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Unlike the DATETIME writer, this one passes scale to pWv.A and puts intype, not a
		/// length, before the bytes.
		/// </summary>
		public static void r(pXK tds, int intype, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);		// write NULL_TYPE_LEN for parameter (0)
					return ;
				}
				System.DateTime dt = pWv.fl(val);
				byte[] bytes = pWv.A(dt, scale);
				tds.H(intype);
				tds.N(bytes);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Sends intype, then the time bytes from pWv.A with scale, then the date bytes from pWv.X,
		/// in that order.
		/// </summary>
		public static void b(pXK tds, int intype, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);		// write NULL_TYPE_LEN for parameter (0)
					return ;
				}
				System.DateTime dt = pWv.fl(val);
				byte[] date = pWv.X(dt);
				byte[] time = pWv.A(dt, scale);
				tds.H(intype);
				tds.N(time);
				tds.N(date);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void H(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				throw new pWR(20, pWK.E("DATETIMEOFFSETNTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void l(pXK tds, int intype, short prec, short scale, Object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				throw new pWR(20, pWK.E("CHARTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void q(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				throw new pWR(20, pWK.E("VARCHARTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void Y(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				throw new pWR(20, pWK.E("BINARYTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void F(pXK tds, int intype, short prec, short scale, object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);
					return ;
				}
				throw new pWR(20, pWK.E("VARBINARYTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		// LongBinary (basically an image) 
		public static void o(pXK tds, long type_info, int maxLen, short scale, short collation, Object val)
		{
			try
			{
				// isNull picks the streamed form for null and for data alike. When it is true,
				// null sends pWi.cnb, and data sends its length to A and c, the bytes to N, then
				// u(0). When it is false, null sends pWi.cmz and data is length-prefixed through
				// w.
				bool isNull = (type_info >= pWi.cml && maxLen == 0xffff);

				if(val == null)
				{
					if(isNull)
					{
						tds.N(pWi.cnb);
					}
					else
					{
						tds.N(pWi.cmz);
					}
				}
				else
				{
					byte[] rgbVal = pWv.m(val);
					if(isNull)
					{
						tds.A(rgbVal.Length);
						tds.c(rgbVal.Length);
						tds.N(rgbVal);
						// terminator for streaming
						tds.u(0);					
					}
					//make sure only what can be handled by TDS goes through
					else if(rgbVal.Length > maxLen)
					{
						// Longer data is cut without an error: with maxLen 8000 and 9000 bytes, w
						// gets 8000 and only the first 8000 bytes go out.
						tds.w(maxLen);
						tds.S(rgbVal, 0, maxLen);
					}
					else
					{
						tds.w(rgbVal.Length);
						tds.N(rgbVal);
					}
				}
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		// LongChar (basically a clob) 
		public static void F(pXK tds, long type_info, pXi encoding, int maxLen, short scale, short collation, Object val)
		{
			try
			{
				// Same layout as the binary writer above. The string is first turned into bytes by
				// encoding.c, or by pXK.o with pWU.u when encoding is null, and maxLen is compared
				// against those bytes, not characters.
				bool isNull = (type_info >= pWi.cml && maxLen == 0xffff);
				if(val == null)
				{
					if(isNull)
					{
						tds.N(pWi.cnb);
					}
					else
					{
						tds.N(pWi.cmz);
					}
				}
				else
				{
					String value = pWv.v(val); 

					// convert the string to external bytes
					byte[] convertedBytes;
					if (encoding != null)
					{
						convertedBytes = encoding.c(value);
					}
					else
					{
						convertedBytes = pXK.o(value, pWU.u);
					}

					if(isNull)
					{
						tds.A(convertedBytes.Length);
						tds.c(convertedBytes.Length);
						// send out bytes and terminator bytes -- TDS Stream
						tds.N(convertedBytes);
						tds.u(0);
					}
					else if(convertedBytes.Length > maxLen)
					{
						tds.w(maxLen);
						tds.S(convertedBytes, 0, maxLen);
					}
					else
					{
						tds.w(convertedBytes.Length);
						tds.N(convertedBytes);
					}				
				}
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Always sends exactly maxLen bytes after w(maxLen). The value is copied into a zeroed
		/// array of that size, so {1,2} with maxLen 4 goes out as {1,2,0,0} and longer input is
		/// cut.
		/// </summary>
		public static void b(pXK tds, int maxLen, short scale, short collation, Object val)
		{
			byte[] rgbVal;
			try
			{
				if(val == null)
				{
					tds.N(pWi.cmz);	// write NULL_TYPE_LEN for parameter (0xFFFF)
					return ;
				}

				rgbVal = pWv.m(val);
				// A negative maxLen makes this allocation throw, and that failure is rewrapped
				// below.
				byte[] newArr = new byte[maxLen];
				//make sure only what can be handled by TDS goes through
				Int32 i = 0;
				while(i < rgbVal.Length && i < newArr.Length)
				{
					newArr[i] = rgbVal[i];
					i++;
				}
				tds.w(maxLen);
				tds.N(newArr);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// w gets maxLen and exactly maxLen bytes follow: longer input is cut, shorter input is
		/// padded, so with maxLen 5 and 2 converted bytes, three ' ' bytes are appended.
		/// </summary>
		public static void f(pXK tds, pXi encoding, int maxLen, short scale, short collation, Object val)
		{
			String value = null;
			byte[] convertedBytes;
			try
			{
				if(val == null)
				{
					tds.N(pWi.cmz);	// write NULL_TYPE_LEN for parameter (0xFFFF)
					return ;
				}

				value = pWv.v(val);
				if (encoding != null)
				{
					convertedBytes = encoding.c(value);
				}
				else
				{
					convertedBytes = pXK.o(value, pWU.u);
				}

				//make sure only what can be handled by TDS goes through
				tds.w(maxLen);

				// If the converted bytes are long enough they can be sent out directly
				if (convertedBytes.Length >= maxLen) 
				{
					tds.S(convertedBytes, 0, maxLen);	
				}
				else
				{
					// Need to pad with extra spaces
					tds.N(convertedBytes);
					int paddingNeeded   = maxLen - convertedBytes.Length;
					byte[] paddingBytes = new byte[paddingNeeded];
					for (int i=0; i<paddingNeeded; i++)
					{
						paddingBytes[i] = (byte)' ';
					}
					tds.N(paddingBytes);
				}

				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}
  
		// Unicode types
		public static void s(pXK tds, long type_info, int maxLen, short scale, 
							short collation, object val)
		{
			try
			{
				// Same null and length rules as the binary writer, but the string is converted
				// with pXK.o and pWU.f, and maxLen limits the converted bytes.
				bool isNull = (type_info >= pWi.cml && maxLen == 0xffff);

				if(val == null)
				{
					if(isNull)
					{
						tds.N(pWi.cnb);
					}
					else
					{
						tds.N(pWi.cmz);
					}
				}
				else
				{
					String value = pWv.v(val);
					byte[] newVal = pXK.o(value, pWU.f);					
					if(isNull)
					{
						tds.A(newVal.Length);
						tds.c(newVal.Length);
						tds.N(newVal);
						// terminator for streaming
						tds.u(0);					
					}			
					else if(newVal.Length > maxLen)
					{
						tds.w(maxLen);
						tds.S(newVal, 0, maxLen);
					}
					else
					{
						tds.w(newVal.Length);
						tds.N(newVal);
					}
				}
				return ;	
			}
			catch(System.Exception e)
			{
				// This writer rethrows at severity 0, unlike the severity 20 used by the other
				// writers.
				throw new pWR(0, XTv.c(e));
			}
		}

		// Unicode types
		public static void T(pXK tds, int maxLen, short scale, short collation,
							 object val)
		{
			byte[] newVal;
			try
			{
				if(val == null)
				{
					tds.N(pWi.cmz);	// write NULL_TYPE_LEN for parameter (0xFFFF)
					return ;
				}
				String value = pWv.v(val);
				newVal = pXK.o(value, pWU.f);
				
				//make sure only what can be handled by TDS goes through
				tds.w(maxLen);

				// Same cut-or-pad rule as the fixed char writer, but the padding is written as
				// pairs of ' ' and 0.
				if(newVal.Length >= maxLen)
				{
					tds.S(newVal, 0, maxLen);
				}
				else
				{
					tds.N(newVal);
					// pad out with unicode spaces
					int paddingNeeded = maxLen - newVal.Length;
					byte []paddingBytes = new byte[paddingNeeded];
					// Each pass writes two bytes, so paddingNeeded must be even; an odd count puts
					// i+1 past the end, and that exception is rewrapped.
					for(int i=0; i<paddingNeeded; i+=2)
					{
						paddingBytes[i] = (byte)' ';
						paddingBytes[i+1] = 0;
					}

					tds.N(paddingBytes);
				}
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Refuses every value, null included, like the UDT writer below.
		/// </summary>
		public static void D(pXK tds, int maxSize, short scale, short collation,
							 object val)
		{
			try
			{
				throw new pWR(1,pWK.E("XMLTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		public static void U(pXK tds, int maxSize, short scale, short collation,
							 object val)
		{
			try
			{
				throw new pWR(1,pWK.E("UDTTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}
    

		/// <summary>
		/// The full converted length goes to c with no cut at maxLen, and null sends H(0) rather
		/// than a pWi array.
		/// </summary>
		public static void Q(pXK tds, pXi encoding, int maxLen, short scale, 
							short collation, Object val)
		{
			try
			{
				if(val == null)
				{
					tds.H(0);	// always empty if val is null
					return ;
				}

				// convert the string to external bytes
				String value = pWv.v(val); 
				byte[] convertedBytes;
				if (encoding != null)
				{
					convertedBytes = encoding.c(value);
				}
				else
				{
					convertedBytes = pXK.o(value, pWU.u);
				}

				tds.c(convertedBytes.Length);
				tds.N(convertedBytes);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Null sends pWi.cna; any other value is refused.
		/// </summary>
		public static void x(pXK tds, int type_info, short scale, short collation, Object val)
		{
			try
			{
				if(val == null)
				{
					tds.N(pWi.cna);
				}
				else
				{
					throw new pWR(1, pWK.E("IMAGETYPE"));
				}
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}
		
		/// <summary>
		/// Same shape as the text writer above, but it converts with pXK.o and pWU.f instead of an
		/// encoding.
		/// </summary>
		public static void r(pXK tds, int type_info, short scale, short collation, Object val)
		{
			byte[] newVal;

			try
			{
				if(val == null)
				{
					tds.H(0);	// always empty if val is null
					return ;
				}

				String value = pWv.v(val); 
				newVal = pXK.o(value, pWU.f);
				tds.c(newVal.Length);				// write chunk size
				tds.N(newVal);
				return ;
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}

		/// <summary>
		/// Null sends u(0) instead of H(0); any other value is refused.
		/// </summary>
		public static void s(pXK tds, int type_info, short scale, short collation, object val)
		{
			try
			{
				if(val == null)
				{
					tds.u(0);
					return ;
				}
				throw new pWR(20, pWK.E("SSVARIANTTYPE"));
			}
			catch(System.Exception e)
			{
				throw new pWR(20, XTv.c(e));
			}
		}
	}
}
