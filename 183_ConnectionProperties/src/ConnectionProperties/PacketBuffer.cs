/*
 * A growable byte buffer that builds outgoing records and reads numbers and byte blocks back.
 * Writes go through EnsureCapacity and advance Position and Count together; reads advance only
 * Position and are checked against Count by EnsureAvailable. A buffer made with true reserves four
 * leading bytes that WriteHeaderLength later fills with 0x10 and a three-byte total length, and
 * GetPayloadLength subtracts those four.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace ConnectionProperties {
    internal sealed class PacketBuffer {                                
                        
        /// <summary>
        /// Set once by the static constructor; it stays null if BlobHelper.g throws, because that
        /// exception is swallowed.
        /// </summary>
        protected internal static RandomNumberGenerator Rng = null;                         
                                
        /// <summary>
        /// Joins a high and a low byte into an unsigned 16-bit value, e.g. 0x01 and 0x2C give 300.
        /// </summary>
        public static int CombineBytes(byte b, byte c) {
            int e = ((b & 0xFF) << 8) | (c & 0xFF);
            return e;
        }
               
        static PacketBuffer() {
            try {
                Rng = BlobHelper.g();
            } catch (Exception) {
            }
        }
              
        protected internal byte[] Bytes = ConfigurableBase.EmptyBytes;              
                
        protected internal int Count = 0;              
                
        protected internal int Position = 0;              

        /// <summary>
        /// true reserves four zero bytes for WriteHeaderLength; false starts empty.
        /// </summary>
        internal PacketBuffer(bool b) {            	
            if (b) {
                WriteRaw(new byte[4]);
            } else {
                Bytes = ConfigurableBase.EmptyBytes;
            }
        }            
              
        public byte[] GetBuffer() {
            byte[] b = Bytes;
            return b;
        }            
               
        public int GetPayloadLength() {
            int b = Count - 4;
            return b;
        }            

        /// <summary>
        /// Returns the internal array itself when it is exactly full, which the write paths here
        /// keep true, so changes to the result show in the buffer; otherwise it returns the
        /// StringUtil.w result for the first Count bytes.
        /// </summary>
        public byte[] ToArray() {
            byte[] b;

            if (Count == Bytes.Length) {
                b = Bytes;
            } else {
                b = StringUtil.w(Bytes, 0, Count);
            }

            return b;
        }            
                
        /// <summary>
        /// Uses Bytes.Length, which includes the four header bytes, and keeps only its low 24 bits;
        /// a 300-byte buffer gets 0x10 0x00 0x01 0x2C. The buffer must have been made with true, or
        /// the first four written bytes are overwritten.
        /// </summary>
        public void WriteHeaderLength() {
            byte[] B = {0x10, (byte) ((((uint) Bytes.Length) & 0xFF0000) >> 16), (byte) ((((uint) Bytes.Length) & 0xFF00) >> 8), (byte) (((uint) Bytes.Length) & 0xFF)};
            for (int i = 0; i < B.Length; i++) {
                Bytes[i] = B[i];
            }
        }            
                
        /// <summary>
        /// When Count equals Bytes.Length, as after every write here, the new array has exactly
        /// Count + b bytes, so there is no spare room and each growing write copies the whole
        /// buffer.
        /// </summary>
        protected internal void EnsureCapacity(int b) {
            int c = Count + b - Bytes.Length;

            if (c > 0) {
                byte[] e = new byte[(int) (Count + c)];
                IoUtil.CopyArray(Bytes, 0, e, 0, (int) Count);
                Bytes = e;
            }
        }

        public void WriteRaw(byte[] p) {
            this.WriteBuffer(p, 0, p.Length);
        }            
                
        public void WriteBuffer(byte[] b, int c, int e) {
            EnsureCapacity(e);
            IoUtil.CopyArray(b, c, Bytes, Position, e);
            Position += e;
            Count += e;
        }

        /// <summary>
        /// The second EnsureCapacity inside WriteRaw finds enough room and does nothing.
        /// </summary>
        public void WriteString(string b) {
            byte[] c = StringUtil.nx(b);
            EnsureCapacity(c.Length);
            WriteRaw(c);
        }
                                    
        /// <summary>
        /// Right-pads with spaces to c characters, e.g. "AB" with c = 4 becomes "AB  ", and throws
        /// PgpException 202 naming field e when b is longer; the width counts characters before
        /// StringUtil.nx runs.
        /// </summary>
        public void WritePaddedString(string b, int c, string e) {
            if (b.Length > c) {
                throw new PgpException(202, e + " is too long.  Must be no larger than " + c + " characters.");
            } else {
                while (b.Length < c) {
                    b = b + " ";
                }
                this.WriteString(b);
            }
        }
        
        /// <summary>
        /// Left-pads the decimal text with zeros, e.g. 2048 with c = 5 gives "02048"; a value
        /// needing more than c characters, such as 100000 there, throws PgpException 202.
        /// </summary>
        public void WritePaddedNumber(long b, int c, string e) {
            string g = Convert.ToString(b);
            if (g.Length > c) {
                throw new PgpException(202, e + " value is too large.");
            } else {
                while (g.Length < c) {
                    g = "0" + g;
                }
                this.WriteString(g);
            }
        }
               
        public void WriteByteInt(int b) {
            this.WriteByte((byte) b);
        }
        
        public void WriteByte(byte b) {
            EnsureCapacity(1);
            Bytes[this.Position++] = b;
            this.Count++;
        }

        public void WriteInt32(int b) {
            WriteNumber(b, 4);
        }                                   
                
        private void WriteNumber(long b, int c) {
            EnsureCapacity(c);
            WriteBigEndian(b, Bytes, Position, c);
            Position += c;
            Count += c;
        }
        
        /// <summary>
        /// Writes the low h bytes of b into c from index e, most significant first; 0x0102 with h =
        /// 4 gives 00 00 01 02, and any higher bytes are dropped.
        /// </summary>
        public static void WriteBigEndian(long b, byte[] c, int e, int h) {
            int g = (e + h) - 1;
            while (g >= e) {
                c[g] = (byte) (b & 0xFFL);
                g--;
                b >>= 8;
            }
        }

        public void WritePrefixedBytes(byte[] p) {
            WritePrefixedSegment(p, 0, p.Length);
        }
                
        /// <summary>
        /// Writes a four-byte big-endian length followed by the bytes; ReadLengthPrefixedBytes
        /// reads the same shape back.
        /// </summary>
        public void WritePrefixedSegment(byte[] b, int c, int e) {
            EnsureCapacity(e + 4);
            this.WriteInt32(e);
            this.WriteBuffer(b, c, e);
        }
                   
        /// <summary>
        /// Throws for a negative count or for more bytes than Count - Position remain.
        /// </summary>
        protected internal void EnsureAvailable(int b) {
            if ((b < 0) || (b > Count - Position)) {
                throw new PgpException(0, "Packet too short.");
            }
        }
                              
        public byte[] ReadBytes(int b) {
            EnsureAvailable(b);
            byte[] d = new byte[b];
            this.ReadInto(d, 0, b);
            byte[] c = d;
            return c;
        }
                
        /// <summary>
        /// Copies at most the remaining bytes and returns how many were copied; unlike ReadBytes it
        /// does not throw when fewer are left.
        /// </summary>
        public int ReadInto(byte[] p, int c, int e) {
            e = (int) System.Math.Min(Count - Position, e);
            IoUtil.CopyArray(Bytes, Position, p, c, e);
            Position += e;
            int b = e;
            return b;
        }            
                
        private long ReadNumber(int b) {
            EnsureAvailable(b);
            long c = StringUtil.L(Bytes, Position, b);
            Position += b;
            long e = c;
            return e;        
        }
        
        public int ReadInt32() {
            int b = (int) this.ReadNumber(4);
            return b;        
        }    
                                
        /// <summary>
        /// ReadBytes passes the count from ReadInt32 through EnsureAvailable, so a negative or
        /// oversized count throws PgpException.
        /// </summary>
        public byte[] ReadLengthPrefixedBytes() {
            byte[] b = this.ReadBytes(this.ReadInt32());
            return b;
        }
    }
}
