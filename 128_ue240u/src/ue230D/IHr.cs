/*
 * Exposes a window of an IJL source: the constructor skips ahead with Xs, then uk and ds return at
 * most length values, or everything left when length is -1. A failed skip is stored and thrown by
 * every later read.
 */
namespace ue230D {
    using System.Data.Common;
    internal sealed class IHr : IJL {
        private IJL inner;
        private long remaining;
        private System.IO.IOException error=null;
        private bool closeInner=true;

        internal IHr(IJL source, long skip, long length, bool closeSource){
            inner=source;
            try {
                // A short skip counts as a failure, which is deferred to uk rather than thrown
                // here.
                bool skipped=source.Xs(skip)==skip;
                if(!skipped) {
                    this.error=new System.IO.IOException();
                }
            } catch(System.IO.IOException ex){
                this.error=ex;
            }
            remaining=length;
            closeInner=closeSource;
        }

        public override int ds(byte[] buffer, int offset, int count){
            // For example, a 10-byte buffer with offset 8 and count 5 reads at most 2.
            if (offset+count > buffer.Length) {
                count=buffer.Length-offset;
            }
            int read=0;
            while (read<count) {
                int value=uk();
                // Stops early at the window or source end, so the result may be below count.
                if (value == -1) {
                    break;
                }
                buffer[offset++]=(byte)value;
                read++;
            }
            return read;
        }

        public override int uk(){
            if (this.error != null) {
                throw this.error;
            }
            if (remaining == -1L) {
                return inner.uk();
            }
            if (remaining <= 0L) {
                return -1;
            }
            remaining--;
            return inner.uk();
        }

        public override void uY(){
            if (closeInner) {
                inner.uY();
            }
        }
    }
}
