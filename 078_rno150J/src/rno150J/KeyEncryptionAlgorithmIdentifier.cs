/*
 * Inherits all encoding and decoding from AlgorithmIdentifier without changes.
 */
namespace rno150J {
    internal sealed class KeyEncryptionAlgorithmIdentifier : AlgorithmIdentifier {
    public KeyEncryptionAlgorithmIdentifier() {
    }
    }
}
