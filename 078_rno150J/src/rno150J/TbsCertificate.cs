/*
 * Encodes the certificate body: an optional explicit version, serial number, signature algorithm,
 * issuer, validity, subject, public key info, and three optional peC fields with values 161, 162
 * and 163. Decoding reads them in the same order and detects each optional field from inner.Jr().
 */
namespace rno150J {
    internal sealed class TbsCertificate : peJ {
    internal ExplicitContent VersionTag = new ExplicitContent(160);
    internal CertificateSerialNumber SerialNumber = new CertificateSerialNumber();
    internal AlgorithmIdentifier Signature = new AlgorithmIdentifier();
    internal DistinguishedName Issuer = new DistinguishedName();
    internal Validity ValidityPeriod = new Validity();
    internal DistinguishedName Subject = new DistinguishedName();
    internal SubjectPublicKeyInfo PublicKeyInfo = new SubjectPublicKeyInfo();
    internal peC IssuerUniqueId = new peC();
    internal peC SubjectUniqueId = new peC();
    internal peC ExtensionsTag = new peC();

    public TbsCertificate() {
        ctx = 48;
        IssuerUniqueId.X(161);
        SubjectUniqueId.X(162);
        ExtensionsTag.X(163);
        IssuerUniqueId.l(false);
        SubjectUniqueId.l(false);
        ExtensionsTag.l(false);
        // VersionTag holds a CmsVersion so that its MP has a concrete object to read into.
        VersionTag.Content = new CmsVersion();
    }

    public override void Mg(peN output) {
        peN inner = new peN();
        if (VersionTag.V) {
            VersionTag.Mg(inner);
        }
        SerialNumber.Mg(inner);
        Signature.Mg(inner);
        Issuer.Mg(inner);
        ValidityPeriod.Mg(inner);
        Subject.Mg(inner);
        PublicKeyInfo.Mg(inner);
        inner.w(ctx);
        if (IssuerUniqueId.m()) {
            IssuerUniqueId.X(161);
            IssuerUniqueId.Mg(inner);
        }
        if (SubjectUniqueId.m()) {
            SubjectUniqueId.X(162);
            SubjectUniqueId.Mg(inner);
        }
        if (ExtensionsTag.m()) {
            ExtensionsTag.X(163);
            ExtensionsTag.Mg(inner);
        }
        output.S(inner.Jf(), inner.Jp(), inner.JL(), inner.JD());
    }

    public override void MP(peN input) {
        peN inner = input.N();
        y(inner);
        // A Jr() of 160 means a version is present; otherwise VersionTag gets l(false) and reading
        // starts at SerialNumber.
        if (inner.Jr() == 160) {
            VersionTag.MP(inner);
        }
        else {
            VersionTag.l(false);
        }
        SerialNumber.MP(inner);
        Signature.MP(inner);
        Issuer.MP(inner);
        ValidityPeriod.MP(inner);
        Subject.MP(inner);
        PublicKeyInfo.MP(inner);
        // The three optional fields are checked in the order 161, 162, 163, and each one found
        // gets l(true) before its MP. Fields not found get no l call here, so a fresh object keeps
        // the constructor's l(false).
        if (inner.Jr() == 161) {
            IssuerUniqueId.l(true);
            IssuerUniqueId.MP(inner);
        }
        if (inner.Jr() == 162) {
            SubjectUniqueId.l(true);
            SubjectUniqueId.MP(inner);
        }
        if (inner.Jr() == 163) {
            ExtensionsTag.l(true);
            ExtensionsTag.MP(inner);
        }
        inner.K();
    }
    }
}
