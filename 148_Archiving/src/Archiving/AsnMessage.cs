/*
 * Base for messages built as nested tag, length and content sequences. Subclasses implement Encode
 * and Decode and share WriteLength, ReadLength and WrapOctets, so length prefixes are written and
 * read in one matching scheme. The static byte arrays are prebuilt items that subclasses place
 * into their output as they are.
 */
namespace Archiving
{
	internal abstract class AsnMessage
	{
		protected internal static byte[] HeaderOid = new byte[] { 6, 6, 43, 6, 1, 5, 5, 2 };

		public static byte[] AuthOid = new byte[] { 6, 10, 43, 6, 1, 4, 1, 130, 55, 2, 2, 10 };

		public static byte[] DigestOid = new byte[] { 6, 9, 42, 134, 72, 130, 247, 18, 1, 2, 2 };

		public static byte[] MacOid = new byte[] { 6, 9, 42, 134, 72, 134, 247, 18, 1, 2, 2 };

		protected AsnMessage()
		{
		}

		public abstract byte[] Encode();

		public abstract void Decode(byte[] p0);

		/// <summary>
		/// Lengths up to 127 go to vm alone. Up to 255 they are preceded by 129, and up to 65535 by
		/// 130 with vR taking the value. Anything larger throws. For example, 200 yields 129 then
		/// 200.
		/// </summary>
		protected internal void WriteLength(WMW a, int c)
		{
			bool num = c <= 127;
			if (!num)
			{
				num = c <= 255;
				if (!num)
				{
					num = c <= 65535;
					if (!num)
					{
						throw ExceptionFactory.CreateDefaultError(new ErrorReport(65539, "Data length too large."));
					}
					a.vm(130);
					a.vR(c);
				}
				else
				{
					a.vm(129);
					a.vm(c);
				}
			}
			else
			{
				a.vm(c);
			}
		}

		/// <summary>
		/// Mirrors WriteLength. A first value over 127 carries in its low seven bits the count of
		/// length bytes that follow: 129 gives 1 and reads one more value, 130 gives 2 and reads
		/// through ax. Any other count throws.
		/// </summary>
		protected internal int ReadLength(WMC a)
		{
			int num = a.aB();
			int num1;
			int num2 = num;
			if (num2 > 127)
			{
				int num3 = num2 & 127;
				bool num4 = num3 != 1;
				if (!num4)
				{
					num1 = a.aB();
				}
				else
				{
					bool num5 = num3 != 2;
					if (!num5)
					{
						num1 = a.ax();
					}
					else
					{
						throw ExceptionFactory.CreateDefaultError(new ErrorReport(65539, "Data length too large."));
					}
				}
			}
			else
			{
				num1 = num2;
			}
			return num1;
		}

		/// <summary>
		/// Emits tag 4, then the length of the input, then the input itself.
		/// </summary>
		protected internal byte[] WrapOctets(byte[] a)
		{
			BufferWriter wME = new TokenWriter();
			wME.vm(4);
			this.WriteLength(wME, (int)a.Length);
			wME.vQ(a);
			byte[] numArray = wME.FW();
			return numArray;
		}
	}
}
