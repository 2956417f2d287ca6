/*
 * Encodes Version, CompressionAlgorithm and an encapsulated ContentInfo in a ctx 48 container, and
 * decodes them in that order. The nested ContentInfo picks its own content class from its type
 * identifier.
 */
namespace rno150J {
    internal sealed class CompressedData : peJ {
    internal CmsVersion Version = new CmsVersion();
    internal CompressionAlgorithmIdentifier CompressionAlgorithm = new CompressionAlgorithmIdentifier();
    internal ContentInfo EncapsulatedContent = new ContentInfo();

    public CompressedData() {
        ctx = 48;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Version.Mg(inner);
        CompressionAlgorithm.Mg(inner);
        this.EncapsulatedContent.Mg(inner);
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Version.MP(inner);
        CompressionAlgorithm.MP(inner);
        // This call can recurse, since the CompressedData identifier in ContentInfo builds another
        // CompressedData.
        this.EncapsulatedContent.MP(inner);
        inner.K();
    }

    }
}
