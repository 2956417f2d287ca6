/*
 * Computes a PostgreSQL md5 password response. It hashes the password followed by the user name,
 * turns that digest into text, and hashes it again with a 4-byte salt. The result is prefixed with
 * "md5" and encoded in the given encoding.
 */
namespace frp200W
{
    using System.Security.Cryptography;

    internal class JlR : JlV
    {
        /// <summary>
        /// Concatenates the three arrays in order. Z passes an empty middle array, which makes this
        /// a two-way join.
        /// </summary>
        protected internal static byte[] K(byte[] first, byte[] second, byte[] third)
        {
            byte[] combined = new byte[first.Length + second.Length + third.Length];
            int index = 0;
            while (index < first.Length)
            {
                combined[index] = first[index];
                index++;
            }

            index = first.Length;
            for (int j = 0; index < first.Length + second.Length; j++)
            {
                combined[index] = second[j];
                index++;
            }

            index = first.Length + second.Length;
            for (int j = 0; index < combined.Length; j++)
            {
                combined[index] = third[j];
                index++;
            }

            return combined;
        }

        protected internal override HashAlgorithm RU()
        {
            HashAlgorithm hash = new MD5CryptoServiceProvider();
            return hash;
        }

        protected internal override byte[] Z(string user, string password, byte[] salt, HashAlgorithm hash, string encoding)
        {
            // Only the first 4 salt bytes are used. Shorter salts are kept as they are.
            if (salt.Length > 4)
            {
                byte[] shortSalt = new byte[4];
                PSM.f(salt, 0, shortSalt, 0, 4);
                salt = shortSalt;
            }

            byte[] empty = new byte[0];
            byte[] userBytes = V(user, encoding);
            byte[] passwordBytes = V(password, encoding);
            byte[] digest = hash.ComputeHash(K(passwordBytes, empty, userBytes));
            // The first digest is converted to text by V and back into bytes before it is salted.
            digest = V(V(digest), encoding);
            byte[] saltedDigest = hash.ComputeHash(K(digest, empty, salt));
            string response = "md5" + V(saltedDigest);
            byte[] result = V(response, encoding);
            return result;
        }
    }
}
