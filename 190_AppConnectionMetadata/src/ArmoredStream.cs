using System;
using System.IO;
using System.Text;
namespace App.ConnectionMetadata
{
/// <summary>
/// Class for reading and writing ASCII-armored PGP packages.
/// </summary>
internal sealed class ArmoredStream : ArmorBaseStream, IArmorReader, IArmorWriter
	{
		/// <summary>
		/// Construct a new armored stream.
		/// </summary>
		public ArmoredStream ()
			: base()
			{
			// Reset clears the headers. The Version header is added after it so the new stream
			// starts with that one header.
			this.Reset();
			string version = PgpUtilities.GetVersionString();
			bool empty = ByteArrayUtilities.IsEmpty(version);
			if (empty==false)
				{
				this.headerNames.Add("Version");
				this.headerValues.Add(version);
				}
			this.readPosition = 0;
			this.bufferCount = 0;
			this.linePosition = 0;
			this.lineCount = 0;
			this.crc = 0;
			this.input = null;
			this.output = null;
			this.listener = null;
			}

		/// <summary>
		/// Retrieve the number of active headers.
		/// </summary>
		/// <returns>The number of headers.</returns>
		public int HeaderCount()
			{
			int count = this.headerNames.GetCount();
			return count;
			}

		/// <summary>
		/// Define the number of headers that may be used.
		/// </summary>
		/// <param name="count">The number of headers in use.</param>
		/// <returns>None.</returns>
		public void SetHeaderCount(int count)
			{
			this.headerNames.SetCount(count);
			this.headerValues.SetCount(count);
			}

		/// <summary>
		/// Retrieve the name of a header.
		/// </summary>
		/// <param name="index">The desired header number, from 0 to n.</param>
		/// <returns>The header name string.</returns>
		public String GetHeaderName(int index)
			{
			string name = this.headerNames.GetItem(index);
			return name;
			}

		/// <summary>
		/// Define the name of a header.
		/// </summary>
		/// <param name="index">The header number to set, from 0 to n.</param>
		/// <param name="name">The header name.</param>
		/// <returns>None.</returns>
		public void SetHeaderName(int index, string name)
			{
			this.headerNames.SetItem(index,name);
			}

		/// <summary>
		/// Retrieve the contents of a header.
		/// </summary>
		/// <param name="index">The desired header number, from 0 to n.</param>
		/// <returns>The header contents string.</returns>
		public String GetHeaderValue(int index)
			{
			string value = this.headerValues.GetItem(index);
			return value;
			}

		/// <summary>
		/// Define the contents of a header.
		/// </summary>
		/// <param name="index">The header number to set, from 0 to n.</param>
		/// <param name="value">The header contents.</param>
		/// <returns>None.</returns>
		public void SetHeaderValue(int index, string value)
			{
			this.headerValues.SetItem(index,value);
			}

		/// <summary>
		/// Return the current armor type.
		/// </summary>
		/// <returns>The armor type code.</returns>
		public int ArmorType()
			{
			int type = this.armorType;
			return type;
			}

		/// <summary>
		/// Define the armor type.
		/// </summary>
		/// <param name="type">The desired armor type code.</param>
		/// <returns>None.</returns>
		public void SetArmorType(int type)
			{
			this.armorType = type;
			}

		/// <summary>
		/// Define whether long headers are wrapped to the line length.
		/// </summary>
		/// <param name="wrap">Whether headers are wrapped.</param>
		/// <returns>None.</returns>
		public void SetWrapHeaders(bool wrap)
			{
			this.wrapHeaders = wrap;
			}

		/// <summary>
		/// Return the signed clear text.
		/// </summary>
		/// <returns>A string containing the clear text.</returns>
		public String ClearText()
			{
			string text = this.clearText.GetString();
			return text;
			}

		/// <summary>
		/// Define the signed clear text.
		/// </summary>
		/// <param name="text">The clear text to sign.</param>
		/// <returns>None.</returns>
		public void SetClearText(string text)
			{
			this.clearText.SetString(text);
			}

		/// <summary>
		/// Return the package digest value.
		/// </summary>
		/// <returns>A string containing the digest(s).</returns>
		public String HashHeader()
			{
			string digest = this.hashHeader.GetString();
			return digest;
			}

		/// <summary>
		/// Define the package digest value.
		/// </summary>
		/// <param name="digest">One or more appropriate digest name tags.</param>
		/// <returns>None.</returns>
		public void SetHashHeader(string digest)
			{
			this.hashHeader.SetString(digest);
			}

		/// <summary>
		/// Return the package byte stream.
		/// </summary>
		/// <returns>A byte array containing the packet content.</returns>
		public byte[] Data()
			{
			byte[] bytes = this.data.GetBytes();
			return bytes;
			}

		/// <summary>
		/// Return the package length in bytes.
		/// </summary>
		/// <returns>An integer length value of the package.</returns>
		public int DataLength()
			{
			int length = this.data.GetLength();
			return length;
			}

		/// <summary>
		/// Add content to the package.
		/// </summary>
		/// <param name="content">The byte array containing the content.</param>
		/// <param name="length">The content array length to use.</param>
		/// <returns>None.</returns>
		public void AppendData(byte[] content, int length)
			{
			this.data.AppendBytes(content,length);
			}

		/// <summary>
		/// Always reports 0. Nothing here keeps a count of available bytes.
		/// </summary>
		public int AvailableCount()
			{
			int count = 0;
			return count;
			}

		/// <summary>
		/// Parse a complete armored text.
		/// </summary>
		/// <param name="text">The armored text.</param>
		/// <param name="partial">Whether text without armor is accepted and the parsed part is consumed.</param>
		/// <returns>None.</returns>
		public void ParseArmor(ByteBuffer text, bool partial)
			{
			bool flag=text.GetLength()>0;
			if (flag==false)
				throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
			this.Reset();
			ByteBuffer line=new ByteBuffer();
			ByteBuffer decoded=new ByteBuffer();
			int end=0;
			int start=0;
			string content=text.GetString();
			do	{
				// Each pass takes the text from just after the previous line break up to the next
				// one. The last line runs to the end of the text.
				start=end;
				end=content.IndexOf("\n", start, System.StringComparison.Ordinal);
				end=(end<0)?text.GetLength():end;
				line.SetString(ByteArrayUtilities.Substring(content, start, end));
				PgpUtilities.StripLineBreak(line);

				decoded.Clear();
				this.ProcessLine(line,decoded);
				switch(this.state)
					{
					case 2:
						this.clearText.Append(decoded.GetBytes(), decoded.GetLength());
						break;
					case 3:
						this.data.Append(decoded.GetBytes(), decoded.GetLength());
						break;
					case 4:
						ByteBuffer checksum=new ByteBuffer();
						// The Base64 body is decoded only after the checksum line arrives, so the
						// CRC is computed over binary data.
						this.data.DecodeBase64();
						ComputeChecksum(this.data,checksum);
						flag=(checksum.ContentEquals(decoded.GetString()));
						if (flag==false)
							throw new PgpException(103, PgpUtilities.GetErrorMessage(103));
						break;
					}
				end+=1;
				flag=((end<=text.GetLength())&&(this.state!=5));
				} while (flag==true);
			// With partial true, input that never reached BEGIN (state 0) is accepted. Input that
			// stopped partway through the armor is always an error.
			if ((this.state!=5)&&((partial==false)||(this.state!=0)))
				throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
			if (partial==true)
				{
				// Removes everything up to and including the END line, leaving any text after it
				// for the caller.
				text.Consume(end);
				}
			}

		/// <summary>
		/// Build an armored message package with the current type and content.
		/// </summary>
		/// <param name="message">A buffer to receive the armored package.</param>
		/// <returns>None.</returns>
		public void WriteArmor(ByteBuffer message)
			{
			ByteBuffer checksum=new ByteBuffer();
			int type=this.armorType;
			if (type==6)
				{
				this.WriteHeader(type,message,true);
				int end=0;
				int start=0;

				do	{
					start=end;
					end=this.clearText.IndexOf("\n", start);
					end=(end<0)?this.clearText.GetLength():end;
					ByteBuffer line=new ByteBuffer();
					line.SetString(this.clearText.Substring(start), end-start);
					this.EscapeLine(line);
					message.AppendString(line.GetString());
					end+=1;
					}
				while (end<=this.clearText.GetLength());

				// The clear text is followed by a signature block, which is written as type 5 with
				// the normal headers.
				type=5;
				}

			this.WriteHeader(type,message,false);
			message.AppendBase64(this.data.GetBytes(), this.data.GetLength());

			// The checksum must start on its own line. A line break is added only if the Base64
			// output does not already end with one.
			if (message.CharAt(message.GetLength()-1)!='\n')
				{
				message.AppendString(EmptyArrays.NewLine);
				}
			message.AppendString("=");
			ComputeChecksum(this.data, checksum);
			message.AppendString(checksum.GetString());
			message.AppendString(EmptyArrays.NewLine);
			message.AppendString("-----END ");
			message.AppendString(GetArmorTitle(type));
			message.AppendString("-----");
			message.AppendString(EmptyArrays.NewLine);
			return;
			}

		/// <summary>
		/// Find a header by its name.
		/// </summary>
		/// <param name="name">The header name.</param>
		/// <returns>The header number, or -1 if it is not present.</returns>
		public int FindHeader(string name)
			{
			int index, result;
			bool flag=(PgpUtilities.IsNullOrEmpty(name));
			if (flag==true)
				result=(-1);
			else
				{
				result=(-1);
				index=0;
				while (index<this.HeaderCount())
					{
					flag=(name.Equals(this.GetHeaderName(index)));
					if (flag==true)
						{
						result=index;
						break;
						}
					index++;
					}
				}
			return result;
			}

		/// <summary>
		/// Assign the listener that is told how many bytes were read.
		/// </summary>
		/// <param name="handle">The listener instance to use.</param>
		/// <returns>None.</returns>
		public void SetListener(IPgpOperationSink handle)
			{
			this.listener=handle;
			}

		/// <summary>
		/// Wrap the input stream to receive data.
		/// </summary>
		/// <param name="stream">A stream to read from.</param>
		/// <param name="allowEmpty">Whether an empty stream is accepted.</param>
		/// <returns>None.</returns>
		public void OpenReader(ByteStream stream, bool allowEmpty)
			{
			this.Reset();
			this.input=stream;
			this.crc=0x00B704CE;
			byte[] first=new byte[1];
			bool flag;
			try {
				int count=this.input.Read(first, 0, 1);
				// With allowEmpty false, an empty stream is an error. With allowEmpty true it
				// becomes pass-through input with no bytes.
				flag=(((allowEmpty==false)&&(count<1))==false);
				if (flag==false)
					throw new PgpException(141, PgpUtilities.GetErrorMessage(141));
				this.ReportRead(count);
				// The first byte decides whether the input is armored. If it is not, that byte is
				// kept in the buffer and the whole stream passes through unchanged as type 99.
				flag=((count>=1)&&(PgpUtilities.IsArmorMarker((byte)(first[0] & 0xff))==true));
				if (flag==false)
					{
					if (count>=1)
						this.buffer[this.bufferCount++]=(byte)(first[0] & 0xff);
					this.armorType=99;
					return;
					}
				}
			catch (System.IO.IOException e)
				{
				throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(e));
				}

			ByteBuffer line=new ByteBuffer();
			line.AppendBytes(first, 1);

			ByteBuffer decoded=new ByteBuffer();
			while (true)
				{
				int length=0;
				length=this.ReadLine(line);
				flag=(length>=0);
				if (flag==false)
					throw new PgpException(101, PgpUtilities.GetErrorMessage(101));

				this.ProcessLine(line, decoded);
				line.Clear();
				decoded.Clear();

				// The headers are consumed here so that the first read starts at clear text or
				// body data.
				flag=((this.state==2)||(this.state==3)||(this.state==4));
				if (flag==true)
					break;
				}
			}

		/// <summary>
		/// Read bytes from the armored input.
		/// </summary>
		/// <param name="target">The byte array to fill.</param>
		/// <param name="count">The number of bytes to read.</param>
		/// <returns>The number of bytes read.</returns>
		public int ReadBytes(byte[] target, int count)
			{
			int result = this.ReadInto(target,count,false);
			return result;
			}

		/// <summary>
		/// Read a subsection of a streaming buffer.
		/// </summary>
		/// <param name="target">The byte array to fill.</param>
		/// <param name="count">The count of bytes to retrieve.</param>
		/// <param name="textMode">Whether the signed clear text is read.</param>
		/// <returns>The actual number of bytes read.</returns>
		public int ReadInto(byte[] target, int count, bool textMode)
			{
			int result=this.ReadBufferedByte(textMode);
			if (result!=(-1))
				{
				target[0]=(byte)result;
				result=1;
				count-=1;

				int chunk=0;
				while (count>0)
					{
					bool flag=(this.readPosition>=this.bufferCount);
					if (flag==true)
						{
						this.FillBuffer(textMode);
						flag=(this.bufferCount==0);
						if (flag==true)
							break;
						}

					chunk=((count<(this.bufferCount-this.readPosition))?count:(this.bufferCount-this.readPosition));
					PgpUtilities.CopyBytes(this.buffer,this.readPosition,target,result,chunk);
					count-=chunk;
					this.readPosition+=chunk;
					result+=chunk;
					}
				}

			return result;
			}

		public int ReadByte()
			{
			int result = this.ReadBufferedByte(false);
			return result;
			}

		/// <summary>
		/// Retrieve a byte from a streaming buffer, or refill the buffer with new stream content.
		/// </summary>
		/// <param name="textMode">Whether the signed clear text is read.</param>
		/// <returns>-1 at the end of the input, or the next byte in the local buffer.</returns>
		public int ReadBufferedByte(bool textMode)
			{
			int result=(-1);
			bool flag=(this.readPosition>=this.bufferCount);
			if (flag==true)
				{
				this.FillBuffer(textMode);
				flag=(this.bufferCount==0);
				if (flag==true)
					return result;
				}

			byte[] source=this.buffer;
			this.readPosition=(this.readPosition)+1;
			result=(int)(source[this.readPosition-1] & 0xff);
			return result;
			}

		/// <summary>
		/// Wrap the data being written to the output stream.
		/// </summary>
		/// <param name="stream">The stream to receive the output data.</param>
		/// <returns>None.</returns>
		public void StartWriting(ByteStream stream)
			{
			this.output=stream;
			this.pending.Clear();
			this.readPosition=0;
			this.bufferCount=0;
			this.linePosition=0;
			this.lineCount=0;
			this.crc=0x00B704CE;

			if (this.armorType==0x00000063)
				{
				return;
				}
			// A signed message starts in clear-text state and writes only its Hash header. All
			// other types go straight to the Base64 body.
			this.state=(this.armorType==0x00000006)?2:3;
			ByteBuffer header=new ByteBuffer();
			this.WriteHeader(this.armorType,header,(this.armorType==0x00000006)?true:false);
			this.WriteOutput(header.GetBytes(),0,header.GetLength());
			return;
			}

		/// <summary>
		/// Write the remaining data, the checksum and the armor trailer.
		/// </summary>
		/// <param name="closing">Not used.</param>
		/// <returns>None.</returns>
		public void FinishWriting(bool closing)
			{
			if (this.armorType==0x00000063)
				{
				return;
				}
			this.FlushBuffer(false);
			bool flag=(this.pending.GetLength()>0);
			if (flag==true)
				{
				// The last, shorter Base64 line is written with its line break before the
				// checksum.
				this.pending.AppendString(EmptyArrays.NewLine);
				this.WriteOutput(this.pending.GetBytes(),0,this.pending.GetLength());
				this.pending.Clear();
				}
			ByteBuffer trailer=new ByteBuffer();
			ByteBuffer checksum=new ByteBuffer();
			trailer.AppendString("=");
			EncodeCrc(this.crc, checksum);
			trailer.AppendString(checksum.GetString());
			trailer.AppendString(EmptyArrays.NewLine);
			trailer.AppendString("-----END ");
			// A signed message ends with the signature section, so its END line uses the signature
			// title.
			trailer.AppendString(GetArmorTitle((this.armorType==0x00000006)?5:this.armorType));
			trailer.AppendString("-----");
			trailer.AppendString(EmptyArrays.NewLine);
			this.WriteOutput(trailer.GetBytes(),0,trailer.GetLength());
			this.state=5;
			return;
			}

		/// <summary>
		/// Write a buffer to the output stream.
		/// </summary>
		/// <param name="content">The content buffer to write from.</param>
		/// <param name="length">The number of bytes to write.</param>
		/// <returns>None.</returns>
		public void WriteBytes(byte[] content, int length)
			{
			this.BufferWrite(content,length,false);
			}

		/// <summary>
		/// Write the number of bytes to a buffer.
		/// </summary>
		/// <param name="content">The buffer to write from.</param>
		/// <param name="length">The number of bytes to write.</param>
		/// <param name="textMode">Whether the bytes are signed clear text.</param>
		/// <returns>None.</returns>
		public void BufferWrite(byte[] content, int length, bool textMode)
			{
			if (this.armorType==0x00000063)
				{
				this.WriteOutput(content,0,length);
				return;
				}

			int offset=0;
			while (length>0)
				{
				// Input is copied into blocks of at most 0x180000 bytes. A full block is flushed
				// before more is added.
				bool flag=(((textMode==true)?this.lineCount:this.bufferCount)>=0x00180000);
				if (flag==true)
					{
					this.FlushBuffer(textMode);
					}
				int chunk=PgpUtilities.Min(length,0x00180000-((textMode==true)?this.lineCount:this.bufferCount));
				PgpUtilities.CopyBytes(content,offset,(textMode==true)?this.lineBuffer:this.buffer,(textMode==true)?this.lineCount:this.bufferCount,chunk);
				if (textMode==true)
					{
					this.lineCount+=chunk;
					}
				else
					this.bufferCount+=chunk;
				offset+=chunk;
				length-=chunk;
				}
			return;
			}

		/// <summary>
		/// Write 8 bits of an integer value to the output stream.
		/// </summary>
		/// <param name="value">Lowest 8 bits of the value to write to the output.</param>
		/// <returns>None.</returns>
		public void WriteByte(int value)
			{
			this.AppendByte(value,false);
			}

		/// <summary>
		/// Write a byte value to the output stream.
		/// </summary>
		/// <param name="value">Lowest 8 bits of the value to write to the output.</param>
		/// <param name="textMode">Whether the byte is signed clear text.</param>
		/// <returns>None.</returns>
		public void AppendByte(int value, bool textMode)
			{
			if (this.armorType==0x00000063)
				{
				this.WriteOutputByte(value);
				return;
				}

			bool flag=(((textMode==true)?this.lineCount:this.bufferCount)>=0x00180000);
			if (flag==true)
				{
				this.FlushBuffer(textMode);
				}
			if (textMode==false)
				{
				byte[] target=this.buffer;
				this.bufferCount=(this.bufferCount)+1;
				target[this.bufferCount-1]=(byte)value;
				}
			else
				{
				byte[] target=this.lineBuffer;
				this.lineCount=(this.lineCount)+1;
				target[this.lineCount-1]=(byte)value;
				}

			return;
			}

		/// <summary>
		/// Flush the output stream, writing out a full buffer first.
		/// </summary>
		/// <returns>None.</returns>
		public void Flush()
			{
			// Only a full data buffer is written out here. Partial lines wait for FinishWriting,
			// so the line length stays fixed.
			bool flag=(this.bufferCount>=0x00180000);
			if (flag==true)
				{
				this.FlushBuffer(false);
				}
			try {
				this.output.Flush();
				}
			catch (System.IO.IOException e)
				{
				ByteBuffer message=new ByteBuffer();
				message.SetString("An I/O exception has occurred: ");
				message.AppendString(PgpException.Describe(e));
				throw new PgpException(e, 116, message.GetString());
				}
			}

		/// <summary>
		/// Setup this worker with a fresh buffer and the default armor settings.
		/// </summary>
		/// <returns>None.</returns>
		private void Reset()
			{
			this.headerNames.Clear();
			this.headerValues.Clear();
			this.data.Clear();
			this.hashHeader.Clear();
			this.clearText.Clear();
			this.armorType=0;

			this.state=0;
			this.lineLength=64;
			this.clearTextStart=(true);
			this.wrapHeaders=(true);

			this.pending.Clear();
			this.readPosition=0;
			this.bufferCount=0;
			this.linePosition=0;
			this.lineCount=0;
			this.crc=0x00000000;

			return;
			}

		/// <summary>
		/// Fill the buffer with the next block of decoded input.
		/// </summary>
		/// <param name="textMode">Whether the signed clear text is read.</param>
		/// <returns>None.</returns>
		private void FillBuffer(bool textMode)
			{
			this.readPosition=0x00000000;
			this.bufferCount=0x00000000;

			// Type 99 marks input without armor. Raw bytes are passed through in reads of at most
			// 101 bytes.
			if (this.armorType==0x00000063)
				{
				try {
					this.bufferCount=this.input.Read(this.buffer, 0, 101);
					bool flag=(this.bufferCount>=0);
					if (flag==false)
						{
						this.bufferCount=0;
						}
					this.ReportRead(this.bufferCount);
					}
				catch (System.IO.IOException e)
					{
					throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(e));
					}
				return;
				}

			bool check=(this.input==null);
			if (check==true)
				throw new PgpException(101, PgpUtilities.GetErrorMessage(101));

			// Leftover decoded text from the previous fill is copied in first, up to one full
			// buffer. Any surplus beyond the buffer remains in pending.
			check=this.pending.GetLength()<0x00180000;
			if (check==false)
				{
				PgpUtilities.CopyBytes(this.pending.GetBytes(), 0, this.buffer, this.bufferCount, 0x00180000);
				this.bufferCount+=0x00180000;
				this.pending.Consume(this.bufferCount);
				}
			else check=this.pending.GetLength()>0x00000000;
			if (check==true)
				{
				PgpUtilities.CopyBytes(this.pending.GetBytes(), 0, this.buffer, this.bufferCount, this.pending.GetLength());
				this.bufferCount+=this.pending.GetLength();
				this.pending.Clear();
				}

			ByteBuffer line=new ByteBuffer();
			ByteBuffer decoded=new ByteBuffer();
			ByteBuffer checksum=new ByteBuffer();
			while ((this.state!=5)&&(this.bufferCount<0x00180000))
				{
				// Stops when the current section is not the one asked for. Clear text is read only
				// in text mode and Base64 only in binary mode; other states continue so that
				// headers are consumed.
				check=(((this.state!=3)&&(this.state!=2))||(this.state==((textMode==true)?2:3)))==false;
				if (check==true)
					break;
				line.Clear();
				decoded.Clear();
				int length=0;
				length=this.ReadLine(line);
				check=(length>=0);
				if (check==false)
					{
					check=(this.state==5);
					if (check==false)
						throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
					break;
					}
				this.ProcessLine(line,decoded);
				check=((this.state==3)||(this.state==2));
				if (check==true)
					{
					int room=0x00180000-this.bufferCount;
					check=(decoded.GetLength()>room);
					if (check==true)
						{
						// Decoded text that does not fit in the buffer is kept in pending for the
						// next fill, so no input line is lost.
						this.pending.AppendBytes(decoded.BytesFrom(room), decoded.GetLength()-room);
						}
					else room=decoded.GetLength();
					PgpUtilities.CopyBytes(decoded.GetBytes(), 0, this.buffer, this.bufferCount, room);
					this.bufferCount+=room;
					}
				else if (this.state==4)
					{
					checksum.AppendBuffer(decoded);
					}
				}
			// In binary mode the buffer holds Base64 text until this point. It is decoded in place
			// and the CRC is continued over the decoded bytes.
			check=(textMode==false)&&(this.bufferCount>0);
			if (check==true)
				{
				ByteBuffer content=new ByteBuffer();
				content.AppendBytes(this.buffer,this.bufferCount);
				content.DecodeBase64();
				this.crc=ComputeCrc(content,this.crc);
				PgpUtilities.CopyBytes(content.GetBytes(), 0, this.buffer, 0, content.GetLength());
				this.bufferCount=content.GetLength();
				}
			// A checksum line met during this fill is compared with the CRC of all data decoded so
			// far. A mismatch is reported as error 103.
			check=(checksum.GetLength()>0);
			if (check==true)
				{
				ByteBuffer expected=new ByteBuffer();
				EncodeCrc(this.crc,expected);
				check=(checksum.ContentEquals(expected.GetString())==false);
				if (check==true)
					throw new PgpException(103, PgpUtilities.GetErrorMessage(103));
				}

			return;
			}

		/// <summary>
		/// Read the next line of armored input.
		/// </summary>
		/// <param name="line">A buffer to store the current line.</param>
		/// <returns>The length of the line, or -1 at the end of the input.</returns>
		private int ReadLine(ByteBuffer line)
			{
			int result=(-1);
			while (true)
				{
				// Lines are cut from lineBuffer. Bytes already read stay between calls in
				// linePosition and lineCount.
				while (this.linePosition<this.lineCount)
					{
					line.AppendByte(this.lineBuffer[this.linePosition]);
					bool found=(this.lineBuffer[this.linePosition]=='\n');
					if (found==true)
						break;
					this.linePosition+=1;
					}

				bool flag=(this.linePosition<this.lineCount);
				if (flag==true)
					{
					this.linePosition+=1;
					PgpUtilities.StripLineBreak(line);
					result=(line.GetLength());
					break;
					}

				this.linePosition=0;
				this.lineCount=0x00180000;
				try {
					this.lineCount=this.input.Read(this.lineBuffer, 0, this.lineCount);
					this.ReportRead(this.lineCount);
					}
				catch (System.IO.IOException e)
					{
					throw new PgpException(115, "An I/O exception has occurred: " + PgpException.Describe(e));
					}

				// At end of input, a final line without a line break is still returned. Only an
				// empty remainder gives -1.
				flag=(this.lineCount<=0);
				if (flag==true)
					{
					flag=(line.GetLength()>0);
					if (flag==true)
						{
						result=(line.GetLength());
						}
					break;
					}
				}
			return result;
			}

		/// <summary>
		/// Apply a line of armored text to the parsing state.
		/// </summary>
		/// <param name="line">The line store.</param>
		/// <param name="decoded">The store for the line's content.</param>
		/// <returns>None.</returns>
		private void ProcessLine(ByteBuffer line, ByteBuffer decoded)
			{
			// States: 0 before BEGIN, 1 headers, 2 clear text, 3 Base64 body, 4 checksum seen, 5
			// END seen.
			if (this.state != 2)
				line.Trim();
			switch (this.state)
				{
				case 0:
					bool flag=(line.GetLength()>0);
					if (flag==true)
						{
						flag = (line.StartsWith("-----BEGIN "));
						if (flag == false)
							throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
						line.RemoveLeading(PgpUtilities.GetLength("-----BEGIN "));
						this.armorType=0;
						// Titles are tried in order from 0 to 6. Type 0 is a prefix of the part
						// title, so it is skipped when the line carries the part title.
						while (this.armorType<0x00000007)
							{
							flag = (line.StartsWith(GetArmorTitle(this.armorType)) &&
								!((this.armorType==0x00000000) && line.StartsWith(GetArmorTitle(0x00000003))));
							if (flag == true)
								{
								flag = ((this.armorType==0x00000003)||(this.armorType==0x00000004));
								if (flag == true)
									{
									// Both part types share the title "PGP MESSAGE, PART ". A "/"
									// after it selects type 3, otherwise type 4. The loop stops at
									// type 3 before type 4 is ever tested.
									this.armorType=(line.IndexOf("/")>0)?0x00000003:0x00000004;
									}
								break;
								}
							this.armorType+=1;
							}
						flag = (this.armorType < 0x00000007);
						if (flag == false)
							throw new PgpException(102, PgpUtilities.GetErrorMessage(102));
						this.state=1;
						}
					break;
				case 1:
					flag=(line.GetLength()>0);
					if (flag==false)
						{
						// A blank line ends the headers. A signed message then reads clear text
						// (state 2); every other type reads Base64 data (state 3).
						this.state=(this.armorType==0x00000006)?2:3;
						}
					else
						{
						int separator=line.IndexOf(": ");
						flag = (separator >= 0);
						if (flag == false)
							throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
						ByteBuffer name=new ByteBuffer();
						ByteBuffer value=new ByteBuffer();
						name.SetString(line.GetString(), separator);
						value.SetString(line.Substring(separator+2));
						flag=(this.armorType==0x00000006);
						if (flag==true)
							{
							// Inside a signed-message header only "Hash" is allowed. Repeated Hash
							// lines are joined with commas.
							flag = (name.ContentEquals("Hash"));
							if (flag == false)
								throw new PgpException(104, PgpUtilities.GetErrorMessage(104));
							flag=(this.hashHeader.GetLength()>0);
							if (flag==true)
								this.hashHeader.AppendString(",");
							this.hashHeader.AppendString(value.GetString());
							break;
							}

						int index=this.FindHeader(name.GetString());
						flag = (index >= 0);
						if (flag == true)
							{
							// Repeated headers with the same name are joined by plain
							// concatenation. This undoes the header wrapping that WriteHeader
							// produces.
							ByteBuffer combined=new ByteBuffer();
							combined.SetString(this.GetHeaderValue(index));
							combined.AppendString(value.GetString());
							value.SetString(combined.GetString());
							}
						else
							{
							index=this.HeaderCount();
							this.SetHeaderCount(index+1);
							}
						this.SetHeaderName(index,name.GetString());
						this.SetHeaderValue(index,value.GetString());
						}
					break;
				// In state 2 the line is not trimmed (see the check at the top), so leading and
				// trailing spaces in the clear text are kept.
				case 2:
					flag=(this.armorType==0x00000006);
					if (flag==false)
						throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
					flag=(line.StartsWith("-----BEGIN "));
					if (flag==true)
						{
						line.RemoveLeading(PgpUtilities.GetLength("-----BEGIN "));
						flag = (line.StartsWith(GetArmorTitle(0x00000005)));
						if (flag == false)
							throw new PgpException(104, PgpUtilities.GetErrorMessage(104));
						this.armorType=0x00000005;
						this.state=1;
						}
					else
						{
						// Removes the dash escape that EscapeLine adds to lines starting with "-".
						flag=(line.StartsWith("- "));
						if (flag==true)
							{
							line.RemoveLeading(PgpUtilities.GetLength("- "));
							}
						// A line break is put before each line except the first, so the clear text
						// never ends with a trailing line break.
						flag=(this.clearTextStart);
						if (flag==true)
							{
							this.clearTextStart=(false);
							}
						else
							decoded.AppendString(EmptyArrays.NewLine);
						decoded.Append(line.GetBytes(),line.GetLength());
						}
					break;
				case 3:
					// A checksum line is exactly "=" plus four Base64 characters, five in all. A
					// longer body line that starts with "=" is still treated as data.
					flag=(line.StartsWith("=")&&(line.GetLength()==0x00000005));
					if (flag==true)
						{
						// Only the four checksum characters are passed on. The caller compares
						// them with the encoded CRC of the decoded data.
						decoded.Append(line.BytesFrom(1), 4);
						this.state=4;
						}
					else
						decoded.Append(line.GetBytes(),line.GetLength());
					break;
				case 4:
					flag=(line.GetLength()>0);
					if (flag==true)
						{
						flag = (line.StartsWith("-----END "));
						if (flag == false)
							throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
						line.RemoveLeading(PgpUtilities.GetLength("-----END "));
						flag = (line.StartsWith(GetArmorTitle(this.armorType)));
						if (flag == false)
							throw new PgpException(101, PgpUtilities.GetErrorMessage(101));
						this.state=5;
						// The clear text was started only if a signed-message section came before
						// the signature. In that case the package is reported as a signed message
						// rather than as a plain signature.
						flag=(this.clearTextStart==false);
						if (flag==true)
							{
							this.armorType=0x00000006;
							}
						}
					break;
				}
			}

		/// <summary>
		/// Write the armor start line and its headers.
		/// </summary>
		/// <param name="type">The type of armored package.</param>
		/// <param name="output">The buffer to receive the header text.</param>
		/// <param name="signed">Whether the header of a signed message is written.</param>
		/// <returns>None.</returns>
		private void WriteHeader(int type, ByteBuffer output, bool signed)
			{
			output.AppendString("-----BEGIN ");
			output.AppendString(GetArmorTitle(type));
			output.AppendString("-----");
			output.AppendString(EmptyArrays.NewLine);
			bool flag=(signed);
			if (flag==true)
				{
				flag=(this.hashHeader.GetLength()>0);
				if (flag==true)
					{
					output.AppendString("Hash");
					output.AppendString(": ");
					output.AppendString(this.hashHeader.GetString());
					flag=(output.CharAt(output.GetLength()-1)=='\n');
					if (flag==false)
						{
						output.AppendString(EmptyArrays.NewLine);
						}
					}
				}
			else
				{
				int index=0;
				while (index<this.HeaderCount())
					{
					ByteBuffer name=new ByteBuffer();
					ByteBuffer value=new ByteBuffer();
					name.SetString(this.GetHeaderName(index));
					value.SetString(this.GetHeaderValue(index));
					// A header longer than lineLength, counting the name and ": ", is split into
					// several lines that repeat the name. For example, with 64 columns and the
					// name "Comment" (9 with ": "), each line carries 55 characters of the value.
					flag=((this.wrapHeaders)&&((value.GetLength()+name.GetLength())+PgpUtilities.GetLength(": "))>this.lineLength);
					while (flag==true)
						{
						output.AppendString(name.GetString());
						output.AppendString(": ");
						output.AppendString(value.GetString(), (this.lineLength-name.GetLength())-PgpUtilities.GetLength(": "));
						flag=(output.CharAt(output.GetLength()-1)=='\n');
						if (flag==false)
							{
							output.AppendString(EmptyArrays.NewLine);
							}
						value.RemoveLeading((this.lineLength-name.GetLength())-PgpUtilities.GetLength(": "));
						flag=((this.wrapHeaders)&&((value.GetLength()+name.GetLength())+PgpUtilities.GetLength(": "))>this.lineLength);
						}
					output.AppendString(name.GetString());
					output.AppendString(": ");
					output.AppendString(value.GetString());
					flag=(output.CharAt(output.GetLength()-1)=='\n');
					if (flag==false)
						{
						output.AppendString(EmptyArrays.NewLine);
						}
					index+=1;
					}
				}
			output.AppendString(EmptyArrays.NewLine);
			return;
			}

		/// <summary>
		/// Write bytes to the output stream.
		/// </summary>
		/// <param name="bytes">The bytes to write.</param>
		/// <param name="offset">The offset of the first byte.</param>
		/// <param name="count">The number of bytes to write.</param>
		/// <returns>None.</returns>
		private void WriteOutput(byte[] bytes, int offset, int count)
			{
			try {
				this.output.Write(bytes, offset, count);
				}
			catch (System.IO.IOException e)
				{
				ByteBuffer message=new ByteBuffer();
				message.SetString("An I/O exception has occurred: ");
				message.AppendString(PgpException.Describe(e));
				throw new PgpException(e, 116, message.GetString());
				}
			}

		/// <summary>
		/// Write a single byte to the output stream.
		/// </summary>
		/// <param name="value">The byte value to write.</param>
		/// <returns>None.</returns>
		private void WriteOutputByte(int value)
			{
			try {
				this.output.WriteByte(value);
				}
			catch (System.IO.IOException e)
				{
				ByteBuffer message=new ByteBuffer();
				message.SetString("An I/O exception has occurred: ");
				message.AppendString(PgpException.Describe(e));
				throw new PgpException(e, 116, message.GetString());
				}
			}

		/// <summary>
		/// Write the buffered clear text and encoded data to the output stream.
		/// </summary>
		/// <param name="textMode">Whether an incomplete clear text line is kept for later.</param>
		/// <returns>None.</returns>
		private void FlushBuffer(bool textMode)
			{
			bool flag=(this.lineCount>0);
			if (flag==true)
				{
				ByteBuffer line=new ByteBuffer();
				line.AppendBuffer(this.pending);
				this.pending.Clear();
				int index=0;
				while (index<this.lineCount)
					{
					line.AppendByte(this.lineBuffer[index]);
					flag=(this.lineBuffer[index]=='\n');
					if (flag==true)
						{
						this.EscapeLine(line);
						this.WriteOutput(line.GetBytes(),0,line.GetLength());
						line.Clear();
						}
					index+=1;
					}
				this.lineCount=0;
				flag=(line.GetLength()>0);
				if (flag==true)
					{
					// In text mode an unfinished line is kept in pending, so dash escaping always
					// sees whole lines.
					flag=(textMode==true);
					if (flag==true)
						{
						this.pending.AppendBuffer(line);
						}
					else
						{
						this.EscapeLine(line);
						this.WriteOutput(line.GetBytes(),0,line.GetLength());
						}
					}
				else
					{
					// If the clear text ended exactly at a line break, a final CRLF is still
					// written before the signature header in binary mode.
					flag=(textMode==false);
					if (flag==true)
						this.WriteOutput(EmptyArrays.CrLf,0,2);
					}
				}
			// The first flush in binary mode after clear text ends the clear text section. The
			// signature header is written once and the state moves to 3.
			flag=(textMode==true)||(this.state!=2);
			if (flag==false)
				{
				ByteBuffer header=new ByteBuffer();
				this.WriteHeader(0x00000005,header,false);
				this.WriteOutput(header.GetBytes(), 0, header.GetLength());
				this.state=3;
				}
			flag=(this.bufferCount>0);
			if (flag==true)
				{
				// The CRC is taken over raw bytes before Base64 encoding, in the same order as the
				// data is written.
				this.crc=UpdateCrc(this.buffer,this.bufferCount,this.crc);
				this.pending.Append(ByteArrayUtilities.EncodeBase64(this.buffer, 0, this.bufferCount, false));
				this.bufferCount=0;
				int offset=0;
				int remaining=this.pending.GetLength();
				byte[] encoded=this.pending.GetBytes();
				// Only full lines of lineLength characters (64 after Reset) are written. The
				// remainder stays in pending until more data or FinishWriting arrives.
				while (remaining>=this.lineLength)
					{
					this.WriteOutput(encoded, offset, this.lineLength);
					this.WriteOutput(EmptyArrays.CrLf, 0, 2);
					offset+=this.lineLength;
					remaining-=this.lineLength;
					}
				this.pending.Consume(offset);
				}
			return;
			}

		/// <summary>
		/// Dash-escape a clear text line and end it with a line break.
		/// </summary>
		/// <param name="line">A line of text to be escaped.</param>
		/// <returns>None.</returns>
		private void EscapeLine(ByteBuffer line)
			{
			// The existing line break is removed first, so each line ends with exactly one line
			// break.
			PgpUtilities.StripLineBreak(line);
			bool flag=(line.StartsWith("-"));
			if (flag==true)
				{
				ByteBuffer escaped=new ByteBuffer();
				escaped.SetString("- ");
				escaped.AppendString(line.GetString());
				line.SetString(escaped.GetString());
				}
			line.AppendString(EmptyArrays.NewLine);
			return;
			}

		/// <summary>
		/// Tell the listener how many bytes were read.
		/// </summary>
		/// <param name="count">The number of bytes read.</param>
		/// <returns>None.</returns>
		private void ReportRead(long count)
			{
			bool present = this.listener!=null;
			if (present==true)
				this.listener.OnBytesRead(count);
			return;
			}

		/// <summary>
		/// Look up the text version of the package type.
		/// </summary>
		/// <param name="type">The package type code.</param>
		/// <returns>A string sequence for the package type.</returns>
		private static String GetArmorTitle(int type)
			{
			string title;
			int code=type;
			switch (code)
				{
				case 0x00000000:
					title="PGP MESSAGE";
					break;
				case 0x00000001:
					title="PGP PUBLIC KEY BLOCK";
					break;
				case 0x00000002:
					title="PGP PRIVATE KEY BLOCK";
					break;
				case 0x00000003:
				case 0x00000004:
					title="PGP MESSAGE, PART ";
					break;
				case 0x00000005:
					title="PGP SIGNATURE";
					break;
				case 0x00000006:
					title="PGP SIGNED MESSAGE";
					break;
				default:
					title="";
					break;
				}
			return title;
			}

		/// <summary>
		/// Continue a CRC-24 value over the content of a buffer.
		/// </summary>
		/// <param name="content">A buffer containing the data.</param>
		/// <param name="crc">The CRC value so far.</param>
		/// <returns>The updated CRC value.</returns>
		private static int ComputeCrc(ByteBuffer content, int crc)
			{
			int result = UpdateCrc(content.GetBytes(),content.GetLength(),crc);
			return result;
			}

		/// <summary>
		/// Continue a CRC-24 value over a byte array.
		/// </summary>
		/// <param name="bytes">A byte array containing the data.</param>
		/// <param name="length">The number of bytes to use.</param>
		/// <param name="crc">The CRC value so far.</param>
		/// <returns>The updated CRC value.</returns>
		private static int UpdateCrc(byte[] bytes, int length, int crc)
			{
			int result=crc;
			int index=0;
			while (index<length)
				{
				// CRC-24 step: the top byte of the running value (bits 16-23) is XORed with the
				// next byte to index the table. Bits above 24 are left in place, so only the low
				// 24 bits are meaningful; EncodeCrc masks them off.
				result=((result<<8) ^ PgpUtilities.CrcTable[((((result>>16)^bytes[index++]) & 0xFF))]);
				}
			return result;
			}

		/// <summary>
		/// Encode the low 3 bytes of a CRC value as checksum text.
		/// </summary>
		/// <param name="value">The CRC value.</param>
		/// <param name="output">A buffer to hold the encoded checksum.</param>
		/// <returns>None.</returns>
		private static void EncodeCrc(int value, ByteBuffer output)
			{
			// Only three bytes are written. For example, a running value of 0x12ABCDEF is encoded
			// as 0xABCDEF, which is four Base64 characters.
			value&=0x00FFFFFF;
			ByteBuffer bytes=new ByteBuffer();
			PgpUtilities.WriteInteger(bytes, value, 3);
			output.Clear();
			output.AppendBase64(bytes.GetBytes(), 3);
			return;
			}

		/// <summary>
		/// Compute the encoded checksum of a package.
		/// </summary>
		/// <param name="content">The package content.</param>
		/// <param name="output">A buffer to hold the encoded checksum.</param>
		/// <returns>None.</returns>
		private static void ComputeChecksum(ByteBuffer content, ByteBuffer output)
			{
			// The checksum always starts from 0x00B704CE, the same seed that OpenReader and
			// StartWriting give the streaming CRC, so both paths encode the same three bytes for
			// the same data.
			EncodeCrc(ComputeCrc(content,0x00B704CE),output);
			return;
			}

		int lineLength;
		bool clearTextStart;
		bool wrapHeaders;

		int state;
		int armorType;

		HeaderList headerNames = new HeaderList();
		HeaderList headerValues = new HeaderList();
		ByteBuffer data = new ByteBuffer();
		ByteBuffer hashHeader = new ByteBuffer();
		ByteBuffer clearText = new ByteBuffer();

		ByteBuffer pending = new ByteBuffer();

		byte[] buffer = new byte[0x00180000];
		int readPosition;
		int bufferCount;
		ByteStream input;
		ByteStream output;
		int linePosition;
		int lineCount;
		byte[] lineBuffer = new byte[0x00180000];

		int crc;
		IPgpOperationSink listener;

		}
}
