/*
 * Decompresses a stream of sequences read from source and hands the decoded bytes to caller
 * buffers. Each sequence has a token byte: its high nibble is a literal count and its low nibble a
 * match count. Either count may be followed by extension bytes. After the token come the literal
 * bytes, a two-byte back-reference distance, and a match taken from earlier output. ReadBlock
 * steps through states S, J, V, C and T in that order, recursing until it has bytes to return or
 * reaches the end. Decoded bytes sit in window between readPos and writePos, and the window is
 * slid down once readPos passes 131072.
 */
namespace fi230D
{
    using System;

    internal sealed partial class VGG : Xfj
	{
		private Xfj source;
		/// <summary>
		/// Current step of the decode cycle; ReadBlock moves it S, J, V, C, T and back to S.
		/// </summary>
		private VGG.ln state;
		/// <summary>
		/// One-byte scratch buffer that tr decodes into.
		/// </summary>
		private byte[] single;
		private byte[] window;
		/// <summary>
		/// writePos is where the next decoded byte goes; readPos is the next byte to hand out.
		/// Bytes between them are decoded but not yet returned.
		/// </summary>
		private int writePos;
		private int readPos;
		private bool finished;
		/// <summary>
		/// literalLength and matchLength count the bytes still to produce for the current sequence
		/// and shrink as ReadLiterals and CopyMatch progress.
		/// </summary>
		private int literalLength;
		private int matchLength;
		private int matchOffset;

		public VGG(Xfj source, byte[] single, byte[] window, int offset)
		{
			this.source = source;
			this.state = VGG.ln.S;
			this.single = single;
			this.window = window;
            // With a positive offset both positions start there, so the first offset bytes of
            // window are never handed out but still count toward the distance check in CopyMatch;
            // zero or negative leaves both at 0.
            if (offset > 0)
            {
                this.writePos += offset;
                this.readPos += offset;
            }
        }

		public override int tr()
		{
			// Masking with 0xFF gives 0 to 255, which keeps a 0xFF byte apart from the -1 end
			// marker.
			return -1 != this.cL(this.single, 0, 1) ? this.single[0] & 0xFF : -1;
		}

		public override int cL(byte[] buffer, int offset, int length)
		{
			// Once IsAtEnd has set finished, every call returns -1; a zero length returns 0
			// without touching the state machine.
			if (this.finished)
			{
				return -1;
			}
			else if (length == 0)
			{
				return 0;
			}
			else
			{
				return this.ReadBlock(buffer, offset, length);
			}
		}

		public override void tj()
		{
			this.single = null;
			this.window = null;
			if (this.source != null)
			{
				this.source.tj();
				this.source = null;
			}
		}

		private int ReadBlock(byte[] buffer, int offset, int length)
		{
			// Each case does one step and recurses. Only V and T return data and only C can end
			// the stream, so one call may run through a whole sequence before returning.
			switch (this.state)
			{
				case VGG.ln.S:
                    {
                        this.ReadToken();
                        this.state = VGG.ln.J;
                        return this.ReadBlock(buffer, offset, length);
                    }

				case VGG.ln.J:
                    {
                        this.ReadLiteralLength();
                        this.state = VGG.ln.V;
                        return this.ReadBlock(buffer, offset, length);
                    }

				case VGG.ln.V:
                    {
                        // If nothing is pending after pulling literals, this sequence's literals
                        // are taken as used up and control moves on to the match.
                        this.ReadLiterals(length);
                        int copied = this.CopyOut(buffer, offset, length);
                        if (copied > 0)
                        {
                            return copied;
                        }
                        this.state = VGG.ln.C;
                        return this.ReadBlock(buffer, offset, length);
                    }

				case VGG.ln.C:
                    {
                        // End is only checked between literals and match, so the last sequence
                        // carries literals and no match.
                        if (this.IsAtEnd())
                        {
                            return -1;
                        }
                        this.ReadMatchHeader();
                        this.state = VGG.ln.T;
                        return this.ReadBlock(buffer, offset, length);
                    }

				case VGG.ln.T:
                    {
                        this.CopyMatch(length);
                        int copied = this.CopyOut(buffer, offset, length);
                        if (copied > 0)
                        {
                            return copied;
                        }
                        // With the match done, the next call starts a new sequence at its token.
                        this.state = VGG.ln.S;
                        return this.ReadBlock(buffer, offset, length);
                    }

				default:
					throw new System.IO.IOException("Detected invalid internal state " + this.state);
			}
		}

		private void ReadToken()
		{
			int token = this.source.tr();
			if (token == -1)
			{
				throw new System.IO.IOException("Expecting more stream data while reading the token of the sequence of the block ");
			}
			// Example: token 0x52 gives 5 literal bytes and a match nibble of 2, which
			// ReadMatchHeader turns into 6.
			this.matchLength = token & 15;
			this.literalLength = (token & 0xF0) >> 4;
		}

		private void ReadLiteralLength()
		{
			// A nibble of 15 means more length follows: 15 plus extension bytes 255 and 10 gives
			// 280.
			if (this.literalLength == 15)
			{
				this.literalLength += this.ReadExtraLength();
			}
		}

		private void ReadMatchHeader()
		{
			this.matchOffset = (int)Vzi.l(this.source, 2);
			if (this.matchLength == 15)
			{
				this.matchLength += this.ReadExtraLength();
			}
			// Matches are at least 4 bytes, so the stored count is 4 less than the copy length; a
			// nibble of 0 with no extension copies 4.
			this.matchLength += 4;
		}

		private int ReadExtraLength()
		{
			int total = 0;
			while (true)
			{
				int value = this.source.tr();
				if (value == -1)
				{
					throw new System.IO.IOException("Expecting more stream data while reading length");
				}
				// Each 0xFF byte adds 255 and asks for another; the first byte below 0xFF adds
				// itself and ends the run, so a lone 0 adds nothing.
				total += value;
				if (value == 0xFF)
				{
					continue;
				}

				return total;
			}
		}

		private int CopyOut(byte[] buffer, int offset, int length)
		{
			// Pending bytes are writePos - readPos, and the caller gets at most length of them.
			int count = Math.Min(length, this.writePos - this.readPos);
			if (count > 0)
			{
				VXM.X(this.window, this.readPos, buffer, offset, count);
				this.readPos += count;
				// Past 131072 the window is shifted down, and both positions drop by the same
				// 65536 so their difference is kept.
				if (this.readPos > 131072)
				{
					this.ShiftWindow();
				}
			}
			return count;
		}

		private void ReadLiterals(int wanted)
		{
			int pending = this.writePos - this.readPos;
			if (wanted > pending)
			{
				// Reads only what the caller still lacks, capped by the literals left and the
				// window end. Example: wanted 100, pending 30 and 50 literals left read min(70,
				// 50) = 50.
				int toRead = Math.Min(Math.Min(wanted - pending, this.literalLength), this.window.Length - this.writePos);
				if (toRead > 0)
				{
					int read = Vzi.X(this.source, this.window, this.writePos, toRead);
					if (toRead != read)
					{
						throw new System.IO.IOException("Expecting more stream data while reading the literal of the sequence of the block");
					}
					this.writePos += read;
					this.literalLength -= read;
				}
			}
		}

		private void CopyMatch(int wanted)
		{
			int pending = this.writePos - this.readPos;
			if (wanted > pending)
			{
				// Same three bounds as ReadLiterals, with matchLength in place of literalLength.
				int toCopy = Math.Min(Math.Min(wanted - pending, this.matchLength), this.window.Length - this.writePos);
				if (toCopy > 0)
				{
					byte[] buffer = this.window;
					int remaining = this.matchLength;
					int distance = this.matchOffset;
					int pos = this.writePos;
					// A distance that reaches before the start of window is rejected.
					if (distance > pos)
					{
						throw new System.IO.IOException("Detected invalid match offset " + distance + " in the sequence of the block");
					}
					// Distance 1 repeats the single byte just before pos, which is passed to
					// Vzi.C.
					if (distance == 1)
					{
						Vzi.C(buffer, pos, pos + toCopy, buffer[pos - 1]);
						pos += toCopy;
						remaining -= toCopy;
					}
					else if (distance != 0)
					{
						// When the distance exceeds the copy, source and target ranges do not
						// overlap and one step covers it.
						if (distance > toCopy)
						{
							VXM.X(buffer, pos - distance, buffer, pos, toCopy);
							pos += toCopy;
							remaining -= toCopy;
						}
						else
						{
							// Otherwise the copy runs in distance-sized chunks, each reading bytes
							// the previous chunk wrote. Example: distance 3 and toCopy 8 give 2
							// chunks of 3 and a rest of 2.
							int repeats = toCopy / distance;
							{
								for (int index = 0; index < repeats; index++)
								{
									VXM.X(buffer, pos - distance, buffer, pos, distance);
									pos += distance;
									remaining -= distance;
								}
							}
							int rest = toCopy - distance * repeats;
							if (rest > 0)
							{
								VXM.X(buffer, pos - distance, buffer, pos, rest);
								pos += rest;
								remaining -= rest;
							}
						}
					}
					else
					{
						// Distance 0 drops the rest of the match without writing anything.
						remaining = 0;
					}
					this.writePos = pos;
					// Match bytes not yet copied stay in matchLength for the next call in state T.
					this.matchLength = remaining;
				}
			}
		}

		private void ShiftWindow()
		{
			VXM.X(this.window, 65536, this.window, 0, 131072);
			this.writePos -= 65536;
			this.readPos -= 65536;
		}

		private bool IsAtEnd()
		{
			// Only a zero match nibble can end the stream, and only when source.tn() returns 0;
			// otherwise the match header is read.
			if (this.matchLength == 0)
			{
				if (this.source.tn() == 0)
				{
					this.finished = true;
					return true;
				}
			}
			return false;
		}
	}
}
