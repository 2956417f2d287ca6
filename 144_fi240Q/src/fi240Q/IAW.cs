/*
 * Holds a virtual file's header, reads and writes it as an "H" record, and derives names and
 * timestamps from it. x parses the record after g resets most fields, and A writes it; the first
 * 106 bytes use the same positions as IAR's "E" layout, and the rest differs by version. Hashing
 * is staged: gO creates the hasher for the cipher suite, QQ feeds it data, and gc stores the
 * result. Qw expands %...% tokens in a pattern, and C converts stored date and time text through
 * CLe.
 */
namespace fi240Q
{
	using System;
	using System.Globalization;
	using System.Text;
	
	internal sealed class IAW
	{
		/// <summary>
		/// Characters that gi keeps in addition to letters and digits.
		/// </summary>
		private const string AllowedNameChars = "._-%$#@,; !^&()+=`~[]{}'";
		
		private string virtualFileName;
		private string fileDate;
		private string fileTime;
		/// <summary>
		/// Cached result of z for defaultDateFormat; only g resets it.
		/// </summary>
		private string cachedTimestamp;
		private string defaultDateFormat;
		private string userData;
		private string originator;
		private string destination;
		private string fileFormat;
		private string description;
		private byte[] fileHash;
		private string signedEerpRequest;
		private int maxRecordSize;
		private int fileSize;
		private int originalFileSize;
		private int restartPosition;
		private int securityLevel;
		private int cipherSuite;
		private int compression;
		private int envelopingFormat;
		private IGh hasher;
		
		/// <summary>
		/// Shared by all instances, so %CurrentTime% never repeats the previously issued value,
		/// across threads as well.
		/// </summary>
		private static object timestampLock = new object();
		private static string lastTimestamp = "";
		
		public IAW()
		{
			g();
		}
		
		/// <summary>
		/// Resets the names, dates, format, hash state and cipher suite. Sizes, positions,
		/// description and the other numeric fields keep their values.
		/// </summary>
		public void g()
		{
			virtualFileName = "";
			fileDate = "";
			fileTime = "";
			cachedTimestamp = "";
			defaultDateFormat = "MM/dd/yyyy HH:mm:ss";
			userData = "";
			originator = "";
			destination = "";
			fileFormat = "U";
			fileHash = new byte[0];
			hasher = null;
			signedEerpRequest = "";
			cipherSuite = 0;
		}
		
		public string n()
		{
			return virtualFileName;
		}
		
		public string h()
		{
			return fileDate;
		}
		
		public string Q()
		{
			return fileTime;
		}
		
		public string e()
		{
			return userData;
		}
		
		public string w()
		{
			return originator;
		}
		
		public string p()
		{
			return destination;
		}
		
		public string r()
		{
			return description;
		}
		
		public string D()
		{
			return signedEerpRequest;
		}
		
		public byte[] j()
		{
			return fileHash;
		}
		
		public string y()
		{
			string retval = "";
			
			if (fileHash.Length != 0)
			{
				retval = KWe.s(fileHash);
			}
			
			return retval;
		}
		
		public int z()
		{
			// U, T, F and V map to 0, 1, 2 and 3, and unknown letters read as 0. k is the inverse
			// and ignores other numbers, leaving the format unchanged.
			if (fileFormat.Equals("U"))
				return 0;
			if (fileFormat.Equals("T"))
				return 1;
			if (fileFormat.Equals("V"))
				return 3;
			if (fileFormat.Equals("F"))
				return 2;
			
			return 0;
		}
		
		public int gf()
		{
			return maxRecordSize;
		}
		
		public int gg()
		{
			return restartPosition;
		}
		
		public int gl()
		{
			return securityLevel;
		}
		
		public int gb()
		{
			return cipherSuite;
		}
		
		public string gV()
		{
			// Suites 1-2, 3-4 and 5-6 select sha1, sha256 and sha512. Any other value gives an
			// empty name, which gO passes on to IGh.
			if (cipherSuite == 1 || cipherSuite == 2)
				return "sha1";
			if (cipherSuite == 3 || cipherSuite == 4)
				return "sha256";
			if (cipherSuite == 5 || cipherSuite == 6)
				return "sha512";
			
			return "";
		}
		
		public int gn()
		{
			return compression;
		}
		
		public void w(string name)
		{
			virtualFileName = name;
		}
		
		public void Q(string value)
		{
			originator = value;
		}
		
		public void e(string value)
		{
			destination = value;
		}
		
		public void h(string value)
		{
			description = value;
		}
		
		public void I(string value)
		{
			signedEerpRequest = value;
		}
		
		public void k(int format)
		{
			switch (format)
			{
				case 0:  fileFormat = "U";
					break;
				
				case 1:  fileFormat = "T";
					break;
				
				case 2:  fileFormat = "F";
					break;
				
				case 3:  fileFormat = "V";
					break;
			}
		}
		
		public void F(int value)
		{
			maxRecordSize = value;
		}
		
		public void m(int value)
		{
			fileSize = value;
		}
		
		public void L(int value)
		{
			originalFileSize = value;
		}
		
		public void D(int value)
		{
			restartPosition = value;
		}
		
		public void C(int value)
		{
			securityLevel = value;
		}
		
		public void g(int value)
		{
			cipherSuite = value;
		}
		
		public void r(int value)
		{
			compression = value;
		}
		
		public void x(int value)
		{
			envelopingFormat = value;
		}
		
		public string z(string format)
		{
			// Other formats are computed on every call; only the default format is cached.
			if (!format.Equals(defaultDateFormat))
			{
				return C(fileDate, fileTime, format);
			}
			
			if (cachedTimestamp.Length == 0)
			{
				cachedTimestamp = C(fileDate, fileTime, format);
			}
			
			return cachedTimestamp;
		}
		
		public string gi()
		{
			string result = "";
			
			for (int idx = 0; idx < virtualFileName.Length; idx++)
			{
				char ch = virtualFileName[idx];
				// For example, "a/b:c.txt" becomes "abc.txt", because / and : are not in the
				// allowed set.
				if (AllowedNameChars.IndexOf(ch) >= 0 || char.IsLetterOrDigit(ch))
				{
					result = result + ch;
				}
			}
			
			return result;
		}
		
		public string Qw(string pattern)
		{
			// Plain tokens are replaced first. %VirtualFileDate% does not match
			// %VirtualFileDate:fmt%, because the character after the name differs.
			string result = ReplaceIgnoreCase(pattern, "%VirtualFileName%", gi());
			result = ReplaceIgnoreCase(result, "%VirtualFileDate%", fileDate + fileTime);
			result = ReplaceIgnoreCase(result, "%Originator%", originator);
			result = ReplaceIgnoreCase(result, "%Destination%", destination);
			result = ReplaceIgnoreCase(result, "%UserData%", userData);
			
			if (ContainsIgnoreCase(result, "%CurrentTime%"))
			{
				string now;
				// Loops until the timestamp differs from the last one handed out, so back-to-back
				// expansions never receive the same value.
				lock (timestampLock)
				{
					now = NewTimestamp();
					while (now.Equals(lastTimestamp))
					{
						now = NewTimestamp();
					}
					lastTimestamp = now;
				}
				result = ReplaceIgnoreCase(result, "%CurrentTime%", now);
			}
			
			if (ContainsIgnoreCase(result, "%GUID%"))
			{
				// Dashes are removed and the letters uppercased.
				result = ReplaceIgnoreCase(result, "%GUID%", KWe.h().Replace("-", "").ToUpper(CultureInfo.InvariantCulture));
			}
			
			string dateTag = "%VirtualFileDate:";
			if (ContainsIgnoreCase(result, dateTag))
			{
				// Only the first %VirtualFileDate:fmt% is expanded. The format is the text up to
				// the next %, and an empty format leaves the tag in place.
				int start = result.ToLower(CultureInfo.InvariantCulture).IndexOf(dateTag.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal);
				int fmtStart = start + dateTag.Length;
				int fmtEnd = result.IndexOf("%", fmtStart, StringComparison.Ordinal);
				if (fmtEnd > fmtStart && start >= 0)
				{
					string format = KWe.OO(result, fmtStart, fmtEnd);
					string formatted = C(fileDate, fileTime, format);
					result = KWe.OO(result, 0, start) + formatted + KWe.FV(result, fmtEnd + 1);
				}
			}
			
			return result;
		}
		
		private static string NewTimestamp()
		{
			return new CLe().F("");
		}
		
		private static bool ContainsIgnoreCase(string text, string value)
		{
			if (text == null || value == null)
				return false;
			
			return text.ToLower(CultureInfo.InvariantCulture).Contains(value.ToLower(CultureInfo.InvariantCulture));
		}
		
		private static string ReplaceIgnoreCase(string text, string token, string replacement)
		{
			// Null or empty text or token, or a null replacement, returns text unchanged.
			if (text == null || text.Length == 0 || token == null || token.Length == 0 || replacement == null)
				return text;
			
			string lowerText = text.ToLower(CultureInfo.InvariantCulture);
			string lowerToken = token.ToLower(CultureInfo.InvariantCulture);
			// Matches are found in a lower-cased copy, and the pieces between them are copied from
			// the original, so the surrounding case is preserved.
			int idx = lowerText.IndexOf(lowerToken, StringComparison.Ordinal);
			if (idx < 0)
				return text;
			
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			while (idx >= 0)
			{
				if (idx > pos)
				{
					sb.Append(KWe.OO(text, pos, idx));
				}
				sb.Append(replacement);
				pos = idx + token.Length;
				idx = lowerText.IndexOf(lowerToken, pos, StringComparison.Ordinal);
			}
			
			// Appends the tail after the last match; at this point pos is past at least one match.
			if (pos > 0 && pos < text.Length)
			{
				sb.Append(KWe.FV(text, pos));
			}
			
			return sb.ToString();
		}
		
		public void g(CLe now, int version)
		{
			string stamp = now.F("");
			// Version 2 and up splits the stamp after 8 characters and older versions after 6,
			// matching the field widths in A and x.
			if (version >= 2)
			{
				fileDate = KWe.OO(stamp, 0, 8);
				fileTime = KWe.FV(stamp, 8);
			}
			else
			{
				fileDate = KWe.OO(stamp, 0, 6);
				fileTime = KWe.FV(stamp, 6);
			}
		}
		
		public void e(string stamp, int version)
		{
			if (version >= 2)
			{
				fileDate = KWe.OO(stamp, 0, 8);
				fileTime = KWe.FV(stamp, 8);
			}
			else
			{
				fileDate = KWe.OO(stamp, 0, 6);
				fileTime = KWe.FV(stamp, 6);
			}
		}
		
		public void gO()
		{
			try
			{
				// gO must run before QQ, because hasher starts null and g sets it back to null.
				// Any exception raised here becomes IUF 10220.
				hasher = new IGh(gV());
				hasher.o();
			}
			catch (Exception ex)
			{
				throw new IUF(10220, "Unknown crypto error: " + IUF.n(ex));
			}
		}
		
		public void QQ(byte[] data)
		{
			hasher.T(data);
		}
		
		public void gc()
		{
			// A null result is stored as an empty array, so y() then returns "".
			fileHash = hasher.u();
			if (fileHash == null)
			{
				fileHash = new byte[0];
			}
		}
		
		public bool gt()
		{
			// True whenever IAe.Q returns anything other than -1; gM returns the raw value.
			return IAe.Q(virtualFileName) != -1;
		}
		
		public int gM()
		{
			return IAe.Q(virtualFileName);
		}
		
		public static string C(string date, string time, string format)
		{
			try
			{
				string stamp = date + time;
				// A 12-character version 1 stamp (6 + 6) becomes 18 characters, "20" + stamp +
				// "0000", which is the width of a version 2 date and time (8 + 10).
				if (stamp.Length == 12)
				{
					stamp = "20" + stamp + "0000";
				}
				CLe parsed = new CLe(CLe.Q(stamp, false));
				return parsed.F(format);
			}
			catch (Exception)
			{
				throw new IUF(680, "Invalid date timestamp.");
			}
		}
		
		public void x(byte[] buf, int off, int version)
		{
			g();
			// off points at the command letter, and the fields up to the originator sit at the
			// same offsets as in IAR.B.
			virtualFileName = KWe.Oh(buf, off + 1, 26).Trim();
			
			if (version >= 2)
			{
				fileDate = KWe.Oh(buf, off + 30, 8);
				fileTime = KWe.Oh(buf, off + 38, 10);
			}
			else
			{
				fileDate = KWe.Oh(buf, off + 36, 6);
				fileTime = KWe.Oh(buf, off + 42, 6);
			}
			
			userData = KWe.Oh(buf, off + 48, 8).Trim();
			destination = KWe.Oh(buf, off + 56, 25).Trim();
			originator = KWe.Oh(buf, off + 81, 25).Trim();
			fileFormat = KWe.Oh(buf, off + 106, 1);
			// int.Parse throws on non-numeric fields.
			maxRecordSize = int.Parse(KWe.Oh(buf, off + 107, 5));
			
			// Version 3 extends the record with 13-digit sizes, a 17-digit restart position,
			// security and suite codes, and a 3-digit description length at off + 162, followed by
			// the description at off + 165.
			if (version == 3)
			{
				fileSize = int.Parse(KWe.Oh(buf, off + 112, 13));
				originalFileSize = int.Parse(KWe.Oh(buf, off + 125, 13));
				restartPosition = int.Parse(KWe.Oh(buf, off + 138, 17));
				securityLevel = int.Parse(KWe.Oh(buf, off + 155, 2));
				cipherSuite = int.Parse(KWe.Oh(buf, off + 157, 2));
				compression = int.Parse(KWe.Oh(buf, off + 159, 1));
				envelopingFormat = int.Parse(KWe.Oh(buf, off + 160, 1));
				signedEerpRequest = KWe.Oh(buf, off + 161, 1);
				int descLen = int.Parse(KWe.Oh(buf, off + 162, 3));
				// Checks that the description fits before reading it; a zero length yields ""
				// without reading.
				if (descLen > 0 && descLen > buf.Length - (off + 165))
				{
					throw new IUF(0, "Packet too short.");
				}
				description = descLen > 0 ? KWe.OC(buf, off + 165, descLen) : "";
			}
			else
			{
				fileSize = int.Parse(KWe.Oh(buf, off + 112, 7));
				restartPosition = int.Parse(KWe.Oh(buf, off + 119, 9));
			}
		}
		
		public void A(IAP buf, int version)
		{
			buf.h("H");
			buf.p(virtualFileName, 26, "Virtual Filename");
			
			if (version >= 2)
			{
				buf.p("", 3, "Reserved");
				buf.p(fileDate, 8, "Viatual File Date");
				buf.p(fileTime, 10, "Viatual File Time");
			}
			else
			{
				buf.p("", 9, "Reserved");
				buf.p(fileDate, 6, "Viatual File Date");
				buf.p(fileTime, 6, "Viatual File Time");
			}
			
			buf.p(userData, 8, "User Data");
			buf.p(destination, 25, "Destination");
			buf.p(originator, 25, "Originator");
			buf.p(fileFormat, 1, "File Format");
			buf.C(maxRecordSize, 5, "Maximum Record Size");
			
			// Widths mirror x, and any value longer than its width throws IUF 202 from C or p.
			if (version >= 3)
			{
				buf.C(fileSize, 13, "File Size, 1K blocks");
				buf.C(originalFileSize, 13, "Original File Size, 1K blocks");
				buf.C(restartPosition, 17, "Restart Position");
				buf.C(securityLevel, 2, "Security Level");
				buf.C(cipherSuite, 2, "Cipher Suite Selection");
				buf.C(compression, 1, "File compression algorithm");
				buf.C(envelopingFormat, 1, "File enveloping format.");
				buf.p(signedEerpRequest, 1, "Signed EERP request.");
				byte[] descBytes = KWe.FV(description);
				buf.C(descBytes.Length, 3, "Virtual File Description Length");
				buf.y(descBytes);
			}
			else
			{
				buf.C(fileSize, 7, "File Size, 1K blocks");
				buf.C(restartPosition, 9, "Restart Position");
			}
		}
	}
}
