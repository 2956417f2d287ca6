/*
 * Encodes Version, IssuerSerial, KeyEncryptionAlgorithm and the EncryptedKey value, in that order,
 * inside a ctx 48 container. MP reads the same four unconditionally, with no optional fields.
 */
namespace rno150J {
    internal sealed class RecipientInfo : peJ {
    internal CmsVersion Version = new CmsVersion();
    internal IssuerAndSerialNumber IssuerSerial = new IssuerAndSerialNumber();
    internal KeyEncryptionAlgorithmIdentifier KeyEncryptionAlgorithm = new KeyEncryptionAlgorithmIdentifier();
    internal EncryptedKey EncryptedKeyValue = new EncryptedKey();

    public RecipientInfo() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Version.Mg(inner);
        IssuerSerial.Mg(inner);
        KeyEncryptionAlgorithm.Mg(inner);
        EncryptedKeyValue.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Version.MP(inner);
        // IssuerSerial decoding nests through DistinguishedName into RdnSequence before the serial
        // number is read.
        IssuerSerial.MP(inner);
        KeyEncryptionAlgorithm.MP(inner);
        EncryptedKeyValue.MP(inner);
        inner.K();
    }
   }
}
