/*
 * Type-33 subpacket that carries a version number followed by a fingerprint of variable length.
 * DecodeBody reads the version and then hands the rest of the body to issuerFingerPrint.
 * EncodeBody writes the version as one byte followed by those bytes, so the two methods mirror
 * each other.
 */
namespace ConnectionProperties
{
    internal sealed class IssuerFingerprint : SignatureSubpacket
    {
        #region Fields
        #region reVersion
        private int reVersion = 0;
        #endregion reVersion
        #region issuerFingerPrint
        private ByteBuffer2 issuerFingerPrint = new ByteBuffer2();
        #endregion issuerFingerPrint
        #endregion Fields

        #region Constructors
        #region New
        public IssuerFingerprint()
        {
            U(33, 4, false);
            // A newly built subpacket reports version 4; DecodeBody overwrites this with the
            // parsed value.
            reVersion = 4;
            j = 3;
        }
        #endregion New
        #endregion Constructors

        #region Properties
        #region GetFingerprint
        public byte[] GetFingerprint()
        {
            byte[] i = issuerFingerPrint.O();
            return i;
        }

        public int GetFingerprintLength()
        {
            int i = issuerFingerPrint.E();
            return i;
        }
        #endregion
        #endregion Properties

        #region Private Methods
        #region OnFormatting
        protected internal override void EncodeBody(ByteBuffer2 outputStream)
        {
            // Only the low eight bits of reVersion are written, so a value of 260 would encode as
            // 4.
            outputStream.T((char)(reVersion & 0xFF));
            outputStream.U(issuerFingerPrint.O(), issuerFingerPrint.E());
        }
        #endregion OnFormatting

        #region OnParsing
        protected internal override void DecodeBody()
        {
            reVersion = y(1);
            issuerFingerPrint.g();
            // The count here is -1, as in SignatureTarget, so the fingerprint length follows the
            // body length. RevocationKey instead asks for a fixed 20 bytes.
            this.N(issuerFingerPrint, -1);
        }
        #endregion OnParsing

        #region ToString
        public override string ToString()
        {
            base.ToString();

            this.l.j("\r\n\t\t\tVersion: ");
            this.l.a(this.reVersion);
            this.l.j("\r\n\t\t\tIssuer Fingerprint: ");
            CryptoHelper.M(this.GetFingerprint(), GetFingerprintLength(), this.l);

            string t = this.l.a();
            return t;
        }
        #endregion ToString
        #endregion Private Methods
    }
}
