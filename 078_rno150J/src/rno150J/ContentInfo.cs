/*
 * Encodes a content type identifier followed by optional explicit Content with ctx 160. On decode,
 * the identifier string chooses which class parses the content: EnvelopedData, SignedData, Data,
 * CompressedData or EncryptedData.
 */
namespace rno150J {
    internal sealed class ContentInfo : peJ {
    internal ContentType ContentTypeId = new ContentType();
    internal ExplicitContent Content = new ExplicitContent(160);
    internal bool Embedded = false;

    public ContentInfo() {
        ctx = 48;
    }

    public ContentInfo(bool embedded) {
        ctx = 48;
        Embedded = embedded;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        ContentTypeId.Mg(inner);
        // Content is written only when Content.m() is true, so an encoding may hold ContentTypeId
        // alone.
        if (Content.m()) {
            Content.Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        ContentTypeId.MP(inner);
        // Content.l gets the negation of inner.i(), and the branch below then follows Content.m().
        Content.l(!inner.i());
        if (!Content.m()) {
            inner.K();
        }
        else {
            // An unknown identifier becomes XTv 224, thrown only after inner.K() so that K still
            // runs first. For example, "1.2.840.113549.1.7.6" builds EncryptedData.
            XTv error = null;
            if (ContentTypeId.e.Equals("1.2.840.113549.1.7.3")) {
                Content.u(inner, new EnvelopedData());
            }
            else if (ContentTypeId.e.Equals("1.2.840.113549.1.7.2")) {
                Content.u(inner, new SignedData());
            }
            else if (ContentTypeId.e.Equals("1.2.840.113549.1.7.1")) {
                Content.u(inner, new Data());
            }
            else if (ContentTypeId.e.Equals("1.2.840.113549.1.9.16.1.9")) {
                Content.u(inner, new CompressedData());
            }
            else if (ContentTypeId.e.Equals("1.2.840.113549.1.7.6")) {
                Content.u(inner, new EncryptedData());
            }
            else {
                error = new XTv(224, "Unrecognized Content-Type object identifier " + ContentTypeId.e);
            }
            inner.K();
            if (error != null) {
                throw error;
            }

        }
    }

    }
}
