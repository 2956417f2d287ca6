using System.Text;

namespace Aggregates
{
	internal class ObjectIdentifierElement : Asn1Element
	{
		internal string Identifier;

		public ObjectIdentifierElement()
		{
			k = 6;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.I(this.Identifier, k);
		}

		protected internal override void DecodeBody()
		{
			this.Identifier = FormatIdentifier(this.DecodeSubidentifiers());
		}

		private int[] DecodeSubidentifiers()
		{
			int subId;
			// Starts at 1 so that slot 0 is free for the first arc, which is split off below.
			int ps = 1;
			int[] val = new int[255];
			int offs;
			int left;
			int b;
			int[] retVal;
			int[] retVal1;
			bool flag = this.f != 0;
			if (!flag)
			{
				throw new Asn1Exception(446, "Error decoding.");
			}
			offs = 0;
			left = this.f;
			while (left > 0)
			{
				subId = 0;
				do
				{
					b = gas[offs++] & 255;
					// Rejects a value whose top seven bits are set, since shifting it left by
					// seven more would overflow 32 bits.
					flag = (subId & 4261412864L) == 0L;
					if (!flag)
					{
						throw new Asn1Exception(446, "Error decoding: subidentifier too loong.");
					}
					// -129 clears bit 7; a set bit 7 means another byte follows.
					subId = (subId << 7) + (b & -129);
					left--;
					flag = (b & 128) != 0;
				}
				while (flag);
				flag = ps != 255;
				if (!flag)
				{
					throw new Asn1Exception(446, string.Concat("Error decoding: MaxObjID value (", 255, ") has been reached."));
				}
				val[ps++] = subId;
			}
			retVal = new int[ps];
			Asn1Arrays.a(val, 0, retVal, 0, ps);
			// The first subidentifier packs two arcs as 40*a+b: bytes 2A 86 48 give 42 and 840, so
			// the result is 1.2.840.
			subId = retVal[1];
			retVal[0] = subId / 40;
			retVal[1] = subId % 40;
			retVal1 = retVal;
			return retVal1;
		}

		private static string FormatIdentifier(int[] c)
		{
			StringBuilder retVal = new StringBuilder();
			int num = c.Length;
			int num1 = 0;
			while (num1 < num)
			{
				// The mask prints any value that went negative after shifting as its unsigned
				// 32-bit number.
				retVal.Append(4294967295L & c[num1]);

				bool flag = num1 >= num - 1;
				if (!flag)
				{
					retVal.Append('.');
				}
				num1++;
			}
			string str = retVal.ToString();
			return str;
		}
	}
}
