/*
 * Encrypts 8-byte blocks by loading the key into a four-word schedule at construction and giving
 * the base class the IV, block sizes, mode and padding. ProcessBlock runs TeaBlock.EncryptBlock on
 * the buffer bx with that schedule and the stored round count.
 */
namespace Codec
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Policy;

    internal sealed class CbcEncryptor : Block120
    {
        private int rounds;
        private ObjectIdentifierValue.ArcBuffer keySchedule;

        internal CbcEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding)
        {
            this.keySchedule = new ObjectIdentifierValue.ArcBuffer();
            this.keySchedule.Values = new uint[4];
            // The rounds argument replaces this value two lines below, so the caller's count is
            // the one used.
            this.rounds = 0x20;
            TeaBlock.LoadKey(key, this.keySchedule.Values);
            this.rounds = rounds;
            this.bt = true;
            this.bu = true;
        }

        static CbcEncryptor()
        {
            // A static constructor runs before the type is first used, so this registration
            // happens once for the type.
            PacketCodec.RegisterResourceResolver();
        }

        protected override void ProcessBlock()
        {
            TeaBlock.EncryptBlock(this.bx, this.keySchedule.Values, this.rounds);
        }

        internal static Evidence GetEvidence<T0>(T0 assembly, int key1, short key2) where T0: Assembly
        {
            if (((key2 ^ key1) - 0x55) == 0)
            {
                return assembly.Evidence;
            }
            return null;
        }

        internal static double RoundValue(double value, int digits, MidpointRounding mode, char key1, char key2)
        {
            if (((key2 ^ key1) - 0x4d) == 0)
            {
                return Math.Round(value, digits, mode);
            }
            // When key2 XOR key1 is not 0x4d, the rounding is skipped and this fixed constant is
            // returned.
            return 0.2967311116549507;
        }
    }
}
