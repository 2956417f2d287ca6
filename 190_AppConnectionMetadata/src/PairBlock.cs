/*
 * Subpacket-based block that CreateBlock builds for tag 19, initialized with 19 and 4.
 */
namespace App.ConnectionMetadata
{
	internal sealed class PairBlock : PgpSubpacket
	{
		public PairBlock()
		{
			Initialize(19, 4);
		}
	}
}
