/*
 * Defines two 224-bit hashes: one on the Keccak512Hash base with a 144-byte block, and one on the
 * Sha512Hasher base with its own eight starting state words. Each constructor sets the output size
 * and resets through Hash256Variant's guarded helper, and Clone copies state into a new instance.
 */
namespace Codec
{
    using System;
    using System.Security.Cryptography;

    internal sealed class Hash224Variant : Keccak512Hash
    {
        public Hash224Variant()
        {
            HashSizeValue = 224;
            BlockSize = 144;
            try
            {
                Hash256Variant.RunHashRounds<HashAlgorithm>(this, '\u0087', '\u00DD');
            }
            catch (Exception)
            {
            }
        }

        public override object Clone()
        {
            Hash224Variant copy = new Hash224Variant();
            this.CopyStateTo(copy);
            return copy;
        }

        static Hash224Variant()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static string JoinObjects<T0, T1, T2>(T1 first, T0 second, T2 third, int key1, int key2)
        {
            if (((key2 ^ key1) - 23) != 0)
            {
                return null;
            }
            // Reached only when the keys XOR to 23, otherwise null; each argument is boxed and
            // joined as text.
            return string.Concat((object)first, (object)second, (object)third);
        }
    }

    internal sealed class Hash224BlockVariant : Sha512Hasher
    {
        public Hash224BlockVariant()
        {
            HashSizeValue = 224;
            try
            {
                Hash256Variant.RunHashRounds<HashAlgorithm>(this, '.', 't');
            }
            catch (Exception)
            {
            }
        }

        public override object Clone()
        {
            Hash224BlockVariant copy = new Hash224BlockVariant();
            this.CopyTo(copy);
            return copy;
        }

        public override void Initialize()
        {
            // The base reset comes first so that these words replace its starting state.
            base.Initialize();
            this.HashState[0] = 10105294471447203234ul;
            this.HashState[1] = 8350123849800275158ul;
            this.HashState[2] = 2160240930085379202ul;
            this.HashState[3] = 7466358040605728719ul;
            this.HashState[4] = 1111592415079452072ul;
            this.HashState[5] = 8638871050018654530ul;
            this.HashState[6] = 4583966954114332360ul;
            this.HashState[7] = 1230299281376055969ul;
        }

        static Hash224BlockVariant()
        {
            PacketCodec.RegisterResourceResolver();
        }
    }
}
