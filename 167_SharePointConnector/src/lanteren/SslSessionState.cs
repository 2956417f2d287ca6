namespace lanteren {
    using System.Web;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /* This class implements management of
     * SSL session information from the client.
     * See RFC 2246 for the meaning of the data structures herein.
     */
    internal sealed class SslSessionState {
        public LBA Cipher = null;

        // The current protocol version
        private int version = 0;

        public SslSessionState() { }

        public void SetIsClient(bool b) {
            isClient = (b);
        }

        /// <summary>
        /// SetIsClient must be called before this, because the side is fixed into the cipher when
        /// it is created.
        /// </summary>
        public void CreateCipher(int b) {
            Cipher = LBA.V(b, this.isClient);
        }

        public void DeriveCipher(LBA b) {
            Cipher = (b).P(this.isClient);
        }

        public int GetVersion() {
            return version;
        }

        public void SetVersion(int b) {
            version = b;
        }

        public void Activate() {
            // Activating restarts record numbering, so the first record after activation uses
            // sequence number 0.
            active = (true);
            sequenceNumber = 0;
        }

        public bool IsActive() {
            return active;
        }

        public long NextSequenceNumber() {
            // Returns the current value and then increments it: the first call gives 0, the next
            // gives 1.
            return sequenceNumber++;
        }

        public void LoadKey(byte[] b) {
            // Cipher must already exist through CreateCipher or DeriveCipher before keys, IVs or
            // state are used.
            Cipher.o(b);
        }
        public void LoadKeys(byte[] b, byte[] c) {
            Cipher.E(b, c);
        }
        public void LoadIv(byte[] b) {
            Cipher.I(b);
        }
        public byte[] GetState() {
            return Cipher.j();
        }

        private bool active = false;
        // Sequence number for this session's records
        private long sequenceNumber = 0;
        private bool isClient = true;
    }
}
