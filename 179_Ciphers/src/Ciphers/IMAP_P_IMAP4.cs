/*
 * Decodes a frame made of an Output buffer followed by an optional Inner reader, and encodes it
 * back into a nested BerStream tagged with Channel. ReadChunk can be called repeatedly with more
 * data: it returns early whenever a part is incomplete and resumes on the next call. Before Inner
 * is read, Flush runs once per frame and decides whether Inner is present at all. Inner may also
 * be replaced by a DsopHandler when Output's identifier matches. The static helpers each perform
 * one property access or call only when their two key arguments XOR to a fixed constant; otherwise
 * they return a default or do nothing.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ciphers
{
    internal class BufferedCodec : FrameReader
    {
        /// <summary>
        /// First sub-frame read; its Completed, Offset, ChunkLength and Identifier drive every
        /// later step of ReadChunk.
        /// </summary>
        internal Buffer Output;
        /// <summary>
        /// Second, optional sub-frame; Flush can deactivate it, and ReadChunk can swap it for a
        /// DsopHandler.
        /// </summary>
        public FrameReader Inner;
        /// <summary>
        /// Records whether Flush has already run, so it runs at most once even though ReadChunk is
        /// re-entered across calls.
        /// </summary>
        private TokenEnumerator.FlagState flagState;

        public BufferedCodec()
        {
            flagState = new TokenEnumerator.FlagState();
            Output = new Buffer();
            this.Inner = new FrameReader();
            bool flushed = false;
            flagState.IsSet = flushed;
            Channel = 48;
            // Inner starts active so that it is read and serialized unless Flush later turns it
            // off.
            this.Inner.SetEnabled(false);
            this.Inner.SetActive(true);
        }

        public override void Serialize(BerStream stream)
        {
            BerStream content = new BerStream();
            this.Output.Serialize(content);
            // After Flush has deactivated Inner, only Output is written.
            if (this.Inner.IsActive())
            {
                this.Inner.Serialize(content);
            }

            content.SetStateLength(this.Channel);
            stream.WriteSegment(content.EncodeToSegment());
        }

        protected internal override int ReadChunk(byte[] buffer, int offset)
        {
            // Reading may stop partway through; the returned offset lets the next call resume
            // exactly there.
            offset = Output.ReadFrame(buffer, offset);
            if (!Output.Completed)
            {
                return offset;
            }

            // In the no-flags case Flush inspects the bytes at offset and offset+1, so both must
            // be present. For example, with a buffer length of 10 and an offset of 9, 10 < 10 is
            // false and the method waits for more data.
            if (this.HasNoFlags && !(offset + 1 < buffer.Length))
            {
                return offset;
            }

            if (!this.flagState.IsSet)
            {
                // The end position is where Output's chunk stops, which Flush compares with this
                // frame's ChunkLength.
                this.Flush(this.Output.Offset + this.Output.ChunkLength, buffer, offset);
            }

            if (this.Inner.IsActive())
            {
                // The type check stops a DsopHandler that is already in place from being replaced
                // on a re-entered call.
                if (!(this.Inner is DsopHandler) && StringEquals<string, string>(this.Output.Identifier,
                    Program.DecryptString(620698327, typeof(IFolderProvider), 5, null), 731, '\u02D1'))
                {
                    this.Inner = new DsopHandler();
                }

                offset = this.Inner.ReadFrame(buffer, offset);
                // If Inner is unfinished, the method returns without skipping, so the next call
                // continues inside Inner.
                if (!this.Inner.Completed)
                {
                    return offset;
                }

                this.Inner.CopyCurrentToChannel();
            }

            // Whatever remains of this frame after its parts is passed over.
            return this.SkipBytes(buffer, offset);
        }

        /// <summary>
        /// With flags present, Inner is dropped when Output reaches or passes the chunk end; for
        /// example, end 20 with ChunkLength 20 deactivates it. Without flags, two zero bytes at
        /// offset mark Inner as absent. Either way the frame is then marked flushed.
        /// </summary>
        protected internal void Flush(int end, byte[] buffer, int offset)
        {
            if (!this.HasNoFlags)
            {
                if (!(end < this.ChunkLength))
                {
                    this.Inner.SetActive(false);
                }
            }
            else if (this.ReadByte(buffer, offset) == 0 && this.ReadByte(buffer, offset + 1) == 0)
            {
                this.Inner.SetActive(false);
            }

            BufferedCodec codec = this;
            bool flushed = true;
            codec.flagState.IsSet = flushed;
        }

        private static bool StringEquals<T0, T1>(T0 first, T1 second, short key1, char key2)
        {
            return PrimeSieve.StringEquals<T0, T1>(first, second, key1, key2);
        }

        [System.Security.SecuritySafeCritical]
        static BufferedCodec()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static long GetTicks(ref System.DateTime date, char key1, int key2)
        {
            // For example, key1 '0' (48) XOR key2 29 gives 45, so the ticks are returned; any
            // other pair yields 4.
            if ((key1 ^ key2) - 45 == 0)
            {
                return date.Ticks;
            }

            return 4L;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetTabStop<T0>(T0 control, bool value, short key1, int key2)
            where T0 : System.Windows.Forms.Control
        {
            if ((key2 ^ key1) - 26 == 0)
            {
                control.TabStop = value;
            }
        }
    }

    internal sealed class TextMatcher : BufferedCodec
    {
        public TextMatcher()
        {
        }

        [System.Security.SecuritySafeCritical]
        static TextMatcher()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static bool TextMatch<T0, T1>(T0 text, T1 pattern, short key1, int key2)
            where T0 : class
            where T1 : class
        {
            // The key difference selects the comparison: 0 tests equality, 1 tests StartsWith, and
            // 2 tests inequality. The casts throw InvalidCastException when an argument is not a
            // string, and StartsWith throws NullReferenceException on a null text.
            switch ((key1 ^ key2) - 84)
            {
                case 0:
                    return (string) (object) text == (string) (object) pattern;

                case 1:
                    return ((string) (object) text).StartsWith((string) (object) pattern);

                case 2:
                    return (string) (object) text != (string) (object) pattern;

                default:
                    return false;
            }
        }
    }

    internal sealed class CertificateHelper2 : BufferedCodec
    {
        public CertificateHelper2()
        {
        }

        [System.Security.SecuritySafeCritical]
        static CertificateHelper2()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static bool GetCertProperty(nint context, int propertyId, nint data, ref int dataLength, int key1, char key2)
        {
            if ((key1 ^ key2) - 68 == 0)
            {
                // dataLength is passed by ref, so the native call can report the required or
                // written size back to the caller.
                return nsoftware.Sys.Internal.Public.WinSSL.CertGetCertificateContextProperty(context, propertyId, data, ref dataLength);
            }

            return false;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetListItem<T0, T1>(T0 list, int index, T1 value, int key1, int key2) where T0 : System.Collections.ArrayList
        {
            // The ArrayList indexer throws ArgumentOutOfRangeException when index is negative or
            // not below Count.
            if ((key2 ^ key1) - 84 == 0)
            {
                ((System.Collections.ArrayList) list)[index] = (object) value;
            }
        }
    }

    internal sealed class CipherSettings : BlockWriter
    {
        public CipherSettings()
        {
        }

        [System.Security.SecuritySafeCritical]
        static CipherSettings()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetFeedbackSize<T0>(T0 algorithm, int size, char key1, short key2)
            where T0 : System.Security.Cryptography.SymmetricAlgorithm
        {
            if ((key1 ^ key2) - 126 == 0)
            {
                algorithm.FeedbackSize = size;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetCancel<T0>(T0 args, bool cancel, int key1, char key2)
            where T0 : System.ComponentModel.CancelEventArgs
        {
            if ((key1 ^ key2) - 58 == 0)
            {
                args.Cancel = cancel;
            }
        }
    }

    internal sealed class LookupTable : ByteTableA
    {
        internal static char[] Table;

        public LookupTable()
        {
        }
    }
}

#pragma warning restore 1591
