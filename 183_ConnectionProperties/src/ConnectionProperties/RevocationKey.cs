namespace ConnectionProperties
{
    internal sealed class RevocationKey : Packet
    {
        #region Fields
        #region Class
        private int className = 0;
        #endregion Class

        #region PublicKeyAlgorithm
        private int publicKeyAlgorithm = 0;
        #endregion PublicKeyAlgorithm

        #region Fingerprint
        private ByteBuffer2 fingerprint = new ByteBuffer2();
        #endregion Fingerprint
        #endregion Fields

        #region Constructors
        #region New
        public RevocationKey()
        {
            P(12, false);
        }
        #endregion New
        #endregion Constructors

        #region Properties
        #region GetKeyClass
        public int GetKeyClass()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.

            int c = this.className;
            return c;
        }
        #endregion GetKeyClass

        #region GetAlgorithm
        public int GetAlgorithm()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.

            int p = this.publicKeyAlgorithm;
            return p;
        }
        #endregion GetAlgorithm

        #region GetFingerprint
        public byte[] GetFingerprint()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.

            byte[] f = fingerprint.O();
            return f;
        }
        #endregion GetFingerprint

        #region GetFingerprintLength
        public int GetFingerprintLength()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.

            int l = this.fingerprint.E();
            return l;
        }
        #endregion GetFingerprintLength
        #endregion Properties

        #region Private Methods
        #region OnFormatting
        protected internal override void EncodeBody(ByteBuffer2 outputStream)
        {
            Packet.c(outputStream, className, 1);
            Packet.c(outputStream, publicKeyAlgorithm, 1);
            // The fingerprint is written at its current length, fingerprint.E(), while DecodeBody
            // reads a fixed 20 bytes. It must therefore hold 20 bytes to read back unchanged.
            outputStream.U(fingerprint.O(), fingerprint.E());
        }
        #endregion OnFormatting

        #region OnParsing
        protected internal override void DecodeBody()
        {
            className = y(1);
            publicKeyAlgorithm = y(1);
            fingerprint.g();
            // With the two size-1 fields before it, the expected body is 1 + 1 + 20 = 22 bytes.
            this.N(fingerprint, 20);
        }
        #endregion OnParsing

        #region ToString
        public override string ToString()
        {
            base.ToString();

            this.l.j("\r\n\t\t\tClass: ");
            this.l.a(this.GetKeyClass());
            this.l.j("\r\n\t\t\tPublic-key Algorithm: ");
            // The algorithm is shown as its CryptoHelper.RC text, while the class is appended as a
            // plain number.
            this.l.j(CryptoHelper.RC(this.GetAlgorithm()));
            this.l.j("\r\n\t\t\tFingerprint: ");
            CryptoHelper.M(this.GetFingerprint(), this.GetFingerprintLength(), this.l);

            string t = this.l.a();
            return t;
        }
        #endregion ToString
        #endregion Private Methods
    }
}
