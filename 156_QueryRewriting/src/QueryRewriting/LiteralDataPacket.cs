/*
 * Models a tag 11 packet that carries a format value, a file name, a modification time and raw
 * content. Getters call Parse first so they reflect the parsed body, and setters call StartWriting
 * only when a value actually changes. WriteBody and ParseBody use the same field order: format,
 * name length and name, timestamp, then content. FillBuffer and FlushBuffer move data between the
 * shared buffer and the inner stream when streaming.
 */
namespace QueryRewriting
{
	// Literal Data Packet
	internal sealed class LiteralDataPacket : BufferedPacketStream
	{
		private int format;
		private TextBuilder2 fileName = new TextBuilder2();
		private long modificationDate;
		private TextBuilder2 content = new TextBuilder2();
		
		public LiteralDataPacket()
		{
			this.SetTag(11);
			// The format starts at 98 and the date at the current Unix time until they are set or
			// parsed.
			this.format = 98;
			this.modificationDate = PgpHelpers.GetNowUnixTime();
		}
		
		public int GetFormat()
		{
			((Packet)this).Parse();
			int format = this.format;
			return format;
		}
		
		public void SetFormat(int format)
		{
			if (this.format != format)
			{
				this.format = format;
				this.StartWriting();
			}
		}
		
		public string IsSubpacket()
		{
			((Packet)this).Parse();
			string filename = this.fileName.b();
			return filename;
		}

		public void SetFileName(string value)
		{
			// An empty value always triggers a rewrite; a non-empty one triggers it only when it
			// differs from the current name.
			if (PgpHelpers.IsNullOrEmpty(value) || !this.fileName.yR(value))
			{
				this.fileName.V(value);
				this.StartWriting();
			}
		}
		
		public long GetModificationDate()
		{
			((Packet)this).Parse();
			long dateTime = this.modificationDate;
			return dateTime;
		}
		
		public byte[] StartReading()
		{
			((Packet)this).Parse();
			byte[] data = this.content.Y();
			return data;
		}
		
		public int GetDataLength()
		{
			((Packet)this).Parse();
			int start = this.content.S();
			return start;
		}

		public void WriteChunked(byte[] data, int len)
		{
			this.content.t(data, len);
			this.StartWriting();
		}

		public override int GetPacketLength()
		{
			int headerLen = 2;
			return headerLen;
		}
		
		public int GetPacketLength(byte[] data)
		{
			// Adds 4 to the second byte, so data[1] = 10 gives 14.
			int len = (data[1] & 0xff) + 4;
			return len;
		}
		
		protected internal override void WriteBody(TextBuilder2 byteData)
		{
			Packet.WriteUInt(byteData, this.format, 1);
			if (this.fileName.S() <= 0)
			{
				Packet.WriteUInt(byteData, 0, 1);
			}
			else
			{
				// The length byte counts the bytes returned by StringHelper2.aY, not the string's
				// characters.
				Packet.WriteUInt(byteData, StringHelper2.aY(this.fileName.b()).Length, 1);
				Packet.WriteString(byteData, this.fileName.b());
			}
			Packet.WriteTimestamp(byteData, this.modificationDate);
			byteData.R(this.content.Y(), this.content.S());
		}
		
		protected internal override void ParseBody()
		{
			this.format = base.ReadUInt(1);
			this.fileName.c();
			this.CopyBytes(this.fileName, base.ReadUInt(1));
			this.modificationDate = ReadTimestamp();
			this.content.c();
			// Content is the last field and is read with length -1.
			this.ReadFixedBytes(this.content, -1);
		}

		protected internal override void FillBuffer()
		{
			this.readOffset = 0;
			this.bufferCount = 0;
			int readLen = 0;
			// Reads up to 0x20000 bytes into buffer from offset 0. If the read returns zero or
			// less, bufferCount stays 0.
			readLen = ReadInner(buffer, 0x00020000); // 128k
			if (readLen > 0)
			{
				this.bufferCount = readLen;
			}
		}
		
		protected internal override void FlushBuffer()
		{
			base.WriteChunked(buffer, bufferCount);
			bufferCount = 0;
		}

		public override string ToString()
		{
			base.ToString();
			descriptionBuffer.R("\r\n\tFormat: ");
			descriptionBuffer.R(PgpHelpers.GetLiteralFormatName(this.GetFormat()));
			descriptionBuffer.R("\r\n\tFilename: ");
			descriptionBuffer.R(this.IsSubpacket());
			descriptionBuffer.R("\r\n\tModification Date: ");
			PgpHelpers.AppendFormattedDate(this.GetModificationDate(), "dd-MMM-yyyy HH:mm:ss", descriptionBuffer);
			descriptionBuffer.R("\r\n\tData: ");
			// Streamed data prints only a placeholder, plus the IsCritical value as its length
			// when base.StartReading() is true. Otherwise formats 116 and 117 print through
			// AppendSlice and all others as encoded bytes.
			if (base.StartReading() || ResetState())
			{
				descriptionBuffer.R("[Dynamic Data]");
				if (base.StartReading())
				{
					descriptionBuffer.R(", len = ");
					descriptionBuffer.O(this.IsCritical());
				}
			}
			else
			{
				if (this.GetFormat() == 116 || this.GetFormat() == 117)
				{
					PgpHelpers.AppendSlice(descriptionBuffer, this.StartReading(), 0, this.GetDataLength());
				}
				else
				{
					PgpHelpers.AppendEncodedBytes(this.StartReading(), this.GetDataLength(), descriptionBuffer);
				}
			}
			string result = descriptionBuffer.b();
			return result;
		}
	}
}
