/*
 * Two authenticated block transforms share this partial class: CipherTransform encrypts and
 * records a tag, and TaggedCipherTransform decrypts and checks a supplied tag. Each builds a
 * CipherState once in its constructor from the key. On each buffer call where that state's r field
 * is not 2, ModeEngine.m, .a with the nonce and .N with the associated data run first, then
 * ModeEngine.r processes the data. TransformFinalBlock is where a tag is produced or checked,
 * while ProcessBlock and TransformBlock replace hp with the processed buffer. SetParameters,
 * SetNonceAndAad and SetTag swap the inputs without rebuilding the key state.
 */
using System;
using System.Security.Cryptography;

namespace App.Ciphers
{
    partial class CipherFactory : CipherProvider
    {
        internal sealed partial class CipherTransform : BlockCipherBase, IAuthenticatedTransform, ICryptoTransform, IDisposable
        {
            /// <summary>
            /// As a static constructor, this runs StaticInitializer.F once, before the first
            /// instance or static member of CipherTransform is used.
            /// </summary>
            static CipherTransform()
            {
                StaticInitializer.F();
            }

            /// <summary>
            /// The nonce goes both to the base constructor (16, 16, CBC, no padding) and to X.Y,
            /// which EncryptBuffer reads. X.N.xc is allocated at 64 entries (2 * 16 * 2) before
            /// KeySchedule.m receives it with a second fresh 64-entry array, and what m returns is
            /// kept in X.N.xs.
            /// </summary>
            internal CipherTransform(byte[] key, byte[] nonce, byte[] associatedData, int tagSize)
                : base(nonce, 16, 16, CipherMode.CBC, PaddingMode.None)
            {
                X = new CipherContext();
                X.N = new CipherState();
                gj = true;
                go = true;
                ic = true;
                X.N.xc = new uint[2 * 16 * 2];
                X.Y = nonce;
                n = associatedData;
                S = tagSize;
                X.N.xs = KeySchedule.m(key, X.N.xc, new uint[2 * 16 * 2]);
            }

            /// <summary>
            /// Only the stored inputs change, and the CipherState from the constructor is kept.
            /// EncryptBuffer reads X.Y and n only on calls where X.N.r is not 2.
            /// </summary>
            public void SetParameters(byte[] nonce, byte[] associatedData, int tagSize)
            {
                X.Y = nonce;
                n = associatedData;
                S = tagSize;
            }

            protected override void ProcessBlock()
            {
                hp = EncryptBuffer(hp);
            }

            /// <summary>
            /// The output is a new array of the same length as data. ModeEngine.r gets data before
            /// the output array and true, the reverse of DecryptBuffer, which passes the output
            /// array first and false.
            /// </summary>
            protected byte[] EncryptBuffer(byte[] data)
            {
                if (X.N.r != 2)
                {
                    ModeEngine.m(X.N);
                    ModeEngine.a(X.N, X.Y);
                    ModeEngine.N(X.N, n);
                }

                byte[] array = new byte[data.Length];
                ModeEngine.r(X.N, data, array, true);
                return array;
            }

            protected byte[] EncryptSegment(byte[] input, int offset, int count)
            {
                // offset + count may equal input.Length exactly: on a 16-byte array, offset 4 with
                // count 12 passes, and count 13 throws.
                if (offset + count > input.Length)
                {
                    throw new Exception("Offset and length combination goes beyond bounds of array.");
                }
                byte[] segment = new byte[count];
                ArrayCopier.W(input, offset, segment, 0, count);
                byte[] array = EncryptBuffer(segment);
                // S is divided by 8 with integer division, so tagSize 128 gives a 16-byte tag and
                // 100 gives 12. The tag is kept in X.N.u, which GetTag returns.
                byte[] tag = new byte[S / 8];
                ModeEngine.j(X.N, tag);
                X.N.u = tag;
                return array;
            }

            public override byte[] TransformFinalBlock(byte[] input, int offset, int count)
            {
                return EncryptSegment(input, offset, count);
            }

            public byte[] GetTag()
            {
                return X.N.u;
            }

            public void SetTag(byte[] tag)
            {
            }
        }

        internal sealed partial class TaggedCipherTransform : FeedbackModeCipher, IAuthenticatedTransform, ICryptoTransform, IDisposable
        {
            /// <summary>
            /// Unlike CipherTransform, the expected tag is given up front and kept in kd.s beside
            /// the associated data in kd.T. DecryptAndVerify later requires kd.s to be non-empty.
            /// </summary>
            internal TaggedCipherTransform(byte[] key, byte[] nonce, byte[] associatedData, byte[] tag)
                : base(nonce, 16, 16, CipherMode.CBC, PaddingMode.None)
            {
                kd = new ChainState();
                Q = new CipherState();
                gj = true;
                go = true;
                ic = true;
                Q.xc = new uint[2 * 16 * 2];
                K = nonce;
                kd.T = associatedData;
                kd.s = tag;
                Q.xs = KeySchedule.m(key, Q.xc, new uint[2 * 16 * 2]);
            }

            public void SetNonceAndAad(byte[] nonce, byte[] associatedData, byte[] tag)
            {
                K = nonce;
                kd.T = associatedData;
                kd.s = tag;
            }

            protected override void TransformBlock()
            {
                hp = DecryptBuffer(hp);
            }

            /// <summary>
            /// Mirrors EncryptBuffer on Q, with nonce K and associated data kd.T.
            /// </summary>
            protected byte[] DecryptBuffer(byte[] data)
            {
                if (Q.r != 2)
                {
                    ModeEngine.m(Q);
                    ModeEngine.a(Q, K);
                    ModeEngine.N(Q, kd.T);
                }

                byte[] array = new byte[data.Length];
                ModeEngine.r(Q, array, data, false);
                return array;
            }

            protected byte[] DecryptAndVerify(byte[] input, int offset, int count)
            {
                if (offset + count > input.Length)
                {
                    throw new Exception("Offset and length combination goes beyond bounds of array.");
                }
                // A null or zero-length tag is rejected before any data is processed, so the
                // constructor, SetTag or SetNonceAndAad must have supplied one.
                if (kd.s == null || kd.s.Length <= 0)
                {
                    throw new CryptoTagException("Tag must be specified.");
                }
                byte[] array = new byte[count];
                ArrayCopier.W(input, offset, array, 0, count);
                byte[] result = DecryptBuffer(array);
                // The computed tag takes the supplied tag's length, so a 12-byte supplied tag is
                // checked over 12 bytes. Plaintext is produced first but returned only after the
                // check.
                byte[] computedTag = new byte[kd.s.Length];
                ModeEngine.j(Q, computedTag);
                // Every byte is compared before a mismatch throws, so no plaintext is returned
                // for a mismatched tag.
                int diff = 0;
                int i = 0;
                while (i < kd.s.Length)
                {
                    // Example: bytes 0x3A and 0x3B XOR to 0x01, so diff stays non-zero and the
                    // exception below is thrown.
                    diff |= computedTag[i] ^ kd.s[i];
                    i++;
                }
                if (diff != 0)
                {
                    throw new CryptoTagException(2001, "Failed to decrypt: invalid cipher/tag.");
                }

                return result;
            }

            public override byte[] TransformFinalBlock(byte[] input, int offset, int count)
            {
                return DecryptAndVerify(input, offset, count);
            }

            public byte[] GetTag()
            {
                return kd.s;
            }

            public void SetTag(byte[] tag)
            {
                kd.s = tag;
            }

            /// <summary>
            /// Runs StaticInitializer.F once, before TaggedCipherTransform is first used.
            /// </summary>
            static TaggedCipherTransform()
            {
                StaticInitializer.F();
            }
        }
    }
}
