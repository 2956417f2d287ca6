/*
 * Defines two FrameReader kinds: a leaf block on channel 3 that writes its raw payload, and an
 * abstract container on channel 49 that parses a run of children. ChildContainer.ReadChunk either
 * resumes an unfinished last child or makes a new one through CreateChild and feeds it bytes.
 * After each finished child, SkipBytes adds that child's size to a running count and decides when
 * the container itself is complete. Static helpers forward to a hashtable lookup, a string
 * conversion, tab selection and a certificate-store call.
 */
using System;
using System.Collections;

namespace Ciphers
{
    internal class SerializedBlock : FrameReader
    {
        public SerializedBlock()
        {
            Channel = 3;
        }

        public SerializedBlock(byte[] b)
        {
            Channel = 3;
            Payload = b;
        }

        public override void Serialize(BerStream b)
        {
            b.WriteBytesChecked(Payload, Channel);
        }

        [System.Security.SecuritySafeCritical]
        static SerializedBlock()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static object FindEntry<T0, T1>(T1 b, T0 c, int e, short h)
            where T1 : System.Collections.Hashtable
        {
            // Returns the hashtable's value for key c; the other parameters are not read.
            object p = ((System.Collections.Hashtable)b)[(object)c];
            return p;
        }

        [System.Security.SecuritySafeCritical]
        internal static string ConvertToString<T0>(T0 b, short c, int e)
        {
            string i = System.Convert.ToString((object)b);
            return i;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SelectTab<T0, T1>(T0 b, T1 c, char e, short h)
            where T0 : System.Windows.Forms.TabControl where T1 : System.Windows.Forms.TabPage
        {
            b.SelectedTab = (System.Windows.Forms.TabPage)c;
        }
    }

    internal abstract class ChildContainer : FrameReader
    {
        internal MelmeTro.core.j2cs.JavaVector items;

        private TeaCore.Cell consumed;

        public abstract override void Serialize(BerStream p0);

        protected internal abstract FrameReader CreateChild();

        public ChildContainer()
        {
            int b = 0;
            consumed.Value = b;
            items = new MelmeTro.core.j2cs.JavaVector();
            Channel = 49;
        }

        public void AddChild(FrameReader b)
        {
            Compressor.AppendToList<System.Collections.ArrayList, object>(items, b, 'Ǯ', 409);
        }

        public int GetChildCount()
        {
            int b = items.Size();
            return b;
        }

        public FrameReader GetChild(int b)
        {
            FrameReader c = (FrameReader)items.Get(b);
            return c;
        }

        protected internal override int ReadChunk(byte[] b, int c)
        {
            // Loops so that one call can finish several children from the same buffer, returning
            // the position reached once a child runs out of bytes or the container completes.
            while (true)
            {
                FrameReader e;
                int h = items.Size();
                // A last child that is not Completed was cut off at the end of the previous
                // buffer, so reading resumes inside it rather than starting a new child.
                if (h > 0 && !this.GetChild(h - 1).Completed)
                {
                    e = this.GetChild(h - 1);
                }
                else
                {
                    e = CreateChild();
                    Compressor.AppendToList<System.Collections.ArrayList, object>(items, e, 'I', 62);
                }
                e.SetEnabled(false);
                c = e.ReadFrame(b, c);
                if (!e.Completed)
                {
                    return c;
                }
                e.CopyCurrentToChannel();
                // Offset plus ChunkLength is the child's whole size; for example, Offset 2 and
                // ChunkLength 5 add 7 to the consumed count.
                c = SkipBytes(e.Offset + e.ChunkLength, b, c);
                if (Completed)
                {
                    return c;
                }
            }
        }

        protected internal int SkipBytes(int b, byte[] c, int e)
        {
            this.consumed.Value += b;
            // When HasNoFlags is set, the length is not checked; two zero bytes at position e mark
            // the end and are stepped over. If fewer than two bytes remain, Completed stays false.
            // Otherwise, the container completes once consumed reaches ChunkLength.
            if (HasNoFlags)
            {
                if (c.Length > e + 1 && this.ReadByte(c, e) == 0 && this.ReadByte(c, e + 1) == 0)
                {
                    Completed = true;
                    e += 2;
                }
            }
            else if (consumed.Value >= ChunkLength)
            {
                Completed = true;
            }
            return e;
        }

        [System.Security.SecuritySafeCritical]
        internal static bool AddCertificate(nint b, nint c, int e, short h, int i)
        {
            bool s = nsoftware.Sys.Internal.Public.WinSSL.CertAddCertificateContextToStore(b, c, e);
            return s;
        }
    }
}
