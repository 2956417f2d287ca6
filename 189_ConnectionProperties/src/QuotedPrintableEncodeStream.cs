/*
 * Encodes bytes read from a source stream as quoted-printable on demand. Fill pulls source bytes
 * into lineBuffer, keeping printable characters and tab and escaping everything else as '=' plus
 * two HexDigits entries. FlushLine moves lines into outputBuffer, adding a soft '=' break past 76
 * bytes and a CRLF for each source CRLF. Read and ReadByte drain outputBuffer and call Fill only
 * once it is empty.
 */
namespace ConnectionProperties {
	internal sealed class QuotedPrintableEncodeStream : ByteStream{
		private byte[] outputBuffer = new byte[16384];
		private int outputPosition = 0;
		private int outputLength = 0;
		/// <summary>
		/// Holds the source byte read ahead when Fill stopped on a full buffer; -1 means none, and
		/// the next Fill starts with it.
		/// </summary>
		private int pendingByte = -1;
		private byte[] lineBuffer = new byte[128];
		private int lineLength = 0;
		private ByteStream source = null;
		public QuotedPrintableEncodeStream(ByteStream source) {
			this.source=source;
		}
		public override int Read(byte[] data, int offset, int count) {
			int copied;
			// Returns at most what one Fill produced, and -1 once the source and the line buffer
			// are both empty.
			if (this.outputLength == 0) {
				this.outputPosition=0;
				this.Fill();
				if (this.outputLength == 0) {
					int endOfStream=-1;
					return endOfStream;
				}
			}
			copied=((this.outputLength > count) ? count : this.outputLength);
			ArrayUtil.xL(this.outputBuffer, this.outputPosition, data, offset, copied);
			this.outputPosition=this.outputPosition + copied;
			this.outputLength=this.outputLength - copied;
			int result=copied;
			return result;
		}
		public override int Read(byte[] data) {
			int result=this.Read(data, 0, data.Length);
			return result;
		}
		public override int ReadByte() {
			int result;
			if (this.outputLength == 0) {
				this.outputPosition=0;
				this.Fill();
				if (this.outputLength == 0) {
					result=-1;
					return result;
				}
			}
			this.outputLength--;
			byte[] data=this.outputBuffer;
			int position=this.outputPosition;
			this.outputPosition=position + 1;
			result=((int)data[position]) & 255;
			return result;
		}
		public override void Close() {
			this.source.Close();
		}
		private void FlushLine() {
			// Soft break when more than 76 bytes are pending. The search from index 73 breaks
			// before the first '=' it finds, so an escape triple is never split; otherwise the
			// break falls at 75. With the added '=', each emitted line is at most 76 bytes, and
			// the rest moves to the front of lineBuffer.
			int breakAt = 75;
			if (this.lineLength > 76) {
				int position=73;
				while (position < this.lineLength - 2) {
					if (this.lineBuffer[position] == 61) {
						breakAt=position;
						break;
					}
					position++;
				}
				ArrayUtil.xL(this.lineBuffer, 0, this.outputBuffer, this.outputLength, breakAt);
				this.outputLength=this.outputLength + breakAt;
				this.lineLength=this.lineLength - breakAt;
				this.outputBuffer[this.outputLength++]=61;
				ArrayUtil.xL(this.lineBuffer, breakAt, this.lineBuffer, 0, this.lineLength);
			} else {
				if (this.lineLength > 0) {
					ArrayUtil.xL(this.lineBuffer, 0, this.outputBuffer, this.outputLength, this.lineLength);
					this.outputLength=this.outputLength + this.lineLength;
					this.lineLength=0;
					// A trailing space or tab before the CRLF is rewritten as an escape, since
					// quoted-printable decoders drop unescaped trailing whitespace.
					byte last=this.outputBuffer[this.outputLength - 1];
					if (last == 32 || last == 9) {
						this.outputBuffer[this.outputLength - 1]=61;
						this.outputBuffer[this.outputLength++]=QuotedPrintableEncodeStream.HexDigits[last >> 4 & 15];
						this.outputBuffer[this.outputLength++]=QuotedPrintableEncodeStream.HexDigits[last & 15];
					}
				}
			}
			this.outputBuffer[this.outputLength++]=13;
			this.outputBuffer[this.outputLength++]=10;
		}
		private void Fill() {
			int current = -1;
			int next = -1;
			if (this.pendingByte == -1) {
				current=this.source.ReadByte();
			} else {
				current=this.pendingByte;
				this.pendingByte=-1;
			}
			while (current != -1) {
				// Only CR followed by LF is a hard line break. A lone CR is escaped, and the byte
				// read after it is carried in next and processed on the following pass.
				if (current == 13) {
					if ((next=this.source.ReadByte()) == 10) {
						this.FlushLine();
						next=-1;
						current=this.source.ReadByte();
						// Fill stops once more than 16284 bytes are queued, 100 short of the
						// 16384-byte buffer, and keeps the next unprocessed byte in pendingByte.
						if (this.outputLength > 16284) {
							this.pendingByte=current;
							break;
						}
						continue;
					}
				}
				if ((current >= 32 && current <= 60) || (current >= 62 && current <= 126) || current == 9) {
					this.lineBuffer[this.lineLength++]=((byte)current);
				} else {
					this.lineBuffer[this.lineLength++]=61;
					this.lineBuffer[this.lineLength++]=QuotedPrintableEncodeStream.HexDigits[current >> 4 & 15];
					this.lineBuffer[this.lineLength++]=QuotedPrintableEncodeStream.HexDigits[current & 15];
				}
				// Each byte adds at most three, so lineLength peaks at 79 before a soft break.
				if (this.lineLength > 76) {
					this.FlushLine();
				}
				if (next == -1) {
					current=this.source.ReadByte();
				} else {
					current=next;
					next=-1;
				}
				if (this.outputLength > 16284) {
					this.pendingByte=current;
					break;
				}
			}
			// At end of input, the last partial line is copied without a trailing CRLF; trailing
			// whitespace is escaped.
			if (current == -1 && this.lineLength > 0) {
				byte last=this.lineBuffer[this.lineLength - 1];
				if (last == 32 || last == 9) {
					this.lineBuffer[this.lineLength - 1]=61;
					this.lineBuffer[this.lineLength++]=QuotedPrintableEncodeStream.HexDigits[last >> 4 & 15];
					this.lineBuffer[this.lineLength++]=QuotedPrintableEncodeStream.HexDigits[last & 15];
					if (this.lineLength > 76) {
						this.FlushLine();
					}
				}
				ArrayUtil.xL(this.lineBuffer, 0, this.outputBuffer, this.outputLength, this.lineLength);
				this.outputLength=this.outputLength + this.lineLength;
				this.lineLength=0;
			}
		}
		private static byte[] HexDigits = new byte[] {48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 69, 70};
	}
}
