/*
 * Packet class for tag 17 that CreateBlock builds; it only sets the tag.
 */
namespace App.ConnectionMetadata
{
	internal sealed class SmallBlock : MpiWriter
	{
		public SmallBlock()
		{
			this.SetTag(17);
		}
	}
}
