/*
 * Computes a hash named by algorithm over data slices, and can reset or clone itself.
 */
namespace BigQueryConnector
{
    internal interface IHashSink
    {
        void Initialize(string algorithm);
        void Update(byte[] data, int offset, int count, bool isFinal);
        void Reset();
        byte[] GetHash();
        IHashSink Clone();
    }
}
