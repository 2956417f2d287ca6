namespace ConnectionProperties
{
    internal sealed class SignatureTarget : Packet
    {
        #region Fields
        #region publicKeyAlgo
        private int publicKeyAlgo = 0;
        #endregion publicKeyAlgo

        #region hashAlgo
        private int hashAlgo = 0;
        #endregion hashAlgo

        #region preferenceHash
        private ByteBuffer2 preferenceHash = new ByteBuffer2();
        #endregion preferenceHash
        #endregion Fields

        #region Constructors
        #region New
        public SignatureTarget()
        {
            P(31, false);
        }
        #endregion New
        #endregion Constructors

        #region Properties
        #region GetPublicKeyAlgorithm
        public int GetPublicKeyAlgorithm()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.
            int p = this.publicKeyAlgo;
            return p;
        }
        #endregion GetPublicKeyAlgorithm

        #region GetHashAlgorithm
        public int GetHashAlgorithm()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.
            int h = this.hashAlgo;
            return h;

        }
        #endregion GetHashAlgorithm

        #region GetHashData
        public byte[] GetHashData()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.
            byte[] p = preferenceHash.O();
            return p;
        }
        #endregion GetHashData

        #region GetHashDataLength
        public int GetHashDataLength()
        {
            base.y();    //To verify whether this sub packet is initialized or parsed.
            int p = preferenceHash.E();
            return p;
        }
        #endregion GetHashDataLength
        #endregion Properties

        #region Private Methods
        #region OnFormatting
        protected internal override void EncodeBody(ByteBuffer2 outputStream)
        {
            Packet.c(outputStream, publicKeyAlgo, 1);
            Packet.c(outputStream, hashAlgo, 1);
            // No length is written for the hash, so it has to stay last. A body of 2 + 32 bytes
            // parses back as a 32-byte hash.
            outputStream.U(preferenceHash.O(), preferenceHash.E());
        }
        #endregion OnFormatting

        #region OnParsing
        protected internal override void DecodeBody()
        {
            publicKeyAlgo = y(1);
            hashAlgo = y(1);
            preferenceHash.g();
            // Passing -1, as IssuerFingerprint also does, makes the hash length follow the body
            // length instead of a fixed count like the 20 in RevocationKey.
            this.N(preferenceHash, -1);
        }
        #endregion OnParsing

        #region ToString
        public override string ToString()
        {
            base.ToString();

            this.l.j("\r\n\t\t\tPublic-key Algorithm: ");
            this.l.j(CryptoHelper.RC(this.GetPublicKeyAlgorithm()));

            this.l.j("\r\n\t\t\tHash Algorithm: ");
            this.l.j(CryptoHelper.Rn(this.GetHashAlgorithm()));

            this.l.j("\r\n\t\t\tHash: ");
            CryptoHelper.M(this.GetHashData(), this.GetHashDataLength(), this.l);

            string t = this.l.a();
            return t;
        }
        #endregion ToString
        #endregion Private Methods
    }
}
