/*
 * Computes a 256-bit hash on the Sha512Hasher base, overwriting the eight 64-bit state words with
 * its own starting values after the base resets. The constructor sets the output size, then resets
 * through the shared guarded helper, and Clone copies state into a freshly constructed instance.
 * Two static helpers act only when their key pair XORs to a fixed value and otherwise return a
 * default.
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
namespace Codec
{
    internal sealed class Hash256BlockVariant : Sha512Hasher
    {
        public Hash256BlockVariant()
        {
            HashSizeValue = 256;
            try
            {
                Hash256Variant.RunHashRounds<HashAlgorithm>(this, '\u03DF', '\u0385');
            }
            catch (Exception)
            {
            }
        }

        public override object Clone()
        {
            Hash256BlockVariant copy = new Hash256BlockVariant();
            this.CopyTo(copy);
            return copy;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize, so these values are the ones left in place for hashing.
            this.HashState[0] = 2463787394917988140ul;
            this.HashState[1] = 11481187982095705282ul;
            this.HashState[2] = 2563595384472711505ul;
            this.HashState[3] = 10824532655140301501ul;
            this.HashState[4] = 10819967247969091555ul;
            this.HashState[5] = 13717434660681038226ul;
            this.HashState[6] = 3098927326965381290ul;
            this.HashState[7] = 1060366662362279074ul;
        }

        static Hash256BlockVariant()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static string ExpandMatch<T0, T1>(T0 match, T1 replacement, short key1, short key2) where T0 : Match where T1 : class
        {
            // For example, keys 1 and 110 XOR to 111 and pass; any other pair yields null.
            if (((key1 ^ key2) - 111) != 0)
            {
                return null;
            }
            return match.Result((string)(object)replacement);
        }

        internal static nint NextExtension(nint certificate, nint previous, short key1, short key2)
        {
            if (((key1 ^ key2) - 104) != 0)
            {
                return default(nint);
            }
            return nsoftware.Sys.Internal.Public.CertLib.GetNextExtension(certificate, previous);
        }
    }
}
