/*
 * Wraps a hash algorithm chosen by name behind the ICipherStream calls. SetKey must run first,
 * since it builds and initializes the algorithm that the other methods use. Data is fed through
 * ProcessBlock, whose final call stores the digest that GetOutput returns. FinishCipher
 * reinitializes the algorithm and clears that digest so the instance can hash another message.
 * CloneStream builds a second wrapper from the current algorithm for a limited set of algorithm
 * types.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace QueryRewriting
{
    /// <summary>
    /// Holds one algorithm at a time. ProcessBlock and FinishCipher dereference it, so SetKey has
    /// to come before them.
    /// </summary>
    internal sealed class HashWrapper : ICipherStream
    {
        /// <summary>
        /// Digest from the last final block: empty until then, and empty again after FinishCipher.
        /// </summary>
        private Byte[] output = new Byte[0];
        /// <summary>
        /// Assigned only by SetKey or, in a copy, by CloneStream.
        /// </summary>
        private HashAlgorithm algorithm;

        /// <summary>
        /// Compares algorithmName case-insensitively with a fixed list of names and aliases, and
        /// the first match picks the class. An unmatched name throws CryptographicException before
        /// any assignment, so algorithm keeps its previous value.
        /// </summary>
        public void SetKey(String algorithmName)
        {
            // Invariant lower-casing makes "SHA-256" and "sha-256" equal whatever the current
            // culture is.
            String name = algorithmName.ToLower(CultureInfo.InvariantCulture);
            // SHA-1 and the SHA-2 names accept both a bare and a hyphenated form, so "sha1" and
            // "sha-1" build the same algorithm.
            Boolean mismatch = !name.Equals("sha1") && !name.Equals("sha-1");

            if (!mismatch)
            {
                this.algorithm = new Sha1Hash();
            }
            else
            {
                mismatch = !name.Equals("md2");

                if (!mismatch)
                {
                    this.algorithm = new Md2Hash();
                }
                else
                {
                    mismatch = !name.Equals("md4");

                    if (!mismatch)
                    {
                        this.algorithm = new Md4Hash();
                    }
                    else
                    {
                        mismatch = !name.Equals("md5");

                        if (!mismatch)
                        {
                            this.algorithm = new Md5Hash();
                        }
                        else
                        {
                            // "md5sha1" has a single spelling, with no hyphenated alias.
                            mismatch = !name.Equals("md5sha1");

                            if (!mismatch)
                            {
                                this.algorithm = new Md5Sha1Hash();
                            }
                            else
                            {
                                mismatch = !name.Equals("sha224") && !name.Equals("sha-224");

                                if (!mismatch)
                                {
                                    this.algorithm = new Sha224Hash();
                                }
                                else
                                {
                                    mismatch = !name.Equals("sha256") && !name.Equals("sha-256");

                                    if (!mismatch)
                                    {
                                        this.algorithm = new Sha256Hash();
                                    }
                                    else
                                    {
                                        mismatch = !name.Equals("sha384") && !name.Equals("sha-384");

                                        if (!mismatch)
                                        {
                                            this.algorithm = new Sha384Hash();
                                        }
                                        else
                                        {
                                            mismatch = !name.Equals("sha512") && !name.Equals("sha-512");

                                            if (!mismatch)
                                            {
                                                this.algorithm = new Sha512Hash();
                                            }
                                            else
                                            {
                                                // The truncated SHA-512 names keep the slash, as in
                                                // "sha-512/256", so a spelling such as "sha512_256"
                                                // is not matched and throws.
                                                mismatch = !name.Equals("sha512/224") && !name.Equals("sha-512/224");

                                                if (!mismatch)
                                                {
                                                    this.algorithm = new Sha512_224Hash();
                                                }
                                                else
                                                {
                                                    mismatch = !name.Equals("sha512/256") && !name.Equals("sha-512/256");

                                                    if (!mismatch)
                                                    {
                                                        this.algorithm = new Sha512_256Hash();
                                                    }
                                                    else
                                                    {
                                                        // Three spellings lead to Ripemd160Hash, one of them
                                                        // "md160".
                                                        mismatch = !name.Equals("ripemd160") && !name.Equals("ripemd-160") && !name.Equals("md160");

                                                        if (!mismatch)
                                                        {
                                                            this.algorithm = new Ripemd160Hash();
                                                        }
                                                        else
                                                        {
                                                            // SHA-3 names take an underscore or a hyphen, so
                                                            // "sha3_256" and "sha3-256" match, but "sha3256"
                                                            // does not.
                                                            mismatch = !name.Equals("sha3_224") && !name.Equals("sha3-224");

                                                            if (!mismatch)
                                                            {
                                                                this.algorithm = new Sha3_224Hash();
                                                            }
                                                            else
                                                            {
                                                                mismatch = !name.Equals("sha3_256") && !name.Equals("sha3-256");

                                                                if (!mismatch)
                                                                {
                                                                    this.algorithm = new Sha3_256Hash();
                                                                }
                                                                else
                                                                {
                                                                    mismatch = !name.Equals("sha3_384") && !name.Equals("sha3-384");

                                                                    if (!mismatch)
                                                                    {
                                                                        this.algorithm = new Sha3_384Hash();
                                                                    }
                                                                    else
                                                                    {
                                                                        mismatch = !name.Equals("sha3_512") && !name.Equals("sha3-512");

                                                                        if (!mismatch)
                                                                        {
                                                                            this.algorithm = new Sha3_512Hash();
                                                                        }
                                                                        else
                                                                        {
                                                                            // Keccak names reuse the SHA-3 class of the same
                                                                            // size and then call X(true) on the new instance.
                                                                            // That call is the only thing separating them from
                                                                            // the sha3 branches.
                                                                            mismatch = !name.Equals("keccak224");

                                                                            if (!mismatch)
                                                                            {
                                                                                this.algorithm = new Sha3_224Hash();
                                                                                ((Sha3_224Hash) this.algorithm).X(true);
                                                                            }
                                                                            else
                                                                            {
                                                                                mismatch = !name.Equals("keccak256");

                                                                                if (!mismatch)
                                                                                {
                                                                                    this.algorithm = new Sha3_256Hash();
                                                                                    ((Sha3_256Hash) this.algorithm).X(true);
                                                                                }
                                                                                else
                                                                                {
                                                                                    mismatch = !name.Equals("keccak384");

                                                                                    if (!mismatch)
                                                                                    {
                                                                                        this.algorithm = new Sha3_384Hash();
                                                                                        ((Sha3_384Hash) this.algorithm).X(true);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        mismatch = !name.Equals("keccak512");

                                                                                        if (!mismatch)
                                                                                        {
                                                                                            this.algorithm = new Sha3_512Hash();
                                                                                            ((Sha3_512Hash) this.algorithm).X(true);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // The SHAKE and BLAKE2 names each have one spelling,
                                                                                            // with no digest size in the name.
                                                                                            mismatch = !name.Equals("shake256");

                                                                                            if (!mismatch)
                                                                                            {
                                                                                                this.algorithm = new Shake256Hash();
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                mismatch = !name.Equals("shake128");

                                                                                                if (!mismatch)
                                                                                                {
                                                                                                    this.algorithm = new Shake128Hash();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    mismatch = !name.Equals("blake2b");

                                                                                                    if (!mismatch)
                                                                                                    {
                                                                                                        this.algorithm = new Blake2bState();
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        mismatch = !name.Equals("blake2s");

                                                                                                        if (!mismatch)
                                                                                                        {
                                                                                                            this.algorithm = new Blake2sHash();
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // The message quotes the caller's original casing,
                                                                                                            // not the lower-cased copy.
                                                                                                            throw new CryptographicException("" + "Could not create hash algorithm: " + "\"" + algorithmName + "\" not supported.");
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only after a branch has assigned algorithm, so the new instance is
            // initialized before the first ProcessBlock.
            this.algorithm.Initialize();
        }

        /// <summary>
        /// Non-final calls only feed bytes, and the digest is taken once, on the isFinal call. That
        /// call may pass count 0 to close a message whose data all went through earlier calls.
        /// </summary>
        public void ProcessBlock(Byte[] buffer, Int32 offset, Int32 count, Boolean isFinal)
        {
            Boolean notFinal = !isFinal;

            if (!notFinal)
            {
                this.algorithm.TransformFinalBlock(buffer, offset, count);
                // output changes only here, so between a final call and FinishCipher, GetOutput
                // keeps returning this digest.
                output = this.algorithm.Hash;
            }
            else
            {
                // A null output buffer tells TransformBlock not to copy the input anywhere.
                this.algorithm.TransformBlock(buffer, offset, count, null, 0);
            }
        }

        /// <summary>
        /// Resets both the algorithm state and output, so another message can be hashed with the
        /// same algorithm without calling SetKey again.
        /// </summary>
        public void FinishCipher()
        {
            this.algorithm.Initialize();
            output = new Byte[0];
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller's edits show up in later
        /// GetOutput calls.
        /// </summary>
        public Byte[] GetOutput()
        {
            Byte[] result = output;
            return result;
        }

        /// <summary>
        /// Builds a new wrapper whose algorithm comes from a method specific to the current
        /// algorithm's type (I, R, zg, zQ, D or zr). An algorithm that matches none of the
        /// is-checks for Md5Hash, Sha1Hash, Sha256Hash, Sha512Hash, Ripemd160Hash, Sha3_256Hash or
        /// Sha3_512Hash throws.
        /// </summary>
        public ICipherStream CloneStream()
        {
            // The copy starts with an empty output even when this wrapper already holds a digest,
            // and Initialize is not called on it.
            HashWrapper copy = new HashWrapper();
            ICipherStream result;

            try
            {
                // Type tests run in a fixed order, and the first match picks the copy method,
                // whose result is cast back to HashAlgorithm.
                Boolean mismatch = !(this.algorithm is Md5Hash);

                if (!mismatch)
                {
                    copy.algorithm = (HashAlgorithm) ((Md5Hash) this.algorithm).I();
                }
                else
                {
                    mismatch = !(this.algorithm is Sha1Hash);

                    if (!mismatch)
                    {
                        copy.algorithm = (HashAlgorithm) ((Sha1Hash) this.algorithm).R();
                    }
                    else
                    {
                        mismatch = !(this.algorithm is Sha256Hash);

                        if (!mismatch)
                        {
                            copy.algorithm = (HashAlgorithm) ((Sha256Hash) this.algorithm).zg();
                        }
                        else
                        {
                            mismatch = !(this.algorithm is Sha512Hash);

                            if (!mismatch)
                            {
                                copy.algorithm = (HashAlgorithm) ((Sha512Hash) this.algorithm).zQ();
                            }
                            else
                            {
                                mismatch = !(this.algorithm is Ripemd160Hash);

                                if (!mismatch)
                                {
                                    copy.algorithm = (HashAlgorithm) ((Ripemd160Hash) this.algorithm).D();
                                }
                                else
                                {
                                    mismatch = !(this.algorithm is Sha3_256Hash);

                                    if (!mismatch)
                                    {
                                        copy.algorithm = (HashAlgorithm) ((Sha3_256Hash) this.algorithm).zr();
                                    }
                                    else
                                    {
                                        mismatch = !(this.algorithm is Sha3_512Hash);

                                        if (!mismatch)
                                        {
                                            copy.algorithm = (HashAlgorithm) ((Sha3_512Hash) this.algorithm).zr();
                                        }
                                        else
                                        {
                                            // This PgpException is thrown inside the try, so the
                                            // catch below wraps it in a second PgpException.
                                            throw new PgpException("" + "Cannot create hash algorithm.");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including an invalid cast of the copied algorithm, leaves the
                // method as PgpException.
                throw new PgpException(exception);
            }

            result = copy;
            return result;
        }
    }
}
