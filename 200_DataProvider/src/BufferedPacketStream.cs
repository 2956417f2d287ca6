/*
 * Streams a packet body in chunks through a 131072-byte buffer that is used for both reading and
 * writing. On read, the subclass's FillBuffer refills DataBuffer, and ReadPacketData pulls raw
 * body bytes from the input. It follows new-format partial-length chunk headers through
 * ReadHeader. On write, WriteBuffered fills DataBuffer, and FlushBuffer hands it to the subclass's
 * FlushCompressedBlock, whose output comes back through WriteChunked to be framed for the output
 * writer. FinishOutput has to be the last call, because it sends whatever is still pending with a
 * definite length.
 */
namespace DataProvider
{
    /// <remarks>
    /// Base class for a line of packets.
    /// </remarks>
    internal abstract class BufferedPacketStream : PacketBase, InputStream, PacketWriter
    {
        /// <summary>
        /// Body bytes left in the current input chunk; -1 means no limit, so reads run until the
        /// input itself ends.
        /// </summary>
        private int remaining;
        /// <summary>
        /// True when the last chunk header read was a partial-length one, so another header follows
        /// once remaining reaches zero; SetHeaderWritten and IsHeaderWritten set and read it.
        /// </summary>
        private bool partial;
        protected internal int ReadPosition;
        private InputStream input;
        private bool firstWrite;
        private PacketWriter output;
        protected internal int BufferLength;
        /// <summary>
        /// On read this holds decoded bytes between ReadPosition and BufferLength; on write it
        /// holds bytes not yet passed to FlushCompressedBlock.
        /// </summary>
        protected internal byte[] DataBuffer = new byte[131072];
        /// <summary>
        /// New-format body output not yet sent; WriteChunked drains it in 131072-byte partial
        /// chunks and FinishOutput sends the remainder.
        /// </summary>
        private TextBuilder pending = new TextBuilder();

        public BufferedPacketStream()
        {
            remaining = 0;
            this.partial = false;
            input = null;
            this.firstWrite = true;
            output = null;
            ReadPosition = 0;
            BufferLength = 0;
            pending.Clear();
        }

        // Back Compatible Support Items ////////////////////

        public override bool IsPartialLength() { bool a = true; return a; }

        ////////////////////////////////////////////////

        public void SetRemaining(int a)
        {
            // Any negative value is stored as -1, e.g. SetRemaining(-5) leaves remaining at -1,
            // which ReadPacketData treats as no limit.
            bool n = a >= 0;
            if (!n)
            {
                a = -1;
            }
            remaining = a;
        }

        public void SetHeaderWritten(bool a) { this.partial = a; }

        public void SetInput(InputStream a) { input = a; }

        public void SetOutput(PacketWriter a) { output = a; }

        /// <summary>
        /// Returns the int remaining, not a flag; it hides PacketBase.IsComplete, which
        /// base.IsComplete() still reaches for the new-format flag.
        /// </summary>
        protected internal int IsComplete() { int a = remaining; return a; }

        protected internal bool IsHeaderWritten() { bool a = partial; return a; }

        protected internal bool HasInput() { bool a = !(input == null); return a; }

        /// <summary>
        /// Returns whether an output writer is attached; it hides the PacketBase GetPath that
        /// returns the body length, so base.GetPath() in this class means the latter.
        /// </summary>
        protected internal bool GetPath() { bool a = !(output == null); return a; }

        public abstract int GetFormatVersion();

        protected internal abstract void FillBuffer();

        protected internal abstract void FlushCompressedBlock();

        public int GetPacketVersion() { int a = 1; return a; }

        public int ReadBufferedByte()
        {
            int a;

            a = -1;

            // When the buffer is used up the subclass refills it; a refill that leaves
            // BufferLength at 0 marks end of data and -1 is returned.
            bool t = ReadPosition >= BufferLength;
            if (t)
            {
                FillBuffer();
                t = BufferLength == 0;
                if (t)
                {
                    return a;
                }
            }
            // Masking gives 0 to 255, keeping -1 free as the end marker.
            a = DataBuffer[ReadPosition++] & 0xff;

            return a;
        }

        public int ReadBuffered(byte[] a, int c)
        {
            int t;
            int aa;
            int ab;
            bool ac;

            // The first byte goes through ReadBufferedByte so an exhausted source yields -1 rather
            // than a count of 0.
            t = ReadBufferedByte();
            ac = !(t == -1);
            if (!ac)
            {
                ab = t;
            }
            else
            {
                a[0] = (byte)t;
                t = 1;
                c--;

                aa = 0;
                while (c > 0)
                {
                    ac = ReadPosition < BufferLength;
                    if (!ac)
                    {
                        FillBuffer();
                        ac = BufferLength == 0;
                        if (ac)
                        {
                            break;
                        }
                    }

                    // Copies as much as the buffer holds, at most c; e.g. with 9 still wanted and
                    // 3 buffered, 3 are copied and the next pass refills. A refill that brings
                    // nothing stops the loop and the short count is returned.
                    aa = c < (BufferLength - ReadPosition) ? c : (BufferLength - ReadPosition);
                    PgpUtility.CopyBytes(DataBuffer, ReadPosition, a, t, aa);
                    c -= aa;
                    ReadPosition += aa;
                    t += aa;
                }
                ab = t;
            }

            return ab;
        }

        public void ResetBuffer() { ReadPosition = 0; }

        // Write and Out Prototype //////////////////
        public void WriteBuffered(byte[] a, int c)
        {
            int t;

            t = 0;
            while (c > 0)
            {
                int aa;
                // The buffer is flushed only when it is found full before a copy, so it can be
                // left exactly full after the call; CompressedDataPacket's FlushCompressedBlock is
                // what resets BufferLength to zero.
                bool ab = BufferLength >= 131072;
                if (ab)
                {
                    FlushBuffer();
                }

                // E.g. 200000 bytes into an empty buffer: 131072 are copied, the next pass
                // flushes, then the other 68928 are copied.
                aa = PgpUtility.Min(c, (131072 - BufferLength));

                PgpUtility.CopyBytes(a, t, DataBuffer, BufferLength, aa);

                BufferLength += aa;
                t += aa;
                c -= aa;
            }
        }

        public void WriteBufferedByte(int a)
        {
            bool t = BufferLength >= 131072;
            if (t)
            {
                FlushBuffer();
            }

            DataBuffer[BufferLength++] = (byte)(a & 0xff);
        }

        public void FlushBuffer()
        {
            // The subclass consumes DataBuffer first, then the output writer is flushed; output
            // must be set.
            FlushCompressedBlock();

            output.FlushBuffer();
        }

        public void FinishOutput(bool a)
        {
            // Order matters: this flush creates and feeds the subclass's encoder before FlushFinal
            // finishes it, and in CompressedDataPacket FlushFinal still pushes bytes into pending
            // through WriteChunked before the last chunk is written here.
            FlushBuffer();

            this.FlushFinal();
            TextBuilder c;
            // The last piece of a new-format body gets a definite length, e.g. 37856 pending bytes
            // get the byte 255 and a four-byte length, then the bytes.
            bool t = pending.GetLength() > 0;
            if (t)
            {
                c = new TextBuilder();
                PacketBase.EncodeLength(c, pending.GetLength(), false);
                output.WriteBuffered(c.GetBuffer(), c.GetLength());
                output.WriteBuffered(pending.GetBuffer(), pending.GetLength());
                pending.Clear();
            }
            t = a;
            if (t)
            {
                output.FinishOutput(a);
            }
        }
        ///////////////////////////////////////////////////////////

        protected internal int ReadPacketData(byte[] a, int c)
        {
            int t;
            int aa;
            bool ac;
            t = -1;
            ac = !(input == null);
            if (!ac)
            {
                throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
            }

            // Skips exhausted partial chunks by reading further chunk headers until one with data
            // or a final chunk turns up.
            while (IsHeaderWritten() && IsComplete() == 0)
            {
                this.ReadHeader();
            }

            // A known remaining count caps the read, e.g. remaining 100 with c = 131072 reads at
            // most 100; when a final chunk is used up, c becomes 0 and -1 is returned as end of
            // body.
            ac = IsComplete() >= 0;
            if (ac)
            {
                c = PgpUtility.Min(c, IsComplete());
            }

            ac = c <= 0;
            if (!ac)
            {
                t = input.ReadBuffered(a, c);
                ac = t < 0;
                if (!ac)
                {
                    ac = IsComplete() >= 0;
                    if (ac)
                    {
                        // When the chunk is used up, the next header is read at once; ReadHeader
                        // does nothing unless the finished chunk was partial.
                        SetRemaining((IsComplete() - t));
                        ac = IsComplete() == 0;
                        if (ac)
                        {
                            this.ReadHeader();
                        }
                    }
                }
            }
            aa = t;
            return aa;
        }

        protected internal virtual void FlushFinal() { }

        protected internal void WriteChunked(byte[] a, int c)
        {
            TextBuilder t, aa;
            bool ab;
            // First call only: write the tag byte, then the packet's own body from BuildBytes,
            // into pending for new format or straight to output for old format.
            ab = !this.firstWrite;
            if (!ab)
            {
                t = new TextBuilder();
                this.WriteHeader(t);

                output.WriteBuffered(t.GetBuffer(), t.GetLength());
                this.pending.Clear();

                ab = !base.IsComplete();
                if (!ab)
                {
                    this.pending.AppendBytes(this.BuildBytes(), base.GetPath());
                }
                else
                {
                    this.output.WriteBuffered(this.BuildBytes(), base.GetPath());
                }
                this.firstWrite = false;
            }

            // Old-format packets got a length type of 3 in WriteHeader, so data goes straight out;
            // new-format data is gathered in pending.
            ab = !base.IsComplete();
            if (ab)
            {
                this.output.WriteBuffered(a, c);
            }
            else
            {
                this.pending.AppendBytes(a, c);

                // Uses > rather than >= so up to 131072 bytes stay behind for FinishOutput's
                // definite-length last chunk; e.g. 300000 pending bytes send two 131072-byte
                // chunks and keep 37856.
                while (this.pending.GetLength() > 131072)
                {
                    aa = new TextBuilder();
                    // The single header byte 241, which DecodeLength reads as 1 << 17 = 131072, so
                    // each partial chunk must be exactly that size.
                    PacketBase.EncodeLength(aa, 131072, true);

                    this.output.WriteBuffered(aa.GetBuffer(), aa.GetLength());
                    this.output.WriteBuffered(this.pending.GetBuffer(), 131072);
                    this.pending.RemoveFirst(131072);
                }
            }
        }

        private void ReadHeader()
        {
            byte[] a;
            int c;
            int t;
            int aa;
            int ab;
            bool ac;
            // Acts only for a new-format packet whose last chunk was partial and that has an
            // input; otherwise no further chunk header exists.
            ac = !(base.IsComplete() && IsHeaderWritten() && HasInput());
            if (!ac)
            {
                a = new byte[5];
                c = 0;
                c = input.ReadBufferedByte();
                ac = c < 0;
                if (ac)
                {
                    throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                }

                a[0] = (byte)c;

                // The first call gives the number of extra length bytes (0, 1 or 4) and the second
                // decodes the length; e.g. 241 needs none and gives 131072 with partial set, while
                // 200 needs one more byte and ends the chunking.
                t = PacketBase.DecodeLength(a, base.IsComplete(), true);

                for (aa = 0; aa < t; aa++)
                {
                    c = input.ReadBufferedByte();
                    ac = c < 0;
                    if (ac)
                    {
                        throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                    }
                    a[aa + 1] = (byte)c;
                }

                ab = PacketBase.DecodeLength(a, base.IsComplete(), false);
                SetRemaining(ab);
                SetHeaderWritten(PacketBase.IsPartialLengthHeader(a[0]));
            }
        }

        private void WriteHeader(TextBuilder a)
        {
            // Bit 0x80 is always set. New format adds 0x40 and the six-bit tag, so tag 8 gives
            // 0xC8; old format puts the tag in bits 2 to 5 with length type 3, so tag 8 gives
            // 0xA3, which DecodeLength reads as length -1.
            int c = 0x80;
            bool t;
            t = !base.IsComplete();
            if (!t)
            {
                c |= 0x40;
                c |= (this.GetText() & 0x3f);
                a.AppendByte((byte)(c & 0xff));
            }
            else
            {
                c |= ((this.GetText() & 0x0f) << 2);
                c |= 3; // Default

                a.AppendByte((byte)(c & 0xff));
            }
        }
    }
}
