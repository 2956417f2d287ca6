/*
 * Wraps a System.IO.Stream held in N and exposes it through short-named read, write, seek, flush
 * and close calls. It converts implicitly to and from Stream; null converts to null either way.
 * The parameterless and byte-array constructors use a fresh MemoryStream. The byte-array
 * constructor writes the initial bytes at once, so the position ends after them. Subclasses
 * override kZ, Tg and Ts to send writes elsewhere.
 */
using System;
using System.IO;
using MelmeTro;

namespace dwo240f {
    internal class JDW {
        protected internal Stream N;
        internal JDW(Stream stream) {
            N = stream;
        }
        internal JDW()
            : this(new MemoryStream()) {
        }

        internal JDW(byte[] initialBuffer)
            : this(new MemoryStream()) {
            kZ(initialBuffer);
        }
        public static implicit operator Stream(JDW cacheSes) {
            Stream outStream = cacheSes == null ? null : cacheSes.N;
            return outStream;
        }
        public static implicit operator JDW(Stream inStream) {
            // Each conversion from a Stream creates a new wrapper around the same stream object.
            JDW cacheSes = inStream == null ? null : new JDW(inStream);
            return cacheSes;
        }


        public virtual Boolean v() {
            Boolean r = N.CanSeek;
            return r;
        }

        public virtual int i() {
            // The remaining byte count is cast to int and masked to its low 28 bits. For example,
            // Length 10 and Position 4 give 6.
            int r = ((int)(N.Length - N.Position)) & 0x0fffffff; //0x0FFF FFFF == 268435455 ;
            return r;
        }

        public virtual long Q(long pos) {
            long o = N.Position;
            // The seek is relative to the current position, and the method returns the distance
            // actually moved. For example, Position 5 and pos 3 reach 8 and return 3.
            long n = N.Seek(pos, SeekOrigin.Current);
            long m = n - o;
            return m;
        }
        public virtual int F() {
            int r = N.ReadByte();
            return r;
        }

        public virtual int H(byte[] bReadBuffer) {
            int size = Q(bReadBuffer, 0, bReadBuffer.Length);
            return size;
        }

        public virtual int Q(byte[] bReadBuffer, int nReadOffset, int nReadLength) {
            int result = N.Read(bReadBuffer, nReadOffset, nReadLength);
            // A read of zero bytes is reported as -1, which callers use as end of stream. A
            // zero-length request therefore also returns -1.
            int result2 = result != 0 ? result : -1;
            return result2;
        }

        public virtual void kZ(string str) {
            this.kZ(JqD.a(str));
        }

        public virtual void kZ(int b) {
            N.WriteByte((byte)b);
        }

        public virtual void kZ(long b) {
            // Only the low byte is written. A value of 0x1FF writes 0xFF, and the same truncation
            // applies to the char overload.
            N.WriteByte((byte)b);
        }

        public virtual void kZ(char b) {
            N.WriteByte((byte)b);
        }

        public virtual void U(byte[] bWriteBuffer, int nWriteOffset, int nWriteLength) {
            N.Write(bWriteBuffer, nWriteOffset, nWriteLength);
        }

        public virtual void kZ(byte[] bWriteBuffer) {
            U(bWriteBuffer, 0, bWriteBuffer.Length);
        }

        public virtual byte[] U() {
            // Contents can only be returned when the stream is a MemoryStream; any other stream
            // gives null.
            byte[] b = N is MemoryStream ? ((MemoryStream)N).ToArray() : null;
            return b;
        }

        public virtual void Ts() {
            if (N != null) {
                N.Close();
            }
        }

        public virtual void Tg() {
            N.Flush();
        }
    }
}
