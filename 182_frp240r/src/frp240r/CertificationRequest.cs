/*
 * Holds a request made of info, signatureAlgorithm and signature: ZZ writes them in that order
 * into a fresh YSJ that is then passed to output, and Cr reads them back in the same order.
 */
using frp240r;

namespace frp240r
{
	internal sealed class CertificationRequest : YFX
	{
		internal CertificationRequestInfo info = new CertificationRequestInfo();
		internal urW signatureAlgorithm = new urW();
		internal YFz signature = new YFz();
		public CertificationRequest()
		{
			fji = 48;
		}
		public override void ZZ(YSJ output)
		{
			YSJ content = new YSJ();
			info.ZZ(content);
			signatureAlgorithm.ZZ(content);
			signature.ZZ(content);
			content.g(fji);
			output.c(content.dQ());
		}
		protected internal override int Cr(byte[] buffer, int offset)
		{
			offset = info.CK(buffer, offset);
			int result;
			// As soon as a field's M is false, Cr returns the offset reached so far; a runs only
			// when all three fields report M true.
			if (!info.M)
			{
				result = offset;
			}
			else
			{
				offset = signatureAlgorithm.CK(buffer, offset);
				if (!signatureAlgorithm.M)
				{
					result = offset;
				}
				else
				{
					offset = signature.CK(buffer, offset);
					if (!signature.M)
					{
						result = offset;
					}
					else
					{
						offset = a(buffer, offset);
						result = offset;
					}
				}
			}
			return result;
		}
	}
}
