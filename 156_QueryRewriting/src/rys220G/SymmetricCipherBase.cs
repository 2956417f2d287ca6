/*
 * Abstract SymmetricAlgorithm that exposes its key, IV, sizes and mode through virtual get and set
 * methods. SetIV and SetKey store clones, so later edits to the caller's array do not change the
 * stored value.
 */
using System.Security.Cryptography;

namespace rys220G
{
    abstract class SymmetricCipherBase : SymmetricAlgorithm
    {
        public virtual int GetKeySize()
        {
            return this.KeySize;
        }

        public virtual void SetKeySize(int size)
        {
            this.KeySize = size;
        }

        public virtual int GetBlockSize()
        {
            return this.BlockSize;
        }

        public virtual void SetBlockSize(int size)
        {
            this.BlockSize = size;
        }

        public virtual int GetFeedbackSize()
        {
            return this.FeedbackSize;
        }

        public virtual void SetFeedbackSize(int size)
        {
            this.FeedbackSize = size;
        }

        public virtual byte[] GetIV()
        {
            return this.IV;
        }

        public virtual void SetIV(byte[] iv)
        {
            this.IV = (byte[])iv.Clone();
        }

        public virtual byte[] GetKey()
        {
            return this.Key;
        }

        public virtual void SetKey(byte[] key)
        {
            this.Key = (byte[])key.Clone();
        }

        public override CipherMode Mode {
            get {
                return base.Mode;
            }
            set {
                // With CipherMode CBC=1 through CTS=5, the base setter is reached only for values
                // outside 1 to 7, so CBC, ECB, OFB, CFB and CTS bypass it. ModeValue, which the
                // base getter returns, is assigned for every value.
                if (value != CipherMode.CTS && (int)value != 6 && ((int)value < (int)CipherMode.CBC || (int)CipherMode.CFB < (int)value) && (int)value != 7) {
                    base.Mode = value;
                }
                this.ModeValue = value;
            }
        }
    }
}
