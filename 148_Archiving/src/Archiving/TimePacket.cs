/*
 * ValuePacket with tag 19 and value type 4, so only byte accessors pass.
 */
namespace Archiving
{
	internal sealed class TimePacket : ValuePacket
	{
		public TimePacket()
		{
			Initialize(19, 4);
		}
	}
}
