/*
 * Base for OpenPGP packets whose body is streamed instead of held in memory. On the read side, a
 * subclass's FillBuffer refills the shared 131072-byte buffer, as CompressedDataPacket does
 * through CompressedDataInput and ReadInner, which pulls raw body bytes from the attached input
 * while following new-format partial body lengths. On the write side, Write and WriteByte collect
 * bytes in the same buffer, and FlushBuffer hands them to the subclass. The subclass sends its
 * processed bytes back through WriteChunked, which writes the packet header once and then frames
 * the body. Close must end every write, so that the last bytes and the final definite-length chunk
 * reach the output.
 */
#region Using


#endregion

namespace QueryRewriting
{
    /// <summary>
    /// A class for an OpenPGP packet.
    /// </summary>
    internal abstract class BufferedPacketStream : Packet, IByteSink, PacketInputStream
    {
        /// <summary>
        /// New-format body bytes that are waiting to be written out as a chunk.
        /// </summary>
        private TextBuilder2 pendingData = new TextBuilder2();
        /// <summary>
        /// Number of bytes left in the current incoming body chunk, or -1 when no limit is known.
        /// </summary>
        private long remaining;
        /// <summary>
        /// Set when the last length header read was partial, which means another header follows the
        /// current chunk.
        /// </summary>
        private bool partialLength;
        private PacketInputStream input;
        /// <summary>
        /// True until WriteChunked has written the packet header.
        /// </summary>
        private bool headerPending;
        private IByteSink output;
        /// <summary>
        /// Shared by both directions: when reading, readOffset up to bufferCount is unread; when
        /// writing, bufferCount bytes are filled.
        /// </summary>
        protected internal byte[] buffer = new byte[131072];
        protected internal int readOffset;
        protected internal int bufferCount;

        public abstract int GetPacketLength();

        protected internal abstract void FillBuffer();

        protected internal abstract void FlushBuffer();

        public BufferedPacketStream()
        {
            remaining = 0L;
            partialLength = false;
            input = null;
            headerPending = true;
            output = null;

            readOffset = 0;
            bufferCount = 0;

            pendingData.Clear();
        }

        public override bool IsPartial()
        {
            bool result = true;

            return result;
        }

        /// <summary>
        /// Every negative value is stored as -1.
        /// </summary>
        public void SetRemaining(long value)
        {
            if (value < 0)
            {
                value = -1L;
            }

            this.remaining = value;
        }

        public void SetLastPacket(bool value)
        {
            this.partialLength = value;
        }

        public void SetInput(PacketInputStream value)
        {
            this.input = value;
        }

        public void SetOutput(IByteSink value)
        {
            this.output = value;
        }

        /// <summary>
        /// Hides Packet.IsCritical. Here it returns the bytes left in the current body chunk, or -1
        /// when there is no known limit.
        /// </summary>
        protected internal long IsCritical()
        {
            long result = remaining;

            return result;
        }

        /// <summary>
        /// Hides Packet.Parse. It only reports whether the last length header was partial.
        /// </summary>
        protected internal bool Parse()
        {
            bool result = partialLength;

            return result;
        }

        /// <summary>
        /// Hides Packet.StartReading and only reports whether an input is attached.
        /// CompressedDataPacket casts to Packet when it needs the base method.
        /// </summary>
        protected internal bool StartReading()
        {
            bool result = (input != null);

            return result;
        }

        /// <summary>
        /// Hides Packet.ResetState and only reports whether an output is attached.
        /// </summary>
        protected internal bool ResetState()
        {
            bool result = (output != null);

            return result;
        }

        public int GetFormatVersion()
        {
            int result = 1;

            return result;
        }

        /// <summary>
        /// Returns the next byte as 0 to 255 and refills once when the buffer is spent. A refill
        /// that yields nothing gives -1, which is the end of data.
        /// </summary>
        public int ReadByte()
        {
            int result = -1;

            if (readOffset >= bufferCount)
            {
                FillBuffer();
                if (bufferCount == 0)
                    return result;
            }

            result = buffer[readOffset++] & 0xFF;

            return result;
        }

        /// <summary>
        /// Reads the first byte through ReadByte so that end of data shows as -1. It then copies
        /// whole runs out of the buffer, refilling as needed, and returns a short count only when a
        /// refill comes back empty.
        /// </summary>
        public int Read(byte[] target, int length)
        {
            int count = ReadByte();

            if (count == -1)
                return count;

            target[0] = (byte) count;
            count = 1;
            --length;

            for (int chunk = 0; length > 0; )
            {
                if (readOffset >= bufferCount)
                {
                    FillBuffer();
                    if (bufferCount == 0)
                        return count;
                }

                // Copy no more than is still wanted or still left in the buffer.
                chunk = length < (bufferCount - readOffset) ? length : (bufferCount - readOffset);

                PgpHelpers.CopyBytes(buffer, readOffset, target, count, chunk);

                length -= chunk;
                readOffset += chunk;
                count += chunk;
            }

            return count;
        }

        /// <summary>
        /// Hides Packet.GetBytes and only rewinds the read position. WriteChunked calls
        /// base.GetBytes to reach the packet body.
        /// </summary>
        public void GetBytes()
        {
            readOffset = 0;
        }

        /// <summary>
        /// Flushes whenever the buffer is full before copying more. A 300000-byte write makes two
        /// flushes of 131072 bytes and leaves 37856 bytes buffered.
        /// </summary>
        public void Write(byte[] source, int length)
        {
            for (int offset = 0; length > 0; )
            {
                if (bufferCount >= buffer.Length)
                {
                    FlushOutput();
                }

                int chunk = PgpHelpers.Min(length, (buffer.Length - bufferCount));

                PgpHelpers.CopyBytes(source, offset, buffer, bufferCount, chunk);

                bufferCount += chunk;
                offset += chunk;
                length -= chunk;
            }
        }

        public void WriteByte(int value)
        {
            if (bufferCount >= buffer.Length)
            {
                FlushOutput();
            }

            buffer[bufferCount++] = (byte) (value & 0xFF);
        }

        /// <summary>
        /// FlushBuffer lets the subclass take the buffered bytes, and it may write them on through
        /// WriteChunked; then the sink is flushed. output must be set.
        /// </summary>
        public void FlushOutput()
        {
            FlushBuffer();

            output.FlushOutput();
        }

        /// <summary>
        /// The order matters. FlushOutput pushes the last buffered bytes into the subclass, and
        /// FinishChunk lets it emit what it still holds. Only after both can the pending remainder
        /// go out behind a definite length, which ends a chain of partial lengths.
        /// </summary>
        public void Close(bool closeOutput)
        {
            FlushOutput();

            FinishChunk();

            if (pendingData.GetLength() > 0)
            {
                TextBuilder2 header = new TextBuilder2();
                Packet.WriteBodyLength(header, pendingData.GetLength(), false);

                output.Write(header.GetBuffer(), header.GetLength());
                output.Write(pendingData.GetBuffer(), pendingData.GetLength());
                pendingData.Clear();
            }

            if (closeOutput == true)
            {
                output.Close(closeOutput);
            }
        }

        /// <summary>
        /// Never reads past the end of the current body chunk. A spent partial chunk first pulls in
        /// the next length header, and a definite length that has dropped to 0 makes the read
        /// return -1.
        /// </summary>
        protected internal int ReadInner(byte[] target, int length)
        {
            int count = -1;

            if (input == null)
                throw new PgpException(105, PgpHelpers.GetErrorText(105));

            // Skips zero-length partial chunks until a chunk with data or a final length appears.
            while (Parse() && IsCritical() == 0L)
            {
                ReadNextLength();
            }

            // A remaining count of -1 leaves the request unbounded, as for an old-format body of
            // indeterminate length.
            if (IsCritical() >= 0)
            {
                length = length < IsCritical() ? length : (int) IsCritical();
            }

            if (length <= 0)
                return count;

            count = input.Read(target, length);
            if (count < 0)
                return count;

            // Example: with 1488 bytes left and 1000 read, 488 remain. On reaching 0 the next
            // header is read at once, which does nothing after a final chunk.
            if (IsCritical() >= 0)
            {
                SetRemaining(IsCritical() - count);
                if (IsCritical() == 0L)
                {
                    ReadNextLength();
                }
            }

            return count;
        }

        protected internal virtual void FinishChunk()
        {
        }

        /// <summary>
        /// Takes processed body bytes from the subclass. The first call writes the tag header and
        /// the fixed body part from base.GetBytes; in new format that part goes into pendingData so
        /// it travels inside the first chunk. New-format data is then cut into partial chunks of
        /// exactly 131072 bytes, keeping up to 131072 bytes back for the final chunk that Close
        /// writes. Old-format data is written straight through.
        /// </summary>
        protected internal void WriteChunked(byte[] source, int length)
        {
            if (headerPending == true)
            {
                TextBuilder2 header = new TextBuilder2();
                WriteHeader(header);

                output.Write(header.GetBuffer(), header.GetLength());

                pendingData.Clear();

                if (IsNewPacket() == true)
                {
                    pendingData.Append(base.GetBytes(), GetLength());
                }
                else
                {
                    output.Write(base.GetBytes(), GetLength());
                }

                headerPending = false;
            }

            if (IsNewPacket() == true)
            {
                pendingData.Append(source, length);

                while (pendingData.GetLength() > 131072)
                {
                    TextBuilder2 chunkHeader = new TextBuilder2();
                    // For this size WriteBodyLength emits the single byte 0xF1, and ReadBodyLength
                    // decodes it as 1 << (0xF1 & 0x1F) = 131072.
                    Packet.WriteBodyLength(chunkHeader, 131072, true);

                    output.Write(chunkHeader.GetBuffer(), chunkHeader.GetLength());

                    output.Write(pendingData.GetBuffer(), 131072);

                    pendingData.RemoveFront(131072);
                }
            }
            else
            {
                output.Write(source, length);
            }
        }

        /// <summary>
        /// Acts only for a new-format packet whose last length was partial and that has an input.
        /// The first byte tells how many length bytes follow: 0, 1 or 4. For example, 0xC5 0x10
        /// decodes to ((197 - 192) &lt;&lt; 8) + 16 + 192 = 1488. Running out of input throws 105.
        /// </summary>
        private void ReadNextLength()
        {
            if (IsNewPacket() == false || Parse() == false || StartReading() == false)
                return;

            byte[] header = new byte[5];

            int value = 0;

            value = input.ReadByte();
            if (value < 0)
                throw new PgpException(105, PgpHelpers.GetErrorText(105));

            header[0] = (byte) value;

            long size = Packet.ReadBodyLength(header, IsNewPacket(), true);

            for (int index = 0; index < size; ++index)
            {
                value = input.ReadByte();
                if (value < 0)
                    throw new PgpException(105, PgpHelpers.GetErrorText(105));

                header[index + 1] = (byte) value;
            }

            long length = Packet.ReadBodyLength(header, IsNewPacket(), false);
            SetRemaining(length);

            SetLastPacket(Packet.IsPartialLength(header[0]));
        }

        /// <summary>
        /// New format writes 0x80 | 0x40 | tag, so tag 8 gives 0xC8. Old format writes 0x80 | tag
        /// &lt;&lt; 2 | 3, so tag 8 gives 0xA3. Length type 3 decodes as -1 (no length), which is
        /// why old-format bodies carry no length at all.
        /// </summary>
        private void WriteHeader(TextBuilder2 target)
        {
            int header = (1 << 7);

            if (IsNewPacket() == true)
            {
                header |= (1 << 6);
                header |= (GetTag() & 0x3F);

                target.AppendByte((byte) (header & 0xFF));
            }
            else
            {
                header |= (GetTag() & 0xF) << 2;
                header |= (1 << 1) | (1 << 0);

                target.AppendByte((byte) (header & 0xFF));
            }
        }
    }
}
