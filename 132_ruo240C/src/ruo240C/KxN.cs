/*
 * Base for request builders. It holds the session, the connection and its KxE, and a list of
 * header items seeded with one Kzd built from the connection's Bw value. H writes that list into a
 * buffer, and v rewrites an identity inside bytes already written.
 */
namespace ruo240C
{
	internal abstract class KxN
	{
		protected internal KxN(KdE acusession, KWi con)
		{
            this.B = acusession;
			this.h.Add(new Kzd(con.Bw(), 1L));
			this.t = con;
			this.T = con.BK();
		}

		public abstract KWt Bh();

		protected internal static void H(vaG<KzY> items, KYP writer)
		{
			// The total is 4 plus each item's k. For example, items with k 18 and 22 give 44.
			long total = 4L;
			using (Kts<KzY> kts = items.v())
			{
				while (kts.MoveNext())
				{
					KzY current = kts.get_Current();
					total += (long)current.k;
				}
			}
			Kqs.S(writer, total);
			using (Kts<KzY> kts2 = items.v())
			{
				while (kts2.MoveNext())
				{
					KzY current2 = kts2.get_Current();
					KqF.r(writer, current2.k, current2.J, current2.r);
				}
			}
		}

		public static byte[] v(byte[] buffer, long finalIdentity)
		{
			// The first four bytes hold the end offset, and items start at offset 4. Each item
			// begins with its length and then a two-byte-offset kind. For kind 2 the identity goes
			// 6 bytes into the item and the walk moves on 18 bytes. Other kinds advance by their
			// stored length.
			int end = KYY.W(buffer, 0);
			int i = 4;
			while (i < end)
			{
				int length = KYY.W(buffer, i);
				int kind = KYY.m(buffer, i + 4);
				if (kind == 2)
				{
					KYx.m(buffer, i + 6, finalIdentity);
					i += 18;
				}
				else
				{
					i += length;
				}
			}
			return buffer;
		}

		protected internal readonly KdE B;

		protected internal readonly vaG<KzY> h = new vaG<KzY>();

		protected internal readonly KxE T;

		protected internal readonly KWi t;
	}
}
