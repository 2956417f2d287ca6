/*
 * Encodes Info, SignatureAlgorithm and Signature, in that order, into a fresh buffer passed to
 * output, and bR reads them back in the same order, each from where the last stopped.
 */
namespace fi240Q
{
	using System.Windows.Forms;

	internal sealed class CertificationRequest
		: CYL
	{
		internal CertificationRequestInfo Info = new CertificationRequestInfo();

		internal IVh SignatureAlgorithm = new IVh();

		internal CLd Signature = new CLd();

		public CertificationRequest()
		{
			D = 48;
		}

		public override void MMU(CLj output)
		{
			CLj content = new CLj();
			Info.MMU(content);
			SignatureAlgorithm.MMU(content);
			Signature.MMU(content);
			content.m(D);
			output.Q(content.ea());
		}

		protected internal override int bR(byte[] data, int offset)
		{
			offset = Info.bS(data, offset);
			int result;
			// The first part whose l stays false ends the read at its offset; s runs only after
			// all three.
			if (!Info.l)
			{
				result = offset;
			}
			else
			{
				offset = SignatureAlgorithm.bS(data, offset);
				if (!SignatureAlgorithm.l)
				{
					result = offset;
				}
				else
				{
					offset = Signature.bS(data, offset);
					if (!Signature.l)
					{
						result = offset;
					}
					else
					{
						offset = s(data, offset);
						result = offset;
					}
				}
			}
			return result;
		}
	}
}
