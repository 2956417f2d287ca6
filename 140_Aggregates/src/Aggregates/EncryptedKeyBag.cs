/*
 * EncryptedPrivateKeyInfo with no added members; SafeBag decodes one of these for
 * 1.2.840.113549.1.12.10.1.1.
 */
namespace Aggregates
{
    internal sealed class EncryptedKeyBag : EncryptedPrivateKeyInfo
    {
        public EncryptedKeyBag() {}
    }
}
