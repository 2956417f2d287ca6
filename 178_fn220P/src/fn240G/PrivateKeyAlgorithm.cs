/*
 * Abstract base for key algorithms that create signers and verifiers from an RTR context, with a
 * static factory that picks the concrete class by name. "RSA" yields RTH and "DSA" yields RTL, and
 * each receives the optional key name, which subclasses read from keyName.
 */
using System;
namespace fn240G
{
    internal abstract class PrivateKeyAlgorithm
    {
        public abstract RTM CreateSigner(RTR context);
        public static PrivateKeyAlgorithm Create(string algorithm)
        {
            PrivateKeyAlgorithm result = Create(algorithm, null);
            return result;
        }

        /// <summary>
        /// Comparison is exact and case-sensitive, so "rsa" throws. A null algorithm throws
        /// NullReferenceException from Equals, and any other name throws a plain Exception.
        /// </summary>
        public static PrivateKeyAlgorithm Create(string algorithm, string keyName)
        {
            PrivateKeyAlgorithm result;
            if(algorithm.Equals("RSA"))
            {
                result = new RTH(keyName);
            }
            else
            {
                if(algorithm.Equals("DSA"))
                {
                    result = new RTL(keyName);
                }
                else
                {
                    throw new Exception("Unknown private key algorithm: " + algorithm);
                }
            }
            return result;
        }

        public abstract RTg CreateVerifier(RTR context);
        protected string keyName = null;
        /// <summary>
        /// Only derived classes can call this. A null key name is allowed, and it is what the
        /// one-argument Create passes.
        /// </summary>
        protected PrivateKeyAlgorithm(string keyName)
        {
            this.keyName = keyName;
        }
    }
}
