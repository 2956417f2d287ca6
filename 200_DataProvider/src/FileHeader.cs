using System;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;

namespace DataProvider
{
	/// <summary>
	/// Represents the header record of a virtual file transfer.
	/// </summary>
	internal sealed class FileHeader
	{
		private const int FormatUnstructured = 0;
		private const int FormatText = 1;
		private const int FormatFixed = 2;
		private const int FormatVariable = 3;

		private string virtualFileName;
		private string fileDate;
		private string fileTime;
		private string formattedDate;
		private string dateFormat;
		private string userData;
		private string originator;
		private string destination;
		private string fileFormat;
		private string description;
		private byte[] securityData;
		private string signedFlag;
		private int maxRecordSize;
		private int fileSize;
		private int originalFileSize;
		private int restartPosition;
		private int securityLevel;
		private int cipherSuite;
		private int compression;
		private int envelopingFormat;
		private Digest digest;

		public FileHeader()
		{
			Reset();
		}

		public void Reset()
		{
			virtualFileName = "";
			fileDate = "";
			fileTime = "";
			formattedDate = "";
			dateFormat = "MM/dd/yyyy HH:mm:ss";
			userData = "";
			originator = "";
			destination = "";
			fileFormat = "U";
			securityData = new byte[0];
			digest = null;
			signedFlag = "";
			cipherSuite = 0;
		}

		public string GetVirtualFileName()
		{
			string a = virtualFileName;
			return a;
		}

		public string GetVirtualFileDate()
		{
			string a = fileDate;
			return a;
		}

		public string GetVirtualFileTime()
		{
			string a = fileTime;
			return a;
		}

		public string GetUserData()
		{
			string a = userData;
			return a;
		}

		public string GetOriginator()
		{
			string a = originator;
			return a;
		}

		public string GetDestination()
		{
			string a = destination;
			return a;
		}

		public string GetVirtualFileDescription()
		{
			string a = description;
			return a;
		}

		public string GetSignedFlag()
		{
			string a = signedFlag;
			return a;
		}

		public byte[] GetSecurityData()
		{
			byte[] a = securityData;
			return a;
		}

		/// <summary>
		/// Gets the security data as text.
		/// </summary>
		/// <value>The security data text.</value>
		public string GetSecurityDataText()
		{
			string a;
			if (securityData.Length == 0)
			{
				a = "";
			}
			else
			{
				a = StringHelper.rr(securityData);
			}
			return a;
		}

		/// <summary>
		/// Gets the file content format as an integer value.
		/// </summary>
		/// <returns>File content format value.</returns>
		public int GetFileFormatCode()
		{
			int a;
			if (fileFormat.Equals("U"))
			{
				a = FormatUnstructured;
			}
			else if (fileFormat.Equals("T"))
			{
				a = FormatText;
			}
			else if (fileFormat.Equals("V"))
			{
				a = FormatVariable;
			}
			else if (fileFormat.Equals("F"))
			{
				a = FormatFixed;
			}
			else
			{
				a = FormatUnstructured;
			}
			return a;
		}

		/// <summary>
		/// Gets the maximum record size in bytes.
		/// </summary>
		/// <value>Maximum record size.</value>
		public int GetMaximumRecordSize()
		{
			int a = maxRecordSize;
			return a;
		}

		public int GetRestartPosition()
		{
			int a = restartPosition;
			return a;
		}

		/// <summary>
		/// Gets the security level.
		/// </summary>
		/// <value>The security level.</value>
		public int GetSecurityLevel()
		{
			int a = securityLevel;
			return a;
		}

		/// <summary>
		/// Gets the cipher suite selection.
		/// </summary>
		/// <value>The cipher suite selection.</value>
		public int GetCipherSuite()
		{
			int a = cipherSuite;
			return a;
		}

		/// <summary>
		/// Gets the hash name.
		/// </summary>
		public string GetCipherAlgorithmName()
		{
			string a;
			if ((cipherSuite == 1) || (cipherSuite == 2))
			{
				a = "sha1";
			}
			else if ((cipherSuite == 3) || (cipherSuite == 4))
			{
				a = "sha256";
			}
			else if ((cipherSuite == 5) || (cipherSuite == 6))
			{
				a = "sha512";
			}
			else
			{
				a = "";
			}
			return a;
		}

		/// <summary>
		/// Gets the file compression algorithm.
		/// </summary>
		/// <returns>File compression algorithm.</returns>
		public int GetCompressionAlgorithm()
		{
			int a = compression;
			return a;
		}

		/// <summary>
		/// Sets the virtual file name.
		/// </summary>
		public void SetVirtualFileName(string a)
		{
			virtualFileName = a;
		}

		/// <summary>
		/// Sets the originator (user).
		/// </summary>
		public void SetOriginator(string a)
		{
			originator = a;
		}

		/// <summary>
		/// Sets the destination.
		/// </summary>
		public void SetDestination(string a)
		{
			destination = a;
		}

		/// <summary>
		/// Sets the virtual file description.
		/// </summary>
		/// <param name="a">The virtual file description.</param>
		public void SetVirtualFileDescription(string a)
		{
			description = a;
		}

		/// <summary>
		/// Sets the signed EERP request flag.
		/// </summary>
		/// <param name="a">The signed EERP request flag.</param>
		public void SetSignedFlag(string a)
		{
			signedFlag = a;
		}

		/// <summary>
		/// Sets the file content format.
		/// </summary>
		/// <param name="a">File content format value.</param>
		public void SetFileFormatCode(int a)
		{
			int o = a;
			{
				switch (o)
				{

					case FormatUnstructured:
						fileFormat = "U";
						break;

					case FormatText:
						fileFormat = "T";
						break;

					case FormatFixed:
						fileFormat = "F";
						break;

					case FormatVariable:
						fileFormat = "V";
						break;
				}
			}
		}

		/// <summary>
		/// Sets the maximum record size in bytes.
		/// </summary>
		/// <param name="a">Maximum record size.</param>
		public void SetMaximumRecordSize(int a)
		{
			maxRecordSize = a;
		}

		/// <summary>
		/// Sets the file size in 1K blocks.
		/// </summary>
		/// <param name="a">File size in 1K blocks.</param>
		public void SetFileSize(int a)
		{
			fileSize = a;
		}

		/// <summary>
		/// Sets the sender's file size (original file size) in 1K blocks.
		/// </summary>
		/// <param name="a">Original file size in 1K blocks.</param>
		public void SetOriginalFileSize(int a)
		{
			originalFileSize = a;
		}

		/// <summary>
		/// Sets the restart position.
		/// </summary>
		/// <param name="a">The restart position.</param>
		public void SetRestartPosition(int a)
		{
			restartPosition = a;
		}

		/// <summary>
		/// Sets the security level.
		/// </summary>
		/// <param name="a">The security level.</param>
		public void SetSecurityLevel(int a)
		{
			securityLevel = a;
		}

		/// <summary>
		/// Sets the cipher suite selection.
		/// </summary>
		/// <param name="a">Cipher suite selection.</param>
		public void SetCipherSuite(int a)
		{
			cipherSuite = a;
		}

		/// <summary>
		/// Sets the file compression algorithm.
		/// </summary>
		/// <param name="a">File compression algorithm.</param>
		public void SetCompressionAlgorithm(int a)
		{
			compression = a;
		}

		/// <summary>
		/// Sets the file enveloping format.
		/// </summary>
		/// <param name="a">File enveloping format.</param>
		public void SetEnvelopingFormat(int a)
		{
			envelopingFormat = a;
		}

		/// <summary>
		/// Gets the virtual file date and time formatted with the given format.
		/// </summary>
		public string FormatVirtualFileDate(string a)
		{
			string o;
			if (!a.Equals(dateFormat))
			{
				formattedDate = "";
				dateFormat = a;
			}
			if (formattedDate.Length == 0)
			{
				formattedDate = FormatDateString(fileDate, fileTime, a);
			}
			o = formattedDate;
			return o;
		}

		/// <summary>
		/// Gets the virtual file name with unsupported characters removed.
		/// </summary>
		/// <returns>The sanitized virtual file name.</returns>
		public string GetSanitizedFileName()
		{
			string a = "";
			int o;
			char u;
			for (o = 0; (o < virtualFileName.Length); o++)
			{
				u = virtualFileName[o];
				{
					if (u != '-' && u != '_' && u != '.' && u != '%' && u != '$' && u != '#' && u != '@' && u != ',' && u != ';' && u != ' ' && u != '!' && u != '^' && u != '&' && u != '(' && u != ')' && u != '+' && u != '=' && u != '`' && u != '~' && u != '[' && u != ']' && u != '{' && u != '}' && u != '\'')
					{
						if (char.IsLetterOrDigit(u))
						{
							a += u;
						}
					}
					else
					{
						a += u;
					}
				}
			}
			return a;
		}

		/// <summary>
		/// Replaces the virtual file name, virtual file date, user data, destination, originator, current time and GUID placeholders in the template.
		/// </summary>
		public string ExpandTemplate(string a)
		{
			string o = ReplaceIgnoreCase(a, "%VirtualFileName%", GetSanitizedFileName());
			o = ReplaceIgnoreCase(o, "%VirtualFileDate%", fileDate + fileTime);
			o = ReplaceIgnoreCase(o, "%Originator%", originator);
			o = ReplaceIgnoreCase(o, "%Destination%", destination);
			o = ReplaceIgnoreCase(o, "%UserData%", userData);
			if (ContainsIgnoreCase(o, "%CurrentTime%"))
			{
				string u = "";
				lock (TimeStampLock)
				{
					u = CurrentTimeStamp();
					while (u.Equals(lastTimeStamp))
					{
						u = CurrentTimeStamp();
					}
					lastTimeStamp = u;
				}
				o = ReplaceIgnoreCase(o, "%CurrentTime%", u);
			}
			if (ContainsIgnoreCase(o, "%GUID%"))
			{
				o = ReplaceIgnoreCase(o, "%GUID%", (StringHelper.E().Replace("-", "")).ToUpper(CultureInfo.InvariantCulture));
			}
			String ab = "%VirtualFileDate:";
			if (ContainsIgnoreCase(o, ab))
			{
				int ac = o.ToLower(CultureInfo.InvariantCulture).IndexOf(ab.ToLower(CultureInfo.InvariantCulture), System.StringComparison.Ordinal);
				int ae = ac + ab.Length;
				int af = o.IndexOf("%", ae, System.StringComparison.Ordinal);
				if (af > ae && ac >= 0)
				{
					String ag = StringHelper.yN(o, ae, af);
					String ah = FormatDateString(fileDate, fileTime, ag);
					o = StringHelper.yN(o, 0, ac) + ah + StringHelper.ss(o, af + 1);
				}
			}
			string ai = o;
			return ai;
		}

		private static string CurrentTimeStamp()
		{
			string a = new FlexibleDate().Format("");
			return a;
		}

		private static object TimeStampLock = new object();
		private static string lastTimeStamp = "";

		private static bool ContainsIgnoreCase(string a, string o)
		{
			bool u;
			if ((a == null || o == null))
			{
				u = false;
			}
			else
			{
				u = a.ToLower(CultureInfo.InvariantCulture).Contains(o.ToLower(CultureInfo.InvariantCulture));
			}
			return u;
		}

		private static string ReplaceIgnoreCase(string a, string o, string u)
		{
			string aa, ab;
			int ac;
			StringBuilder ae;
			int af;
			string ag;
			if ((a == null || a.Length == 0 || o == null || o.Length == 0 || u == null))
			{
				ag = a;
			}
			else
			{
				aa = a.ToLower(CultureInfo.InvariantCulture);
				ab = o.ToLower(CultureInfo.InvariantCulture);
				ac = aa.IndexOf(ab, System.StringComparison.Ordinal);
				if (ac < 0)
				{
					ag = a;
				}
				else
				{
					ae = new StringBuilder();
					af = 0;
					while (ac >= 0)
					{
						if (ac > af)
						{
							ae.Append(StringHelper.yN(a, af, ac));
						}
						ae.Append(u);
						af = ac + o.Length;
						ac = aa.IndexOf(ab, af, System.StringComparison.Ordinal);
					}
					if (af > 0 && af < a.Length)
					{
						ae.Append(StringHelper.ss(a, af));
					}
					ag = ae.ToString();
				}
			}
			return ag;
		}

		/// <summary>
		/// Sets the file date and time from the given date.
		/// </summary>
		public void ReadDateParts(FlexibleDate a, int o)
		{
			string u;
			if (o >= 2)
			{
				u = null;
				u = a.Format("");
				fileDate = StringHelper.yN(u, 0, 8);
				fileTime = StringHelper.ss(u, 8);
			}
			else
			{
				u = a.Format("");
				fileDate = StringHelper.yN(u, 0, 6);
				fileTime = StringHelper.ss(u, 6);
			}
		}

		/// <summary>
		/// Sets the file stamp.
		/// </summary>
		public void SetDateParts(string a, int o)
		{
			if (o >= 2)
			{
				fileDate = StringHelper.yN(a, 0, 8);
				fileTime = StringHelper.ss(a, 8);
			}
			else
			{
				fileDate = StringHelper.yN(a, 0, 6);
				fileTime = StringHelper.ss(a, 6);
			}
		}

		/// <summary>
		/// Initializes the digest for the selected cipher suite.
		/// </summary>
		public void CreateCipher()
		{
			try
			{
				digest = new Digest(GetCipherAlgorithmName());
				digest.g();
			}
			catch (Exception ex)
			{
				throw new ArchiveException(10220, "Unknown crypto error: " + ArchiveException.A(ex));
			}
		}

		/// <summary>
		/// Feeds data into the digest.
		/// </summary>
		public void FeedCipher(byte[] a)
		{
			digest.p(a);
		}

		/// <summary>
		/// Completes the digest and stores the result as security data.
		/// </summary>
		public void FinishCipher()
		{
			securityData = digest.j();
			if (securityData == null)
			{
				securityData = new byte[0];
			}
		}

		/// <summary>
		/// Gets whether the virtual file name denotes a certificate request.
		/// </summary>
		public bool IsKnownFileName()
		{
			bool a = !(OdetteTextFormatter.ParseCertificateRequestType(virtualFileName) == -1);
			return a;
		}

		/// <summary>
		/// Gets the certificate request type of the virtual file name.
		/// </summary>
		public int GetFileNameCode()
		{
			int a = OdetteTextFormatter.ParseCertificateRequestType(virtualFileName);
			return a;
		}

		/// <summary>
		/// Returns a date with specified format.
		/// </summary>
		public static string FormatDateString(string a, string o, string u)
		{
			string aa;
			FlexibleDate ab;
			string ae;
			try
			{
				aa = a + o;
				if (aa.Length == 12)
				{
					aa = "20" + aa + "0000";
				}
				ab = new FlexibleDate(FlexibleDate.ParseDateLenient(aa, false));
				ae = ab.Format(u);
			}
			catch (Exception)
			{
				throw new ArchiveException(680, "Invalid date timestamp.");
			}
			return ae;
		}

		/// <summary>
		/// Initializes properties from the recieved data.
		/// </summary>
		public void ReadFromBytes(byte[] a, int o, int u)
		{
			Reset();
			virtualFileName = StringHelper.yi(a, o + 1, 26).Trim();
			if (u >= 2)
			{
				fileDate = StringHelper.yi(a, o + 30, 8);
				fileTime = StringHelper.yi(a, o + 38, 10);
			}
			else
			{
				fileDate = StringHelper.yi(a, o + 36, 6);
				fileTime = StringHelper.yi(a, o + 42, 6);
			}
			userData = StringHelper.yi(a, o + 48, 8).Trim();
			destination = StringHelper.yi(a, o + 56, 25).Trim();
			originator = StringHelper.yi(a, o + 81, 25).Trim();
			fileFormat = StringHelper.yi(a, o + 106, 1);
			maxRecordSize = int.Parse(StringHelper.yi(a, o + 107, 5));
			if (u == 3)
			{
				fileSize = int.Parse(StringHelper.yi(a, o + 112, 13));
				originalFileSize = int.Parse(StringHelper.yi(a, o + 125, 13));
				restartPosition = int.Parse(StringHelper.yi(a, o + 138, 17));
				securityLevel = int.Parse(StringHelper.yi(a, o + 155, 2));
				cipherSuite = int.Parse(StringHelper.yi(a, o + 157, 2));
				compression = int.Parse(StringHelper.yi(a, o + 159, 1));
				envelopingFormat = int.Parse(StringHelper.yi(a, o + 160, 1));
				signedFlag = StringHelper.yi(a, o + 161, 1);
				int rl = int.Parse(StringHelper.yi(a, o + 162, 3));
				if (rl > 0 && rl > a.Length - (o + 165))
				{
					throw new ArchiveException(0, "Packet too short.");
				}
				description = rl > 0 ? StringHelper.yP(a, o + 165, rl) : "";
			}
			else
			{
				fileSize = int.Parse(StringHelper.yi(a, o + 112, 7));
				restartPosition = int.Parse(StringHelper.yi(a, o + 119, 9));
			}
		}

		/// <summary>
		/// Writes the header record to the packet.
		/// </summary>
		public void WriteRecord(PacketBuffer2 a, int o)
		{
			a.WriteString("H");
			a.WriteFixedString(virtualFileName, 26, "Virtual Filename");
			byte[] u;
			if (o >= 2)
			{
				a.WriteFixedString("", 3, "Reserved");
				a.WriteFixedString(fileDate, 8, "Viatual File Date");
				a.WriteFixedString(fileTime, 10, "Viatual File Time");
			}
			else
			{
				a.WriteFixedString("", 9, "Reserved");
				a.WriteFixedString(fileDate, 6, "Viatual File Date");
				a.WriteFixedString(fileTime, 6, "Viatual File Time");
			}
			a.WriteFixedString(userData, 8, "User Data");
			a.WriteFixedString(destination, 25, "Destination");
			a.WriteFixedString(originator, 25, "Originator");
			a.WriteFixedString(fileFormat, 1, "File Format");
			a.WriteNumericField(maxRecordSize, 5, "Maximum Record Size");
			if (o >= 3)
			{
				a.WriteNumericField(fileSize, 13, "File Size, 1K blocks");
				a.WriteNumericField(originalFileSize, 13, "Original File Size, 1K blocks");
				a.WriteNumericField(restartPosition, 17, "Restart Position");
				a.WriteNumericField(securityLevel, 2, "Security Level");
				a.WriteNumericField(cipherSuite, 2, "Cipher Suite Selection");
				a.WriteNumericField(compression, 1, "File compression algorithm");
				a.WriteNumericField(envelopingFormat, 1, "File enveloping format.");
				a.WriteFixedString(signedFlag, 1, "Signed EERP request.");
				u = StringHelper.wC(description);
				a.WriteNumericField(u.Length, 3, "Virtual File Description Length");
				a.WriteBytes(u);
			}
			else
			{
				a.WriteNumericField(fileSize, 7, "File Size, 1K blocks");
				a.WriteNumericField(restartPosition, 9, "Restart Position");
			}
		}
	}
}
