/*
 * Packet class for tag 19, set up through Initialize(19, 4).
 */
namespace Compression
{
    internal sealed class EndMarkerBlock : BlockBase
    {
        public EndMarkerBlock()
        {
            Initialize(19, 4);
        }
    }
}
