/*
 * Holds version, subject, subjectPublicKeyInfo and attributes; ZZ writes them in that order and Cr
 * reads them in the same order, so a change to one method's field order must be made in the other
 * too.
 */
using frp240r;

namespace frp240r
{
	internal sealed class CertificationRequestInfo : YFX
	{
		internal urF version = new urF();
		internal urA subject = new urA();
		internal uEX subjectPublicKeyInfo = new uEX();
		internal urM attributes = new urM();
		public CertificationRequestInfo()
		{
			fji = 48;
			// attributes alone is given fji 160, while this type itself uses 48.
			attributes.fji = 160;
		}
		public override void ZZ(YSJ output)
		{
			YSJ content = new YSJ();
			version.ZZ(content);
			subject.ZZ(content);
			subjectPublicKeyInfo.ZZ(content);
			attributes.ZZ(content);
			content.g(fji);
			output.c(content.dQ());
		}
		protected internal override int Cr(byte[] buffer, int offset)
		{
			offset = version.CK(buffer, offset);
			int result;
			if (!version.M)
			{
				result = offset;
			}
			else
			{
				offset = subject.CK(buffer, offset);
				if (!subject.M)
				{
					result = offset;
				}
				else
				{
					offset = subjectPublicKeyInfo.CK(buffer, offset);
					if (!subjectPublicKeyInfo.M)
					{
						result = offset;
					}
					else
					{
						offset = attributes.CK(buffer, offset);
						// The cast reads the M declared on YFX; as in the earlier steps, a false M
						// ends parsing at the current offset.
						if (!((YFX)attributes).M)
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
			}
			return result;
		}
	}
}
