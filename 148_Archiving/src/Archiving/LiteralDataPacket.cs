/*
 * Packet with code 11 holding a format value, file name, modification time and data bytes,
 * defaulting to format 0x62 and the current Unix time. WriteBody emits the fields in that order
 * and ReadBody reads them back in the same order; setters call G only when a value changes, and
 * getters call c first.
 */
using Microsoft.Win32;

namespace Archiving
{
	internal sealed class LiteralDataPacket : BufferedPacket
	{
		private int format;
		private long modificationTime;
		private TextBuffer fileName;
		private TextBuffer data;
		public LiteralDataPacket()
		{
			dQJ(11);
			format = 0x62;
			modificationTime = PgpHelpers.GetCurrentUnixTime();
			fileName = new TextBuffer();
			data = new TextBuffer();
		}
		public int GetFormat()
		{
			c();
			int value = format;
			return value;
		}
		public void SetFormat(int value)
		{
			if (format != value)
			{
				format = value;
				G();
			}
		}
		public string GetFileName()
		{
			string value;

			c();
			value = fileName.y();
			return value;
		}
		public void SetFileName(string value)
		{
			// Only a non-empty, equal name is skipped; null or empty always rewrites the name and
			// calls G.
			if (!PgpHelpers.IsNullOrEmpty(value) && fileName.dTW(value))
				return;
			fileName.dRo(value);
			G();
		}
		public long GetModificationTime()
		{
			c();
			long value = modificationTime;
			return value;
		}
		public byte[] GetData()
		{
			c();
			byte[] value = data.P();
			return value;
		}
		public int GetDataLength()
		{
			c();
			int value = data.j();
			return value;
		}
		public void AppendData(byte[] buffer, int length)
		{
			data.H(buffer, length);
			G();
		}
		public override int GetHeaderSize()
		{
			int size = 2;
			return size;
		}
		public int GetPacketLength(byte[] header)
		{
			// The second header byte plus 4; masking keeps that byte within 0 to 255, so 0x10
			// gives 20 and the range is 4 to 259.
			int length = (header[1] & 0xff) + 4;
			return length;
		}
		protected internal override void WriteBody(TextBuffer target)
		{
			Packet.j(target, format, 1);
			if (fileName.j() <= 0)
				Packet.j(target, 0, 1);
			else
			{
				// The length byte counts the bytes ByteConverter.sg yields for the name, which can
				// differ from its character count.
				Packet.j(target, ByteConverter.sg(fileName.y()).Length, 1);
				Packet.O(target, fileName.y());
			}
			Packet.H(target, modificationTime);
			target.w(data.P(), data.j());
		}
		protected internal override void ReadBody()
		{
			format = dQY(1);
			fileName.D();
			t(fileName, dQY(1));
			modificationTime = TA();
			data.D();
			K(data, -1);
		}
		protected internal override void FillBuffer()
		{
			jkx = 0;
			p = 0;

			int count = 0;
			// Reads at most 0x20000 (131072) bytes into jkw; p stays 0 unless the count is
			// positive.
			count = D(jkw, 0x20000);
			if (count > 0)
				p = count;
		}
		protected internal override void FlushBuffer()
		{
			U(jkw, p);
			p = 0;
		}
		public override string ToString()
		{
			base.ToString();
			((Packet)this).p.dRu("\r\n\tFormat: ");
			((Packet)this).p.dRu(PgpHelpers.GetLiteralFormatName(GetFormat()));
			((Packet)this).p.dRu("\r\n\tFilename: ");
			((Packet)this).p.dRu(GetFileName());
			((Packet)this).p.dRu("\r\n\tModification Date: ");
			PgpHelpers.AppendFormattedDate(GetModificationTime(), "dd-MMM-yyyy HH:mm:ss", ((Packet)this).p);
			((Packet)this).p.dRu("\r\n\tData: ");
			// Data flagged by e() or b() is not printed, only a placeholder plus A() when e()
			// holds; otherwise formats 0x74 and 0x75 print as text and any other, such as the
			// default, as encoded bytes.
			if (e() || this.b())
			{
				((Packet)this).p.dRu("[Dynamic Data]");
				if (e())
				{
					((Packet)this).p.dRu(", len = ");
					((Packet)this).p.dRJ(A());
				}
			}
			else if (GetFormat() == 0x74 || GetFormat() == 0x75)
				PgpHelpers.AppendBytesAsText(((Packet)this).p, GetData(), 0, GetDataLength());
			else
				PgpHelpers.AppendEncodedBytes(GetData(), GetDataLength(), ((Packet)this).p);
			string result = ((Packet)this).p.y();
			return result;
		}
	}
}
