/*
 * Holds the fields of end-to-end response records: it parses positive ("E") and negative ("N")
 * responses, fills itself from a FileHeader through CopyFromHeader, and writes either record back.
 * At level 3 both records end with two blocks, each preceded by a two-byte big-endian length:
 * payload first, then auxiliaryPayload. When writing at level 3 with a certificate and no reuse,
 * SmimeProcessor2 signs the bytes from BuildVirtualFileHeader and its output becomes the second
 * block. Both parse methods call Clear first, so absent fields read back as empty.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// Represents low level protocol message.
	/// </summary>
	internal sealed class TransferRecord
	{
		private string virtualFileName;
		private string fileDate;
		private string fileTime;
		private string userData;
		private string destination;
		private string originator;
		private byte[] payload;
		private byte[] auxiliaryPayload;
		private string creator;
		private string reasonText;
		private int reasonCode;
		/// <summary>
		/// With a nonzero reason code, decides whether BuildVirtualFileHeader puts the creator into
		/// the signed bytes.
		/// </summary>
		private bool includeCreator;

		public TransferRecord()
		{
			Clear();
		}

		/// <summary>
		/// Default initializer.
		/// </summary>
		private void Clear()
		{
			virtualFileName = "";
			fileDate = "";
			fileTime = "";
			userData = "";
			destination = "";
			originator = "";
			payload = new byte[0];
			auxiliaryPayload = new byte[0];
			creator = "";
			reasonText = "";
			reasonCode = 0;
			includeCreator = true;
		}

		public string GetVirtualFileName()
		{
			string a = virtualFileName;
			return a;
		}

		/// <summary>
		/// Delegates to FileHeader.FormatDateString, which turns a 12-character date and time into
		/// 18 characters by prefixing 20 and appending 0000, and throws ArchiveException 680 on an
		/// unparsable value.
		/// </summary>
		public string FormatDateTime(string a)
		{
			string c = FileHeader.FormatDateString(fileDate, fileTime, a);
			return c;
		}

		/// <summary>
		/// Gets the destination.
		/// </summary>
		public string GetDestination()
		{
			string a = destination;
			return a;
		}

		public string GetOriginator()
		{
			string a = originator;
			return a;
		}

		public byte[] GetPayload()
		{
			byte[] a = payload;
			return a;
		}

		/// <summary>
		/// Gets the payload as text.
		/// </summary>
		/// <value>The payload text.</value>
		public string GetPayloadText()
		{
			string a;
			if (payload.Length == 0)
			{
				a = "";
			}
			else
			{
				a = StringHelper.rr(payload);
			}
			return a;
		}

		public byte[] GetAuxiliaryPayload()
		{
			byte[] a = auxiliaryPayload;
			return a;
		}

		/// <summary>
		/// Gets the auxiliary payload as text.
		/// </summary>
		/// <value>The auxiliary payload text.</value>
		public string GetAuxiliaryPayloadText()
		{
			string a;
			if (auxiliaryPayload.Length == 0)
			{
				a = "";
			}
			else
			{
				a = StringHelper.rr(auxiliaryPayload);
			}
			return a;
		}

		/// <summary>
		/// Gets the creator.
		/// </summary>
		public string GetCreator()
		{
			string a = creator;
			return a;
		}

		/// <summary>
		/// Gets reason text.
		/// </summary>
		/// <returns>The reason text.</returns>
		public string GetReasonText()
		{
			string a = reasonText;
			return a;
		}

		/// <summary>
		/// Gets the reason code.
		/// </summary>
		/// <returns>The reason code.</returns>
		public int GetReasonCode()
		{
			int a = reasonCode;
			return a;
		}

		public bool GetIncludeCreator()
		{
			bool a = includeCreator;
			return a;
		}

		/// <summary>
		/// Sets the reason text if none is set yet.
		/// </summary>
		/// <param name="a">The reason text.</param>
		public void SetReasonTextIfEmpty(string a)
		{
			// Null and empty both count as unset, so the first non-empty text wins.
			if (reasonText == null || reasonText.Length == 0)
			{
				reasonText = a;
			}
		}

		/// <summary>
		/// Sets the reason text.
		/// </summary>
		/// <param name="a">The reason text.</param>
		public void SetReasonText(string a)
		{
			reasonText = a;
		}

		/// <summary>
		/// Sets the reason code.
		/// If the reason code is already specified, ignore.
		/// </summary>
		/// <param name="a">The reason code.</param>
		public void SetReasonCodeIfUnset(int a)
		{
			// Zero means unset; once a nonzero code is stored, later calls leave it unchanged.
			if (reasonCode == 0)
			{
				reasonCode = a;
			}
		}

		/// <summary>
		/// Sets the reason code.
		/// </summary>
		/// <param name="a">The reason code.</param>
		public void SetReasonCode(int a)
		{
			reasonCode = a;
		}

		/// <summary>
		/// Sets whether the creator is included.
		/// </summary>
		/// <param name="a">Whether the creator is included.</param>
		public void SetIncludeCreator(bool a)
		{
			includeCreator = a;
		}

		/// <summary>
		/// Builds the virtual file header bytes that are signed.
		/// </summary>
		public byte[] BuildVirtualFileHeader(int a)
		{
			// False skips the four-byte placeholder, so the array starts directly with the file
			// name.
			PacketBuffer2 c = new PacketBuffer2(false);
			c.WriteFixedString(virtualFileName, 26, "Virtual File Name");
			byte[] f;
			if (a >= 2)
			{
				c.WriteFixedString(fileDate, 8, "Virtual File Date");
				c.WriteFixedString(fileTime, 10, "Virtual File Time");
			}
			else
			{
				c.WriteFixedString(fileDate, 6, "Virtual File Date");
				c.WriteFixedString(fileTime, 6, "Virtual File Time");
			}
			// User data is left out of the signed bytes; the order is name, date, time,
			// destination, originator, optional creator, payload, and an over-long field throws
			// code 202.
			c.WriteFixedString(destination, 25, "Destination");
			c.WriteFixedString(originator, 25, "Originator");
			if (reasonCode != 0)
			{
				if (includeCreator)
				{
					c.WriteFixedString(creator, 25, "Creator");
				}
			}
			c.WriteBytes(payload);
			f = c.ToArray();
			return f;
		}

		/// <summary>
		/// Initializes instance properties from recieved binary data.
		/// </summary>
		public void ParseEnvelope(byte[] a, int c, int f)
		{
			Clear();
			// Offset c holds the record type; the name spans c+1 to c+26, followed by 3 reserved
			// bytes at level 2 and above or 9 below, which is why the date starts at c+30 or c+36.
			virtualFileName = StringHelper.yi(a, c + 1, 26).Trim();
			if (f >= 2)
			{
				fileDate = StringHelper.yi(a, c + 30, 8);
				fileTime = StringHelper.yi(a, c + 38, 10);
			}
			else
			{
				fileDate = StringHelper.yi(a, c + 36, 6);
				fileTime = StringHelper.yi(a, c + 42, 6);
			}
			userData = StringHelper.yi(a, c + 48, 8).Trim();
			destination = StringHelper.yi(a, c + 56, 25).Trim();
			originator = StringHelper.yi(a, c + 81, 25).Trim();
			// The blocks are read only at level 3 when the byte at c+107, the low byte of the
			// first length word, is nonzero. A word of 0x00 0x14 gives a 20-byte payload at c+108
			// with the next length word at c+128, and the first check covers that word too.
			if (f == 3 && a[c + 107] != 0)
			{
				int i = PacketBuffer2.MakeWord(a[c + 106], a[c + 107]);
				RequireLength(a, c + 108 + i + 2);
				payload = StringHelper.yV(a, c + 108, i);
				int u = c + 108 + i;
				int v = PacketBuffer2.MakeWord(a[u], a[u + 1]);
				RequireLength(a, u + 2 + v);
				auxiliaryPayload = StringHelper.yV(a, u + 2, v);
			}
		}

		private static void RequireLength(byte[] a, int c)
		{
			// c is an exclusive end index, so it may equal the array length; a negative value, as
			// from an overflowing sum, is rejected as well.
			if (c < 0 || c > a.Length)
			{
				throw new ArchiveException(0, "Packet too short.");
			}
		}

		/// <summary>
		/// Initializes instance properties from recieved binary data.
		/// </summary>
		public void ParseNotification(byte[] a, int c, int f)
		{
			Clear();
			// Offsets follow the level 2 layout whatever f is: 6 reserved bytes after the name, an
			// 8-character date at c+33 and a 10-character time at c+41, matching what
			// WriteNotification writes at level 2 and above.
			virtualFileName = StringHelper.yi(a, c + 1, 26).Trim();
			fileDate = StringHelper.yi(a, c + 33, 8);
			fileTime = StringHelper.yi(a, c + 41, 10);
			destination = StringHelper.yi(a, c + 51, 25).Trim();
			originator = StringHelper.yi(a, c + 76, 25).Trim();
			creator = StringHelper.yi(a, c + 101, 25).Trim();
			// The two-digit code at c+126 and the three-digit text length at c+128 must be numeric
			// or int.Parse throws.
			reasonCode = int.Parse(StringHelper.yi(a, c + 126, 2));
			int i = int.Parse(StringHelper.yi(a, c + 128, 3));
			if (i < 0)
			{
				throw new ArchiveException(0, "Packet too short.");
			}
			RequireLength(a, c + 131 + i);
			reasonText = StringHelper.yi(a, c + 131, i);
			if (f == 3)
			{
				// Ensures the length word after the reason text exists before its low byte is
				// tested.
				RequireLength(a, c + 131 + i + 2);
			}
			if (f == 3 && a[c + 131 + i + 1] != 0)
			{
				int u = c + 131 + i;
				int v = PacketBuffer2.MakeWord(a[u], a[u + 1]);
				RequireLength(a, u + 2 + v + 2);
				payload = StringHelper.yV(a, u + 2, v);
				u += 2 + v;
				int z = PacketBuffer2.MakeWord(a[u], a[u + 1]);
				RequireLength(a, u + 2 + z);
				auxiliaryPayload = StringHelper.yV(a, u + 2, z);
			}
		}

		public void CopyFromHeader(FileHeader a)
		{
			// Originator and destination are swapped, so this record is addressed back from the
			// header's destination to its originator; the header's security data becomes the
			// payload, and fields not assigned here keep their values.
			virtualFileName = a.GetVirtualFileName();
			fileDate = a.GetVirtualFileDate();
			fileTime = a.GetVirtualFileTime();
			userData = a.GetUserData();
			destination = a.GetOriginator();
			originator = a.GetDestination();
			payload = a.GetSecurityData();
		}

		/// <summary>
		/// Writes the positive end-to-end response record.
		/// </summary>
		public void WriteEnvelope(PacketBuffer2 a, int c, CertStoreSettings f, object i, bool u)
		{
			a.WriteString("E");
			a.WriteFixedString(virtualFileName, 26, "Virtual File Name");
			byte[] v, z;
			SmimeProcessor2 aa;
			if (c >= 2)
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
			// The user data field is always written blank, whatever userData holds.
			a.WriteFixedString("", 8, "User Data");
			a.WriteFixedString(destination, 25, "Destination");
			a.WriteFixedString(originator, 25, "Originator");
			if (c == 3)
			{
				// u writes the stored blocks unchanged, including a signature saved by an earlier
				// signed write. Each length goes out as two bytes, high first, so a block must be
				// under 65536 bytes.
				if (u)
				{
					v = payload;
					z = auxiliaryPayload;
					a.WriteLowByte(v.Length >> 8 & 255);
					a.WriteLowByte(v.Length & 255);
					a.WriteBytes(v);
					a.WriteLowByte(z.Length >> 8 & 255);
					a.WriteLowByte(z.Length & 255);
					a.WriteBytes(z);
				}
				else if (f != null)
				{
					v = payload;
					aa = new SmimeProcessor2(null, i);
					aa.SetApplyBase64(false);
					aa.ReadSetting("IncludeHeaders=false");
					aa.ReadSetting("IncludeInternalHeaders=false");
					aa.SetSigningCertificate(f);
					// The signature covers BuildVirtualFileHeader at this level, not the record
					// bytes just written.
					aa.SetInputBytes(BuildVirtualFileHeader(c));
					aa.SetUseTransferEncoding(false);
					aa.Sign();
					z = aa.GetOutputBytes();
					a.WriteLowByte(v.Length >> 8 & 255);
					a.WriteLowByte(v.Length & 255);
					a.WriteBytes(v);
					a.WriteLowByte(z.Length >> 8 & 255);
					a.WriteLowByte(z.Length & 255);
					a.WriteBytes(z);
					auxiliaryPayload = z;
				}
				else
				{
					// Four zero bytes form two zero-length words, and the stored blocks are
					// cleared to match.
					a.WriteBytes(new byte[4]);
					payload = new byte[0];
					auxiliaryPayload = new byte[0];
				}
			}
			else
			{
				payload = new byte[0];
				auxiliaryPayload = new byte[0];
			}
		}

		/// <summary>
		/// Writes the negative end-to-end response record.
		/// </summary>
		public void WriteNotification(PacketBuffer2 a, int c, CertStoreSettings f, object i, bool u)
		{
			// The creator and reason text get their defaults before anything is written or signed,
			// so the signed header and the record carry the same creator.
			if (creator.Length == 0)
			{
				creator = originator;
			}
			if (reasonText == null)
			{
				reasonText = "";
			}
			byte[] v = StringHelper.wC(reasonText);
			a.WriteString("N");
			a.WriteFixedString(virtualFileName, 26, "Virtual File Name");
			if (c >= 2)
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
			a.WriteNumericField(reasonCode, 2, "Reason code");
			// The length counts the bytes in v and must fit three digits, so more than 999 bytes
			// throws code 202.
			a.WriteNumericField(v.Length, 3, "Reason text length");
			a.WriteBytes(v);
			if (c == 3)
			{
				if (u)
				{
					byte[] z = payload;
					byte[] aa = auxiliaryPayload;
					a.WriteLowByte(z.Length >> 8 & 255);
					a.WriteLowByte(z.Length & 255);
					a.WriteBytes(z);
					a.WriteLowByte(aa.Length >> 8 & 255);
					a.WriteLowByte(aa.Length & 255);
					a.WriteBytes(aa);
				}
				else if (f != null)
				{
					byte[] z = payload;
					SmimeProcessor2 ab = new SmimeProcessor2(null, i);
					ab.SetApplyBase64(false);
					ab.ReadSetting("IncludeHeaders=false");
					ab.ReadSetting("IncludeInternalHeaders=false");
					ab.SetSigningCertificate(f);
					ab.SetInputBytes(BuildVirtualFileHeader(c));
					ab.SetUseTransferEncoding(false);
					ab.Sign();
					byte[] aa = ab.GetOutputBytes();
					a.WriteLowByte(z.Length >> 8 & 255);
					a.WriteLowByte(z.Length & 255);
					a.WriteBytes(z);
					a.WriteLowByte(aa.Length >> 8 & 255);
					a.WriteLowByte(aa.Length & 255);
					a.WriteBytes(aa);
					// Saving the signature lets a later call with u set resend it without signing
					// again.
					auxiliaryPayload = aa;
				}
				else
				{
					a.WriteBytes(new byte[4]);
					payload = new byte[0];
					auxiliaryPayload = new byte[0];
				}
			}
			else
			{
				payload = new byte[0];
				auxiliaryPayload = new byte[0];
			}
		}
	}
}
