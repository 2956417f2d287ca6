/*
 * Accumulates bytes in an array that grows on demand, with length marking the used part. Bytes are
 * appended, removed as a range by shifting the tail left, or copied out. ReadString decodes the
 * complete UTF-8 prefix and keeps any trailing unfinished multi-byte sequence for later appends to
 * complete.
 */
namespace dlo150H {
	internal class ByteBuffer {
		public static byte[] Empty = new byte[0];
		private static byte LeadByteMask = 192;

		/// <summary>
		/// Lead-byte prefixes for 2- to 6-byte UTF-8 sequences; a match on entry n-1 means the lead
		/// is followed by n continuation bytes.
		/// </summary>
		private static byte[] LeadByteMasks = {
			(byte) 0xC0,
			(byte) 0xE0,
			(byte) 0xF0,
			(byte) 0xF8,
			(byte) 0xFC
		};

		private byte[] buffer;
		private int length;
		private int capacity;

		private string encodingName = "utf-8";

		// GCEnabled
		private bool gcEnabled = false;

		public ByteBuffer() {
			buffer = new byte[256];
			capacity = -1;
		}

		public ByteBuffer(int capacity) {
			buffer = new byte[capacity];
			this.capacity = capacity;
		}

		public ByteBuffer Append(byte[] data) {
			ByteBuffer result = Append(data, 0, data.Length);
			return result;
		}

		public ByteBuffer Append(byte[] data, int start, int end) {
			if(data!=null) {
				int count = end-start;
				EnsureCapacity(count);
				AHq.E(data,start,buffer,length,count);
				length += count;
			}
			return this;
		}

		public ByteBuffer Append(byte value) {
			EnsureCapacity(1);
			buffer[length++] = value;

			return this;
		}

		public ByteBuffer Remove(int start, int end) {
			if(0<=start && start<end && end<=length) {
				// shift left
				AHq.E(buffer,end,buffer,start,length-end);
				length -= end-start;
			}
			return this;
		}

		private void EnsureCapacity(int count) {
			int required = length + count;
			if(buffer.Length<required) {
				// Grows a quarter past what is needed: appending 1 byte at length 256 gives a new
				// array of 321.
				byte[] grown = new byte[required+(required/4)];
				AHq.E(buffer,0,grown,0,length);
				this.buffer=grown;
				if(gcEnabled) {
					System.GC.Collect();
				}
			}
		}

		public byte[] ToArray() {
			byte[] to = new byte[length];
			AHq.E(buffer,0,to,0,length);
			return to;
		}

		// Returns the buffered text up to the last complete UTF-8 character and removes it from the buffer.
		public string ReadString() {
			if(length==0) {
				return "";
			}

			int trailing = 0;
			int cut = 0;
			while(true) {
				byte last = buffer[length-1-trailing];
				if((last & 0x80)==0) {
					break;
				}
				bool found = false;
				for(var n=LeadByteMasks.Length;0<n;n--) {
					if((last & LeadByteMasks[n-1])==LeadByteMasks[n-1]) {
						// The longest prefix is tested first, so n counts this lead's continuation
						// bytes; with exactly n bytes after it, cut is 0, otherwise the partial
						// sequence is held back, e.g. E3 81 gives trailing 1, n 2, cut 2.
						cut = (n-trailing)==0?0:trailing+1;
						found = true;
						break;
					}
				}
				if(found) {
					break;
				}
				// If every byte is a continuation byte, nothing is held back.
				if((++trailing)>=length) {
					break;
				}
			}
			string result = AsH.U(buffer,0,length-cut,"utf-8");
			this.Remove(0,length-cut);
			return result;
		}
	}
}
