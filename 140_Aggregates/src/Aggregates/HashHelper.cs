/*
 * Offers one-shot hashing by algorithm name through static methods, and incremental hashing
 * through an instance that wraps a System.Security.Cryptography.HashAlgorithm. An instance is fed
 * with HashBlock or HashSegment and closed with FinishHash, which returns that algorithm's Hash.
 * Each of the instance steps rethrows a CryptographicException wrapped in Asn1Exception.
 */
namespace Aggregates
{
    using System;

    internal sealed class HashHelper
    {
        /// <summary>
        /// Returns a SHA1 hash of the given message.
        /// </summary>
        public static byte[] ComputeSha1(byte[] message)
        {
            // Every exception is swallowed, so a zero-length array, never null, is what marks
            // failure to callers of this method.
            byte[] hash = new byte[0];
            try
            {
                hash = ComputeHash("sha1", message);
            }
            catch (Exception)
            {
            }
            byte[] result = hash;
            return result;
        }
        /// <summary>
        /// Computes a hash value for the input data using the specified string and returns the result as a byte array.
        /// </summary>
        public static byte[] ComputeHash(string algorithm, byte[] data)
        {
            byte[] result;
            // A null or empty name returns null instead of throwing.
            bool flag = algorithm != null && algorithm.Length > 0;
            if (!flag)
            {
                result = null;
            }
            else
            {
                // Upper-casing with the invariant culture lets the prefix test below match any
                // casing; md5 becomes MD5.
                algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                // When EmptyArrays.eol is true, any name starting with MD is refused with a
                // CryptographicException before any hashing is attempted.
                flag = !EmptyArrays.eol || !algorithm.StartsWith("MD", StringComparison.Ordinal);
                if (!flag)
                {
                    throw new System.Security.Cryptography.CryptographicException("Hash algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
                }
                result = SecureRandom.CC(algorithm, data);
            }
            return result;
        }
        internal System.Security.Cryptography.HashAlgorithm HashAlgorithm = null;
        public HashHelper(string algorithm)
        {
            HashAlgorithm = SecureRandom.y(algorithm);
            // The constructor initializes the algorithm at once, so a new instance is ready for
            // HashBlock.
            InitializeAlgorithm();
        }
        public void InitializeAlgorithm()
        {
            try
            {
                HashAlgorithm.Initialize();
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new Asn1Exception(ex);
            }
        }
        public void HashBlock(byte[] data)
        {
            try
            {
                HashAlgorithm.TransformBlock(data, 0, data.Length, data, 0);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new Asn1Exception(ex);
            }
        }
        public void HashSegment(byte[] data, int offset, int count)
        {
            try
            {
                HashAlgorithm.TransformBlock(data, offset, count, data, offset);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new Asn1Exception(ex);
            }
        }
        public byte[] FinishHash()
        {
            try
            {
                byte[] empty = new byte[0];
                // Finishing with an empty final block completes the computation over everything
                // fed so far, after which Hash holds the digest.
                HashAlgorithm.TransformFinalBlock(empty, 0, 0);
                return HashAlgorithm.Hash;
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new Asn1Exception(ex);
            }
        }
    }
}
