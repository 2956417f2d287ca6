/*
 * Wraps a PacketChannel in a ChunkedInputStream and hands that stream to the CmsContent base
 * constructor.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
namespace QueryRewriting
{
    internal sealed class ChunkedInputAdapter : CmsContent
    {
        public ChunkedInputAdapter(PacketChannel channel) : base(new ChunkedInputStream(channel)) { }
    }
}
