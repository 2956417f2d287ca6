/*
 * Adds read-ahead buffering to another StreamWrapper: reads refill a 64 KB array from the inner
 * wrapper only once index reaches available, then are served from that array; length queries and
 * closing pass straight through.
 */
using System;

namespace DataProvider {
	internal sealed class BufferedStreamWrapper : StreamWrapper {

		private StreamWrapper inner = null;
    private byte[] input=new byte[65536];

    private int available = 0;
    private int index = 0;		
       
    
		public BufferedStreamWrapper(StreamWrapper wrapper) {
			inner=wrapper;
		}

		public bool GetPosition() {
			if (index>=available) {
				available=inner.ReadBuffer(input);
				index=0;
			}

			return index<available;
		}


		public override int RemainingLength() {
			return inner.RemainingLength();
		}


		public override int ReadNextByte() {
			if (index>=available) {
				available=inner.ReadBuffer(input);
				index=0;
			}
			// A non-positive refill count is returned as is, which is -1 at end of input when the
			// inner wrapper is a base StreamWrapper.
			if (available <= 0) { return available; }
			return input[index++];
		}
				
		public override int ReadBuffer(byte[] b) {
			return ReadInto(b, 0, b.Length);
		}
				
		public override int ReadInto(byte[] b, int offset, int length) {
        int total=0;
        while (total<length) {
          if (index>=available) {
            available=inner.ReadBuffer(input);
            index=0;
          }
          if (available<=0) {
            // Returns -1 only when nothing was copied, otherwise the partial total, e.g. 30
            // buffered bytes followed by end of input gives 30.
            return (total==0 ? -1 : total);
          }
					int copy=Math.Min(available-index, length-total);
					IoUtil.CopyRange(input, index, b, offset, copy);
					index+=copy;
					offset+=copy;
					total+=copy;
        }
        return total;
		}

		public override void CloseStream() {
			inner.CloseStream();
		}
	}
}
