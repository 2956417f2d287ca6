/*
 * Encodes the content type, the encryption algorithm and the EncryptedContent, in that order, in a
 * ctx 48 container. MP reads the same three fields back in the same order.
 */
namespace rno150J {
    internal sealed class EncryptedContentInfo : peJ {
    internal ContentType ContentTypeId = new ContentType();
    internal ContentEncryptionAlgorithmIdentifier ContentEncryptionAlgorithm = new ContentEncryptionAlgorithmIdentifier();
    internal EncryptedContent Content = new EncryptedContent();

    public EncryptedContentInfo() {
        ctx = 48;
        // Content gets X(128) once here, so every instance carries that value without the caller
        // setting it.
        Content.X(128);
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        ContentTypeId.Mg(inner);
        this.ContentEncryptionAlgorithm.Mg(inner);
        Content.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        ContentTypeId.MP(inner);
        this.ContentEncryptionAlgorithm.MP(inner);
        Content.MP(inner);
        inner.K();
    }

    }
}
