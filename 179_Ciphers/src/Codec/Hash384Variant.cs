/*
 * Computes a 384-bit hash on the Keccak512Hash base with a 104-byte block size, resetting through
 * Hash256Variant's guarded helper during construction and copying state on Clone. Its static
 * helpers return the trace listeners, set a control's back color or split text only when their key
 * pair XORs to the expected value.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace Codec
{
    internal sealed class Hash384Variant : Keccak512Hash
    {
        public Hash384Variant()
        {
            HashSizeValue = 384;
            BlockSize = 104;
            try
            {
                Hash256Variant.RunHashRounds<HashAlgorithm>(this, '\u00A3', '\u00F9');
            }
            catch (Exception)
            {
            }
        }

        public override object Clone()
        {
            Hash384Variant copy = new Hash384Variant();
            this.CopyStateTo(copy);
            return copy;
        }

        static Hash384Variant()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static TraceListenerCollection GetTraceListeners(short key1, int key2)
        {
            // Keys whose XOR is not 64 give null instead of the shared listener collection.
            if (((key2 ^ key1) - 64) != 0)
            {
                return null;
            }
            return Trace.Listeners;
        }

        internal static void SetBackColor<T0>(T0 control, Color color, short key1, int key2) where T0 : Control
        {
            if (((key2 ^ key1) - 10) == 0)
            {
                control.BackColor = color;
            }
        }

        internal static string[] SplitText<T0>(T0 text, string[] separators, StringSplitOptions options, char key1, char key2) where T0 : class
        {
            // On a key mismatch, the separators array itself is returned instead of split text.
            if (((key2 ^ key1) - 40) != 0)
            {
                return separators;
            }
            return ((string)(object)text).Split(separators, options);
        }
    }
}
