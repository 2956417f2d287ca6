namespace fi240Q
{
	using System;
	
	internal sealed class IAR
	{
		private string lockedFilename;
		private string createdDate;
		private string createdTime;
		private string userData;
		private string senderId;
		private string to_receiverId;
		private byte[] contentXml;
		private byte[] signatureBlockXml;
		private string creator;
		private string reasonText;
		private int reason;
		private bool bIncludePEMHeader;
		
		public IAR()
		{
			initialize();
		}
		private void  initialize()
		{
			lockedFilename = "";
			createdDate = "";
			createdTime = "";
			userData = "";
			senderId = "";
			to_receiverId = "";
			contentXml = new byte[0];
			signatureBlockXml = new byte[0];
			creator = "";
			reasonText = "";
			reason = 0;
			bIncludePEMHeader = true;
		}
		
		public string x()
		{
			return lockedFilename;
		}
		
		public string B(string dateFmt)
		{
			string retval = IAW.C(createdDate, createdTime, dateFmt);
			return retval;
		}
		
		public string I()
		{
			return to_receiverId;
		}
		
		public string s()
		{
			return senderId;
		}
		
		public byte[] g()
		{
			return contentXml;
		}
		
		public string m()
		{
			string retval = "";
			
			if (contentXml.Length > 0)
			{
				retval = KWe.s(contentXml);
			}
			
			return retval;
		}
		
		public byte[] Q()
		{
			return signatureBlockXml;
		}
		
		public string e()
		{
			
			string retval = "";
			
			if (signatureBlockXml.Length > 0)
			{
				retval = KWe.s(signatureBlockXml);
			}
			
			return retval;
		}
		
		public string h()
		{
			return creator;
		}
		
		public string u()
		{
			return reasonText;
		}
		
		public int Fl()
		{
			return reason;
		}
		
		public bool FF()
		{
			return bIncludePEMHeader;
		}
		
		// setters
		
		public void F(string rText)
		{
			// Keeps any existing non-empty text; h overwrites it unconditionally.
			if (reasonText == null || reasonText.Length == 0)
			{
				reasonText = rText;
			}
			return ;
		}
		
		public void h(string rCode)
		{
			reasonText = rCode;
			return ;
		}
		
		public void C(int rInt)
		{
			if (reason == 0)
			{
				reason = rInt;
			}
			return ;
		}
		
		public void I(int rInt)
		{
			reason = rInt;
			return ;
		}
		
		public void j(bool val)
		{
			bIncludePEMHeader = val;
			return ;
		}
		
		public byte[] Q(int version)
		{
			IAP buf = new IAP(false);
			
			// Uses the same widths as the written records (26, then 8/10 or 6/6, then 25 and 25),
			// with no command letter or reserved fields, and ends with the raw contentXml.
			buf.p(lockedFilename, 26, "Virtual File Name");
			
			if (version >= 2)
			{
				buf.p(createdDate, 8, "Virtual File Date");
				buf.p(createdTime, 10, "Virtual File Time");
			}
			else
			{
				buf.p(createdDate, 6, "Virtual File Date");
				buf.p(createdTime, 6, "Virtual File Time");
			}
			
			buf.p(to_receiverId, 25, "Destination");
			buf.p(senderId, 25, "Originator");
			
			// Creator is included only when the reason is non-zero and bIncludePEMHeader is set.
			if (reason != 0)
			{
				if (bIncludePEMHeader)
				{
					buf.p(creator, 25, "Creator");
				}
			}
			
			buf.y(contentXml);
			
			byte[] retbuf = buf.F();
			return retbuf;
		}
		
		public void B(byte[] buf, int off, int version)
		{
			initialize();
			
			// off is the position of the command letter, so the name starts at off + 1 and spans
			// 26 bytes.
			lockedFilename = KWe.Oh(buf, off + 1, 26).Trim();
			
			// Both layouts end the time at off + 48. Version 2 and up skips 3 reserved bytes and
			// then reads 8 + 10; older versions skip 9 and read 6 + 6.
			if (version >= 2)
			{
				createdDate = KWe.Oh(buf, off + 30, 8);
				createdTime = KWe.Oh(buf, off + 38, 10);
			}
			else
			{
				createdDate = KWe.Oh(buf, off + 36, 6);
				createdTime = KWe.Oh(buf, off + 42, 6);
			}
			
			userData = KWe.Oh(buf, off + 48, 8).Trim();
			to_receiverId = KWe.Oh(buf, off + 56, 25).Trim();
			senderId = KWe.Oh(buf, off + 81, 25).Trim();
			
			// Version 3 carries a two-byte big-endian length at off + 106, then the content, then
			// a second two-byte length and the signature block. CheckRange guards each block read.
			bool xml_length_missing = (version != 3) || (buf[off + 107] == 0);
			if (!xml_length_missing)
			{
				int len = IAP.u(buf[off + 106], buf[off + 107]);
				CheckRange(buf, off + 108, len);
				contentXml = KWe.B(buf, off + 108, len);
				int off2 = off + 108 + len;
				CheckRange(buf, off2, 2);
				int len2 = IAP.u(buf[off2], buf[off2 + 1]);
				CheckRange(buf, off2 + 2, len2);
				signatureBlockXml = KWe.B(buf, off2 + 2, len2);
			}
			
			return ;
		}
		
		public void F(byte[] buf, int off, int version)
		{
			initialize();
			
			lockedFilename = KWe.Oh(buf, off + 1, 26).Trim();
			
			// Positions follow the version 2+ layout written by F(IAP): 6 reserved bytes after the
			// name, then date 8, time 10, three 25-byte ids, a 2-digit reason, and a 3-digit text
			// length at off + 128.
			createdDate = KWe.Oh(buf, off + 33, 8);
			createdTime = KWe.Oh(buf, off + 41, 10);
			to_receiverId = KWe.Oh(buf, off + 51, 25).Trim();
			senderId = KWe.Oh(buf, off + 76, 25).Trim();
			creator = KWe.Oh(buf, off + 101, 25).Trim();
			// int.Parse throws FormatException when the reason or length field is not numeric.
			reason = int.Parse(KWe.Oh(buf, off + 126, 2));
			int len = int.Parse(KWe.Oh(buf, off + 128, 3));
			CheckRange(buf, off + 131, len);
			reasonText = KWe.Oh(buf, off + 131, len);
			
			if (version == 3)
			{
				CheckRange(buf, off + 131 + len, 2);
			}
			
			bool xml_length_missing = (version != 3) || (buf[off + 131 + len + 1] == 0);
			if (!xml_length_missing)
			{
				int off2 = off + 131 + len;
				int len2 = IAP.u(buf[off2], buf[off2 + 1]);
				CheckRange(buf, off2 + 2, len2);
				contentXml = KWe.B(buf, off2 + 2, len2);
				off2 += 2 + len2;
				CheckRange(buf, off2, 2);
				int len3 = IAP.u(buf[off2], buf[off2 + 1]);
				CheckRange(buf, off2 + 2, len3);
				signatureBlockXml = KWe.B(buf, off2 + 2, len3);
			}
			
			return ;
		}
		
		private static void CheckRange(byte[] buf, int off, int len)
		{
			// The check is written as off > buf.Length - len so that off + len cannot overflow; a
			// negative offset or length also fails.
			if (off < 0 || len < 0 || off > buf.Length - len)
			{
				throw new IUF(0, "Packet too short.");
			}
		}
		
		public void A(IAW fi)
		{
			lockedFilename = fi.n();
			createdDate = fi.h();
			createdTime = fi.Q();
			userData = fi.e();
			to_receiverId = fi.w();
			senderId = fi.p();
			contentXml = fi.j();
			return ;
		}
		
		/// <summary>
		/// Up to the originator the record is 106 bytes in both layouts, so the version 3 length
		/// lands at off + 106, as B(byte[]) expects. User Data is always written blank here, not
		/// from userData.
		/// </summary>
		public void B(IAP buf, int version, CxB wss, object logObj, bool hasXmlProps)
		{
			buf.h("E");
			buf.p(lockedFilename, 26, "Virtual File Name");
			
			if (version >= 2)
			{
				buf.p("", 3, "Reserved");
				buf.p(createdDate, 8, "Virtual File Date");
				buf.p(createdTime, 10, "Virtual File Time");
			}
			else
			{
				buf.p("", 9, "Reserved");
				buf.p(createdDate, 6, "Virtual File Date");
				buf.p(createdTime, 6, "Virtual File Time");
			}
			
			buf.p("", 8, "User Data");
			buf.p(to_receiverId, 25, "Destination");
			buf.p(senderId, 25, "Originator");
			
			if (version == 3)
			{
				if (hasXmlProps)
				{
					byte[] len4 = contentXml;
					byte[] slen = signatureBlockXml;
					// The two-byte prefix holds only the low 16 bits of the length: 300 becomes 01
					// 2C.
					buf.T((len4.Length >> 8) & 0xff);
					buf.T(len4.Length & 0xff);
					buf.y(len4);
					buf.T((slen.Length >> 8) & 0xff);
					buf.T(slen.Length & 0xff);
					buf.y(slen);
				}
				else if (wss != null)
				{
					byte[] manifest = contentXml;
					// KCZ receives Q(version), so its output depends on the header fields as they
					// stand at this point; that output is kept as signatureBlockXml.
					KCZ w = new KCZ(null, logObj);
					w.OQ(false);
					w.NP("IncludeHeaders=false");
					w.NP("IncludeInternalHeaders=false");
					w.C(wss);
					w.Ft(Q(version));
					w.A(false);
					w.r();
					byte[] sls = w.rP();
					buf.T((manifest.Length >> 8) & 0xff);
					buf.T(manifest.Length & 0xff);
					buf.y(manifest);
					buf.T((sls.Length >> 8) & 0xff);
					buf.T(sls.Length & 0xff);
					buf.y(sls);
					signatureBlockXml = sls;
				}
				else
				{
					// Four zero bytes are two empty length-prefixed blocks, which matches the
					// cleared fields.
					buf.y(new byte[4]);
					contentXml = new byte[0];
					signatureBlockXml = new byte[0];
				}
			}
			else
			{
				// Versions before 3 write no blocks, so both fields are cleared to match.
				contentXml = new byte[0];
				signatureBlockXml = new byte[0];
			}
			
			return ;
		}
		
		public void F(IAP buf, int version, CxB wss, object logObj, bool hasXmlProps)
		{
			
			// The creator is defaulted before Q(version) runs below, so the KCZ input includes it
			// when the reason is non-zero.
			if (creator.Length == 0)
			{
				creator = senderId;
			}
			
			if (reasonText == null)
			{
				reasonText = "";
			}

			byte[] btext = KWe.FV(reasonText);
			
			buf.h("N");
			buf.p(lockedFilename, 26, "Virtual File Name");
			
			if (version >= 2)
			{
				buf.p("", 6, "Reserved");
				buf.p(createdDate, 8, "Virtual File Date");
				buf.p(createdTime, 10, "Virtual File Time");
			}
			else
			{
				buf.p("", 9, "Reserved");
				buf.p(createdDate, 6, "Virtual File Date");
				buf.p(createdTime, 6, "Virtual File Time");
			}
			
			buf.p(to_receiverId, 25, "Destination");
			buf.p(senderId, 25, "Originator");
			buf.p(creator, 25, "Creator");
			// The reason is zero-padded to 2 digits and the text length to 3, so reason text over
			// 999 bytes throws IUF 202.
			buf.C(reason, 2, "Reason code");
			buf.C(btext.Length, 3, "Reason text length");
			buf.y(btext);
			
			if (version == 3)
			{
				if (hasXmlProps)
				{
					byte[] len4 = contentXml;
					byte[] slen = signatureBlockXml;
					buf.T((len4.Length >> 8) & 0xff);
					buf.T(len4.Length & 0xff);
					buf.y(len4);
					buf.T((slen.Length >> 8) & 0xff);
					buf.T(slen.Length & 0xff);
					buf.y(slen);
				}
				else if (wss != null)
				{
					byte[] manifest = contentXml;
					KCZ w = new KCZ(null, logObj);
					w.OQ(false);
					w.NP("IncludeHeaders=false");
					w.NP("IncludeInternalHeaders=false");
					w.C(wss);
					w.Ft(Q(version));
					w.A(false);
					w.r();
					byte[] sls = w.rP();
					buf.T((manifest.Length >> 8) & 0xff);
					buf.T(manifest.Length & 0xff);
					buf.y(manifest);
					buf.T((sls.Length >> 8) & 0xff);
					buf.T(sls.Length & 0xff);
					buf.y(sls);
					signatureBlockXml = sls;
				}
				else
				{
					buf.y(new byte[4]);
					contentXml = new byte[0];
					signatureBlockXml = new byte[0];
				}
			}
			else
			{
				contentXml = new byte[0];
				signatureBlockXml = new byte[0];
			}
			return ;
		}
	}
}
