using System;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Codec { 
    /// <summary>
    /// Encodes the Header and Trailer parts followed by a tag, and decodes those parts
    /// incrementally before choosing a decoder for the payload based on the Header's Oid.
    /// </summary>
    internal sealed class ChunkEncoder3 : Base64Decoder { 
        internal TransferWorker Header = new TransferWorker();
        internal EncoderValue Trailer = new EncoderValue();
        internal Base64Decoder Current = null;

        static ChunkEncoder3() {
            PacketCodec.RegisterResourceResolver();
        }

        public ChunkEncoder3() { 
            base.outputOffset = 48;
        }

        public override void WriteTo(BerCodec b) { 
            // Header, Trailer and the outputOffset tag are first written into a scratch BerCodec,
            // so b receives them appended as a single byte block.
            BerCodec c = new BerCodec();
            this.Header.WriteTo(c);
            Trailer.WriteTo(c);
            c.WriteTag(outputOffset);
            b.WriteBytes(c.ReadHeader());
        }

        protected internal override int DecodeTail(byte[] b, int c) { 
            // Decoding can stop partway: whenever Header or Trailer is incomplete, the current
            // position is returned so a later call can resume.
            c = this.Header.DecodeBytes(b, c);
            if (!this.Header.isComplete) 
                return c;
            c = Trailer.DecodeBytes(b, c);
            if (!Trailer.isComplete) 
                return c;
            byte[] e = Trailer.outputBuffer;
            // The Trailer's first byte must be zero; the remaining bytes are copied into h, so a
            // 5-byte buffer gives a 4-byte h.
            if (e[0] != 0) 
                throw new DecodeException(225, ConstantLookup.GetString(5, 824804040, 15));
            byte[] h = new byte[e.Length - 1];
            SystemUtils.CopyArray(e, 1, h, 0, h.Length);
            // The Header's Oid picks the decoder for h; the third match reuses Trailer without
            // decoding h, and an unmatched Oid throws.
            if (EqualityChecker.AreEqual<string, string>(this.Header.Buffer.Oid, ErrorFormatter.GetString(c, 1143080715, null, 4), 257, 377)) { 
                Current = new ChunkDecoder2();
                Current.DecodeBytes(h, 0);
            } else if (EqualityChecker.AreEqual<string, string>(this.Header.Buffer.Oid, AssemblyLoader.DecodeSecondary('<', 695925990, 8, c), 922, 994)) { 
                Current = new FlagParser();
                Current.DecodeBytes(h, 0);
            } else if (EqualityChecker.AreEqual<string, string>(this.Header.Buffer.Oid, NumberHelper.GetString(13, 7, 1108397633), 961, 953)) { 
                Current = Trailer;
            } else { 
                throw new DecodeException(225, ConstantLookup.GetString(5, 824804040, 21));
            }
            // Decoding continues from c with DecodeGroup only after Current has been set.
            c = this.DecodeGroup(b, c);
            return c;
        }

        internal static void SelectTab<T0, T1>(T1 b, T0 c, short e, char h) where T0 : TabPage where T1 : TabControl { 
            // The tab is selected only when e XOR h equals 16.
            if ((e ^ h) == 16) 
                b.SelectedTab = c;
        }

        internal static byte[] ComputeDigest<T0>(T0 b, byte[] c, char e, char h) where T0 : HashAlgorithm { 
            // Returns null unless h XOR e equals 1.
            if ((h ^ e) != 1) 
                return null;
            return b.ComputeHash(c);
        }

        internal static byte[] GetPublicKeyBytes(nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO b, char c, char e) { 
            // Returns null unless e XOR c equals 43.
            if ((e ^ c) != 43) 
                return null;
            return nsoftware.Sys.Internal.Public.CertLib.GetPublicKeyBlob(b) as byte[];
        }

        /// <summary>
        /// Plain container for three BitReader fields.
        /// </summary>
        internal sealed class Holder { 
            internal BitReader Primary;
            internal BitReader Secondary;
            internal BitReader Fallback;
            internal Holder() { 
            }
        }
    }
}
