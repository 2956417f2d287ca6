/*
 * Subpacket-based block for tag 13 built by CreateBlock; GetLabel returns the base string value.
 */
namespace App.ConnectionMetadata
{
    internal sealed class MarkerBlock : PgpSubpacket
    {
        public MarkerBlock()
        {
            Initialize(13, 1);
        }

        public string GetLabel()
        {
            string label = base.GetStringValue();
            return label;
        }
    }
}
