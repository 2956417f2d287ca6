/*
 * Computes a hash from an algorithm name and key over data slices.
 */
namespace BigQueryConnector
{
    internal interface IHashWriter
    {
        void Initialize(string algorithm, byte[] key);
        void Update(byte[] data, int offset, int count, bool isFinal);
        void Reset();
        byte[] GetHash();
    }
}
