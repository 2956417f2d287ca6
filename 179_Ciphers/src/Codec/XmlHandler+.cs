using System;
using System.Configuration.Install;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.UI;
using System.Windows.Forms;
using MelmeTro.core.j2cs;
using nsoftware.Sys.Internal.Public;

namespace Codec {
    /// <summary>
    /// Encodes and decodes a pair of child values: an object identifier held by Formatter, followed
    /// by the bytes held by Scratch. WriteTo emits them in that order, and DecodeTail reads them in
    /// the same order. Reordering either method breaks round-tripping.
    /// </summary>
    internal sealed class CertificateEncoder : Base64Decoder {
        internal ControlFormatter Formatter = new ControlFormatter();

        internal WinFormsServiceAdapter Scratch = new WinFormsServiceAdapter(160);

        public CertificateEncoder() {
            // WriteTo passes this value to WriteTag as the tag that wraps the encoded children.
            outputOffset = 48;
        }

        /// <summary>
        /// The children are written into a separate codec first, so the whole body exists before
        /// WriteTag wraps it. Only the wrapped result is copied into b.
        /// </summary>
        public override void WriteTo(BerCodec b) {
            object c;
            c = new BerCodec();
            Formatter.WriteTo(c as BerCodec);
            Scratch.WriteTo(c as BerCodec);
            (c as BerCodec).WriteTag(outputOffset);
            b.WriteBytes((c as BerCodec).ReadHeader());
        }

        /// <summary>
        /// Decoding is incremental, and c is the read position in b. When a child reports it is not
        /// yet complete, the position reached so far is returned and the later steps do not run.
        /// Formatter therefore always finishes before Scratch is touched.
        /// </summary>
        protected internal override int DecodeTail(byte[] b, int c) {
            c = Formatter.DecodeBytes(b, c);
            bool f = Formatter.isComplete;
            if (!f) {
                return c;
            }
            // Once the identifier is fully read, it must equal one fixed expected value. Any other
            // identifier stops decoding with a DecodeException whose message includes the
            // identifier that was read.
            f = EqualityChecker.AreEqual<string, string>(Formatter.Oid, NodeWriter.DecryptString(typeof(PathHelper.FormatHelper), 7, 2032565019, '\u0088'), 230, 158);
            if (!f) {
                DecodeException e = new DecodeException(224, StreamWriter.JoinStrings<string, string>(ConstantLookup.GetText(3, 824803959, 16), Formatter.Oid, 535, 629));
                throw e;
            }
            // Scratch is read with a fresh DelegateHelper instance. DecodeGroup runs only after
            // Scratch reports completion.
            c = Scratch.ReadChained(b, c, new DelegateHelper());
            f = Scratch.isComplete;
            if (!f) {
                return c;
            }
            return DecodeGroup(b, c);
        }

        /// <summary>
        /// Each class here calls RegisterResourceResolver in its static constructor, so the call
        /// happens before the type is first used.
        /// </summary>
        static CertificateEncoder() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static int ParseInt<T0>(T0 b, short c, short e) where T0 : class {
            // b must be a string holding an integer. Any other type fails the cast, and text that
            // is not an in-range integer makes int.Parse throw.
            return int.Parse((string)(object)b);
        }

        internal static long MinOf(long b, long c, short e, short h) {
            return System.Math.Min(b, c);
        }

        internal static void SignCertificate(nint b, int c, nsoftware.Sys.Internal.Public.CERT_INFO e, nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER h, byte[] i, ref int p, char s, char x) {
            // Forwards the first six arguments unchanged, and p is passed by reference so the
            // callee can update it.
            nsoftware.Sys.Internal.Public.CertMgrLib.CryptSignAndEncodeCertificate(b, c, e, h, i, ref p);
        }
    }

    internal sealed class ControlFormatter : ObjectIdentifierValue {
        public ControlFormatter() {
        }

        static ControlFormatter() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static void SetKey<T0>(T0 b, byte[] c, int e, int h) where T0 : System.Security.Cryptography.KeyedHashAlgorithm {
            b.Key = c;
        }

        internal static void SetWidth<T0>(T0 b, int c, short e, int h) where T0 : System.Windows.Forms.ColumnHeader {
            b.Width = c;
        }
    }

    internal sealed class DelegateHelper : RawBytesValue {
        public DelegateHelper() {
        }

        static DelegateHelper() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static System.Delegate RemoveHandler<T0, T1>(T1 b, T0 c, int e, int h) where T0 : System.Delegate where T1 : System.Delegate {
            return System.Delegate.Remove(b, c);
        }

        internal static void SuspendUpdate<T0>(T0 b, short c, short e) where T0 : System.Windows.Forms.Control {
            b.SuspendLayout();
        }
    }

    internal sealed class ListViewHelper2 : ObjectIdentifierValue {
        public ListViewHelper2() {
        }

        static ListViewHelper2() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static void SetHideSelection<T0>(T0 b, bool c, int e, char h) where T0 : System.Windows.Forms.ListView {
            b.HideSelection = c;
        }

        internal static byte[] GetDerBytes(nint b, char c, char e) {
            // The returned object is cast straight to a byte array. Any other result type throws
            // InvalidCastException.
            object i = nsoftware.Sys.Internal.Public.CertLib.GetDEREncoded(b);
            return (byte[])i;
        }

        internal sealed class HashState {
            internal uint[] Words;
            internal uint[] Schedule;
            internal uint[] Digest;

            internal HashState() {
            }
        }

        internal sealed class PendingItem {
            internal int Index;
            internal ProviderNames Item;

            internal PendingItem() {
            }
        }
    }

    /// <summary>
    /// Decodes an object identifier (Encoder) followed by a second value (Backup), in that fixed
    /// order. Unlike CertificateEncoder, WriteTo wraps the body with WriteSequence rather than
    /// WriteTag(outputOffset).
    /// </summary>
    internal sealed class ValidityChecker : Base64Decoder {
        internal ListViewHelper2 Encoder = new ListViewHelper2();

        internal Base64Decoder Backup = new Base64Decoder();

        public ValidityChecker() {
            outputOffset = 48;
            Backup.SetEndOfInput(false);
        }

        public override void WriteTo(BerCodec b) {
            object c;
            c = new BerCodec();
            Encoder.WriteTo((BerCodec)c);
            Backup.WriteTo(c as BerCodec);
            (c as BerCodec).WriteSequence();
            b.WriteBytes(((BerCodec)c).ReadHeader());
        }

        protected internal override int DecodeTail(byte[] b, int c) {
            c = Encoder.DecodeBytes(b, c);
            bool f = Encoder.isComplete;
            if (!f) {
                return c;
            }
            c = Backup.DecodeBytes(b, c);
            f = Backup.isComplete;
            if (!f) {
                return c;
            }
            // Backup's value is committed only after it has fully decoded and before the group
            // tail is read. A partial Backup returns earlier and is never committed.
            Backup.CommitValue();
            c = DecodeGroup(b, c);
            return c;
        }

        static ValidityChecker() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static bool IsBefore(System.DateTime b, System.DateTime c, short e, short h) {
            // The comparison is strict, so equal times give false. DateTime comparison uses ticks
            // only and ignores Kind, so a UTC time and a local time with the same ticks count as
            // equal.
            return b < c;
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct PackedBuffer {
            internal ushort[] Values;
        }
    }

    /// <summary>
    /// Encodes a variable number of pending elements. CreateChunk supplies a new Base64Decoder for
    /// each element read, and WriteTo requires every pending element to be a Base64Decoder.
    /// </summary>
    internal sealed class GraphicsPainter : BufferedDecoder {
        public GraphicsPainter() {
            outputOffset = 49;
        }

        public override void WriteTo(BerCodec b) {
            object c = default(object);
            int e = 0;
            c = new BerCodec();
            e = 0;
            // Elements are written in index order, for example 0, 1, 2. If element 1 is not a
            // Base64Decoder, the exception is thrown after element 0 was written into the local
            // codec. b is left unchanged because it is written only after the loop.
            while (e < Pending.Size()) {
                bool h = Pending.Get(e) is Base64Decoder;
                if (!h) {
                    throw new DecodeException(222, ErrorFormatter.FormatMessage(14, 1143079483, null, 2));
                }
                ((Base64Decoder)Pending.Get(e)).WriteTo(c as BerCodec);
                e++;
            }
            ((BerCodec)c).WriteTag(outputOffset);
            b.WriteBytes((c as BerCodec).ReadHeader());
        }

        protected internal override Base64Decoder CreateChunk() {
            object b;
            b = new Base64Decoder();
            return b as Base64Decoder;
        }

        static GraphicsPainter() {
            PacketCodec.RegisterResourceResolver();
        }

        internal static System.Drawing.Graphics GetGraphics<T0>(T0 b, char c, char e) where T0 : System.Windows.Forms.PaintEventArgs {
            return b.Graphics;
        }

        internal sealed class EditorControls {
            internal System.Windows.Forms.TextBox InputBox;
            internal System.Windows.Forms.Button SubmitButton;
            internal System.Windows.Forms.Label Title;

            internal EditorControls() {
            }
        }
    }
}
