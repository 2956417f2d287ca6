/*
 * Builds a ChunkedOutputStream over the given PacketChannel and passes it to the CmsContent base
 * constructor.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
namespace QueryRewriting
{
    internal sealed class ChunkedOutputAdapter : CmsContent
    {
        public ChunkedOutputAdapter(PacketChannel channel) : base(new ChunkedOutputStream(channel)) { }
    }
}
