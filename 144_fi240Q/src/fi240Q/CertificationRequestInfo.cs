/*
 * Encodes Version, Subject, PublicKeyInfo and Attributes, in that order, into one buffer written
 * to output; bR parses them back in the same order, passing the returned offset on to each next
 * part.
 */
namespace fi240Q
{
	using System;

	using System.Windows.Forms;

	internal sealed class CertificationRequestInfo
		: CYL
	{
		internal IVt Version = new IVt();

		internal IjL Subject = new IjL();

		internal IVx PublicKeyInfo = new IVx();

		internal Ije Attributes = new Ije();

		public CertificationRequestInfo()
		{
			// D is 48 for this object, while Attributes is given its own D of 160 on the next
			// line.
			D = 48;
			((CYL)Attributes).D = 160;
		}

		public override void MMU(CLj output)
		{
			CLj content = new CLj();
			Version.MMU(content);
			Subject.MMU(content);
			PublicKeyInfo.MMU(content);
			Attributes.MMU(content);
			content.m(D);
			output.Q(content.ea());
		}

		protected internal override int bR(byte[] data, int offset)
		{
			offset = Version.bS(data, offset);
			int result;
			// A false l on any part stops parsing there and returns its offset, skipping the later
			// parts and s.
			if (!Version.l)
			{
				result = offset;
			}
			else
			{
				offset = Subject.bS(data, offset);
				if (!Subject.l)
				{
					result = offset;
				}
				else
				{
					offset = PublicKeyInfo.bS(data, offset);
					if (!PublicKeyInfo.l)
					{
						result = offset;
					}
					else
					{
						offset = Attributes.bS(data, offset);
						if (!Attributes.l)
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
			}
			return result;
		}
	}
}
