/*
 * Inherits all encoding and decoding from AlgorithmIdentifier without changes.
 */
namespace rno150J {
    internal sealed class ContentEncryptionAlgorithmIdentifier : AlgorithmIdentifier {
    public ContentEncryptionAlgorithmIdentifier() {
    }
    }
}
