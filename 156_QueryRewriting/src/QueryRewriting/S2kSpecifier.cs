/*
 * Holds an OpenPGP string-to-key specifier: a type, a hash algorithm number, an encoded iteration
 * count, Argon2 settings and a salt. ReadSpecifier parses the wire layout from a byte array and
 * WriteTo emits the same layout, and in both the type selects which fields are present. DeriveKey
 * turns a password into key bytes, either with Argon2 through CryptoEngine or by repeatedly
 * hashing the salted password. Setters and CopyFrom fill the fields directly, and ToString builds
 * its text in the shared text field.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
namespace QueryRewriting
{
    internal sealed class S2kSpecifier : Asn1Base
    {
        private int s2kType; // S2kType (-1 = Gost, 0 = Simple, 1 = Salted, 3 = Iterated and Salted, 4 = Argon2, 101 = GNU dummy)
        private int hashAlgorithm; // Hash (Sha256/Sha512...)
        /// <summary>
        /// The one-byte coded count read from or written to the packet; GetIterationCount expands
        /// it, and a value of 256 or more is used as a literal count.
        /// </summary>
        private int encodedCount;
        /// <summary>
        /// Owned by this instance; GetArgon2Parameters hands out this same object, so changes made
        /// through it alter what WriteTo and DeriveKey use.
        /// </summary>
        private Argon2Parameters argon2 = new Argon2Parameters();
        private ByteBuffer3 salt = new ByteBuffer3();
        private TextBuilder2 text = new TextBuilder2();

        public S2kSpecifier()
        {
            s2kType = 3;
            hashAlgorithm = 2;
            encodedCount = 96; // Default iteration count = 65536
            salt.Y();
            PgpHelpers.WriteCurveOid(salt, 8);
        }

        /// <summary>
        /// Returns how many bytes the specifier occupied from offset, so callers can step past it:
        /// type 0 uses 2 (type, hash), type 1 uses 10, type 3 uses 11, type 4 uses 20 and type 101
        /// uses 6. Any other type reads only the type and hash bytes and returns 2.
        /// </summary>
        public int ReadSpecifier(byte[] data, int offset)
        {
            int read;
            // Default is "Iterated and Salted"
            if (data == null || (data.Length <= offset))
            {
                // A null array, or an offset at or past the end, fails with error 105 before any
                // field is changed.
                throw new PgpException(105, PgpHelpers.GetErrorText(105));
            }
            read = 1; // Count of bytes of "data" array that we read
            // Masking keeps the type in 0..255, so the negative GOST type only arises through
            // SetType or SetParameters, and on this path the hash byte is always read.
            s2kType = data[offset++] & 0xff;
            if (s2kType == 4)
            {
                // Argon2 carries no hash byte: 16 salt bytes, then one byte each for iterations,
                // parallelism and memory exponent, 19 bytes after the type byte.
                RequireBytes(data, offset, 19);
                salt.l(StringHelper2.W(data, offset, 16), /*off*/ 16);
                offset += 16;
                argon2.Iterations = data[offset++] & 0xff;
                argon2.Parallelism = data[offset++] & 0xff;
                argon2.MemoryExponent = data[offset++] & 0xff;
                read = 20;
                return read;
            }
            if (s2kType >= 0) // Hash, not needed for GOST
            {
                RequireBytes(data, offset, 1);
                read++;
                hashAlgorithm = data[offset++] & 0xff;
            }
            if (s2kType == 101)
            {
                // Needs four bytes after the hash: the letters G, N, U and then the value 1;
                // offset + 3 >= length means fewer than four remain, and the checks stop at the
                // first byte that does not match.
                if ((offset + 3 >= data.Length) || (data[offset++] != 'G') || (data[offset++] != 'N') || (data[offset++] != 'U') || (data[offset++] != 1))
                {
                    throw new PgpException(112, "" + "Unknown GNU S2K Extension.");
                }
                read += 4;
                return read;
            }
            if (s2kType == 1 || s2kType == 3 || s2kType == 4) // Salted or argon2
            {
                RequireBytes(data, offset, 8);
                read += 8;
                salt.l(StringHelper2.W(data, offset, 8), 8);
                offset += 8;
            }
            if (s2kType == 3) // encoded +/- count
            {
                RequireBytes(data, offset, 1);
                read++;
                encodedCount = data[offset] & 0xff;
            }
            return read;
        }

        private static void RequireBytes(byte[] data, int offset, int count)
        {
            // Written as count > Length - offset so that a large offset cannot overflow a sum;
            // throws error 105 when fewer than count bytes remain.
            if (offset < 0 || count > data.Length - offset)
            {
                throw new PgpException(105, PgpHelpers.GetErrorText(105));
            }
        }

        /// <summary>
        /// Writes the fields in the order ReadSpecifier reads them; the type byte comes first and
        /// each branch returns once its last field is out.
        /// </summary>
        public void WriteTo(TextBuilder2 output)
        {
            output.N((byte)(s2kType & 0xff));
            if (s2kType == 4) // Argon2
            {
                output.R(salt.c(), /*off*/ 16);
                output.N((byte)(argon2.Iterations & 0xff));
                output.N((byte)(argon2.Parallelism & 0xff));
                output.N((byte)(argon2.MemoryExponent & 0xff));
                return;
            }
            if (s2kType >= 0) // Hash, not needed for GOST
            {
                output.N((byte)(hashAlgorithm & 0xff));
            }
            if (s2kType == 101)
            {
                output.R("" + "GNU");
                output.N(1);
                return;
            }
            // Types 1 and 3 reach here and write 8 salt bytes; type 0 and negative types write no
            // salt.
            if (s2kType >= 1) // Salted or iterated
            {
                output.R(salt.c(), 8);
            }
            if (s2kType == 3)
            {
                output.N((byte)(encodedCount & 0xff));
            }
        }

        public void SetParametersWithSalt(int type, int hash, int count, byte[] saltBytes, int saltLength)
        {
            SetParameters(type, hash, count);
            // Runs after SetParameters, so the salt is replaced while type, hash and count take
            // the given values.
            salt.l(saltBytes, saltLength);
        }

        public void SetParameters(int type, int hash, int count) // setStringToKey
        {
            s2kType = type;
            hashAlgorithm = hash;
            encodedCount = count;
        }

        public void SetArgon2Parameters(int iterations, int parallelism, int memoryExponent) // setArgon2Data
        {
            argon2.Iterations = iterations;
            argon2.Parallelism = parallelism;
            argon2.MemoryExponent = memoryExponent;
        }

        public Argon2Parameters GetArgon2Parameters()
        {
            Argon2Parameters result = argon2;
            return result;
        }

        public void SetType(int type) // setS2kType
        {
            s2kType = type;
        }

        public int GetS2kType()
        {
            int result = s2kType;
            return result;
        }

        public int GetHashAlgorithm()
        {
            int result = hashAlgorithm;
            return result;
        }

        public int GetCount()
        {
            int result = encodedCount;
            return result;
        }

        public byte[] GetSalt()
        {
            byte[] result = salt.c();
            return result;
        }

        public void GenerateSalt()
        {
            // Passes 16 where the constructor passes 8; DeriveKey's Argon2 branch rejects any salt
            // whose J() is not 16.
            salt.Y();
            PgpHelpers.WriteCurveOid(salt, /*off*/ 16);
        }

        public bool IsGnuDummy()
        {
            bool result = s2kType == 101; // true for gnu-dummy key unavailable
            return result;
        }

        /// <summary>
        /// Writes (keyBits + 7) / 8 bytes into key, rounding up: 256 bits gives 32 bytes and 129
        /// bits gives 17.
        /// </summary>
        public void DeriveKey(ByteBuffer3 key, string password, int keyBits)
        {
            ByteBuffer3 input = new ByteBuffer3();
            if (s2kType == 4) // S2K.Secret.Argon2
            {
                if (salt.J() != 16) // must be S2k.ARGON2_SALT_LENGTH
                {
                    throw new PgpException(111, "" + "Invalid salt length for Argon2.");
                }
                // Requires 1 << MemoryExponent to be at least 8 * Parallelism: the defaults give
                // 65536 against 8 * 4 = 32 and pass, while exponent 3 with parallelism 2 fails
                // because 8 < 16. An exponent above 30 is refused before the shift.
                if (argon2.Iterations < 1 || argon2.Parallelism < 1 || argon2.MemoryExponent < 0 || argon2.MemoryExponent > 30
                    || (1 << argon2.MemoryExponent) < 8L * argon2.Parallelism)
                {
                    throw new PgpException(111, "" + "Invalid Argon2 parameters.");
                }
                PgpHelpers.WriteStringBytes(input, password); // userPassword
                byte[] derived = CryptoEngine.Argon2Derive(/*HashNumber.Blake2b*/2, /*userkeyBytes*/input.c(), /*saltBytes*/salt.c(),
                  /*iterations*/argon2.Iterations, /*memoryCost*/1 << argon2.MemoryExponent, /*parallelism*/argon2.Parallelism, (keyBits + 7) / 8);
                key.k(derived, derived.Length);
            }
            else // S2K.GOST, etc
            {
                // Salted and iterated types hash the salt ahead of the password; simple and GOST
                // types hash the password alone.
                if (s2kType >= 1) // Salt
                {
                    input.l(salt.c(), salt.J()); // Prefix
                }
                PgpHelpers.WriteStringBytes(input, password);
                ByteBuffer3 hashed = new ByteBuffer3();
                int round = 0;
                // Repeats whole hash passes until J() of hashed times 8 reaches keyBits, and each
                // pass creates a fresh hash object.
                while ((hashed.J() * 8) < keyBits)
                {
                    // new byte[round] is all zeros, so pass 0 hashes the input with no prefix,
                    // pass 1 with one zero byte, pass 2 with two, which makes each pass's digest
                    // differ for the same input.
                    byte[] preload = new byte[round];
                    CryptoEngine hash = PgpHelpers.CreateHashAlgorithm(hashAlgorithm);
                    PgpHelpers.WriteAll(hash, preload, round);
                    PgpHelpers.WriteAll(hash, input.c(), input.J());
                    if (s2kType == 3)
                    {
                        // The total number of bytes fed matches the iteration count, counting the
                        // full write above: with 65536 and a 16-byte input, 65520 remain and 4095
                        // more full copies follow. If the count is below the input length, the
                        // input is still hashed once in full.
                        int remaining = GetIterationCount();
                        remaining -= input.J();
                        while (remaining > 0)
                        {
                            PgpHelpers.WriteRange(hash, input.c(), 0, input.J() > remaining ? remaining : input.J());
                            remaining -= input.J();
                        }
                    }
                    PgpHelpers.FinishCipher(hash, Argon2Constants.E, 0);
                    PgpHelpers.CopyOutputStream(hash, hashed);
                    round++;
                }
                key.k(hashed.c(), (keyBits + 7) / 8);
            }
        }

        private int GetIterationCount()
        {
            int result;
            // Values of 256 or more cannot come from ReadSpecifier; they arrive only through
            // SetParameters, SetParametersWithSalt or CopyFrom and are used unchanged.
            if (encodedCount >= 256) // > 0xff
            {
                result = encodedCount;
            }
            else
            {
                // The low four bits add to 16 and the high four set the shift plus 6: 96 gives (16
                // + 0) << (6 + 6) = 65536, and 255 gives 31 << 21 = 65011712.
                result = (16 + (encodedCount & 15)) << ((encodedCount >> 4) + 6);
            }
            return result;
        }

        public override string ToString()
        {
            text.c();
            string result;
            if (s2kType == 4)
            {
                text.V("" + "Type: Argon2");
                text.R("" + ", Salt: ");
                PgpHelpers.AppendEncodedBytes(salt.c(), salt.J(), text);

                text.R("" + ", Iterations: ");
                text.J(argon2.Iterations);
                text.R("" + ", Parallelism: ");
                text.J(argon2.Parallelism);
                text.R("" + ", EncodedM: ");
                text.J(argon2.MemoryExponent);

                result = text.b();
                return result;
            }

            // Unknown types return the fixed string "Unknown S2K" with no hash, salt or count, and
            // the GNU dummy type stops after its name.
            text.V("" + "Type: ");
            if (s2kType == 0)
            {
                text.R((object)"" + "Simple S2K");
            }
            else if (s2kType == 1)
            {
                text.R((object)"" + "Salted S2K");
            }
            else if (s2kType == 3)
            {
                text.R((object)"" + "Iterated and Salted S2K");
            }
            else if (s2kType == 101)
            {
                text.R((object)"" + "GNU dummy S2K");
                result = text.b();
                return result;
            }
            else
            {
                result = "Unknown S2K";
                return result;
            }
            if (s2kType >= 0) // Hash
            {
                text.R((object)"" + ", Hash: ");
                text.R(PgpHelpers.GetHashName(hashAlgorithm));
            }
            if (s2kType >= 1) // Salt
            {
                text.R((object)"" + ", Salt: ");
                PgpHelpers.AppendEncodedBytes(salt.c(), salt.J(), text);
            }
            if (s2kType == 3) // Count
            {
                text.R((object)"" + ", Count: ");
                text.J(encodedCount);
                text.R((object)"" + ", real is: ");
                // Shows both the coded byte and its expansion, for example "Count: 96, real is:
                // 65536".
                text.J(GetIterationCount());
            }
            result = text.b();
            return result;
        }

        /// <summary>
        /// Copies the Argon2 values field by field into this instance's own Argon2Parameters rather
        /// than sharing the other object, so a later change to one does not reach the other.
        /// </summary>
        public void CopyFrom(S2kSpecifier other)
        {
            s2kType = other.s2kType;
            hashAlgorithm = other.hashAlgorithm;
            encodedCount = other.encodedCount;
            argon2.Iterations = other.argon2.Iterations;
            argon2.Parallelism = other.argon2.Parallelism;
            argon2.MemoryExponent = other.argon2.MemoryExponent;
            salt.t(other.salt);
            text.ym(other.text);
        }
    }
}
