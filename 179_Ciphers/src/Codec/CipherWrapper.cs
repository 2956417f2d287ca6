/*
 * Derives key material from a password string, a salt and an iteration count, and splits it across
 * caller buffers. ProcessChunks sums the buffer lengths, asks DeriveKey for that many bytes and
 * pairs consecutive slices with each buffer. DeriveKey either hands everything to HashPayload or
 * chains hash digests until it has enough bytes. The instance setters must run before
 * ProcessChunks, since it reads the stored fields.
 */
namespace Codec
{
    internal sealed class CipherWrapper
    {
        private static byte[] emptyBytes;
        public void SetPassword(string value)
        {
            // The value is stored in algorithmName, which ProcessChunks passes to DeriveKey as the
            // algorithm.
            algorithmName = value;
        }
        public void SetSalt(string value)
        {
            // Stored in password, which ProcessChunks passes to DeriveKey as the password text.
            password = value;
        }
        public void SetKey(byte[] value)
        {
            // Stored in salt, which ProcessChunks passes to DeriveKey as the salt bytes.
            salt = value;
        }
        public void ProcessChunks(int iterations, byte[] first, byte[] second, bool passwordFirst)
        {
            // Null buffers count as zero length and are skipped. For buffers of 16 and 8 bytes, 24
            // bytes are derived: bytes 0 to 15 go with first and 16 to 23 with second.
            int total = 0;
            if (first != null)
            {
                total += first.Length;
            }
            if (second != null)
            {
                total += second.Length;
            }
            byte[] derived = DeriveKey(iterations, algorithmName, password, salt, total, passwordFirst);
            int offset = 0;
            if (first != null)
            {
                SystemUtils.CopyArray(derived, offset, first, 0, first.Length);
                offset += first.Length;
            }
            if (second != null)
            {
                SystemUtils.CopyArray(derived, offset, second, 0, second.Length);
            }
        }
        public static byte[] DeriveKey(int iterations, string algorithm, string passwordText, byte[] saltBytes, int length, bool passwordFirst)
        {
            if (StringEquality.Ⴐ<string, string>(ServiceStatusMonitor.TransformString<string>(algorithm, 274, 'Ĩ'), NumberHelper.Ⴅ(15, 7, 1108396164), 312, 269) >= 0)
            {
                HashPayload payload = new HashPayload();
                payload.SetKeyName(algorithm);
                // This branch takes the length in bits, so 24 bytes become 192.
                payload.SetBufferOffset(length * 8);
                payload.SetData(DataConverter.ႷႰ(passwordText));
                payload.SetIterations(iterations);
                payload.SetKeyBytes(saltBytes);
                return payload.ComputeDigest();
            }
            else
            {
                System.Security.Cryptography.HashAlgorithm hash = (System.Security.Cryptography.HashAlgorithm)CryptoSetup.Ⴗ(algorithm);
                byte[] passwordBytes = emptyBytes;
                // A null or empty password and a null salt both fall back to the shared
                // zero-length array, so the hash calls below never get null.
                if (passwordText != null && Block120.Ⴄ<string>(passwordText, 469, 454) > 0)
                {
                    passwordBytes = DataConverter.ႷႰ(passwordText);
                }
                if (saltBytes == null)
                {
                    saltBytes = emptyBytes;
                }
                byte[] result = new byte[length];
                byte[] digest = emptyBytes;
                int digestIndex, resultIndex = 0;
                // Each pass yields one digest. With a 20-byte digest and a length of 24, the first
                // pass fills 20 bytes and the second fills the last 4, dropping its other 16. A
                // length of 0 returns an empty array.
                while (resultIndex < length)
                {
                    Hash256Variant.RunHashRounds(hash, '͓', '̉');
                    // The previous digest, which is empty on the first pass, goes after the
                    // password when passwordFirst is set and before it otherwise. The salt always
                    // comes last.
                    if (!passwordFirst)
                    {
                        HashDecoder.ComputeHashBlock(hash, digest, 0, digest.Length, digest, 0, 960, '΅');
                    }
                    HashDecoder.ComputeHashBlock(hash, passwordBytes, 0, passwordBytes.Length, passwordBytes, 0, 936, 'ϭ');
                    if (passwordFirst)
                    {
                        HashDecoder.ComputeHashBlock(hash, digest, 0, digest.Length, digest, 0, 71, '\u0002');
                    }
                    WideKeyDecryptor.FinalizeHash(hash, saltBytes, 0, saltBytes.Length, 310, 305);
                    digest = CryptoSetup.Ⴄ(hash);
                    // An iteration count of 1 or less skips this loop, leaving one digest per
                    // pass. Each extra round rehashes the prior digest.
                    for (int round = 1; round < iterations; round++)
                    {
                        Hash256Variant.RunHashRounds(hash, 'Ũ', 'Ĳ');
                        digest = ChunkEncoder3.ComputeDigest(hash, digest, '̘', '̙');
                    }
                    for (digestIndex = 0; resultIndex < length && digestIndex < digest.Length; digestIndex++)
                    {
                        result[resultIndex++] = digest[digestIndex];
                    }
                }
                return result;
            }
        }
        public CipherWrapper()
        {
            algorithmName = NumberHelper.Ⴅ(13, 4, 1108396501);
            password = StringResolver.Decode(6, typeof(PathHelper.LocalizedText), 2007796686, null);
            // The salt starts as an empty array rather than null.
            salt = new byte[0];
        }
        private string algorithmName;
        private string password;
        private byte[] salt;
        static CipherWrapper()
        {
            PacketCodec.RegisterResourceResolver();
            // Set once, before any instance or static member is used, so DeriveKey can rely on it.
            emptyBytes = new byte[0];
        }
    }
}
