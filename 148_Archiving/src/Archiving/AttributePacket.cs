/*
 * Packet subclass whose constructor only passes 17 to the inherited dQJ.
 */
namespace Archiving
{
	internal sealed class AttributePacket : Packet
	{
		public AttributePacket()
		{
			dQJ(17);
		}
	}
}
