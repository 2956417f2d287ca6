/*
 * Defines a symmetric cipher with one legal size each: a 128-bit key and 64-bit blocks, in CBC
 * mode with no padding and 64 rounds. It passes these settings to separate encryptor and decryptor
 * transforms. The key and IV generators take their byte counts from the size fields. The static
 * helpers below make a framework call only when their two key arguments pass an XOR check.
 */
namespace Codec
{
    using nsoftware.Sys.Internal.Public;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.ServiceProcess;
    using System.Text.RegularExpressions;

    internal class CbcCipherAlgorithm : Base64Helpers
    {
        private int rounds = 0;

        public CbcCipherAlgorithm()
        {
            // KeySizes(min, max, skip) with min equal to max and a skip of 0 allows exactly 128
            // bits of key, and the next line allows only 64-bit blocks.
            this.LegalKeySizesValue = new KeySizes[] { new KeySizes(0x80, 0x80, 0) };
            this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(0x40, 0x40, 0) };
            // This round count goes unchanged to both transforms, so encryption and decryption
            // agree on it.
            this.rounds = 0x40;
            this.BlockSizeValue = 0x40;
            this.FeedbackSizeValue = 0x40;
            this.KeySizeValue = 0x80;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            return new TeaTransform(key, iv, this.ModeValue, this.PaddingValue, this.rounds);
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            return new CbcEncryptor(key, iv, this.ModeValue, this.PaddingValue, this.rounds);
        }

        public override void GenerateIV()
        {
            // A 64-bit feedback size asks for 8 bytes here, and the key generator below asks for
            // 128 / 8 = 16.
            this.Ⴓ(CryptoSetup.ႤႠ(this.FeedbackSizeValue / 8));
        }

        public override void GenerateKey()
        {
            this.Ⴐ(CryptoSetup.ႤႠ(this.KeySizeValue / 8));
        }

        static CbcCipherAlgorithm()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static void ConfigureKeySize<T0>(T0 algorithm, int keySize, int key1, short key2) where T0: SymmetricAlgorithm
        {
            // The assignment happens only when key2 XOR key1 equals 0x6c, and any other pair
            // leaves the key size as it was. The sibling helpers follow this pattern with their
            // own constants.
            if (((key2 ^ key1) - 0x6c) == 0)
            {
                algorithm.KeySize = keySize;
            }
        }

        internal static void SetDescription<T0, T1>(T1 installer, T0 description, short key1, char key2) where T0: class
                where T1: ServiceInstaller
        {
            if (((key1 ^ key2) - 0x41) == 0)
            {
                installer.Description = (string)(object)description;
            }
        }

        internal static GroupCollection GetGroups<T0>(T0 match, char key1, short key2) where T0: Match
        {
            if (((key2 ^ key1) - 0x33) == 0)
            {
                return match.Groups;
            }
            return null;
        }

        internal static CERT_REQUEST_INFO CreateCertRequest(byte[] request, short key1, short key2)
        {
            if (((key1 ^ key2) - 0x63) == 0)
            {
                return CertMgrLib.SetCSR(request);
            }
            return new CERT_REQUEST_INFO();
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct ServiceInfo
        {
            internal string Value;
        }
    }
}
