/*
 * Encodes Version, the RecipientInfos set and an EncryptedContentInfo in a ctx 48 container, and
 * MP decodes the same three in that order. The recipient set is read in full before the encrypted
 * content starts.
 */
namespace rno150J {
    internal sealed class EnvelopedData : peJ {
    internal CmsVersion Version = new CmsVersion();
    internal RecipientInfos Recipients = new RecipientInfos();
    internal EncryptedContentInfo ContentInfo = new EncryptedContentInfo();

    public EnvelopedData() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Version.Mg(inner);
        Recipients.Mg(inner);
        ContentInfo.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Version.MP(inner);
        Recipients.MP(inner);
        ContentInfo.MP(inner);
        inner.K();
    }

    }
}
