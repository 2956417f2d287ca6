/*
 * Reads and writes a block under a tag given by the caller. It holds an optional certificate list
 * under tag 160 and an optional CRL list under tag 161, in that order.
 */
using System.Collections.Generic;

namespace rys250J
{
	internal sealed class OriginatorInfo
	{

		public void Decode(eLX reader, int tag)
		{
			reader.W(tag);
			// A missing tag leaves the list null, while a present but empty tag gives an empty
			// list, and Encode keeps that difference.
			if (reader.ex() && reader.N() == 160)
			{
				reader.W(160);
				Certificates = new List<ekB>();
				while (reader.ex())
				{
					ekB certificate = new ekB();
					certificate.nut(reader);
					Certificates.Add(certificate);
				}
				reader.ee();
			}
			if (reader.ex() && reader.N() == 161)
			{
				reader.W(161);
				Crls = new List<enB>();
				while (reader.ex())
				{
					enB crl = new enB();
					crl.k(reader);
					Crls.Add(crl);
				}
				reader.ee();
			}
			reader.ee();
		}

		public void Encode(eLP writer, int tag)
		{
			writer.P(tag);
			if (Certificates != null)
			{
				writer.P(160);
				for (int index = 0; index < Certificates.Count; index++)
				{
					ekB certificate = Certificates[index];
					certificate.nuv(writer);
				}
				writer.l();
			}
			if (Crls != null)
			{
				writer.P(161);
				for (int index = 0; index < Crls.Count; index++)
				{
					enB crl = Crls[index];
					crl.X(writer);
				}
				writer.l();
			}
			writer.l();
		}

		public List<ekB> Certificates = null;

		public List<enB> Crls = null;
	}
}
