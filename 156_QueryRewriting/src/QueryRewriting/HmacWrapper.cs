/*
 * Wraps a keyed hash algorithm that is chosen by name and keyed at creation, behind the
 * IHashEngine calls. Initialize must run first. HashBlock feeds data and stores the result on its
 * final call, and GetHash returns that stored value. FinishHash reinitializes the algorithm and
 * clears the stored value before the next message.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace QueryRewriting
{
    internal sealed class HmacWrapper : IHashEngine
    {
        private Byte[] hash = new Byte[0];
        private KeyedHashAlgorithm keyedHash;

        /// <summary>
        /// Names match case-insensitively, but only in the form "hmac" followed by the algorithm,
        /// such as "hmacsha256". Unlike HashWrapper.SetKey there are no hyphenated aliases, so
        /// "hmac-sha256" throws CryptographicException. key goes to the constructor of the chosen
        /// class.
        /// </summary>
        public void Initialize(String algorithmName, Byte[] key)
        {
            String name = algorithmName.ToLower(CultureInfo.InvariantCulture);
            Boolean mismatch = !name.Equals("hmacsha1");

            if (!mismatch)
            {
                keyedHash = new HmacSha1(key);
            }
            else
            {
                mismatch = !name.Equals("hmacmd5");

                if (!mismatch)
                {
                    keyedHash = new HmacMd5(key);
                }
                else
                {
                    mismatch = !name.Equals("hmacsha256");

                    if (!mismatch)
                    {
                        keyedHash = new HmacSha256(key);
                    }
                    else
                    {
                        mismatch = !name.Equals("hmacsha224");

                        if (!mismatch)
                        {
                            keyedHash = new HmacSha224(key);
                        }
                        else
                        {
                            mismatch = !name.Equals("hmacsha384");

                            if (!mismatch)
                            {
                                keyedHash = new HmacSha384(key);
                            }
                            else
                            {
                                mismatch = !name.Equals("hmacsha512");

                                if (!mismatch)
                                {
                                    keyedHash = new HmacSha512(key);
                                }
                                else
                                {
                                    mismatch = !name.Equals("hmacripemd160");

                                    if (!mismatch)
                                    {
                                        keyedHash = new HmacRipemd160(key);
                                    }
                                    else
                                    {
                                        mismatch = !name.Equals("hmacblake2s");

                                        if (!mismatch)
                                        {
                                            keyedHash = new HmacBlake2s(key);
                                        }
                                        else
                                        {
                                            throw new CryptographicException("" + "Could not create keyed hash algorithm: " + "\"" + algorithmName + "\" not supported.");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only after a branch has assigned keyedHash.
            keyedHash.Initialize();
        }

        /// <summary>
        /// Same split as HashWrapper.ProcessBlock: non-final calls feed bytes with no output
        /// buffer, and the final call stores the result in hash.
        /// </summary>
        public void HashBlock(Byte[] buffer, Int32 offset, Int32 count, Boolean isFinal)
        {
            Boolean notFinal = !isFinal;

            if (!notFinal)
            {
                keyedHash.TransformFinalBlock(buffer, offset, count);
                hash = keyedHash.Hash;
            }
            else
            {
                keyedHash.TransformBlock(buffer, offset, count, null, 0);
            }
        }

        /// <summary>
        /// Clears the stored result together with the algorithm state, so GetHash returns an empty
        /// array until the next final block.
        /// </summary>
        public void FinishHash()
        {
            keyedHash.Initialize();
            hash = new Byte[0];
        }

        /// <summary>
        /// Returns the stored array itself, which stays empty until a final HashBlock call.
        /// </summary>
        public Byte[] GetHash()
        {
            Byte[] result = hash;
            return result;
        }
    }
}
