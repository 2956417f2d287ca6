/*
 * Growable byte buffer with chained appends, range removal and text decoding. Every write passes
 * through EnsureCapacity, which copies into a larger array when needed. A buffer built with a size
 * counts as fixed, and Clear reallocates it to that size after it has grown. ReadTextTrimmed
 * decodes and consumes the contents but holds back a trailing incomplete UTF-8 sequence for the
 * next read.
 */
using System;
namespace QueryEngine {
	using QueryEngine;
	internal class ByteBuffer2 {
		public static byte[] emptyBytes = new byte[0];
		/// <summary>
		/// Lead-byte prefixes for UTF-8 sequences of two to six bytes; the mask at index i marks a
		/// sequence of i + 2 bytes.
		/// </summary>
		static byte[] leadByteMasks = new byte[] {192,224,240,248,252};
		byte[] buffer;
		int count;
		int fixedSize;
		string encoding = "utf-8";
		bool collectOnGrow = false;
		public ByteBuffer2() {
			buffer = new byte[256];
			fixedSize = -1;
		}
		public ByteBuffer2(string text): this(StringUtil.jb(text)) {
		}
		public ByteBuffer2(byte[] source): this(source,0,source.Length) {
		}
		public ByteBuffer2(byte[] source,int offset,int length) {
			buffer = new byte[256];
			fixedSize = -1;
			Assign(source,offset,length);
		}
		public ByteBuffer2(int size) {
			buffer = new byte[size];
			fixedSize = size;
		}
		public ByteBuffer2 SetEncoding(string name) {
			encoding = name;
			ByteBuffer2 self = this;
			return self;
		}
		public void Clear() {
			count = 0;
			bool flag = fixedSize==-1 || buffer.Length==fixedSize;
			if (!flag) {
				buffer = new byte[fixedSize];
			}
		}
		public ByteBuffer2 Assign(byte[] source,int offset,int length) {
			ByteBuffer2 self;
			// Strictly greater, so a source exactly as long as the array goes through CopyBytes,
			// which clamps the range and leaves an array of exactly length bytes.
			bool fits = buffer.Length > length;
			if (fits) {
				ByteCopy.x(source,offset,buffer,0,length);
			} else {
				buffer = CopyBytes(source,offset,length);
			}
			count = length;
			self = this;
			return self;
		}
		public ByteBuffer2 Append(byte[] bytes) {
			ByteBuffer2 self = AppendRange(bytes,0,bytes.Length);
			return self;
		}
		public ByteBuffer2 AppendRange(byte[] bytes,int offset,int end) {
			int size;
			ByteBuffer2 self;
			bool flag = bytes==null;
			if (!flag) {
				// end is exclusive: AppendRange(b, 2, 5) appends three bytes. A null array appends
				// nothing.
				size = end - offset;
				EnsureCapacity(size);
				ByteCopy.x(bytes,offset,buffer,count,size);
				count += size;
			}
			self = this;
			return self;
		}
		public ByteBuffer2 AppendByte(byte value) {
			EnsureCapacity(1);
			byte[] target = buffer;
			ByteBuffer2 self;
			int  position;
			count = (position = count) + 1;
			target[position] = value;
			self = this;
			return self;
		}
		public ByteBuffer2 RemoveRange(int start,int end) {
			ByteBuffer2 self;
			// Removes [start, end); an empty, reversed or out-of-range span is ignored. With count
			// 10, RemoveRange(2, 5) shifts bytes 5..9 down to index 2 and leaves count 7.
			bool flag = 0 > start || start >= end || end > count;
			if (!flag) {
				ByteCopy.x(buffer,end,buffer,start,count - end);
				count -= end - start;
			}
			self = this;
			return self;
		}
		void EnsureCapacity(int extra) {
			int required = count + extra;
			byte[] grown;
			bool flag = buffer.Length >= required;
			if (!flag) {
				// Adds a quarter of the need: count 200 needing 100 more on a 256-byte array grows
				// it to 375 bytes.
				grown = new byte[required + required / 4];
				ByteCopy.x(buffer,0,grown,0,count);
				buffer = grown;
				flag = collectOnGrow;
				if (flag) {
					GC.Collect();
				}
			}
		}
		public byte[] ToArray() {
			byte[] copy = new byte[count];
			ByteCopy.x(buffer,0,copy,0,count);
			byte[] result = copy;
			return result;
		}
		public int Length() {
			int length = count;
			return length;
		}
		public static byte[] CopyBytes(byte[] source,int offset,int length) {
			byte[] result;
			// Null gives the shared empty array. Otherwise offset is clamped to 0..source.Length
			// and length to what remains, so source length 10, offset 8, length 5 copies 2 bytes.
			bool flag = !(source==null);
			if (!flag) {
				result = emptyBytes;
			} else {
				flag = offset >= 0;
				if (!flag) {
					offset = 0;
				} else {
					flag = offset <= source.Length;
					if (!flag) {
						offset = source.Length;
					}
				}
				flag = length >= 0;
				if (!flag) {
					length = 0;
				}
				flag = length <= source.Length - offset;
				if (!flag) {
					length = source.Length - offset;
				}
				result = Slice(source,offset,length);
			}
			return result;
		}
		static byte[] Slice(byte[] source,int offset,int length) {
			byte[] copy = new byte[length];
			ByteCopy.x(source,offset,copy,0,length);
			byte[] result = copy;
			return result;
		}
		public string ReadTextTrimmed() {
			int back = 0;
			int trimCount = 0;
			byte  last;
			bool found;
			int maskIndex;
			string text;

			bool flag = count==0;
			if (flag) {
				string empty = "";
				return empty;
			}

			// Walks back from the last byte. An ASCII byte ends the walk with nothing held back,
			// and a continuation byte matches no mask, so the walk moves one byte further back.
			do {
				last = buffer[count - 1 - back];
				flag = (last & 128)==0;
				if (flag) {
					break;
				}
				found = false;
				maskIndex = leadByteMasks.Length;
				for (; maskIndex > 0; --maskIndex) {
					flag = (last & leadByteMasks[maskIndex - 1])==leadByteMasks[maskIndex - 1];
					if (flag) {
						// maskIndex + 1 is the sequence length and back + 1 the bytes present from
						// the lead to the end. For a three-byte lead followed by one continuation
						// byte, maskIndex is 2 and back is 1, so both bytes are held back; when
						// back equals maskIndex the sequence is complete.
						trimCount = (maskIndex - back==0) ? 0 : back + 1;
						found = true;
						break;
					}
				}
				flag = found;
				if (flag) {
					break;
				}
			} while ((back = back + 1) < count);
			// Always decodes as UTF-8 to match the boundary check, then drops the decoded prefix
			// so only the held-back bytes remain.
			text = StringUtil.EG(buffer,0,(count - trimCount),"utf-8");
			this.RemoveRange(0,(count - trimCount));
			return text;
		}
		public string GetText() {
			string text = StringUtil.EG(buffer,0,count,encoding);
			return text;
		}
	}
}
