/*
 * Encodes one signer inside a ctx 48 container. The order is Version, IssuerSerial,
 * DigestAlgorithm, optional authenticated attributes, DigestEncryptionAlgorithm,
 * EncryptedDigestValue, then optional unauthenticated attributes.
 */
namespace rno150J {
    using System;

    internal sealed class SignerInfo : peJ {
    internal CmsVersion Version = new CmsVersion();
    internal IssuerAndSerialNumber IssuerSerial = new IssuerAndSerialNumber();
    internal DigestAlgorithmIdentifier DigestAlgorithm = new DigestAlgorithmIdentifier();
    internal AttributeSet AuthenticatedAttributes = new AttributeSet();
    internal DigestEncryptionAlgorithmIdentifier DigestEncryptionAlgorithm = new DigestEncryptionAlgorithmIdentifier();
    internal EncryptedDigest EncryptedDigestValue = new EncryptedDigest();
    internal peC UnauthenticatedAttributes = new peC();

    public SignerInfo() {
        ctx = 48;
        // Both attribute fields start with l(false) and take ctx 160 and 161. These are the same
        // values Mg passes to X and MP compares against Jr().
        AuthenticatedAttributes.l(false);
        UnauthenticatedAttributes.l(false);
        AuthenticatedAttributes.ctx = 160;
        UnauthenticatedAttributes.ctx = 161;
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        Version.Mg(inner);
        IssuerSerial.Mg(inner);
        DigestAlgorithm.Mg(inner);
        // Mg writes each attribute field only when its m() is true, calling X with its value
        // first.
        if (AuthenticatedAttributes.m()) {
            AuthenticatedAttributes.X(160);
            AuthenticatedAttributes.Mg(inner);
        }
        DigestEncryptionAlgorithm.Mg(inner);
        EncryptedDigestValue.Mg(inner);
        if (UnauthenticatedAttributes.m()) {
            UnauthenticatedAttributes.X(161);
            UnauthenticatedAttributes.Mg(inner);
        }
        inner.w(ctx);
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        Version.MP(inner);
        IssuerSerial.MP(inner);
        DigestAlgorithm.MP(inner);
        // Decoding checks Jr() at two spots: 160 before DigestEncryptionAlgorithm selects
        // authenticated attributes, and 161 after EncryptedDigestValue selects unauthenticated
        // ones. For example, a signer with neither reads straight through, and both fields get
        // l(false).
        if (inner.Jr() == 160) {
            AuthenticatedAttributes.l(true);
            AuthenticatedAttributes.MP(inner);
        }
        else {
            AuthenticatedAttributes.l(false);
        }
        DigestEncryptionAlgorithm.MP(inner);
        EncryptedDigestValue.MP(inner);
        if (inner.Jr() == 161) {
            UnauthenticatedAttributes.l(true);
            UnauthenticatedAttributes.MP(inner);
        }
        else {
            UnauthenticatedAttributes.l(false);
        }
        inner.K();
    }
    }
}
