/*
 * Adds get and set methods over the key size, block size, feedback size, IV and key of a
 * SymmetricAlgorithm. oEJ configures it for 128-bit blocks with 128-, 192- or 256-bit keys. Its
 * encryptor and decryptor come from oEF and oEX, or from oiG when the stored mode value is 7.
 */
namespace ba{
    internal abstract class oEU : System.Security.Cryptography.SymmetricAlgorithm
    {
        public virtual int p()
        {
            return KeySize;
        }

        public virtual void y(int value)
        {
            KeySize = value;
        }
        public virtual int S()
        {
            return BlockSize;
        }

        public virtual void V(int value)
        {
            BlockSize = value;
        }

        public virtual int g()
        {
            return FeedbackSize;
        }

        public virtual void x(int value)
        {
            FeedbackSize = value;
        }

        public virtual byte[] RK()
        {
            return IV;
        }

        /// <summary>
        /// Stores a copy, so later edits to the caller's array don't reach the IV; a null value
        /// throws on Clone.
        /// </summary>
        public virtual void Jt(byte[] value)
        {
            IV = (byte[])value.Clone();
        }

        public virtual byte[] V()
        {
            return Key;
        }

        /// <summary>
        /// The key is copied, as in Jt.
        /// </summary>
        public virtual void JP(byte[] value)
        {
            Key = (byte[])value.Clone();
        }

        public override System.Security.Cryptography.CipherMode Mode
        {
            get
            {
                return base.Mode;
            }

            // CBC through CFB, CTS and the values 6 and 7 skip the base setter and are only
            // written to ModeValue; any other value goes through base.Mode first.
            set
            {
                if (value != System.Security.Cryptography.CipherMode.CTS && value != (System.Security.Cryptography.CipherMode)6 && ((int)value < (int)System.Security.Cryptography.CipherMode.CBC || (int)System.Security.Cryptography.CipherMode.CFB < (int)value) && value != (System.Security.Cryptography.CipherMode)7)
                {
                    base.Mode = value;
                }
                ModeValue = value;
            }
        }
    }

    internal class oEJ : oEU
    {
        public oEJ()
            : base()
        {
            // KeySizes(128, 256, 64) allows 128, 192 and 256 bits, and 128 is the only block size.
            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1] { new System.Security.Cryptography.KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1] { new System.Security.Cryptography.KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        public override void GenerateKey()
        {
            // Requests KeySizeValue / 8 bytes from oiF.S, e.g. 32 for the default 256-bit key, and
            // stores them through JP.
            JP(oiF.S(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // Uses 16 bytes for the 128-bit block.
            Jt(oiF.S(BlockSizeValue / 8));
        }

        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // Mode value 7 builds oiG from the key alone, with false here and true in
            // CreateEncryptor; other modes go to oEX with the IV, mode, padding and feedback size.
            if (ModeValue == (System.Security.Cryptography.CipherMode)7)
            {
                return new oiG(key, false);
            }
            return new oEX(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
        }

        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            if (ModeValue == (System.Security.Cryptography.CipherMode)7)
            {
                return new oiG(key, true);
            }
            return new oEF(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
        }
    }
}
