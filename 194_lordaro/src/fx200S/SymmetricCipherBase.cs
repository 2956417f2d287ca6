/*
 * Exposes the key size, block size, feedback size, IV and key of SymmetricAlgorithm through
 * virtual get and set methods for subclasses such as CGj.
 */
using System.Security.Cryptography;


namespace fx200S {
    internal abstract class SymmetricCipherBase: SymmetricAlgorithm {
        public virtual int G() {
            return base.KeySize;
        }

        public virtual void c(int value) {
            base.KeySize = value;
        }

        public virtual int j() {
            return base.BlockSize;
        }

        /// <summary>
        /// Overloads pair by property, not by name: G() reads KeySize while G(int) sets BlockSize,
        /// and j() reads BlockSize while j(int) sets FeedbackSize.
        /// </summary>
        public virtual void G(int value) {
            base.BlockSize = value;
        }

        public virtual int M() {
            return base.FeedbackSize;
        }

        public virtual void j(int value) {
            base.FeedbackSize = value;
        }

        public virtual byte[] OS() {
            return base.IV;
        }

        /// <summary>
        /// Ht and HS clone the array, so later changes to the caller's array do not alter the
        /// stored IV or key; a null value throws NullReferenceException from Clone.
        /// </summary>
        public virtual void Ht(byte[] value) {
            base.IV = (byte[])value.Clone();
        }

        public virtual byte[] Y() {
            return base.Key;
        }

        public virtual void HS(byte[] value) {
            base.Key = (byte[])value.Clone();
        }

        public override CipherMode Mode {
            get {
                return base.Mode;
            }
            set {
                if ((value < CipherMode.CBC || value > CipherMode.CTS + 1)) {
                    base.Mode = value;
                }
                ModeValue = value;
            }
        }
    }
}
