/*
 * Packet class for tag 10 that CreateBlock builds; it only sets the tag.
 */
namespace App.ConnectionMetadata
{
	internal sealed class ListBlock : MpiWriter
    {
        public ListBlock()
        {
            this.SetTag(10);
        }
    }
}
