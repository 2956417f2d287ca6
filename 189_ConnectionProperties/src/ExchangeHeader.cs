using System;

namespace ConnectionProperties
{

	/// <summary>
	/// The implementation of the begin records.
	/// </summary>
	internal sealed class ExchangeHeader
	{

		/// <summary>
		/// The SSID code sent by the remote side.
		/// </summary>
		private string remoteSsidCode = null;

		/// <summary>
		/// The authentication token, most often a password.
		/// </summary>
		private string remotePassword = null;

		/// <summary>
		/// Application-specific user data text.
		/// </summary>
		private string userData = null;

		/// <summary>
		/// A Y/N option flag.
		/// </summary>
		private string receiveFlag = null;

		/// <summary>
		/// A Y/N option flag.
		/// </summary>
		private string exchangeFlag = null;

		/// <summary>
		/// A Y/N option flag.
		/// </summary>
		private string extendedFlag = null;

		/// <summary>
		/// Mode of communication; B (both), S (send only), R (receive only).
		/// </summary>
		private string capability = null;

		/// <summary>
		/// A Y/N option flag used from protocol level 5.
		/// </summary>
		private string extraFlag = null;

		/// <summary>
		/// The protocol level; 1, 2, 4 and 5 are supported.
		/// </summary>
		private int protocolLevel = 1;

		/// <summary>
		/// The requested buffer size.
		/// </summary>
		private int bufferSize = 2048;

		/// <summary>
		/// The requested credit size.
		/// </summary>
		private int credit = 99;

		/// <summary>
		/// Optional binary data
		/// </summary>
		private byte[] trailer = null;

		/// <summary>
		/// Creates a new begin session packet.
		/// </summary>
		public ExchangeHeader()
		{
			Reset();
		}

		/// <summary>
		/// Resets the values of the begin record packet to the
		/// default values.
		/// </summary>
		public void Reset()
		{
			remoteSsidCode = "";
			remotePassword = "";
			userData = "";
			receiveFlag = "Y";
			exchangeFlag = "N";
			this.extendedFlag = "N";
			capability = "B";
			this.extraFlag = "N";
			protocolLevel = 1;
			this.bufferSize = 2048;
			credit = 99;
			trailer = EmptyBytes.x;
		}

		/*
		* Get the mailbox id.
		*/
		public string GetRemoteSsidCode()
		{
			string b = remoteSsidCode;
			return b;
		}

		/*
		* Gets the password.
		*/
		public string GetRemotePassword()
		{
			string b = remotePassword;
			return b;
		}

		public string GetReceiveFlag()
		{
			string b = receiveFlag;
			return b;
		}

		/*
		* Gets a value indicating the send/receive capability.
		*/
		public int GetCapabilityCode()
		{
			int b;
			if (StringUtil.Ai(capability, "B"))
			{
				b = 0;
			}
			else if (StringUtil.Ai(capability, "S"))
			{
				b = 1;
			}
			else if (StringUtil.Ai(capability, "R"))
			{
				b = 2;
			}
			else
			{
				b = 0;
			}
			return b;
		}

		/*
		* Gets the maximum receive data exchange buffer size.
		*/
		public int GetBufferSize()
		{
			int b = this.bufferSize;
			return b;
		}

		/*
		* Gets the number of credits requested/desired.
		*/
		public int GetCredit()
		{
			int b = credit;
			return b;
		}

		/*
		* Gets the implementation version.
		*/
		public int GetProtocolCode()
		{
			int b;
			switch (protocolLevel)
			{
			case 1:
				b = 0;
				break;
			case 2:
				b = 1;
				break;
			case 4:
				b = 2;
				break;
			case 5:
				b = 3;
				break;
			default:
				b = 3;
				break;
			}
			return b;
		}

		public bool IsExtraFlagSet()
		{
			bool b = IsYes(this.extraFlag);
			return b;
		}



		/*
		* Sets the mailbox id.
		*/
		public void SetRemoteSsidCode(string b)
		{
			remoteSsidCode = b;
		}

		/*
		* Sets the password.
		*/
		public void SetRemotePassword(string b)
		{
			remotePassword = b;
		}

		public void SetReceiveFlag(string b)
		{
			receiveFlag = b;
		}



		/*
		* Sets a value indicating the send/receive capability.
		*/
		public void SetCapability(int b)
		{
			if (b == 0)
			{
				capability = "B";
			}
			else if (b == 2)
			{
				capability = "R";
			}
			else if (b == 1)
			{
				capability = "S";
			}
			else
			{
				capability = "B";
			}
		}

		/*
		* Sets the maximum receive data exchange buffer size.
		*/
		public void SetBufferSize(int b)
		{
			this.bufferSize = b;
		}

		/*
		* Sets the number of credits requested/desired.
		*/
		public void SetCredit(int b)
		{
			credit = b;
		}

		/*
		* Sets the implementation version.
		*/
		public void SetProtocolLevel(int b)
		{
			int d = b;
			switch (d)
			{
			case 0:
				protocolLevel = 1;
				break;
			case 1:
				protocolLevel = 2;
				break;
			case 2:
				protocolLevel = 4;
				break;
			case 3:
			default:
				protocolLevel = 5;
				break;
			}
		}

		public void SetExtraFlag(bool b)
		{
			this.extraFlag = ToYesNo(b);
		}

		/*
		* Converts a boolean parameter (y/n) into the boolean value.
		*/
		private bool IsYes(string b)
		{
			bool d = StringUtil.Ai(b, "Y");
			return d;
		}

		/*
		* Converts a boolean to a Y/N string.
		*/
		private string ToYesNo(bool b)
		{
			string d = b ? "Y" : "N";
			return d;
		}

	    public bool UsesExtendedProtocol()
	    {
	        var RealName = protocolLevel >= 5 && IsYes(extraFlag);
	        return RealName;
	    }

	    public void ReadFromBuffer(byte[] a, int c)
		{
			Reset();
			protocolLevel = int.Parse(StringUtil.EV(a, c + 1, 1));
			remoteSsidCode = StringUtil.EV(a, c + 2, 25).Trim();
			remotePassword = StringUtil.EV(a, c + 27, 8).Trim();
			this.bufferSize = int.Parse(StringUtil.EV(a, c + 35, 5));
			this.capability = StringUtil.EV(a, c + 40, 1).Trim();
			exchangeFlag = StringUtil.EV(a, c + 41, 1).Trim();
			receiveFlag = StringUtil.EV(a, c + 42, 1).Trim();
			this.extendedFlag = StringUtil.EV(a, c + 43, 1).Trim();
			credit = int.Parse(StringUtil.EV(a, c + 44, 3));

			if (protocolLevel >= 5)
			{
				this.extraFlag = StringUtil.EV(a, c + 47, 1).Trim();
			}

			userData = StringUtil.EV(a, c + 52, 8).Trim();
			trailer = StringUtil.V(a, c + 60, 1);
		}

		public void WriteToBuffer(PacketBuffer a)
		{
			a.WriteString("X");
			a.WriteString("" + protocolLevel);
			a.WriteFixedString(remoteSsidCode, 25, "Remote SSID code");
			a.WriteFixedString(remotePassword, 8, "Remote Password");
			a.WriteFixedNumber(this.bufferSize, 5, "Data Exchange Buffer Size");
			a.WriteFixedString(capability, 1, "Send/Receive Capabilities");
			a.WriteString(exchangeFlag);
			a.WriteString(receiveFlag);
			a.WriteString(this.extendedFlag);
			a.WriteFixedNumber(credit, 3, "Credit");

			if (protocolLevel >= 5)
			{
				a.WriteString(UsesExtendedProtocol() ? "Y" : "N");
				a.WriteFixedString("", 4, "Reserved");
			}
			else
			{
				a.WriteFixedString("", 5, "Reserved");
			}

			a.WriteFixedString(userData, 8, "User Data");
			a.WriteAll(trailer);
		}

		/*
		* IsBothWay
		*/
		public bool SupportsBidirectional()
		{
			bool b = StringUtil.Ai(capability, "B") || StringUtil.Ai(capability, "R");
			return b;
		}
	}
}
