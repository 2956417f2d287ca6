/*
 * Wraps byte buffers as typed values for a BER codec. Each class derives from Base64Decoder, sets
 * the number it passes to the codec as outputOffset in its constructor, and in WriteTo hands its
 * buffer or decoded value to the matching BerCodec write method. ObjectIdentifierValue and
 * EncodedTextValue also override FlushRemainder to turn outputBuffer into a string field after
 * decoding. Every static constructor calls PacketCodec.Initialize before the type is first used.
 * The internal static helpers each return the result of one framework or native call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using MelmeTro.core.j2cs;
using nsoftware.Sys.Internal.Public;


namespace Codec
{
  internal class FlagParser : Base64Decoder
  {
    #region Exported Methods

    public FlagParser()
        {
            // The constructor sets this number, and WriteTo passes it unchanged as the second
            // argument of the codec write.
            outputOffset = 2;
        }

        public override void WriteTo(BerCodec codec)
        {
            codec.WriteElement(outputBuffer, outputOffset);
        }
    #endregion
    #region Internal Methods

    static FlagParser()
        {
            // A static constructor runs once, before the first instance or static member is used,
            // so PacketCodec.Initialize has been called before any helper below runs.
            PacketCodec.Initialize();
        }

        internal static bool TryParseFlag<T0>(T0 path, int key, int salt) where T0 : class
        {
            // The generic path is cast through object to string, so a path argument that is not a
            // string throws InvalidCastException.
            return File.Exists((string)(object)path);
        }

        internal static IdentityReference GetIdentityReference<T0>(T0 rule, int key, char salt) where T0 : AuthorizationRule
        {
            return rule.IdentityReference;
        }

        internal static nint GetChainHandle(nint certificate, int key, int salt)
        {
            return CertMgrLib.GetChainContext(certificate);
        }
    #endregion
  }

    internal class ObjectIdentifierValue : Base64Decoder
    {

        #region Exported Fields
    
        internal String Oid;
        #endregion
        #region Exported Methods

        public ObjectIdentifierValue()
        {
            outputOffset = 6;
        }

        public override void WriteTo(BerCodec codec)
        {
            codec.WriteObjectIdentifier(Oid, outputOffset);
        }



        protected internal override void FlushRemainder()
        {
            // Runs after decoding has filled outputBuffer and chunkLength, and replaces Oid with
            // the dotted form.
            Oid = FormatArcs(ReadArcs());
        }

        private int[] ReadArcs()
        {
            // An empty identifier cannot yield a first arc, so it is rejected before any byte is
            // read.
            if (chunkLength == 0) throw new DecodeException(446, AssemblyLoader.DecodeString(127056517, 0, null));
            int[] arcs = new int[255];
            // Slot 0 is left free so the first subidentifier, stored at index 1, can later be
            // split into two arcs in place.
            int count = 1;
            int index = 0;
            int remaining = chunkLength;
            while (remaining > 0)
            {
                int value = 0;
                int current;
                do
                {
                    current = outputBuffer[index++] & 0xFF;
                    // If any of the top seven bits of value are set, the next seven-bit shift
                    // would push them out, so the subidentifier is rejected as too large.
                    if ((value & 0xFE000000L) != 0L) throw new DecodeException(446, BlockTransformer.DecodeString(208580726, null, 30, 3));
                    // Each byte adds its low seven bits, and a set high bit means another byte
                    // follows. For example, 0x86 0x48 gives 6 and then 6 * 128 + 72 = 840.
                    value = (value << 7) + (current & 0x7F);
                    remaining--;
                } while ((current & 0x80) != 0);
                // The check happens before storing, so at most 254 subidentifiers fit alongside
                // the reserved slot.
                if (count == 255) throw new DecodeException(446, Hash224Variant.JoinObjects<object, object, object>(StringResolver.Decode(3, typeof(SystemUtils), 2007795174, null), (object)255, CollectionVisitor.DecodeString(1539194795, 3, 6, '\u00CD'), 954, 941));
                arcs[count++] = value;
            }

            int[] result = new int[count];
            Array.Copy(arcs, 0, result, 0, count);
            int first = result[1];
            // The first subidentifier packs two arcs as first * 40 + second. For bytes 2A 86 48,
            // slot 1 holds 42, which becomes 1 and 2, and the result is 1, 2, 840, formatted as
            // "1.2.840".
            result[0] = first / 40;
            result[1] = first % 40;
            return result;
        }

        private static String FormatArcs(int[] arcs)
        {
            StringBuilder builder = new StringBuilder();
            // ReadArcs always returns at least two entries, so the first read of arcs[0] cannot
            // run past the end.
            int count = arcs.Length, index = 0;
            while (true)
            {
                // Masking with 4294967295L reads the int as unsigned 32-bit, so a subidentifier
                // whose top bit is set prints as a large positive number instead of a negative
                // one.
                StreamWriterHelper.AppendNumber<StringBuilder>(builder, 4294967295L & arcs[index], 103, 127);
                // The loop breaks after the last arc, so the dot below only goes between arcs and
                // never after the last one.
                if (index >= count - 1) break;
                DotNetInputStream.Ⴐ<StringBuilder>(builder, '.', 731, 722);
                index++;
            }
            return builder.ToString();
        }

    #endregion

    #region Internal Methods

    static ObjectIdentifierValue()
        {
            PacketCodec.Initialize();
        }

        internal static void SetCertificateProperty<T0, T1>(
        T0 certificate, T1 propertyId, uint flags, int data,
        nint value, int key, short salt) where T0 : class where T1 : class
        {
            CertMgrLib.CertSetCertificateContextProperty((string)(object)certificate, (string)(object)propertyId, flags, data, value);
        }
    #endregion

        #region Internal Classes

        internal sealed class ArcBuffer
        {
            internal uint[] Values;

            internal ArcBuffer()
            {
            }
        }
        #endregion
  }

    internal sealed class EncodedTextValue : Base64Decoder
    {
        #region Exported Fields

        internal String Value = StringResolver.Decode(6, typeof(PrimaryKeyBlock), 2007796686, null);
        #endregion
        #region Exported Methods

        public EncodedTextValue()
        {
            outputOffset = 23;
            // The constructor calls this with false as soon as outputOffset is set.
            SetEndOfInput(false);
        }

        public override void WriteTo(BerCodec codec)
        {
            codec.WriteElement(DataConverter.EncodeText(Value), outputOffset);
        }



        protected internal override void FlushRemainder()
        {
            // The decoded text replaces the initial Value.
            Value = DataConverter.DecodeText(outputBuffer);
            // The number later used by WriteTo is taken from base.currentValue after decoding, not
            // kept at 23.
            outputOffset = base.currentValue;
        }
      #endregion
        #region Internal Methods

    static EncodedTextValue()
        {
            PacketCodec.Initialize();
        }

        internal static Encoding GetTextEncoding(Int32 codePage, Int32 key, Int32 salt)
        {
            return Encoding.GetEncoding(codePage);
        }
    #endregion
  }

  internal class RawBytesValue : Base64Decoder
  {

    #region Exported Methods

    public RawBytesValue()
        {
            outputOffset = 4;
        }

        public RawBytesValue(byte[] data)
        {
            outputOffset = 4;
            // The caller's array is stored by reference, so later changes to it show up in what
            // WriteTo emits.
            outputBuffer = data;
        }

        public override void WriteTo(BerCodec codec)
        {
            codec.WriteElement(outputBuffer, outputOffset);
        }
    #endregion
    #region Internal Methods

    static RawBytesValue()
        {
            PacketCodec.Initialize();
        }

        internal static Process StartProcess<T0>(
        T0 fileName, Int32 key, Int16 salt) where T0 : class
        {
            return Process.Start((string)(object)fileName);
        }

        internal static Boolean CloseCertStore(
        nint store, Int32 flags, Int16 salt, Int32 key)
        {
            return WinSSL.CertCloseStore(store, flags);
        }
    #endregion
  }

    internal sealed class ArcBlockValue : RawBytesValue
    {
        #region Exported Methods

        public ArcBlockValue()
        {
            // The base constructor first sets 4, and this assignment then replaces it. WriteTo is
            // inherited from RawBytesValue, so only this number differs.
            outputOffset = 22;
        }
    #endregion
        #region Internal Structs

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct Scratch
        {
            internal uint[] Values;
        }
    #endregion

    #region Internal Methods

    static ArcBlockValue()
        {
            PacketCodec.Initialize();
        }
    #endregion
  }

    internal sealed class PathValue : Base64Decoder
    {
        #region Exported Methods

        public PathValue()
        {
            outputOffset = 12;
        }

        public override void WriteTo(BerCodec codec)
        {
            codec.WriteElement(outputBuffer, outputOffset);
        }
    #endregion
        #region Internal Methods

    static PathValue()
        {
            PacketCodec.Initialize();
        }

        internal static String GetDirectory<T0>(
        T0 path, Char key, Int16 salt) where T0 : class
        {
            return Path.GetDirectoryName((string)(object)path);
        }

        internal static void ApplyItemName<T0, T1>(
        T0 item, T1 name, Int16 salt,
        Char key) where T0 : ToolStripItem where T1 : class
        {
            item.Name = (string)(object)name;
        }
    #endregion
  }

  internal class EncoderValue : Base64Decoder
  {
    #region Exported Methods

    public EncoderValue()
        {
            outputOffset = 3;
        }

        public EncoderValue(byte[] data)
        {
            outputOffset = 3;
            // As with RawBytesValue, the array reference is kept rather than copied.
            outputBuffer = data;
        }

        public override void WriteTo(BerCodec codec)
        {
            // Unlike the other values, the buffer goes through WriteBitString rather than
            // WriteElement.
            codec.WriteBitString(outputBuffer, outputOffset);
        }
    #endregion
        #region Internal Classes

        internal sealed class EncoderState
        {

            #region Exported Fields

            internal long Position;
            internal Int32 Length;
            internal byte[] Buffer;
            internal uint[] Words;
            #endregion

            internal EncoderState()
            {
            }
        }

        internal sealed class Holder
        {
      #region Exported Fields

            internal Object Item;
            #endregion

            internal Holder()
            {
            }
        }
    #endregion
        #region Internal Methods

        static EncoderValue()
        {
            PacketCodec.Initialize();
        }
    #endregion
  }
}
