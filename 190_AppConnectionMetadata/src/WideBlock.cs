/*
 * Subpacket-based block that CreateBlock builds for tag 12, initialized with 12 and 4.
 */
namespace App.ConnectionMetadata
{
    internal sealed class WideBlock : PgpSubpacket
    {
        public WideBlock()
        {
            Initialize(12, 4);
        }
    }
}
