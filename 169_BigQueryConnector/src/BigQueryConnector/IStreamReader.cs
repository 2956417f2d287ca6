/*
 * Binds a stream through Initialize, then decodes bytes and values of a given bit count from it
 * until ReleaseStream.
 */
using System.IO;

namespace BigQueryConnector
{
    internal interface IStreamReader
    {
        void Initialize(Stream stream);
        void ReleaseStream();
        void Normalize();
        byte DecodeByte(int bitCount);
        uint Decode(int bitCount, uint range, uint code);
        uint GetCode();
    }
}
