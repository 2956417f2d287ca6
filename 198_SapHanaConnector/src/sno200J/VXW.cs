using System.Security.Cryptography;

namespace sno200J {
    /// <summary>
    /// Class for performing encryption using the Twofish algorithm.
    /// </summary>
    internal sealed class VXW : VNp {
        /// <summary>Key schedule.</summary>
        private uint[] keySchedule = new uint[40];

        /// <summary>Key variables.</summary>
        private uint[] keyVariables = new uint[1024];

        /// <summary>
        /// Constructor to create the encryption objects.
        /// </summary>
        /// <param name="sk">Session key.</param>
        /// <param name="iv">Initialisation vector.</param>
        /// <param name="cip">Cipher mode type.</param>
        /// <param name="pad">Padding mode.</param>
        /// <param name="fb">Feedback bit size.</param>
        internal VXW(
            byte[] sk,
            byte[] iv,
            CipherMode cip,
            PaddingMode pad,
            int fb)
            : base(iv, 16, 16, cip, pad, fb) {
            // generate the key schedule and variables
            VXm.Oz(sk, this.keySchedule, this.keyVariables);

            this.dhm = true;
            o = true;
        }

        /// <summary>
        /// Encryption method. It will perform Twofish encryption
        /// against various cipher and block modes.
        /// </summary>
        protected override void Vl() {
            // test for feedback cipher mode
            switch (this.dhs) {
                // CFB and OFB only ever run the block cipher forward, on the feedback register
                // rather than on the data, so both modes share this one branch.
                case CipherMode.CFB:
                case CipherMode.OFB:
                    // encrypt the input vector
                    VXm.rF(this.dhq, this.keySchedule, this.keyVariables);
                    break;

                // All other modes, such as ECB and CBC, pass the data block itself through the
                // cipher; any mode not listed above lands here.
                default:
                    // encrypt the plain text
                    VXm.rk(this.dhq, this.keySchedule, this.keyVariables);
                    // Uses the same key schedule and variables built in the constructor, so they
                    // must be filled before the first block.
                    break;
            }
        }
    }
}
