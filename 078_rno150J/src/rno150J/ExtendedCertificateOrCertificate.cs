/*
 * Holds either a plain Certificate or an ExtendedCertificate. Decoding chooses by the value of
 * Jr(), and encoding chooses by which field is set.
 */
namespace rno150J {
    internal sealed class ExtendedCertificateOrCertificate : peA {
    internal Certificate PlainCertificate = null;
    internal ExtendedCertificate Extended = null;

    public ExtendedCertificateOrCertificate() {
    }

    public override void Mg(peN output) {
        if (PlainCertificate == null && this.Extended == null) {
            throw new XTv(226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
        }

        // If both fields are set, only PlainCertificate is written.
        if (PlainCertificate != null) {
            PlainCertificate.Mg(output);
        }
        else {
            if (this.Extended != null) {
                this.Extended.Mg(output);
            }

        }
    }

    public override void MP(peN input) {
        PlainCertificate = null;
        this.Extended = null;
        // Both fields are cleared first so only one survives. For example, Jr() of 160 builds an
        // ExtendedCertificate, 48 builds a Certificate, and anything else throws XTv 222.
        if (input.Jr() == 160) {
            this.Extended = new ExtendedCertificate();
            this.Extended.MP(input);
        }
        else {
            if (input.Jr() == 48) {
                PlainCertificate = new Certificate();
                PlainCertificate.MP(input);
            }
            else {
                throw new XTv(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
            }
        }
    }

    }
}
