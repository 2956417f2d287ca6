/*
 * An Ife writer that sends every write to an in-memory kqI stream and reports its length and
 * bytes; any write error is turned into an IOException through P.
 */
using System;
namespace fn220P {
    internal class Ifd : Ife {
        public Ifd() {
            stream = new kqI();
        }
        public override void hV(byte[] buffer, int offset, int count) {
            try {
                stream.x(buffer, offset, count);
            }
            catch (System.Exception ex) {
                P(ex);
            }
        }
        public override int kV() {
            // The stream length is cast to int, so the reported length is only exact below
            // int.MaxValue.
            int length = (int)stream.b();
            return length;
        }
        public override byte[] kM() {
            byte[] bytes = stream.U();
            return bytes;
        }
        public override void kq() {
            stream.d();
        }
        private kqI stream;
    }
}
