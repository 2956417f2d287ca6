namespace Archiving
{
	/// <summary>
	/// Quoted-printable encoder over a source stream; CRLF pairs end lines and long lines get soft
	/// breaks.
	/// </summary>
	internal sealed class QuotedPrintableEncodingStream : NativeStream
	{
		//
		//  Class Constants
		//
		private static byte[] HexDigits = {48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 69, 70};

		//
		//  Private Member Variables.
		//
		private byte[] encoded = new byte[16384];

		private int readPosition = 0;
		private int available = 0;
		private int pendingChar = -1;

		/// <summary>
		/// 128 bytes holds a full 76-byte line plus one 3-byte escape before it is flushed.
		/// </summary>
		private byte[] line = new byte[128];

		private int lineLength = 0;

		private NativeStream source = null;

		//
		//  Constructors
		//
		public QuotedPrintableEncodingStream(NativeStream a)
		{
			//
			//  Store the source stream.
			source = a;
			return ;
		}
		//
		//  Summary:
		//      Reads bytes from the quoted-printable encoder stream.
		//
		//  Parameters:
		//
		//    buf:
		//      A buffer to receive the data
		//
		//    offset:
		//      The offset in the buffer where the read operation is to begin.
		//
		//    count:
		//      The maximum number of bytes to be read.
		//
		//  Returns:
		//
		//      The number of bytes read, or -1 at the end of the stream.
		public override int Read(byte[] buf, int offset, int count)
		{
			int dataRead;

			if (available == 0)
			{
				//
				//  Get the state members back to the beginning
				readPosition = 0;

				//
				//  Read from the input steam
				this.FillBuffer();

				//
				//  Check for EOF
				if (available == 0)
				{
					// Returns -1 rather than 0 at end of stream.
					return -1;
				}
			}

			//
			//  Determine the amount requested less what is available.
			dataRead = (available > count) ? count : available;

			//
			//  Copy from the data to the buffer
			Tab.H(encoded, readPosition, buf, offset, dataRead);
			readPosition += dataRead;
			available -= dataRead;

			return dataRead;
		}
		//
		//  Summary:
		//      Reads bytes from the quoted-printable encoder stream.
		//
		//  Parameters:
		//
		//    buf:
		//      A buffer to receive the data
		//
		//  Returns:
		//
		//      The number of bytes read, or -1 at the end of the stream.
		public override int Read(byte[] buf)
		{
			//
			//  Read from the stream.
			int length = Read(buf, 0, buf.Length);
			return length;
		}

		//
		//  Summary:
		//      Reads a single byte from the stream.
		//
		//  Returns:
		//      The next byte, or -1 at the end of the stream.
		public override int ReadByte()
		{
			//
			//  Ensure there are bytes to pull from the stream.
			if (available == 0)
			{
				readPosition = 0;

				//
				//  Get the next set of data from the stream
				this.FillBuffer();

				//
				//  Ensure there is data
				if (available == 0)
				{
					return -1;
				}
			}

			//
			//  Return the next byte from the buffer
			available--;
			int rc = encoded[readPosition++] & 0xFF;
			return rc;
		}
		//
		//  Summary:
		//      Releases all resources used by the object.
		public override void Close()
		{
			//
			//  Close the source stream.
			source.Close();
		}

		private void FlushLine()
		{
			//
			//  Check the line length for the encoded data.  If the line is too long,
			//  break it before an escape sequence where possible.
			int ucLength = 75;
			int pos;
			// Lines over 76 are cut at 75, or earlier at an '=' found from index 73, so an escape
			// is never split from its hex digits.
			if (lineLength > 76)
			{
				for (pos = 73; pos < (lineLength - 2); pos++)
				{
					if (line[pos] == '=')
					{
						ucLength = pos;
						break;
					}
				}

				//
				//  Copy the start of the line.
				Tab.H(line,0,encoded,available,ucLength);
				available += ucLength;
				lineLength -= ucLength;

				//
				//  Add the soft line break.
				encoded[available++] = 61;
				// The remainder stays in line, so the next pass or the final flush emits it.
				Tab.H(line, ucLength, line, 0, lineLength);
						
			}
			else if (lineLength > 0)
			{
				Tab.H(line,0,encoded,available,lineLength);
				available += lineLength;
				lineLength = 0;
				byte ucLast = encoded[available - 1];
						
				// Trailing space or tab before a line end would be lost in transport, so it is
				// rewritten as "=20" or "=09".
				if (ucLast == (char) 32 || ucLast == (char) 9)
				{
					//
					//  Escape the trailing white space.
					encoded[available - 1] = 61;

					encoded[available++] = HexDigits[(ucLast >> 4) & 15];
					encoded[available++] = HexDigits[ucLast & 15];
				}
			}

			//
			//  Add new line.
			encoded[available++] = 13;
			encoded[available++] = 10;
		}

		//
		//  Read data from the stream
		private void FillBuffer()
		{
			int ucCheck = -1;
			int ucNextCheck = -1;

			//
			//  Get a character from the input
			if (pendingChar == -1)
			{
				ucCheck = source.ReadByte();
			}
			else
			{
				ucCheck = pendingChar;
				pendingChar = -1;
			}

			while (ucCheck != -1)
			{
				//
				//  Check new line
				if (ucCheck == 13)
				{
					// A CR not followed by LF is encoded like any other byte, and the byte read
					// here is processed next.
					if ((ucNextCheck = source.ReadByte()) == 10)
					{
						FlushLine();

						//
						//  Skip on the new loop
						ucNextCheck = -1;
						ucCheck = source.ReadByte();
						// Near-full output stops the fill; the byte already read is kept in
						// pendingChar for the next call.
						if (available > 16284)
						{
							pendingChar = ucCheck;
							break;
						}
						else
						{
							continue;
						}
					}
				}

				//
				//  Test for standard ASCII characters
				//  if it is the character can be written as
				//  is, else it must be encoded.
				if(((ucCheck < 32 || ucCheck > 60) && (ucCheck < 62 || ucCheck > 126) && ucCheck != 9))
				{
					//
					//  Encode the character
					line[lineLength++] = (byte) '=';
					line[lineLength++] = HexDigits[(ucCheck >> 4) & 15];
					line[lineLength++] = HexDigits[ucCheck & 15];
				}
				else
				{
					//
					//  Store the next character
					line[lineLength++] = (byte) ucCheck;
				}

				//
				//  Process the next segment
				if (lineLength > 76)
				{
					FlushLine();
				}

				//
				//  Get the next character.
				if (ucNextCheck == -1)
				{
					ucCheck = source.ReadByte();
				}
				else
				{
					ucCheck = ucNextCheck;
					ucNextCheck = -1;
				}
				
				//
				//	Stop when the buffer is nearly full.
				if (available > 16284)
				{
					pendingChar = ucCheck;
					break;
				}
			}

			//
			//  Add the final characters on to the buffer.
			if (pendingChar == -1 && lineLength > 0)
			{
				// trailing whitespace must be encoded
				byte ucLast = line[lineLength - 1];
				if (ucLast == (char) 32 || ucLast == (char) 9)
				{
					line[lineLength - 1] = (byte) '=';
					line[lineLength++] = HexDigits[(ucLast >> 4) & 15];
					line[lineLength++] = HexDigits[ucLast & 15];
					if (lineLength > 76)
						FlushLine();
				}
				Tab.H(line, 0, encoded, available, lineLength);
				available += lineLength;
				lineLength = 0;
			}
		}
	}
}
