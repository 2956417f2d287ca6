/*
 * Wraps binary data in text armor and takes it back out, using one line parser driven by the state
 * field. The parser is shared by the one-shot path (ReadArmor, WriteArmor) and the streaming path
 * (StartReading then ReadBytes/ReadByte, or StartWriting, Write/WriteByte, then FinishWriting).
 * ParseLine moves state from 0 (begin line) through 1 (headers) and 2 (clear-signed text) or 3
 * (encoded data), then 4 (after the check line), to 5 (end line). A running check in crc is folded
 * over data as it streams, then compared with the check line on reading or written as that line on
 * finishing. Armor type 99 makes the streaming read, write, start and finish methods pass bytes
 * through raw, with no armor lines.
 */
using System;

namespace QueryRewriting
{
	
	
	/// <summary>*
	/// An armored input/output stream.
	/// 
	/// </summary>
	/// <seealso cref="PgpException">
	/// </seealso>
	sealed internal class ArmorStream:ArmorStreamBase, IArmorEncoder, IArmorDecoder
	{
		/// <summary>
		/// Seed for the running check. StartReading, StartWriting and ComputeCrc start from it,
		/// while Reset leaves crc at 0.
		/// </summary>
		private const int CrcInit = 0xB704CE;

		/// <summary>
		/// Indexes GetArmorTitle's titles 0 to 6, and 99 means raw pass-through. ParseLine only
		/// lets it reach 7 on the way to an exception.
		/// </summary>
		private int armorType;
		/// <summary>
		/// Parser state: 0 awaiting the begin line, 1 headers, 2 clear-signed text, 3 encoded data,
		/// 4 after the check line, 5 end line seen.
		/// </summary>
		private int state;
		private int lineWidth;
		/// <summary>
		/// True until the first clear-signed line is parsed. It keeps a line ending from going
		/// before that line, and its false value lets ParseLine state 4 turn the type back to 6.
		/// </summary>
		private bool firstSignedLine;
		private bool wrapLines;
		/// <summary>
		/// Read cursor into buffer; bufferLength is its fill level when reading and the count of
		/// bytes not yet encoded when writing.
		/// </summary>
		private int readPosition;
		private int bufferLength;
		/// <summary>
		/// Cursor and fill level of lineBuffer, which holds raw input when reading and clear-signed
		/// text waiting for FlushBuffer when writing.
		/// </summary>
		private int lineBufferPosition;
		private int lineBufferLength;
		private int crc;
		private IDataStream input;
		private IDataStream output;
		private IProgressListener progressListener;
		private HeaderList headerNames = new HeaderList();
		private HeaderList headerValues = new HeaderList();
		private ByteBuffer data = new ByteBuffer();
		private ByteBuffer hashes = new ByteBuffer();
		private ByteBuffer signedText = new ByteBuffer();
		/// <summary>
		/// Its size, 1572864, is also the cap that every fill, write and flush checks against
		/// bufferLength and lineBufferLength.
		/// </summary>
		private byte[] buffer = new byte[1572864];
		/// <summary>
		/// Carry-over between calls: parsed bytes that did not fit in buffer when reading; when
		/// writing, a partial clear-signed line or encoded data short of a full line.
		/// </summary>
		private ByteBuffer pending = new ByteBuffer();
		private byte[] lineBuffer = new byte[1572864];

		public ArmorStream()
		{
			// Reset clears the header lists first, so a new instance starts with at most the
			// Version header added below.
			Reset();
			System.String vWhat = Len.e();
			if (!ByteUtil.xb(vWhat))
			{
				headerNames.x("Version");
				headerValues.x(vWhat);
			}
			
			// Reset already zeroed the counters. Input, output and the listener are cleared here
			// because Reset does not touch them.
			readPosition = 0;
			bufferLength = 0;
			lineBufferPosition = 0;
			lineBufferLength = 0;
			crc = 0;
			input = null;
			output = null;
			progressListener = null;
		}
		
		public int  HeaderCount()
		{
			int vReturn = headerNames.d();
			return vReturn;
		}
		
		
		/// <summary>
		/// Names and values are resized together so the same index addresses a matching pair;
		/// ParseLine grows both by one before setting a new header.
		/// </summary>
		public  void  SetHeaderCount(int vCount)
		{
			headerNames.e(vCount);
			headerValues.e(vCount);
		}
		
		
		public  System.String  GetHeaderName(int vIndex)
		{
			System.String vReturn = headerNames.s(vIndex);
			return vReturn;
		}
		
		
		public  void  SetHeaderName(int vIndex, System.String vHeader)
		{
			headerNames.n(vIndex, vHeader);
		}
		
		
		public  System.String  GetHeaderValue(int vIndex)
		{
			System.String vReturn = headerValues.s(vIndex);
			return vReturn;
		}
		
		
		public  void  SetHeaderValue(int vIndex, System.String vValue)
		{
			headerValues.n(vIndex, vValue);
		}
		
		
		public int  GetArmorType()
		{
			int vReturn = armorType;
			return vReturn;
		}
		
		
		public  void  SetArmorType(int vType)
		{
			armorType = vType;
		}
		
		
		public  void  SetWrapLines(bool vWrapLines)
		{
			wrapLines = vWrapLines;
		}
		
		
		public  System.String  GetSignedText()
		{
			System.String vReturn = signedText.s();
			return vReturn;
		}
		
		
		public  void  AddSignedText(System.String vPart)
		{
			signedText.p(vPart);
		}
		
		
		public  System.String  GetHashes()
		{
			System.String vReturn = hashes.s();
			return vReturn;
		}
		
		
		public  void  AddHash(System.String vHash)
		{
			hashes.p(vHash);
		}
		
		
		public  byte[]  GetDataBytes()
		{
			byte[] vReturn = data.O();
			return vReturn;
		}
		
		
		public int  GetDataCount()
		{
			int vReturn = data.e();
			return vReturn;
		}
		
		
		public  void  AddData(byte[] vData, int vLength)
		{
			data.c(vData, vLength);
		}
		
		
		public  int  ReturnZero()
		{
			int vReturn = 0;
			return vReturn;
		}
		
		
		/// <summary>
		/// Parses a whole armored text in one call, line by line through ParseLine. After each
		/// line, the state picks where vData goes: signedText in state 2, data in state 3. In state
		/// 4, reached right after the "=" line, vData holds the check text to compare with data.
		/// With vPartial, input that never reaches a begin line is accepted, and vInput.Dn gets the
		/// index just past the last line read.
		/// </summary>
		public  void  ReadArmor(ByteBuffer vInput, bool vPartial)
		{
			if (!(vInput.e() > 0))
			{
				throw new PgpException(101, Len.DS(101));
			}
			// Reset drops the results of any earlier call, so data, signedText and headers reflect
			// only this input.
			Reset();
			ByteBuffer vText = new ByteBuffer();
			ByteBuffer vData = new ByteBuffer();
			int vIndex = 0;
			int vPosition = 0;
			System.String vCopy = vInput.s();
			do 
			{
				vPosition = vIndex;
				vIndex = vCopy.IndexOf("\n", vPosition, StringComparison.Ordinal);
				// With no further newline, vIndex set to vInput.e() makes the last line run to
				// that point, and the vIndex++ below then ends the loop.
				vIndex = (vIndex < 0)?vInput.e():vIndex;
				vText.p(ByteUtil.I(vCopy, vPosition, vIndex));
				Len.Dj(vText);
				vData.x();
				ParseLine(vText, vData);
				switch (state)
				{
					
					case 2: 
						signedText.H(vData.O(), vData.e());
						break;
					
					case 3: 
						data.H(vData.O(), vData.e());
						break;
					
					case 4:
					{
						ByteBuffer vTestCheck = new ByteBuffer();
						// The check is recomputed over all data gathered so far after the data.y()
						// step; a mismatch with the parsed check text throws 103.
						data.y(); ComputeCrc(data, vTestCheck);
						if (!vTestCheck.Dh(vData.s()))
						{
							throw new PgpException(103, Len.DS(103));
						}

						break;
					}
					
				}
				vIndex++;
			}
			while (vIndex <= vInput.e() && state != 5);
			// Without vPartial only a finished armor (state 5) is accepted; with it, state 0 is
			// accepted too.
			if (!(state == 5 || (vPartial && state == 0)))
			{
				throw new PgpException(101, Len.DS(101));
			}
			if (vPartial)
			{
				vInput.Dn(vIndex);
			}
		}
		
		
		/// <summary>
		/// Builds the full armored text in voOutput. For type 6 it first writes the signed-message
		/// header with Hash and each signedText line through EscapeLine, then goes on as a type 5
		/// block. Then come the headers, the data bytes as they stand, a "=" line with the check
		/// computed over data, and the END line.
		/// </summary>
		public  void  WriteArmor(ByteBuffer voOutput)
		{
			ByteBuffer vCrc = new ByteBuffer();
			int vType = armorType;
			if (vType == 6)
			{
				WriteHeaders(vType, voOutput, true);
				int vPosition = 0;
				int vIndex = 0;
				do 
				{
					vIndex = vPosition;
					vPosition = signedText.b("\n", vIndex);
					vPosition = (vPosition < 0)?signedText.e():vPosition;
					ByteBuffer vText = new ByteBuffer();
					vText.A(signedText.Dp(vIndex), vPosition - vIndex);
					EscapeLine(vText);
					voOutput.k(vText.s());
					// Stepping past the newline starts the next line after it; one past the end
					// stops the loop.
					vPosition++;
				}
				while (vPosition <= signedText.e());
				vType = 5;
			}
			WriteHeaders(vType, voOutput, false);
			voOutput.SV(data.O(), data.e());
			// The "=" line must start on a line of its own, so a line ending is added unless the
			// last character is already '\n'.
			if (!(voOutput.Ds(voOutput.e() - 1) == '\n'))
			{
				voOutput.k(LineEnding.T);
			}
			voOutput.k("=");
			ComputeCrc(data, vCrc);
			voOutput.k(vCrc.s());
			voOutput.k(LineEnding.T);
			voOutput.k("-----END ");
			voOutput.k(GetArmorTitle(vType));
			voOutput.k("-----");
			voOutput.k(LineEnding.T);
		}
		
		
		/// <summary>
		/// Linear search by exact, case-sensitive name that returns the first matching index. It
		/// returns -1 when nothing matches or when the Len.Dl test on vHeader passes.
		/// </summary>
		public  int  FindHeader(System.String vHeader)
		{
			int vReturn = - 1;
			if (!Len.Dl(vHeader))
			{
				for (int vIndex = 0; vIndex < HeaderCount(); vIndex++)
				{
					if (vHeader.Equals(GetHeaderName(vIndex)))
					{
						vReturn = vIndex;
						break;
					}
				}
			}
			return vReturn;
		}
		
		public  void  SetProgressListener(IProgressListener finput)
		{
			progressListener = finput;
		}
		
		
		/// <summary>
		/// Reads one byte to choose the mode. If nothing was read, or the byte fails the Len.Df
		/// test, the type becomes 99 and any byte read is kept in buffer so the first read returns
		/// it. Otherwise lines are parsed until state reaches 2 or 3, which leaves the first text
		/// or data line for FillBuffer.
		/// </summary>
		public  void  StartReading(IDataStream finput, bool vArmordatarequired)
		{
			Reset();
			input = finput;
			crc = CrcInit;
			byte[] vData = new byte[]{0};
			try
			{
				int vLength = input.qT(vData, 0, vData.Length);
				// With vArmordatarequired false an empty stream throws 141; with it true, an empty
				// stream falls to type 99 below with nothing buffered.
				if (!vArmordatarequired && vLength < 1)
				{
					throw new PgpException(141, Len.DS(141));
				}
				ReportProgress(vLength);
				if (!(vLength >= 1 && Len.Df((byte)(vData[0] & 0xff))))
				{
					if (vLength >= 1)
						buffer[bufferLength++] = (byte) (vData[0] & 0xff);
					armorType = 99;
					return ;
				}
			}
			catch (System.IO.IOException vException)
			{
				throw new PgpException(115, "An I/O exception has occurred: " + PgpException.m(vException));
			}
			
			ByteBuffer vTestData = new ByteBuffer();
			ByteBuffer vText = new ByteBuffer();
			// The byte already read is given to vTestData first, because the first ReadLine call
			// continues that same line.
			vTestData.c(vData, vData.Length);
			do
			{
				int vType = 0; vType = ReadLine(vTestData);
				if (!(vType >= 0))
				{
					throw new PgpException(101, Len.DS(101));
				}
				ParseLine(vTestData, vText);
				vTestData.x();
				vText.x();
			}
			while (state != 2 && state != 3 && state != 4);
			return ;
		}
		public  int  ReadBytes(byte[] finputdata, int vInputlengthdata)
		{
			int vReturn = ReadBytesInternal(finputdata, vInputlengthdata, false);
			return vReturn;
		}
		
		/// <summary>
		/// Returns -1 only when not even one byte is available, and otherwise the count copied.
		/// That count can fall short of vInputlengthdata when FillBuffer yields nothing more. The
		/// flag is passed to FillBuffer, where true reads the clear-signed text section and false
		/// reads data.
		/// </summary>
		public  int  ReadBytesInternal(byte[] finputdata, int vInputlengthdata, bool vIscompressiondata)
		{
			int vImmediateReadResult = 0;
			// Taking the first byte through ReadSingleByte finds the end case before finputdata is
			// touched.
			vImmediateReadResult = ReadSingleByte(vIscompressiondata);
			if (vImmediateReadResult == - 1)
			{
				return vImmediateReadResult;
			}
			finputdata[0] = (byte) vImmediateReadResult;
			vImmediateReadResult = 1;
			vInputlengthdata--;
			while (vInputlengthdata > 0)
			{
				if (readPosition >= bufferLength)
				{
					FillBuffer(vIscompressiondata);
					if (bufferLength == 0)
					{
						return vImmediateReadResult;
					}
				}
				int vTransfer = 0;
				// vTransfer is the smaller of what is still asked and what is left in buffer.
				vTransfer = (vInputlengthdata < (bufferLength - readPosition))?vInputlengthdata:(bufferLength - readPosition);
				Len.G(buffer, readPosition, finputdata, vImmediateReadResult, vTransfer);
				vInputlengthdata -= vTransfer;
				readPosition += vTransfer;
				vImmediateReadResult += vTransfer;
			}
			return vImmediateReadResult;
		}
		
		public  int  ReadByte()
		{
			int vReturn = ReadSingleByte(false);
			return vReturn;
		}

        public int ReadSingleByte(bool vIscompresseddata)
		{
			int vReturn = - 1;
			if (readPosition >= bufferLength)
			{
				FillBuffer(vIscompresseddata);
				if (bufferLength == 0)
				{
					return vReturn;
				}
			}
			// Masking with 0xff makes a byte read as 0 to 255, which keeps -1 free to mean no more
			// data.
			vReturn = buffer[readPosition++] & 0xff;
			return vReturn;
		}
		
		
		/// <summary>
		/// Starts an encoding pass: clears the cursors, seeds crc and, unless the type is 99,
		/// writes the BEGIN line and headers at once. A type 6 stream starts in state 2, taking
		/// text through lineBuffer, and FlushBuffer(false) moves it to state 3.
		/// </summary>
		public  void  StartWriting(IDataStream foutput)
		{
			output = foutput;
			pending.x();
			readPosition = 0;
			bufferLength = 0;
			lineBufferPosition = 0;
			lineBufferLength = 0;
			crc = CrcInit;
			if (armorType == 99)
			{
				return ;
			}
			state = (armorType == 6)?2:3;
			ByteBuffer vText = new ByteBuffer();
			WriteHeaders(armorType, vText, armorType == 6);
			WriteOutput(vText.O(), 0, vText.e());
		}
		
		
		/// <summary>
		/// Ends an encoding pass. FlushBuffer(false) writes any clear-signed text and full data
		/// lines, the short tail in pending is written with a line ending, and then the "=" check
		/// line and the END line follow.
		/// </summary>
		public  void  FinishWriting(bool fflush)
		{
			if (armorType == 99)
			{
				return ;
			}
			FlushBuffer(false);
			if (pending.e() > 0)
			{
				pending.k(LineEnding.T);
				WriteOutput(pending.O(), 0, pending.e());
				pending.x();
			}
			ByteBuffer vText = new ByteBuffer();
			ByteBuffer vCheck = new ByteBuffer();
			vText.k("=");
			EncodeCrc(crc, vCheck);
			vText.k(vCheck.s());
			vText.k(LineEnding.T);
			vText.k("-----END ");
			// A type 6 stream closes with the type 5 title, matching the signature block that
			// FlushBuffer opened.
			vText.k(GetArmorTitle((armorType == 6)?5:armorType));
			vText.k("-----");
			vText.k(LineEnding.T);
			WriteOutput(vText.O(), 0, vText.e());
			state = 5;
		}
		
		public  void  Write(byte[] foutputdata, int voutputlengthdata)
		{
			WriteBytesInternal(foutputdata, voutputlengthdata, false);
		}
		
		/// <summary>
		/// Copies into lineBuffer when vCompressiondata is true or into buffer otherwise, in chunks
		/// no larger than the room left. A full buffer is flushed before more is copied; type 99
		/// writes straight to output.
		/// </summary>
		public  void  WriteBytesInternal(byte[] foutputdata, int voutputlengthdata, bool vCompressiondata)
		{
			if (armorType == 99)
			{
				WriteOutput(foutputdata, 0, voutputlengthdata);
				return ;
			}
			int vIndex = 0;
			while (voutputlengthdata > 0)
			{
				if (((vCompressiondata)?lineBufferLength:bufferLength) >= 1572864)
				{
					FlushBuffer(vCompressiondata);
				}
				int vTransfer = Len.ga(voutputlengthdata, 1572864 - ((vCompressiondata)?lineBufferLength:bufferLength));
				Len.G(foutputdata, vIndex, (vCompressiondata)?lineBuffer:buffer, (vCompressiondata)?lineBufferLength:bufferLength, vTransfer);
				if (vCompressiondata)
				{
					lineBufferLength += vTransfer;
				}
				else
				{
					bufferLength += vTransfer;
				}
				vIndex += vTransfer;
				voutputlengthdata -= vTransfer;
			}
		}
		
		public  void  WriteByte(int voutputchardata)
		{
			WriteSingleByte(voutputchardata, false);
		}
		
		public  void  WriteSingleByte(int voutputchardata, bool vIscompressiondata)
		{
			if (armorType == 99)
			{
				WriteOutputByte(voutputchardata); return ;
			}
			if (((vIscompressiondata)?lineBufferLength:bufferLength) >= 1572864)
			{
				FlushBuffer(vIscompressiondata);
			}
			if (vIscompressiondata)
			{
				lineBuffer[lineBufferLength++] = (byte) voutputchardata;
			}
			else
			{
				buffer[bufferLength++] = (byte) voutputchardata;
			}
		}
		/// <summary>
		/// Encodes only when buffer is full, which leaves partial lines for FinishWriting. It then
		/// calls output.oDg and wraps an IOException as PgpException 116.
		/// </summary>
		public  void  Flush()
		{
			if (bufferLength >= 1572864)
			{
				FlushBuffer(false);
			}
			try
			{
				output.oDg();
			}
			catch (System.IO.IOException vException)
			{
				ByteBuffer Message = new ByteBuffer();
				Message.p("An I/O exception has occurred: ");
				Message.k(PgpException.m(vException));
				throw new PgpException(vException, 116, Message.s());
			}
		}
		
		/// <summary>
		/// Restores the starting settings: type 0, state 0, line width 64, wrapping on, empty
		/// buffers and crc 0.
		/// </summary>
		private void  Reset()
		{
			headerNames.H();
			headerValues.H();
			data.x();
			hashes.x();
			signedText.x();
			armorType = 0;
			state = 0;
			lineWidth = 64;
			firstSignedLine = true;
			wrapLines = true;
			pending.x();
			readPosition = 0;
			bufferLength = 0;
			lineBufferPosition = 0;
			lineBufferLength = 0;
			crc = 0;
		}
		
		/// <summary>
		/// Refills buffer for reading. Type 99 reads raw bytes from input. Otherwise the leftover
		/// in pending goes first, then lines are parsed until buffer is full, the end line is
		/// reached, or the section differs from the one asked for. When reading data, the buffered
		/// text goes through the y() step and is folded into crc. Once the check line has been
		/// seen, its value is compared with crc.
		/// </summary>
		private void  FillBuffer(bool fClearsignedmessage)
		{
			readPosition = 0;
			bufferLength = 0;
			if (armorType == 99)
			{
				try
				{
					bufferLength = input.qT(buffer, 0, 101);
					if (bufferLength < 0)
					{
						bufferLength = 0;
					}
					ReportProgress(bufferLength);
					return ;
				}
				catch (System.IO.IOException vException)
				{
					throw new PgpException(115, "An I/O exception has occurred: " + PgpException.m(vException));
				}
			}
			if (input == null)
			{
				throw new PgpException(101, Len.DS(101));
			}
			ByteBuffer vNextChunk = new ByteBuffer();
			ByteBuffer vTestData = new ByteBuffer();
			ByteBuffer vTestCheck = new ByteBuffer();
			// At most one buffer's worth of pending is moved, and pending.Dn is given that count
			// so the rest waits for the next call.
			if (pending.e() >= 1572864)
			{
				Len.G(pending.O(), 0, buffer, bufferLength, 1572864);
				bufferLength += 1572864; pending.Dn(bufferLength);
			}
			else if (pending.e() > 0)
			{
				Len.G(pending.O(), 0, buffer, bufferLength, pending.e());
				bufferLength += pending.e(); pending.x();
			}
			while (state != 5 && bufferLength < 1572864)
			{
				// Stops at a section boundary, so reading data does not consume signed text and
				// the reverse.
				if ((state == 3 || state == 2) && state != ((fClearsignedmessage)?2:3))
				{
					break;
				}
				vNextChunk.x();
				vTestData.x();
				{
					int vType = 0; vType = ReadLine(vNextChunk);
					if (!(vType >= 0))
					{
						if (state != 5)
						{
							throw new PgpException(101, Len.DS(101));
						}
						break;
					}
				}
				ParseLine(vNextChunk, vTestData);
				if (state == 3 || state == 2)
				{
					// vBufferused starts as the room left. A longer line sends its part beyond
					// that room to pending, and only the room's worth is copied now.
					int vBufferused = 1572864 - bufferLength;
					if ((vTestData.e()) > vBufferused)
					{
						pending.c(vTestData.Dm(vBufferused), vTestData.e() - vBufferused);
					}
					else
					{
						vBufferused = vTestData.e();
					}
					Len.G(vTestData.O(), 0, buffer, bufferLength, vBufferused);
					bufferLength += vBufferused;
				}
				else if (state == 4)
				{
					vTestCheck.DY(vTestData);
				}
			}
			// Only data is folded into crc; clear-signed text is not.
			if (!fClearsignedmessage && bufferLength > 0)
			{
				ByteBuffer vTestData2 = new ByteBuffer();
				vTestData2.c(buffer, bufferLength);
				vTestData2.y();
				crc = UpdateCrc(vTestData2, crc);
				Len.G(vTestData2.O(), 0, buffer, 0, vTestData2.e());
				bufferLength = vTestData2.e();
			}
			if (vTestCheck.e() > 0)
			{
				ByteBuffer vCheck = new ByteBuffer();
				EncodeCrc(crc, vCheck);
				if (!vTestCheck.Dh(vCheck.s()))
				{
					throw new PgpException(103, Len.DS(103));
				}
			}
		}
		
		/// <summary>
		/// Builds one line in voNextchunk from lineBuffer, refilling lineBuffer from input whenever
		/// it runs out, so a line may span refills. It returns -1 only when input ends and
		/// voNextchunk.e() is not above 0; a last line without a newline is still returned.
		/// </summary>
		private int  ReadLine(ByteBuffer voNextchunk)
		{
			while (true)
			{
				for (; lineBufferPosition < lineBufferLength; lineBufferPosition++)
				{
					voNextchunk.e(lineBuffer[lineBufferPosition]);
					if (lineBuffer[lineBufferPosition] == '\n')
					{
						break;
					}
				}
				if (lineBufferPosition < lineBufferLength)
				{
					// Stepping past the newline makes the next call start on the following line.
					lineBufferPosition++;
					Len.Dj(voNextchunk);
					return voNextchunk.e();
				}
				lineBufferPosition = 0;
				lineBufferLength = 1572864;
				try
				{
					lineBufferLength = input.qT(lineBuffer, 0, lineBufferLength);
					// The count is reported before it is checked, so a zero or negative count can
					// reach the listener.
					ReportProgress(lineBufferLength);
				}
				catch (System.IO.IOException vException)
				{
					throw new PgpException(115, "An I/O exception has occurred: " + PgpException.m(vException));
				}
				if (lineBufferLength <= 0)
				{
					if (voNextchunk.e() > 0)
					{
						return voNextchunk.e();
					}
					return - 1;
				}
			}
		}
		
		/// <summary>
		/// Consumes one line per call and may advance state. kuData receives clear-signed text in
		/// state 2, data text in state 3, and the check text from the "=" line. Lines in state 2
		/// skip the kuText.t() step that every other state applies.
		/// </summary>
		private void  ParseLine(ByteBuffer kuText, ByteBuffer kuData)
		{
			if (state != 2)
			{
				kuText.t();
			}
			switch (state)
			{
				
				/// <summary>*
				/// 0.  Look for "-----BEGIN ".
				/// 
				/// </summary>
				case 0: 
					if (kuText.e() > 0)
					{
						if (!kuText.Di("-----BEGIN "))
						{
							throw new PgpException(101, Len.DS(101));
						}
						kuText.z(Len.DR("-----BEGIN "));
						armorType = 0;
						// The loop stops at the first title the line starts with, passing over 0
						// when the line has the "PART " title. Index 3 and 4 share that title, so
						// both land on 3 here and are split just below. If nothing matches,
						// armorType reaches 7 and the header is rejected.
						while (armorType < 7 && (!kuText.Di(GetArmorTitle(armorType)) ||
							(armorType == 0 && kuText.Di(GetArmorTitle(3)))))
						{
							armorType++;
						}
						if (armorType == 3 || armorType == 4)
						{
							armorType = (kuText.DL("/") > 0)?3:4;
						}
						if (armorType >= 7)
						{
							throw new PgpException(102, Len.DS(102));
						}
						state = 1;
					}
					break;
				
				/// <summary>*
				/// 1.  Look for ": " from headers till empty line.
				/// 
				/// </summary>
				case 1: 
					// An empty line ends the headers; a signed message goes on to its text and
					// anything else goes on to data.
					if (kuText.e() <= 0)
					{
						state = (armorType == 6)?2:3;
					}
					else
					{
						int vIndex = kuText.DL(": ");
						if (vIndex < 0)
						{
							throw new PgpException(101, Len.DS(101));
						}
						ByteBuffer vKeyword = new ByteBuffer();
						ByteBuffer vValue = new ByteBuffer();
						vKeyword.A(kuText.s(), vIndex);
						vValue.p(kuText.Dp(vIndex + 2));
						// Signed-message headers may only be Hash; several Hash lines are joined
						// into hashes with commas.
						if (armorType == 6)
						{
							if (!vKeyword.Dh("Hash"))
							{
								throw new PgpException(104, Len.DS(104));
							}
							if (hashes.e() > 0)
							{
								hashes.k(",");
							}
							hashes.k(vValue.s());
						}
						else
						{
							// A repeated name reuses its index, and dup is built from the stored
							// value followed by the new one.
							int able = FindHeader(vKeyword.s());
							if (able >= 0)
							{
								ByteBuffer dup = new ByteBuffer();
								dup.p(GetHeaderValue(able));
								dup.k(vValue.s());
								vValue.p(dup.s());
							}
							else
							{
								able = HeaderCount();
								SetHeaderCount(able + 1);
							}
							SetHeaderName(able, vKeyword.s());
							SetHeaderValue(able, vValue.s());
						}
					}
					break;
				
				/// <summary>*
				/// 2.  Clear-signed text of a signed message.
				/// 
				/// </summary>
				case 2: 
					if (armorType != 6)
					{
						throw new PgpException(101, Len.DS(101));
					}
					// Inside signed text, a BEGIN line must open the signature block. State 1 then
					// reads its headers and, for type 5, sends it on to data.
					if (kuText.Di("-----BEGIN "))
					{
						kuText.z(Len.DR("-----BEGIN "));
						if (!kuText.Di(GetArmorTitle(5)))
						{
							throw new PgpException(104, Len.DS(104));
						}
						armorType = 5;
						state = 1;
					}
					else
					{
						if (kuText.Di("- "))
						{
							kuText.z(Len.DR("- "));
						}
						// A line ending goes before every line but the first, so no line ending
						// follows the last line.
						if (firstSignedLine)
						{
							firstSignedLine = false;
						}
						else
						{
							kuData.k(LineEnding.T);
						}
						{
							kuData.H(kuText.O(), kuText.e());
						}
					}
					break;
				
				/// <summary>*
				/// 3.  Collect encoded data till the CRC check value.
				/// 
				/// </summary>
				case 3: 
					// The check line is "=" plus four characters, five in all; those four go to
					// kuData and state moves to 4.
					if (kuText.Di("=") && kuText.e() == 5)
					{
						kuData.H(kuText.Dm(1), 4);
						state = 4;
					}
					else
					{
						kuData.H(kuText.O(), kuText.e());
					}
					break;
				
				/// <summary>*
				/// 4.  Look for "-----END ".
				/// 
				/// </summary>
				case 4: 
					if (kuText.e() > 0)
					{
						if (!kuText.Di("-----END "))
						{
							throw new PgpException(101, Len.DS(101));
						}
						kuText.z(Len.DR("-----END "));
						if (!kuText.Di(GetArmorTitle(armorType)))
						{
							throw new PgpException(101, Len.DS(101));
						}
						state = 5;
						// firstSignedLine is false only after clear-signed text was read, so the
						// type returns to 6 once the signature block closes.
						if (!firstSignedLine)
						{
							armorType = 6;
						}
					}

					break;
				
			}
		}
		
		/// <summary>
		/// Writes the BEGIN line, then either the Hash header (vFlag) or every stored header, then
		/// the empty line that ends the headers.
		/// </summary>
		private void  WriteHeaders(int fType, ByteBuffer finput, bool vFlag)
		{
			finput.k("-----BEGIN ");
			finput.k(GetArmorTitle(fType));
			finput.k("-----");
			finput.k(LineEnding.T);
			if (vFlag)
			{
				if (hashes.e() > 0)
				{
					finput.k("Hash");
					finput.k(": ");
					finput.k(hashes.s());
					if (finput.Ds(finput.e() - 1) != '\n')
					{
						finput.k(LineEnding.T);
					}
				}
			}
			else
			{
				for (int vIndex = 0; vIndex < HeaderCount(); vIndex++)
				{
					ByteBuffer vKeyword = new ByteBuffer();
					ByteBuffer vValue = new ByteBuffer();
					vKeyword.p(GetHeaderName(vIndex));
					vValue.p(GetHeaderValue(vIndex));
					// With wrapLines on, a long header is split over several lines that each
					// repeat the name. Each line carries the value part that fits in lineWidth
					// after the name and the ": " separator.
					while (wrapLines && vValue.e() + vKeyword.e() + Len.DR(": ") > lineWidth)
					{
						finput.k(vKeyword.s());
						finput.k(": ");
						finput.d(vValue.s(), lineWidth - vKeyword.e() - Len.DR(": "));
						if (finput.Ds(finput.e() - 1) != '\n')
						{
							finput.k(LineEnding.T);
						}
						vValue.z(lineWidth - vKeyword.e() - Len.DR(": "));
					}
					finput.k(vKeyword.s());
					finput.k(": ");
					finput.k(vValue.s());
					if (finput.Ds(finput.e() - 1) != '\n')
					{
						finput.k(LineEnding.T);
					}
				}
			}
			finput.k(LineEnding.T);
		}
		
		private void  WriteOutput(byte[] fBuffer, int offset, int length)
		{
			try
			{
				output.qS(fBuffer, offset, length);
			}
			catch (System.IO.IOException vException)
			{
				ByteBuffer Message = new ByteBuffer();
				Message.p("An I/O exception has occurred: ");
				Message.k(PgpException.m(vException));
				throw new PgpException(vException, 116, Message.s());
			}
		}
		
		private void  WriteOutputByte(int chartowriteoutput)
		{
			try
			{
				output.hT(chartowriteoutput);
			}
			catch (System.IO.IOException vException)
			{
				ByteBuffer Message = new ByteBuffer();
				Message.p("An I/O exception has occurred: ");
				Message.k(PgpException.m(vException));
				throw new PgpException(vException, 116, Message.s());
			}
		}
		
		/// <summary>
		/// Writes buffered content in order: clear-signed text from lineBuffer escaped line by
		/// line, then, when it applies, the signature block header, then data. fValue true keeps a
		/// partial text line in pending and leaves state 2 as it is. False writes that line out
		/// and, in state 2, opens the block and moves to state 3.
		/// </summary>
		private void  FlushBuffer(bool fValue)
		{
			if (lineBufferLength > 0)
			{
				ByteBuffer vStrippedBuffer = new ByteBuffer();
				vStrippedBuffer.DY(pending);
				pending.x();
				for (int vIndex = 0; vIndex < lineBufferLength; vIndex++)
				{
					vStrippedBuffer.e(lineBuffer[vIndex]);
					if (lineBuffer[vIndex] == '\n')
					{
						EscapeLine(vStrippedBuffer);
						WriteOutput(vStrippedBuffer.O(), 0, vStrippedBuffer.e());
						vStrippedBuffer.x();
					}
				}
				lineBufferLength = 0;
				if (vStrippedBuffer.e() > 0)
				{
					if (fValue)
					{
						pending.DY(vStrippedBuffer);
					}
					else
					{
						EscapeLine(vStrippedBuffer);
						WriteOutput(vStrippedBuffer.O(), 0, vStrippedBuffer.e());
					}
				}
				else if (!fValue)
				{
					WriteOutput(LineEnding.l, 0, 2);
				}
			}
			if (!fValue && state == 2)
			{
				ByteBuffer vText = new ByteBuffer();
				WriteHeaders(5, vText, false);
				WriteOutput(vText.O(), 0, vText.e());
				state = 3;
			}
			if (bufferLength > 0)
			{
				// crc covers the bytes in buffer before the ByteUtil.y step.
				crc = UpdateCrc(buffer, bufferLength, crc);
				pending.W(ByteUtil.y(buffer, 0, bufferLength, false));
				bufferLength = 0;
				int vPosition = 0;
				int vLength = pending.e();
				byte[] vStrippedBuffer = pending.O();
				// If vLength starts at 150, two lines of 64 go out, vPosition ends at 128, and
				// pending.Dn(128) is called, leaving the tail for the next flush.
				while (vLength >= lineWidth)
				{
					WriteOutput(vStrippedBuffer, vPosition, lineWidth);
					WriteOutput(LineEnding.l, 0, 2);
					vPosition += lineWidth;
					vLength -= lineWidth;
				}
				pending.Dn(vPosition);
			}
		}
		
		/// <summary>
		/// Prepares one clear-signed line after Len.Dj. A line passing the "-" test gets the "- "
		/// marker that ParseLine state 2 looks for, and a line ending always follows.
		/// </summary>
		private void  EscapeLine(ByteBuffer voLongLine)
		{
			Len.Dj(voLongLine);
			if (voLongLine.Di("-"))
			{
				ByteBuffer vLongLine = new ByteBuffer();
				vLongLine.p("- ");
				vLongLine.k(voLongLine.s());
				voLongLine.p(vLongLine.s());
			}
			voLongLine.k(LineEnding.T);
		}
		
		/// <summary>
		/// Passes each read count to the listener when one is set.
		/// </summary>
		private void  ReportProgress(long motion)
		{
			if (progressListener != null)
			{
				progressListener.oql(motion);
			}
		}
		
		/// <summary>
		/// Types 3 and 4 share the "PART " title, and ParseLine tells them apart by its "/" test.
		/// </summary>
		private static System.String  GetArmorTitle(int vType)
		{
			System.String vReturn = "";
			switch (vType)
			{
				
				case 0: 
					vReturn = "PGP MESSAGE";
					break;
				
				case 1: 
					vReturn = "PGP PUBLIC KEY BLOCK";
					break;
				
				case 2: 
					vReturn = "PGP PRIVATE KEY BLOCK";
					break;
				
				case 3: 
				case 4: 
					vReturn = "PGP MESSAGE, PART ";
					break;
				
				case 5: 
					vReturn = "PGP SIGNATURE";
					break;
				
				case 6: 
					vReturn = "PGP SIGNED MESSAGE";
					break;
				
			}
			return vReturn;
		}
		
		private static int  UpdateCrc(ByteBuffer vInput, int preset)
		{
			int vReturn = UpdateCrc(vInput.O(), vInput.e(), preset);
			return vReturn;
		}
		
		/// <summary>
		/// Byte-at-a-time table update: the running value's bits 16 to 23 combined with the input
		/// byte pick a Len.kzb entry, which is xored into the value shifted left by 8. Bits above
		/// the low 24 never reach the index because of the &amp; 0xff. This lets callers chain
		/// calls, passing the returned value back as preset.
		/// </summary>
		private static int  UpdateCrc(byte[] vInput, int vLength, int preset)
		{
			int vReturn = preset;
			if (!(vLength > 0))
			{
				return vReturn;
			}
			for (int vIndex = 0;vIndex < vLength;)
			{
				vReturn = (vReturn << 8) ^ Len.kzb[((vReturn >> 16) ^ vInput[vIndex++]) & 0xff];
			}
			return vReturn;
		}
		
		private static void  EncodeCrc(int kKey, ByteBuffer finput)
		{
			// Only the low 24 bits, three bytes, are kept; Len.m gets them and finput is given
			// those three.
			kKey = kKey & 0x00ffffff;
			ByteBuffer vInput = new ByteBuffer();
			Len.m(vInput, kKey, 3);
			finput.x();
			finput.SV(vInput.O(), 3);
		}
		
		private static void  ComputeCrc(ByteBuffer vInput, ByteBuffer vCheck)
		{
			// Computes the check over a whole buffer in one call, starting from CrcInit as the
			// streaming path does.
			EncodeCrc(UpdateCrc(vInput, CrcInit), vCheck);
		}
	}
}
