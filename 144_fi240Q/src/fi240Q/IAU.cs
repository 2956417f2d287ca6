/*
 * Holds the session parameters of an "X" record, with defaults set by n, and maps between its
 * letter codes and small integers. D(byte[], off) parses the record at off, and D(IAP) writes the
 * same 61-byte layout. That layout is: the letter, a level digit, a 25-byte id, an 8-byte
 * password, a 5-digit buffer size, four one-letter flags, a 3-digit credit, 5 bytes holding the
 * long-format flag or blanks, 8 bytes of user data and a one-byte terminator.
 */
namespace fi240Q
{
	using System;
	

	internal sealed class IAU
	{
		private string remoteSsid;
		private string remotePassword;
		private string userData;
		private string restartFlag;
		private string compressionFlag;
		private string specialLogicFlag;
		private string sendRecvCap;
		private string longFormat;
		private int level;
		private int dataExBufSize;
		private int credit;
		private byte[] terminator;
		
		public IAU()
		{
			n();
		}
		
		public void n()
		{
			remoteSsid = "";
			remotePassword = "";
			userData = "";
			restartFlag = "Y";
			compressionFlag = "N";
			specialLogicFlag = "N";
			sendRecvCap = "B";
			longFormat = "N";
			level = 1;
			dataExBufSize = 2048;
			credit = 99;
			terminator = CtB.eex;
		}
		
		public string k()
		{
			return remoteSsid;
		}
		
		public string D()
		{
			return remotePassword;
		}
		
		public string I()
		{
			return restartFlag;
		}
		
		public int r()
		{
			// Maps B, S and R to 0, 1 and 2, and any other value to 0; F does the reverse with the
			// same fallback to B.
			if (KWe.FY(sendRecvCap, "B"))
				return 0;
			if (KWe.FY(sendRecvCap, "S"))
				return 1;
			if (KWe.FY(sendRecvCap, "R"))
				return 2;
			
			return 0;
		}
		
		public int j()
		{
			return dataExBufSize;
		}
		
		public int T()
		{
			return credit;
		}
		
		public int C()
		{
			
			// Levels 1, 2, 4 and 5 map to 0 through 3, and anything else, including 3, reports 3.
			// m is the inverse, so no setter produces level 3.
			switch (level)
			{
				
				case 1:  return 0;
				
				case 2:  return 1;
				
				case 4:  return 2;
				
				case 5:  return 3;
				
				default:  return 3;
			}
		}
		
		public bool h()
		{
			bool retval = IsYes(longFormat);
			return retval;
		}
		
		public void v(string ssid)
		{
			remoteSsid = ssid;
			return ;
		}
		
		public void C(string pw)
		{
			remotePassword = pw;
			return ;
		}
		
		public void k(string ft)
		{
			restartFlag = ft;
			return ;
		}
		
		public void F(int srCap)
		{
			if (srCap == 0)
				sendRecvCap = "B";
			else if (srCap == 2)
				sendRecvCap = "R";
			else if (srCap == 1)
				sendRecvCap = "S";
			else
				sendRecvCap = "B";
			return ;
		}
		
		public void u(int dataExBufSize)
		{
			this.dataExBufSize = dataExBufSize;
			return ;
		}
		
		public void w(int credit)
		{
			this.credit = credit;
			return ;
		}
		
		public void m(int etm)
		{
			
			switch (etm)
			{
				
				case 0:  level = 1;
					break;
				
				case 1:  level = 2;
					break;
				
				case 2:  level = 4;
					break;
				
				case 3:  level = 5;
					break;
				
				default:  level = 5;
					break;
			}
			
			return ;
		}
		
		public void s(bool bLongFormat)
		{
			longFormat = YesNo(bLongFormat);
			return ;
		}
		
		private bool IsYes(string c)
		{
			bool retval = KWe.FY(c, "Y");
			return retval;
		}
		
		private string YesNo(bool value)
		{
			string retval = value?"Y":"N";
			return retval;
		}
		
		public bool B()
		{
			// Long format requires both level 5 or above and a flag of Y.
			bool retval = level >= 5 && IsYes(longFormat);
			return retval;
		}
		
		public void D(byte[] buf, int off)
		{
			n();
			level = int.Parse(KWe.Oh(buf, off + 1, 1));
			remoteSsid = KWe.Oh(buf, off + 2, 25).Trim();
			remotePassword = KWe.Oh(buf, off + 27, 8).Trim();
			dataExBufSize = int.Parse(KWe.Oh(buf, off + 35, 5));
			sendRecvCap = KWe.Oh(buf, off + 40, 1).Trim();
			compressionFlag = KWe.Oh(buf, off + 41, 1).Trim();
			restartFlag = KWe.Oh(buf, off + 42, 1).Trim();
			specialLogicFlag = KWe.Oh(buf, off + 43, 1).Trim();
			credit = int.Parse(KWe.Oh(buf, off + 44, 3));
			
			// The flag byte at off + 47 exists only for level 5 and up; otherwise longFormat keeps
			// its default of N.
			if (level >= 5)
				longFormat = KWe.Oh(buf, off + 47, 1).Trim();
			
			userData = KWe.Oh(buf, off + 52, 8).Trim();
			terminator = KWe.B(buf, off + 60, 1);
		}
		
		public void D(IAP buf)
		{
			buf.h("X");
			// The level is written as decimal text and parsed back as a single character, so it
			// must stay one digit.
			buf.h("" + level);
			buf.p(remoteSsid, 25, "Remote SSID code");
			buf.p(remotePassword, 8, "Remote Password");
			buf.C(dataExBufSize, 5, "Data Exchange Buffer Size");
			buf.p(sendRecvCap, 1, "Send/Receive Capabilities");
			buf.h(compressionFlag);
			buf.h(restartFlag);
			buf.h(specialLogicFlag);
			buf.C(credit, 3, "Credit");
			
			bool usesLongFormSeg = level >= 5;
			
			if (!usesLongFormSeg)
			{
				buf.p("", 5, "Reserved");
			}
			else
			{
				// Written from B(), which in this branch equals whether longFormat is Y, so any
				// other stored value goes out as N.
				buf.h(B()?"Y":"N");
				buf.p("", 4, "Reserved");
			}
			
			buf.p(userData, 8, "User Data");
			buf.y(terminator);
			return ;
		}
		
		public bool s()
		{
			// True for B and R; S and any other value give false.
			bool retval = KWe.FY(sendRecvCap, "B") || KWe.FY(sendRecvCap, "R");
			return retval;
		}
	}
}
