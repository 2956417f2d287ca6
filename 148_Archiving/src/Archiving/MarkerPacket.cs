/*
 * Packet subclass whose constructor only passes 10 to the inherited dQJ.
 */
namespace Archiving
{
	internal sealed class MarkerPacket : Packet
	{
		public MarkerPacket()
		{
			dQJ(10);
		}
	}
}
