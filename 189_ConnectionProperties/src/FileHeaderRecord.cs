using System;

namespace ConnectionProperties
{

	/// <summary>
	/// The implementation of the file header record.
	/// </summary>
	internal sealed class FileHeaderRecord
	{

		/// <summary>
		/// The virtual file name defined in this header record.
		/// </summary>
		private string virtualFileName = null;

		/// <summary>
		/// The date defined in this header record.
		/// </summary>
		private string virtualFileDate = null;

		/// <summary>
		/// The time defined in this header record.
		/// </summary>
		private string virtualFileTime = null;

		/// <summary>
		/// This is a cached value used to increase performance by
		/// preventing expensive conversions.
		/// </summary>
		private string cachedDateTime = null;

		/// <summary>
		/// The date time format of the cached value.
		/// </summary>
		private string dateTimeFormat = "MM/dd/yyyy HH:mm:ss";

		/// <summary>
		/// The user data text defined in this header record.
		/// </summary>
		private string userData = null;

		/// <summary>
		/// The originator string defined in this header record.
		/// </summary>
		private string originator = null;

		/// <summary>
		/// The destination string defined in this header record.
		/// </summary>
		private string destination = null;

		/// <summary>
		/// The format of the virtual file. Valid values are
		/// text ("T"), unconstrained ("U"), fixed ("F"), variable ("V").
		/// </summary>
		private string fileFormat = "U";

		/// <summary>
		/// The description of the virtual file.
		/// </summary>
		private string description = null;

		/// <summary>
		/// A binary data field.
		/// </summary>
		private byte[] payload = null;

		/// <summary>
		/// The signed EERP request flag.
		/// </summary>
		private string signedEerpRequest = null;

		private int maxRecordSize = 0;

		private int fileSize = 0;

		private int originalFileSize = 0;

		/// <summary>
		/// The restart position of the virtual file.
		/// </summary>
		private int restartPosition = 0;

		/// <summary>
		/// The security level of the virtual file.
		/// </summary>
		private int securityLevel = 0;


		private int cipherSuite = 0;


		private int compressionAlgorithm = 0;



		private int envelopingFormat = 0;


		private DigestHelper digest = null;

		/// <summary>
		/// Creates a new header record.
		/// </summary>
		public FileHeaderRecord()
		{
			Reset();
		}

		/// <summary>
		/// Resets the values of the header record packet to the
		/// default values.
		/// </summary>
		public void Reset()
		{
			virtualFileName = "";
			virtualFileDate = "";
			virtualFileTime = "";
			cachedDateTime = "";
			dateTimeFormat = "MM/dd/yyyy HH:mm:ss";
			userData = "";
			originator = "";
			destination = "";
			this.fileFormat = "U";
			payload = new byte[0];
			digest = null;
			signedEerpRequest = "";
			cipherSuite = 0;
		}

		/// <summary>
		/// Gets the virtual file name defined in this header record.
		/// </summary>
		public string GetVirtualFileName()
		{
			string a = virtualFileName;
			return a;
		}


		/*
		* Gets the virtual file date.
		*/
		public string GetVirtualFileDate()
		{
			string a = virtualFileDate;
			return a;
		}


		/*
		* Gets the virtual file time.
		*/
		public string GetVirtualFileTime()
		{
			string a = virtualFileTime;
			return a;
		}

		/*
		* Gets the user data text.
		*/
		public string GetUserData()
		{
			string a = userData;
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
		* Gets the destination.
		*/
		public string GetDestination()
		{
			string a = destination;
			return a;
		}

		/*
		* Gets the virtual file description.
		*/
		public string GetDescription()
		{
			string a = description;
			return a;
		}


		/*
		* Gets the signed EERP request flag.
		*/
		public string GetSignatureFlag()
		{
			string a = signedEerpRequest;
			return a;
		}


		/*
		* Gets the binary data of a binary exchange.
		*/
		public byte[] GetPayload()
		{
			byte[] a = payload;
			return a;
		}

		/*
		* Gets the binary data of a binary exchange as text.
		*/
		public string GetPayloadText()
		{
			string a;

			if (payload.Length == 0)
			{
				a = "";
			}
			else
			{
				a = StringUtil.C(payload);
			}


			return a;
		}

		/*
		* Gets the format.
		*/
		public int GetFileFormatCode()
		{
			int a;

			if (this.fileFormat.Equals("U"))
			{
				a = 0;
			}
			else if (this.fileFormat.Equals("T"))
			{
				a = 1;
			}
			else if (this.fileFormat.Equals("V"))
			{
				a = 3;
			}
			else if (this.fileFormat.Equals("F"))
			{
				a = 2;
			}
			else
			{
				a = 0;
			}

			return a;
		}

		/*
		* Gets the maximum record size.
		*/
		public int GetMaxRecordSize()
		{
			int a = maxRecordSize;
			return a;
		}


		/*
		* Gets the restart position.
		*/
		public int GetRestartPosition()
		{
			int a = restartPosition;
			return a;
		}

		/*
		* Gets the file's security level.
		*/
		public int GetSecurityLevel()
		{
			int a = this.securityLevel;
			return a;
		}

		/*
		* Gets the cipher suite value.
		*/
		public int GetCipherSuite()
		{
			int a = cipherSuite;
			return a;
		}

		/*
		* Gets the hash algorithm of the cipher suite.
		*/
		public string GetHashAlgorithmName()
		{
			string a;
			if (cipherSuite == 1 || cipherSuite == 2)
			{
				a = "sha1";
			}
			else if (cipherSuite == 3 || cipherSuite == 4)
			{
				a = "sha256";
			}
			else if (cipherSuite == 5 || cipherSuite == 6)
			{
				a = "sha512";
			}
			else
			{
				a = "";
			}
			return a;
		}

		/*
		* Gets the file compression algorithm.
		*/
		public int GetCompressionAlgorithm()
		{
			int a = compressionAlgorithm;
			return a;
		}



		/*
		* Sets the virtual file name.
		*/
		public void SetVirtualFileName(string a)
		{
			virtualFileName = a;
		}

		/*
		* Sets the originator.
		*/
		public void SetOriginator(string a)
		{
			originator = a;
		}

		/*
		* Sets the destination.
		*/
		public void SetDestination(string a)
		{
			destination = a;
		}

		/*
		* Sets the virtual file description.
		*/
		public void SetDescription(string a)
		{
			description = a;
		}

		/*
		* Sets the signed EERP request flag.
		*/
		public void SetSignatureFlag(string a)
		{
			signedEerpRequest = a;
		}
		/*
		* Sets the format.
		*/
		public void SetFileFormat(int a)
		{
			int c = a;
			switch (c)
			{
			case 0:
				this.fileFormat = "U";
				break;
			case 1:
				this.fileFormat = "T";
				break;
			case 2:
				this.fileFormat = "F";
				break;
			case 3:
				this.fileFormat = "V";
				break;
			default:
				break;
			}
		}

		/*
		* Sets the maximum record size.
		*/
		public void SetMaxRecordSize(int a)
		{
			maxRecordSize = a;
		}



		/*
		* Sets the file size.
		*/
		public void SetFileSize(int a)
		{
			fileSize = a;
		}




		/*
		* Sets the original file size.
		*/
		public void SetOriginalFileSize(int a)
		{
			originalFileSize = a;
		}




		/*
		* Sets the file restart position.
		*/
		public void SetRestartPosition(int a)
		{
			restartPosition = a;
		}



		/*
		* Sets the requested security level.
		*/
		public void SetSecurityLevel(int a)
		{
			this.securityLevel = a;
		}



		/*
		* Sets the cipher suite.
		*/
		public void SetCipherSuite(int a)
		{
			cipherSuite = a;
		}

		/*
		* Sets the file compression algorithm.
		*/
		public void SetCompressionAlgorithm(int a)
		{
			compressionAlgorithm = a;
		}




		/*
		* Sets the file enveloping format.
		*/
		public void SetEnvelopingFormat(int a)
		{
			envelopingFormat = a;
		}


		/*
		* Gets the virtual file date and time in the given format.
		*/
		public string GetFormattedDate(string a)
		{
			string c;

			if (!a.Equals(dateTimeFormat))
			{
				cachedDateTime = "";
				dateTimeFormat = a;
			}

			if ((cachedDateTime.Length == 0))
			{
				cachedDateTime = ParseTimestamp(virtualFileDate, virtualFileTime, a);
			}

			c = cachedDateTime;
			return c;
		}






		/*
		* Gets the virtual file name reduced to letters, digits and
		* a set of allowed symbols.
		*/
		public string GetSafeVirtualFileName()
		{
			string a = "";
			for (int c = 0; c < virtualFileName.Length; c++)
			{
				char d = virtualFileName[c];
				bool h;

				switch (d)
				{
				case '.' :
				case '_' :
				case '-' :
				case '%' :
				case '$' :
				case '#' :
				case '@' :
				case ',' :
				case ';' :
				case ' ' :
				case '!' :
				case '^' :
				case '&' :
				case '(' :
				case ')' :
				case '+' :
				case '=' :
				case '`' :
				case '~' :
				case '[' :
				case ']' :
				case '{' :
				case '}' :
				case '\'' :
					h = true;
					break;
				default:
					h = char.IsLetterOrDigit(d);
					break;
				}

				if (h)
				{
					a += d;
				}
			}
			return a;
		}

		/*
		* Given an arbitrary strings, replaces various tokens with real
		* values specific to this header record. The following tokens are handled:
		* VirtualFileName
		* VirtualFileDate
		* Originator
		* Destination
		* UserData
		* CurrentTime
		* GUID
		* VirtualFileDate:format
		*/
		public string ExpandTemplate(string a)
		{
			string c = ReplaceIgnoreCase(a, "%VirtualFileName%", this.GetSafeVirtualFileName());
			c = ReplaceIgnoreCase(c, "%VirtualFileDate%", virtualFileDate + virtualFileTime);
			c = ReplaceIgnoreCase(c, "%Originator%", originator);
			c = ReplaceIgnoreCase(c, "%Destination%", destination);
			c = ReplaceIgnoreCase(c, "%UserData%", userData);
			if (ContainsIgnoreCase(c, "%CurrentTime%"))
			{
				string d = "";
				lock (syncRoot)
				{
					do 
					{
						d = CurrentTimestamp();
					} while (d.Equals(lastTimestamp));
					lastTimestamp = d;
				}
				c = ReplaceIgnoreCase(c, "%CurrentTime%", d);
			}

			if (ContainsIgnoreCase(c, "%GUID%"))
			{
				c = ReplaceIgnoreCase(c, "%GUID%", StringUtil.t().Replace("-", "").ToUpper(System.Globalization.CultureInfo.InvariantCulture));
			}

			string g = "%VirtualFileDate:";
			if (ContainsIgnoreCase(c, g))
			{
				int h = c.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(g.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal);
				int n = h + g.Length;
				int q = c.IndexOf("%", n, System.StringComparison.Ordinal);
				if (q > n && h >= 0)
				{
					string s = StringUtil.k(c, n, q);
					string x = FileHeaderRecord.ParseTimestamp(virtualFileDate, virtualFileTime, s);
					c = StringUtil.k(c, 0, h) + x + StringUtil.AF(c, q + 1);
				}
			}
			string aa = c;
			return aa;
		}

		private static object syncRoot = new object();
		private static string lastTimestamp = "";

		private static string CurrentTimestamp()
		{
			string a = new MessageOriginator().e("");
			return a;
		}

		private static bool ContainsIgnoreCase(string a, string c)
		{
			bool d;
			if (a == null || c == null)
			{
				d = false;
			}
			else
			{
				d = a.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(c.ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
			return d;
		}

		/*
		* Replaces all occurances of subString in string s with
		* a new string.
		*/
		private static string ReplaceIgnoreCase(string a, string c, string d)
		{
			string f, g;
			int h;
			System.Text.StringBuilder n;
			int q;
			string s;

			if (a == null || a.Length == 0 || c == null || c.Length == 0 || d == null)
			{
				s = a;
			}
			else
			{
				f = a.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				g = c.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				h = f.IndexOf(g, System.StringComparison.Ordinal);
				if (h < 0)
				{
					s = a;
				}
				else
				{
					n = new System.Text.StringBuilder();
					q = 0;
					while (h >= 0)
					{
						if (h > q)
						{
							n.Append(StringUtil.k(a, q, h));
						}
						n.Append(d);
						q = h + c.Length;
						h = f.IndexOf(g, q, System.StringComparison.Ordinal);
					}
					if (q > 0 && q < a.Length)
					{
						n.Append(StringUtil.AF(a, q));
					}
					s = n.ToString();
				}
			}
			return s;
		}

		/*
		* Sets the virtual file date and time from a timestamp.
		*/
		public void SetDateFromTimestamp(MessageOriginator a, int c)
		{
			string d;
			if (c >= 2)
			{
				d = null;
				d = a.e("");
				virtualFileDate = StringUtil.k(d, 0, 8);
				virtualFileTime = StringUtil.AF(d, 8);
			}
			else
			{
				d = a.e("");
				virtualFileDate = StringUtil.k(d, 0, 6);
				virtualFileTime = StringUtil.AF(d, 6);
			}
		}

		/*
		* Sets the virtual file date and time.
		*/
		public void SetDateFromString(string a, int c)
		{
			if (c >= 2)
			{
				virtualFileDate = StringUtil.k(a, 0, 8);
				virtualFileTime = StringUtil.AF(a, 8);
			}
			else
			{
				virtualFileDate = StringUtil.k(a, 0, 6);
				virtualFileTime = StringUtil.AF(a, 6);
			}
		}

		/*
		* Creates the digest for the selected cipher suite.
		*/
		public void InitializeCipher()
		{
			try
			{
				digest = new DigestHelper(GetHashAlgorithmName());
				digest.G();
			}
			catch (Exception a)
			{
				throw new EdiException(10220, "Unknown crypto error: " + EdiException.G(a));
			}
		}



		/*
		* Passes data to the digest.
		*/
		public void ProcessCipherData(byte[] a)
		{
			digest.k(a);
		}

		public void FinalizeCipherOutput()
		{
			payload = digest.t();

			if (payload == null)
			{
				payload = new byte[0];
			}
		}



		public bool HasUnknownNameCode()
		{
			bool a = OftpHelpers.l(virtualFileName) != - 1;
			return a;
		}

		public int GetNameCode()
		{
			int a = OftpHelpers.l(virtualFileName);
			return a;
		}

		/*
		* Formats a virtual file date and time with the given format.
		*/
		public static string ParseTimestamp(string a, string c, string d)
		{
			string f;
			MessageOriginator g;
			string n;

			try
			{
				f = a + c;
				if (f.Length == 12)
				{
					f = "20" + f + "0000";
				}
				g = new MessageOriginator(MessageOriginator.a(f, false));
				n = g.e(d);
			}
			catch (Exception)
			{
				throw new EdiException(680, "Invalid date timestamp.");
			}
			return n;
		}



		/*
		* Parses the header record from a buffer.
		*/
		public void ReadFromBuffer(byte[] a, int c, int d)
		{
			this.Reset();

			virtualFileName = StringUtil.EV(a, c + 1, 26).Trim();

			if (d >= 2)
			{
				virtualFileDate = StringUtil.EV(a, c + 30, 8);
				virtualFileTime = StringUtil.EV(a, c + 38, 10);
			}
			else
			{
				virtualFileDate = StringUtil.EV(a, c + 36, 6);
				virtualFileTime = StringUtil.EV(a, c + 42, 6);
			}


			userData = StringUtil.EV(a, c + 48, 8).Trim();
			destination = StringUtil.EV(a, c + 56, 25).Trim();
			originator = StringUtil.EV(a, c + 81, 25).Trim();
			this.fileFormat = StringUtil.EV(a, c + 106, 1);
			maxRecordSize = int.Parse(StringUtil.EV(a, c + 107, 5));






			if (d == 3)
			{
				fileSize = int.Parse(StringUtil.EV(a, c + 112, 13));
				originalFileSize = int.Parse(StringUtil.EV(a, c + 125, 13));
				restartPosition = int.Parse(StringUtil.EV(a, c + 138, 17));
				this.securityLevel = int.Parse(StringUtil.EV(a, c + 155, 2));
				cipherSuite = int.Parse(StringUtil.EV(a, c + 157, 2));
				compressionAlgorithm = int.Parse(StringUtil.EV(a, c + 159, 1));
				envelopingFormat = int.Parse(StringUtil.EV(a, c + 160, 1));
				signedEerpRequest = StringUtil.EV(a, c + 161, 1);
				int f = int.Parse(StringUtil.EV(a, c + 162, 3));
				if (f > 0 && c + 165 > a.Length - f)
				{
					throw new EdiException(0, "Packet too short.");
				}
				description = f > 0 ? StringUtil.EE(a, c + 165, f) : "";
			}
			else
			{
				fileSize = int.Parse(StringUtil.EV(a, c + 112, 7));
				restartPosition = int.Parse(StringUtil.EV(a, c + 119, 9));
			}
		}

		/*
		* Appends the header record to a packet.
		*/
		public void WriteToBuffer(PacketBuffer a, int c)
		{
			a.WriteString("H");
			a.WriteFixedString(virtualFileName, 26, "Virtual Filename");

			if (c >= 2)
			{
				a.WriteFixedString("", 3, "Reserved");
				a.WriteFixedString(virtualFileDate, 8, "Viatual File Date");
				a.WriteFixedString(virtualFileTime, 10, "Viatual File Time");
			}
			else
			{
				a.WriteFixedString("", 9, "Reserved");
				a.WriteFixedString(virtualFileDate, 6, "Viatual File Date");
				a.WriteFixedString(virtualFileTime, 6, "Viatual File Time");
			}

			a.WriteFixedString(userData, 8, "User Data");
			a.WriteFixedString(destination, 25, "Destination");
			a.WriteFixedString(originator, 25, "Originator");
			a.WriteFixedString(this.fileFormat, 1, "File Format");
			a.WriteFixedNumber(maxRecordSize, 5, "Maximum Record Size");

			if (c < 3)
			{
				a.WriteFixedNumber(fileSize, 7, "File Size, 1K blocks");
				a.WriteFixedNumber(restartPosition, 9, "Restart Position");
			}
			else
			{
				a.WriteFixedNumber(fileSize, 13, "File Size, 1K blocks");
				a.WriteFixedNumber((long) originalFileSize, 13, "Original File Size, 1K blocks");
				a.WriteFixedNumber((long) restartPosition, 17, "Restart Position");
				a.WriteFixedNumber(this.securityLevel, 2, "Security Level");
				a.WriteFixedNumber(cipherSuite, 2, "Cipher Suite Selection");
				a.WriteFixedNumber(compressionAlgorithm, 1, "File compression algorithm");
				a.WriteFixedNumber((long) envelopingFormat, 1, "File enveloping format.");
				a.WriteFixedString(signedEerpRequest, 1, "Signed EERP request.");
				var d = StringUtil.kR(description);
				a.WriteFixedNumber((long) d.Length, 3, "Virtual File Description Length");
				a.WriteAll(d);
			}
		}
	}
}
