/*
 * OBJECT IDENTIFIER element (tag 6); once decoded, the content becomes a dotted string in Oid.
 */
using System.Text;

namespace QueryRewriting
{
	internal class Asn1ObjectIdentifier : Asn1Object
	{
		internal string Oid;

		public Asn1ObjectIdentifier()
		{
			Tag = 6;
		}

		public override void Encode(Asn1Validator e)
		{
			e.A(Oid, Tag);
		}

		protected internal override void OnDecoded()
		{
			this.Oid = FormatArcs(DecodeArcs());
		}

		/// <summary>
		/// Reads base-128 subidentifiers, where a set high bit means more bytes follow, into slots
		/// starting at index 1, then splits the first one into two arcs. For example, content 2A 86
		/// 48 gives 42 and then 6*128+72 = 840; 42 splits into 1 and 2, giving 1.2.840.
		/// </summary>
		private int[] DecodeArcs()
		{
			int i = 1;
			int[] k = new int[255];
			if (ContentLength == 0)
			{
				throw new PgpException(446, "Error decoding.");
			}
			int h = 0;
			for (int q = ContentLength; q > 0; )
			{
				int l = 0;
				int b;
				do
				{
					b = Content[h++] & 0xFF;
					// Rejects a subidentifier before the next 7-bit shift would push bits past 32.
					if ((l & 0xFE000000) != 0)
					{
						throw new PgpException(446, "Error decoding: subidentifier too long.");
					}
					l = (l << 7) + (b & 0x7F);
					q--;
				}
				while ((b & 0x80) != 0);
				// The fixed 255-slot buffer holds at most 254 subidentifiers, because slot 0 is
				// reserved for the split.
				if (i == 0xFF)
				{
					throw new PgpException(446, "Error decoding: MaxObjID value (" + 0xFF + ") has been reached.");
				}
				k[i++] = l;
			}
			int[] g = new int[i];
			ArrayUtil.U(k, 0, g, 0, i);
			int m = g[1];
			g[0] = m / 40;
			g[1] = m % 40;
			int[] c = g;
			return c;
		}

		private static string FormatArcs(int[] e)
		{
			StringBuilder g = new StringBuilder();
			int h = e.Length;
			for (int i = 0; i < h; i++)
			{
				// Masking with 0xffffffffL prints each arc as an unsigned value.
				g.Append(e[i] & 0xffffffffL);
				if (i < h - 1)
				{
					g.Append('.');
				}
			}
			string f = g.ToString();
			return f;
		}
	}
}
