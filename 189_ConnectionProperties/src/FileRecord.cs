using System;

namespace ConnectionProperties
{

	/*
	* The implementation of the end-of-file and notification records.
	*/
	internal sealed class FileRecord
	{


		/// <summary>
		/// The virtual file name, either derived from the file name or the header.
		/// </summary>
		private string virtualFileName = null;

		/// <summary>
		/// The virtual file date.
		/// </summary>
		private string fileDate = null;

		/// <summary>
		/// The virtual file time.
		/// </summary>
		private string fileTime = null;

		/// <summary>
		/// The user data.
		/// </summary>
		private string userData = null;

		/// <summary>
		/// The destination to which the record is sent.
		/// </summary>
		private string destination = null;

		/// <summary>
		/// The originator of the record.
		/// </summary>
		private string originator = null;

		/// <summary>
		/// The digest result from the header.
		/// </summary>
		private byte[] digest = null;

		/// <summary>
		/// The signed digest.
		/// </summary>
		private byte[] signature = null;

		/// <summary>
		/// The creator of the record.
		/// </summary>
		private string creator = null;

		/// <summary>
		/// The reason text.
		/// </summary>
		private string reasonText = null;

		/// <summary>
		/// The reason code.
		/// </summary>
		private int reasonCode = 0;

		private bool includeCreator = false;

		/// <summary>
		/// Instances a file record.
		/// </summary>
		public FileRecord()
		{
			Reset();
		}

		/// <summary>
		/// Resets the data in the record.
		/// </summary>
		private void Reset()
		{
			this.virtualFileName = "";
			fileDate = "";
			fileTime = "";
			userData = "";
			destination = "";
			originator = "";
			digest = new byte[0];
			signature = new byte[0];
			creator = "";
			reasonText = "";
			reasonCode = 0;
			this.includeCreator = true;
		}

		/*
		* Gets the virtual file name.
		*/
		public string GetVirtualFileName()
		{
			string a = this.virtualFileName;
			return a;
		}

		/*
		* Gets the virtual file date/time in the given format.
		*/
		public string FormatTimestamp(string a)
		{
			string b = FileHeaderRecord.ParseTimestamp(fileDate, fileTime, a);
			return b;
		}

		/*
		* Gets the destination id.
		*/
		public string GetDestination()
		{
			string a = destination;
			return a;
		}

		/*
		* Gets the originator.
		*/
		public string GetOriginator()
		{
			string a = originator;
			return a;
		}

		/*
		* Gets the unsigned cipher digest.
		*/
		public byte[] GetDataBytes()
		{
			byte[] a = digest;
			return a;
		}

		/*
		* Gets the unsigned cipher digest.
		*/
		public string GetDataText()
		{
			string a;

			if (digest.Length == 0)
			{
				a = "";
			}
			else
			{
				a = StringUtil.C(digest);
			}
			return a;
		}

		/*
		* Gets the signed cipher digest.
		*/
		public byte[] GetAuxBytes()
		{
			byte[] a = signature;
			return a;
		}

		/*
		* Gets the signed cipher digest.
		*/
		public string GetAuxText()
		{
			string a;

			if (signature.Length == 0)
			{
				a = "";
			}
			else
			{
				a = StringUtil.C(signature);
			}
			return a;
		}

		/*
		* Gets the creator.
		*/
		public string GetCreator()
		{
			string a = creator;
			return a;
		}

		/*
		* Gets the reason text.
		*/
		public string GetReasonText()
		{
			string a = reasonText;
			return a;
		}

		public int GetReasonCode()
		{
			int a = reasonCode;
			return a;
		}

		public bool GetIncludeCreator()
		{
			bool a = this.includeCreator;
			return a;
		}

		/*
		* Sets the reason text if it's not already set.
		*/
		public void SetReasonTextIfEmpty(string a)
		{
			if ((reasonText == null || reasonText.Length == 0))
			{
				reasonText = a;
			}
		}

		/*
		* Sets the reason text.
		*/
		public void SetReasonTextValue(string a)
		{
			reasonText = a;
		}

		/*
		* Sets the reason code if it's not already set.
		*/
		public void SetReasonCodeIfEmpty(int a)
		{
			if (reasonCode == 0)
			{
				reasonCode = a;
			}
		}

		/*
		* Sets the reason code.
		*/
		public void SetReasonCodeValue(int a)
		{
			reasonCode = a;
		}

		public void SetIncludeCreator(bool a)
		{
			this.includeCreator = a;
		}

		public byte[] BuildRecordBytes(int a)
		{
			var b = new PacketBuffer(false);
			var c = new byte[0];
			b.WriteFixedString(this.virtualFileName, 26, "Virtual File Name");

			if (a >= 2)
			{
				b.WriteFixedString(fileDate, 8, "Virtual File Date");
				b.WriteFixedString(fileTime, 10, "Virtual File Time");
			}
			else
			{
				b.WriteFixedString(fileDate, 6, "Virtual File Date");
				b.WriteFixedString(fileTime, 6, "Virtual File Time");
			}

			b.WriteFixedString(destination, 25, "Destination");
			b.WriteFixedString(originator, 25, "Originator");

			if (reasonCode != 0)
			{
				if (this.includeCreator)
				{
					b.WriteFixedString(GetCreator(), 25, "Creator");
				}
			}

			b.WriteAll(digest);
			c = b.ToTrimmedArray();
			return c;
		}

		/*
		* Reads the contents of an end-of-file record from a buffer.
		*/
		public void ReadFromBuffer(byte[] a, int b, int c)
		{
			Reset();
			this.virtualFileName = StringUtil.EV(a, b + 1, 26).Trim();

			if (c >= 2)
			{
				fileDate = StringUtil.EV(a, b + 30, 8);
				fileTime = StringUtil.EV(a, b + 38, 10);
			}
			else
			{
				fileDate = StringUtil.EV(a, b + 36, 6);
				fileTime = StringUtil.EV(a, b + 42, 6);
			}
			userData = StringUtil.EV(a, b + 48, 8).Trim();
			destination = StringUtil.EV(a, b + 56, 25).Trim();
			originator = StringUtil.EV(a, b + 81, 25).Trim();

			if (c == 3)
			{
				EnsureAvailable(a, b + 106, 2);
			}

			if (c == 3 && a[b + 107] != 0)
			{
				int d = PacketBuffer.CombineBytes(a[b + 106], a[b + 107]);
				EnsureAvailable(a, b + 108, d);
				digest = StringUtil.V(a, b + 108, d);
				int f = b + 108 + d;
				EnsureAvailable(a, f, 2);
				int g = PacketBuffer.CombineBytes(a[f], a[f + 1]);
				EnsureAvailable(a, f + 2, g);
				signature = StringUtil.V(a, f + 2, g);
			}
		}

		/*
		* Ensures the buffer holds the given number of bytes at an offset.
		*/
		private static void EnsureAvailable(byte[] a, int b, int c)
		{
			if (b < 0 || c < 0 || b > a.Length - c)
			{
				throw new EdiException(0, "Packet too short.");
			}
		}

		/*
		* Reads the contents of a notification record from a buffer.
		*/
		public void ReadWideFromBuffer(byte[] a, int b, int c)
		{
			Reset();
			this.virtualFileName = StringUtil.EV(a, b + 1, 26).Trim();
			fileDate = StringUtil.EV(a, b + 33, 8);
			fileTime = StringUtil.EV(a, b + 41, 10);
			destination = StringUtil.EV(a, b + 51, 25).Trim();
			originator = StringUtil.EV(a, b + 76, 25).Trim();
			this.creator = StringUtil.EV(a, b + 101, 25).Trim();
			this.reasonCode = int.Parse(StringUtil.EV(a, b + 126, 2));
			int d = int.Parse(StringUtil.EV(a, b + 128, 3));
			EnsureAvailable(a, b + 131, d);
			reasonText = StringUtil.EV(a, b + 131, d);

			if (c == 3)
			{
				EnsureAvailable(a, b + 131 + d, 2);
			}

			if (c == 3 && a[b + 131 + d + 1] != 0)
			{
				int f = b + 131 + d;
				int g = PacketBuffer.CombineBytes(a[f], a[f + 1]);
				EnsureAvailable(a, f + 2, g);
				digest = StringUtil.V(a, f + 2, g);
				f += 2 + g;
				EnsureAvailable(a, f, 2);
				int h = PacketBuffer.CombineBytes(a[f], a[f + 1]);
				EnsureAvailable(a, f + 2, h);
				signature = StringUtil.V(a, f + 2, h);
			}
		}

		/*
		* Copies the identifying fields of a file header into this record,
		* with originator and destination exchanged.
		*/
		public void CopyFromHeader(FileHeaderRecord a)
		{
			this.virtualFileName = a.GetVirtualFileName();
			fileDate = a.GetVirtualFileDate();
			fileTime = a.GetVirtualFileTime();
			userData = a.GetUserData();
			destination = a.GetOriginator();
			originator = a.GetDestination();
			digest = a.GetPayload();
		}

		/*
		* Copies the contents of this end response object to a packet.
		* Object is null if the data should not be packed.
		*/
		public void WriteEnvelopeRecord(PacketBuffer a, int b, CertificateEntry c, object d, bool f)
		{
			a.WriteString("E");
			a.WriteFixedString(this.virtualFileName, 26, "Virtual File Name");

			byte[] g, h;
			SmimeProcessor2 l;

			if (b >= 2)
			{
				a.WriteFixedString("", 3, "Reserved");
				a.WriteFixedString(fileDate, 8, "Virtual File Date");
				a.WriteFixedString(fileTime, 10, "Virtual File Time");
			}
			else
			{
				a.WriteFixedString("", 9, "Reserved");
				a.WriteFixedString(fileDate, 6, "Virtual File Date");
				a.WriteFixedString(fileTime, 6, "Virtual File Time");
			}

			a.WriteFixedString("", 8, "User Data");
			a.WriteFixedString(destination, 25, "Destination");
			a.WriteFixedString(originator, 25, "Originator");

			if (b == 3)
			{
				if (f)
				{
					g = digest;
					h = signature;
					a.WriteByteValue((g.Length >> 8) & 255);
					a.WriteByteValue(g.Length & 255);
					a.WriteAll(g);
					a.WriteByteValue((h.Length >> 8) & 255);
					a.WriteByteValue(h.Length & 255);
					a.WriteAll(h);
				}
				else if (c != null)
				{
					g = digest;
					l = new SmimeProcessor2(null, d);
					l.setAppendFlag(false);
					l.getCapability("IncludeHeaders=false");
					l.getCapability("IncludeInternalHeaders=false");
					l.p(c);
					l.setInputBytes(BuildRecordBytes(b));
					l.B(false);
					l.e();
					h = l.getOutputBytes();
					a.WriteByteValue((g.Length >> 8) & 255);
					a.WriteByteValue(g.Length & 255);
					a.WriteAll(g);
					a.WriteByteValue((h.Length >> 8) & 255);
					a.WriteByteValue(h.Length & 255);
					a.WriteAll(h);
					signature = h;
				}
				else
				{
					a.WriteAll(new byte[4]);
					digest = new byte[0];
					signature = new byte[0];
				}
			}
			else
			{
				digest = new byte[0];
				signature = new byte[0];
			}
		}
		/*
		* Copies the contents of this notification object to a packet.
		* Object is null if the data should not be packed.
		*/
		public void WriteNotifyRecord(PacketBuffer a, int b, CertificateEntry c, object d, bool f)
		{
			byte[] g, h, l;
			SmimeProcessor2 aa;

			if ((creator.Length == 0))
			{
				creator = originator;
			}

			if (reasonText == null)
			{
				reasonText = "";
			}

			g = StringUtil.kR(reasonText);
			a.WriteString("N");
			a.WriteFixedString(this.virtualFileName, 26, "Virtual File Name");

			if (b >= 2)
			{
				a.WriteFixedString("", 6, "Reserved");
				a.WriteFixedString(fileDate, 8, "Virtual File Date");
				a.WriteFixedString(fileTime, 10, "Virtual File Time");
			}
			else
			{
				a.WriteFixedString("", 9, "Reserved");
				a.WriteFixedString(fileDate, 6, "Virtual File Date");
				a.WriteFixedString(fileTime, 6, "Virtual File Time");
			}

			a.WriteFixedString(destination, 25, "Destination");
			a.WriteFixedString(originator, 25, "Originator");
			a.WriteFixedString(creator, 25, "Creator");
			a.WriteFixedNumber(reasonCode, 2, "Reason code");
			a.WriteFixedNumber(g.Length, 3, "Reason text length");
			a.WriteAll(g);

			if (b == 3)
			{
				if (f)
				{
					h = digest;
					l = signature;
					a.WriteByteValue((h.Length >> 8) & 255);
					a.WriteByteValue(h.Length & 255);
					a.WriteAll(h);
					a.WriteByteValue((l.Length >> 8) & 255);
					a.WriteByteValue(l.Length & 255);
					a.WriteAll(l);
				}
				else if (c != null)
				{
					h = digest;
					aa = new SmimeProcessor2(null, d);
					aa.setAppendFlag(false);
					aa.getCapability("IncludeHeaders=false");
					aa.getCapability("IncludeInternalHeaders=false");
					aa.p(c);
					aa.setInputBytes(BuildRecordBytes(b));
					aa.B(false);
					aa.e();
					l = aa.getOutputBytes();
					a.WriteByteValue((h.Length >> 8) & 255);
					a.WriteByteValue(h.Length & 255);
					a.WriteAll(h);
					a.WriteByteValue((l.Length >> 8) & 255);
					a.WriteByteValue(l.Length & 255);
					a.WriteAll(l);
					signature = l;
				}
				else
				{
					a.WriteAll(new byte[4]);
					digest = new byte[0];
					signature = new byte[0];
				}
			}
			else
			{
				digest = new byte[0];
				signature = new byte[0];
			}
		}
	}
}
