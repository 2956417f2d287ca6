/*
 * Turns a compressed data packet's raw body into a byte stream for the decoders. It pulls blocks
 * of up to 131072 bytes through the owner's ReadPacketData, which follows chunk headers, and hands
 * them out one at a time.
 */
using System;
using System.IO;

namespace DataProvider
{
    internal sealed class CompressedDataReader : StreamWrapper
    {
        protected internal byte[] ChunkBuffer = new byte[131072];
        protected internal int ReadPosition;
        protected internal int ValidLength;
        private CompressedDataPacket owner = null;

        internal CompressedDataReader(CompressedDataPacket a) { owner = a; }

        public override int ReadNextByte()
        {
            int a;
            a = -1;
            // An empty buffer is refilled; if the refill brings nothing, -1 marks the end.
            bool d = ReadPosition >= ValidLength;
            if (d)
            {
                this.FillFromSource();
                d = ValidLength == 0;
                if (d)
                {
                    return a;
                }
            }
            a = ChunkBuffer[ReadPosition++] & 0xff;

            return a;
        }

        public override int ReadBuffer(byte[] a) { int c = ReadInto(a, 0, a.Length); return c; }

        public override int ReadInto(byte[] a, int b, int c)
        {
            int f;

            bool n;
            n = !(a == null);
            if (!n)
            {
                throw new NullReferenceException();
            }

            // Rejects a negative offset or count and a range running past the end of a.
            n = b >= 0 && c >= 0 && c <= a.Length - b;
            if (!n)
            {
                throw new Exception();
            }

            // A zero count returns 0 and end of data before the first byte returns -1; otherwise
            // the number of bytes copied is returned, short if data ends early.
            n = c == 0;
            if (n)
            {
                f = 0;
            }
            else
            {
                f = ReadNextByte();

                bool g = f == -1;
                if (g)
                {
                    f = -1;
                }
                else
                {
                    a[b] = (byte)f;
                    int j = 1;
                    // An IOException after the first byte is swallowed so the bytes already copied
                    // are still reported.
                    try
                    {
                        for (; j < c; j++)
                        {
                            f = ReadNextByte();
                            if (f == -1)
                            {
                                break;
                            }
                            a[b + j] = (byte)f;
                        }

                    }
                    catch (IOException)
                    {
                    }
                    f = j;
                }
            }

            return f;
        }

        protected internal void FillFromSource()
        {
            int a;
            bool c;
            c = owner == null;
            if (c)
            {
                throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
            }

            ReadPosition = 0;
            ValidLength = 0;

            // ReadPacketData returns -1 at the end of the body, which leaves ValidLength at 0.
            a = owner.ReadPacketData(ChunkBuffer, 131072);
            c = a > 0;
            if (c)
            {
                ValidLength = a;
            }
        }
    }
}
