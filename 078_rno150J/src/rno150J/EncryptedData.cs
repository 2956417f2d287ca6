/*
 * Wraps a CmsVersion and an EncryptedContentInfo in a ctx 48 container, writing and reading them
 * in that order. The ContentInfo field here is the encrypted form, not the ContentInfo class.
 */
namespace rno150J {
    internal sealed class EncryptedData : peJ {
    internal CmsVersion Version = new CmsVersion();
    internal EncryptedContentInfo ContentInfo = new EncryptedContentInfo();

    public EncryptedData() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Version.Mg(inner);
        ContentInfo.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Version.MP(inner);
        ContentInfo.MP(inner);
        inner.K();
    }

    }
}
