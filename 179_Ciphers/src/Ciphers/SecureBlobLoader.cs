/*
 * Reads a BER-encoded key blob into big-number fields of the base container, then calls Initialize
 * with c. All reads go forward through one stream: a leading integer, key integers that may sit
 * inside an object-identifier sequence, then one or two trailing integers.
 */
using System;

namespace Ciphers
{
    internal sealed class SecureBlobLoader : KeyContainerBase
    {
        internal SecureBlobLoader(byte[] b, string c)
        {
            try
            {
                BerStream outer = new BerStream(b);
                // keyStream starts as outer, so when there is no nested sequence, Exponent,
                // Modulus and P are read straight from outer.
                BerStream keyStream = outer;
                try
                {
                    outer.ResetToContent();
                    // The leading integer is read only to check that it is there; its value is
                    // dropped.
                    outer.ReadInt();
                }
                catch (Exception)
                {
                    throw new TextCodecException(280, Program.DecryptString(620697891, typeof(BlowfishEncryptor), 1, c) as string);
                }

                byte[] data = outer.ReadContentBytes();
                // Tag bit 16 marks a nested sequence: its object identifier is skipped and the key
                // integers come from the element after it.
                if ((outer.GetCurrentTag() & 16) == 16)
                {
                    BerStream sequence = new BerStream(data);
                    sequence.ReadObjectIdentifier();
                    keyStream = new BerStream(sequence.ReadContentBytes());
                    data = keyStream.ReadContentBytes();
                }

                if ((keyStream.GetCurrentTag() & 2) != 2)
                {
                    throw new TextCodecException(280, ConfigWriter.DecodeString(1221374202, 12L, 2) as string);
                }

                this.Exponent = new BigNumber(1, data);
                base.Modulus = new BigNumber(1, keyStream.ReadContentBytes());
                base.P = new BigNumber(1, keyStream.ReadContentBytes());

                data = outer.ReadContentBytes();
                // Tag bit 4 marks one more wrapping layer, which is opened before the integer
                // check.
                if ((outer.GetCurrentTag() & 4) == 4)
                {
                    outer = new BerStream(data);
                    data = outer.ReadContentBytes();
                }

                if ((outer.GetCurrentTag() & 2) != 2)
                {
                    throw new TextCodecException(280, ConfigWriter.DecodeString(1221374201, 8L, 1) as string);
                }

                // If another element follows, the current value is Blinding and D comes next;
                // otherwise the current value is D.
                if (outer.TryReadElement())
                {
                    Blinding = new BigNumber(1, data);
                    data = outer.ReadContentBytes();
                    if ((outer.GetCurrentTag() & 2) != 2)
                    {
                        throw new TextCodecException(280, ConfigWriter.DecodeString(1221374192, 7L, 8) as string);
                    }
                }

                D = new BigNumber(1, data);
            }
            catch (Exception)
            {
                // This replaces every exception from the block, including the TextCodecExceptions
                // thrown above.
                throw new TextCodecException(280, Program.DecryptString(620697894, typeof(BitStringWriter), 4, null) as string);
            }

            Initialize(c);
        }

        [System.Security.SecuritySafeCritical]
        static SecureBlobLoader()
        {
            // Runs once, before the type is first used.
            ResourceProvider.RegisterResourceResolver();
        }
    }
}
