/*
 * ValuePacket with tag 12 and value type 4, so only byte accessors pass.
 */
namespace Archiving
{
	internal sealed class TrustPacket : ValuePacket
	{
		public TrustPacket()
		{
			Initialize(12, 4);
		}
	}
}
