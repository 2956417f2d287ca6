/*
 * An abstract binary writer: subclasses supply the raw block write hV plus length, contents and
 * kq, and this class encodes values into bytes for it. Integers are written most-significant byte
 * first by NV, NM, Nq and Nf and least-significant first by NA, Ny, ND and NR, each staged in one
 * shared scratch array. Floats and doubles come from BitConverter in platform order; Nu and Np
 * reverse that order. Since scratch is overwritten by the next call, an hV implementation must not
 * keep a reference to the array it is passed.
 */
using System;
using System.IO;
using System.Text;
namespace fn220P {
    internal abstract class Ife : Ifj {
        public abstract void hV(byte[] buffer, int offset, int count);
        public abstract int kV();
        public abstract byte[] kM();
        public abstract void kq();
        /// <summary>
        /// Writes only the low 8 bits; 0x1FF writes 0xFF.
        /// </summary>
        public void Nh(int value) {
            scratch[0] = (byte)(255 & value);
            hV(scratch, 0, 1);
        }
        /// <summary>
        /// Big-endian: 0x1234 is written as {0x12, 0x34}, and bits above 16 are dropped.
        /// </summary>
        public void NV(int value) {
            scratch[1] = (byte)(255 & value);
            scratch[0] = (byte)(255 & value >> 8);
            hV(scratch, 0, 2);
        }
        /// <summary>
        /// Writes the low 24 bits high byte first; 0x01234567 becomes {0x23, 0x45, 0x67}.
        /// </summary>
        public void NM(int value) {
            scratch[2] = (byte)(255 & value);
            scratch[1] = (byte)(255 & value >> 8);
            scratch[0] = (byte)(255 & value >> 16);
            hV(scratch, 0, 3);
        }
        public void Nq(int value) {
            scratch[3] = (byte)(255 & value);
            scratch[2] = (byte)(255 & value >> 8);
            scratch[1] = (byte)(255 & value >> 16);
            scratch[0] = (byte)(255 & value >> 24);
            hV(scratch, 0, 4);
        }
        public void Nf(long value) {
            scratch[7] = (byte)(255L & value);
            scratch[6] = (byte)(255L & value >> 8);
            scratch[5] = (byte)(255L & value >> 16);
            scratch[4] = (byte)(255L & value >> 24);
            scratch[3] = (byte)(255L & value >> 32);
            scratch[2] = (byte)(255L & value >> 40);
            scratch[1] = (byte)(255L & value >> 48);
            scratch[0] = (byte)(255L & value >> 56);
            hV(scratch, 0, 8);
        }
        /// <summary>
        /// Little-endian: 0x1234 is written as {0x34, 0x12}, the reverse of NV.
        /// </summary>
        public void NA(int value) {
            scratch[0] = (byte)(255 & value);
            scratch[1] = (byte)(255 & value >> 8);
            hV(scratch, 0, 2);
        }
        public void Ny(int value) {
            scratch[0] = (byte)(255 & value);
            scratch[1] = (byte)(255 & value >> 8);
            scratch[2] = (byte)(255 & value >> 16);
            hV(scratch, 0, 3);
        }
        public void ND(int value) {
            scratch[0] = (byte)(255 & value);
            scratch[1] = (byte)(255 & value >> 8);
            scratch[2] = (byte)(255 & value >> 16);
            scratch[3] = (byte)(255 & value >> 24);
            hV(scratch, 0, 4);
        }
        public void NR(long value) {
            scratch[0] = (byte)(255L & value);
            scratch[1] = (byte)(255L & value >> 8);
            scratch[2] = (byte)(255L & value >> 16);
            scratch[3] = (byte)(255L & value >> 24);
            scratch[4] = (byte)(255L & value >> 32);
            scratch[5] = (byte)(255L & value >> 40);
            scratch[6] = (byte)(255L & value >> 48);
            scratch[7] = (byte)(255L & value >> 56);
            hV(scratch, 0, 8);
        }
        public void Nw(byte[] bytes) {
            hV(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Returns the encoded length in bytes, which can differ from the character count for
        /// multi-byte encodings.
        /// </summary>
        public int RT(string text, Encoding encoding) {
            byte[] bytes = O(text, encoding);
            this.Nw(bytes);
            int written = bytes.Length;
            return written;
        }
        /// <summary>
        /// Reversing the BitConverter bytes gives the order opposite to the platform's, matching
        /// what IfA.ky reads back; NT keeps platform order, matching IfA.kX.
        /// </summary>
        public void Nu(float value) {
            byte[] bytes = x(value);
            bytes = e(bytes);
            this.Nw(bytes);
        }
        public void NT(float value) {
            byte[] bytes = x(value);
            this.Nw(bytes);
        }
        public void Np(double value) {
            byte[] bytes = I(value);
            bytes = e(bytes);
            this.Nw(bytes);
        }
        public void NN(double value) {
            byte[] bytes = I(value);
            this.Nw(bytes);
        }
        public static byte[] x(float value) {
            byte[] bytes = System.BitConverter.GetBytes(value);
            return bytes;
        }
        public static byte[] I(double value) {
            byte[] bytes = System.BitConverter.GetBytes(value);
            return bytes;
        }
        public static byte[] O(string text, Encoding encoding) {
            byte[] bytes;
            if (text == null) {
                bytes = null;
            }
            else {
                try {
                    bytes = encoding.GetBytes(text);
                }
                catch (System.Exception ex) {
                    throw new System.IO.IOException(null, ex);
                }
            }
            return bytes;
        }
        /// <summary>
        /// Always throws: a given error contributes only its message, and a null error gives a
        /// fixed message.
        /// </summary>
        protected void P(System.Exception error) {
            if (error != null) {
                string message = error.Message;
                throw new System.IO.IOException(message);
            }
            throw new System.IO.IOException("Cannot write bytes to the stream.");
        }
        /// <summary>
        /// Returns a reversed copy of the whole array; {1, 2, 3} becomes {3, 2, 1}.
        /// </summary>
        public static byte[] e(byte[] source) {
            byte[] reversed = new byte[source.Length];
            int index = source.Length - 1;
            foreach (byte value in source) {
                reversed[index--] = value;
            }
            return reversed;
        }
        private byte[] scratch;
        protected Ife() {
            // Every method here uses at most 8 of these 255 bytes.
            scratch = new byte[255];
        }
    }
}
