/*
 * Public key packet variant whose constructor changes only the packet tag, to 14.
 */
using QueryRewriting;

namespace QueryRewriting
{
	internal sealed class PublicSubkeyPacket : PublicKeyPacket
	{
		public PublicSubkeyPacket()
			: base()
		{
			this.SetTag(14);
		}
	}
}
