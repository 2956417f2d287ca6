/*
 * Base for SPNEGO messages, where io encodes and ao decodes. The helpers write and read the length
 * bytes of tag-length-value fields, for lengths up to 65535 in both directions.
 */
namespace dmp230t
{
	internal abstract class NyU
	{
		protected internal static byte[] p = new byte[]
		{
			6,
			6,
			43,
			6,
			1,
			5,
			5,
			2
		};

		public static byte[] G = new byte[]
		{
			6,
			10,
			43,
			6,
			1,
			4,
			1,
			130,
			55,
			2,
			2,
			10
		};

		public static byte[] R = new byte[]
		{
			6,
			9,
			42,
			134,
			72,
			130,
			247,
			18,
			1,
			2,
			2
		};

		public static byte[] Q = new byte[]
		{
			6,
			9,
			42,
			134,
			72,
			134,
			247,
			18,
			1,
			2,
			2
		};

		public abstract byte[] io();

		public abstract void ao(byte[] p0);

		protected internal void D(NWt writer, int length)
		{
			// Lengths up to 127 take one byte; otherwise a marker byte comes first, so 200 is
			// written as 129, 200 and 300 as 130 followed by aQ(300). Larger lengths throw.
			bool flag = length <= 127;
			if (flag)
			{
				writer.YG(length);
			}
			else
			{
				flag = (length <= 255);
				if (flag)
				{
					writer.YG(129);
					writer.YG(length);
				}
				else
				{
					flag = (length <= 65535);
					if (!flag)
					{
						throw new AN("SPNEGO", "Data length to large.");
					}
					writer.YG(130);
					writer.aQ(length);
				}
			}
		}

		protected internal int D(NWj reader)
		{
			int num = reader.oR();
			bool flag = num <= 127;
			int result;
			if (flag)
			{
				result = num;
			}
			else
			{
				// The low seven bits give the number of length bytes; only one or two are
				// accepted, and anything else throws.
				int byteCount = num & 127;
				flag = (byteCount == 1);
				if (flag)
				{
					result = reader.oR();
				}
				else
				{
					flag = (byteCount == 2);
					if (!flag)
					{
						throw new AN("SPNEGO", "Data length to large.");
					}
					result = reader.oX();
				}
			}
			return result;
		}

		protected internal byte[] x(byte[] data)
		{
			NWx writer = new NWm();
			// Prefixes the data with tag 4 and its length; 3 bytes of data give 4, 3 and then the
			// data.
			writer.YG(4);
			this.D(writer, data.Length);
			writer.af(data);
			byte[] result = writer.iN();
			return result;
		}
	}
}
