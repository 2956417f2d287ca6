/*
 * Wraps AesCipherContext for one-shot transforms of a byte range under a key. Encrypt and Decrypt
 * each build a fresh context and drive it through the same fixed call sequence. They differ only
 * in the finishing call, h() for Encrypt and r() for Decrypt, and both return what the context's
 * y() yields. Of the public static ints, the two methods read only SaltLength, BlockLength and
 * ModeWrite.
 */
using System.Security.Cryptography;
namespace ApiScript.Translation
{
    internal class AesHelper
    {
        public static int KeyLength = 32;

        public static int SaltLength = 32;

        public static int BlockLength = 32;

        public static int IvLength = 16;

        public static int MacLength = 32;

        public static int KeyMaterialLength = 96;

        public static int HeaderLength = 18;

        public static int PaddingLength = 16;

        public static int NonceLength = 16;

        public static int ModeNone = 0;

        public static int ModeRead = 1;

        public static int ModeWrite = 2;

        private static RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();

        /// <summary>
        /// A single 16-byte array shared by every Encrypt and Decrypt call and passed to r; nothing
        /// in this class writes to it.
        /// </summary>
        private static byte[] InitializationVector = new byte[16];

        public static byte[] Encrypt(byte[] c, byte[] e, int h, int i)
        {
            AesCipherContext cipher = new AesCipherContext();
            cipher.K(AesHelper.ModeWrite);
            cipher.P(c, AesHelper.SaltLength, AesHelper.BlockLength);
            cipher.r(AesHelper.InitializationVector);
            cipher.y(e, h, i);
            cipher.n(AesHelper.ModeWrite);
            cipher.h();
            byte[] result = cipher.y();
            return result;
        }

        public static byte[] Decrypt(byte[] c, byte[] e, int h, int i)
        {
            AesCipherContext cipher = new AesCipherContext();
            cipher.K(AesHelper.ModeWrite);
            cipher.P(c, AesHelper.SaltLength, AesHelper.BlockLength);
            cipher.r(AesHelper.InitializationVector);
            cipher.y(e, h, i);
            cipher.n(AesHelper.ModeWrite);
            cipher.r();
            byte[] result = cipher.y();
            return result;
        }
    }
}
