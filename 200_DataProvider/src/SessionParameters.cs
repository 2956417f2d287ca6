/*
 * Holds session start parameters, parses them from a received "X" record and writes them back in
 * the same fixed layout. Protocol levels are stored as wire digits 1, 2, 4 or 5 while the code
 * methods expose 0 to 3, and capabilities are stored as the letters B, S or R behind integer
 * codes. ReadFromBytes calls Reset first, so anything the record does not carry keeps its default.
 */
using System;
using System.Security.Cryptography;
#pragma warning disable 0219

namespace DataProvider
{
	/// <summary>
	/// Represents the session start parameters record.
	/// </summary>
	internal sealed class SessionParameters
	{
		private const int CapabilityBoth = 0;
		private const int CapabilitySend = 1;
		private const int CapabilityReceive = 2;

		private const int ProtocolLevelCode1 = 0;
		private const int ProtocolLevelCode2 = 1;
		private const int ProtocolLevelCode4 = 2;
		private const int ProtocolLevelCode5 = 3;

		private string remoteSsid;
		private string remotePassword;
		private string userData;
		private string flagOne;
		private string compressionFlag;
		private string specialLogicFlag;
		private string capabilities;
		private string extendedFlag;
		private int protocolLevel;
		private int bufferSize;
		private int credit;
		/// <summary>
		/// One byte that WriteRecord appends after the user data; ReadFromBytes replaces the
		/// default with the byte at offset 60.
		/// </summary>
		private byte[] trailer;

		public SessionParameters()
		{
			Reset();
		}

		/// <summary>
		/// Default initializer.
		/// </summary>
		public void Reset()
		{
			remoteSsid = "";
			remotePassword = "";
			userData = "";
			flagOne = "Y";
			compressionFlag = "N";
			specialLogicFlag = "N";
			capabilities = "B";
			extendedFlag = "N";
			protocolLevel = 1;
			bufferSize = 2048;
			credit = 99;
			trailer = ByteConstants.f;
		}

		public string GetRemoteSsid()
		{
			string a = remoteSsid;
			return a;
		}

		public string GetRemotePassword()
		{
			string a = remotePassword;
			return a;
		}

		public string GetFlagOne()
		{
			string a = flagOne;
			return a;
		}

		/// <summary>
		/// Any unrecognized letter falls back to CapabilityBoth.
		/// </summary>
		public int GetCapabilityCode()
		{
			int a;
			if (StringHelper.sj(capabilities, "B"))
			{
				a = CapabilityBoth;
			}
			else if (StringHelper.sj(capabilities, "S"))
			{
				a = CapabilitySend;
			}
			else if (StringHelper.sj(capabilities, "R"))
			{
				a = CapabilityReceive;
			}
			else
			{
				a = CapabilityBoth;
			}
			return a;
		}

		public int GetBufferSize()
		{
			int a = bufferSize;
			return a;
		}

		/// <summary>
		/// Gets the default data block credit.
		/// </summary>
		public int GetCredit()
		{
			int a = credit;
			return a;
		}

		/// <summary>
		/// Gets the protocol level code.
		/// </summary>
		/// <value>The protocol level code.</value>
		public int GetProtocolLevelCode()
		{
			int a;
			// Maps wire level 1, 2, 4 or 5 to code 0 to 3; any other level, such as 3, reports
			// code 3 just as level 5 would.
			switch (protocolLevel)
			{

				case 1:
					a = ProtocolLevelCode1;
					break;

				case 2:
					a = ProtocolLevelCode2;
					break;

				case 4:
					a = ProtocolLevelCode4;
					break;

				case 5:
					a = ProtocolLevelCode5;
					break;

				default:
					a = ProtocolLevelCode5;
					break;
			}
			return a;
		}

		/// <summary>
		/// Gets whether the extended flag is set.
		/// </summary>
		public bool HasExtendedFlag()
		{
			bool a = IsYes(extendedFlag);
			return a;
		}

		public void SetRemoteSsid(string a)
		{
			remoteSsid = a;
		}

		public void SetRemotePassword(string a)
		{
			remotePassword = a;
		}

		public void SetFlagOne(string a)
		{
			flagOne = a;
		}

		public void SetCapabilityCode(int a)
		{
			if (a == CapabilityBoth)
			{
				capabilities = "B";
			}
			else if (a == CapabilityReceive)
			{
				capabilities = "R";
			}
			else if (a == CapabilitySend)
			{
				capabilities = "S";
			}
			else
			{
				capabilities = "B";
			}
		}

		public void SetBufferSize(int a)
		{
			bufferSize = a;
		}

		public void SetCredit(int a)
		{
			credit = a;
		}

		public void SetProtocolLevel(int a)
		{
			int o = a;
			{
				// Inverse of GetProtocolLevelCode; an unknown code selects level 5, so a received
				// level 3 passed through both methods becomes 5.
				switch (o)
				{

					case ProtocolLevelCode1:
						protocolLevel = 1;
						break;

					case ProtocolLevelCode2:
						protocolLevel = 2;
						break;

					case ProtocolLevelCode4:
						protocolLevel = 4;
						break;

					case ProtocolLevelCode5:
						protocolLevel = 5;
						break;

					default:
						protocolLevel = 5;
						break;
				}
			}
		}

		public void SetExtendedFlag(bool a)
		{
			extendedFlag = ToYesNo(a);
		}

		/// <summary>
		/// Returns whether the flag is set.
		/// </summary>
		private bool IsYes(string a)
		{
			bool o = StringHelper.sj(a, "Y");
			return o;
		}

		private string ToYesNo(bool a)
		{
			string o = a ? "Y" : "N";
			return o;
		}

		/// <summary>
		/// Gets whether the extended flag is set and supported by the protocol level.
		/// </summary>
		public bool IsExtendedMode()
		{
			// The flag counts only at level 5 or above, so a Y flag at level 4 still gives false.
			bool a = protocolLevel >= 5 && IsYes(extendedFlag);
			return a;
		}

		/// <summary>
		/// Initializes the properties from received binary data.
		/// </summary>
		public void ReadFromBytes(byte[] a, int o)
		{
			Reset();
			// Offset o holds the record type; int.Parse throws if the level, buffer size or credit
			// field is not numeric.
			protocolLevel = int.Parse(StringHelper.yi(a, o + 1, 1));
			remoteSsid = StringHelper.yi(a, o + 2, 25).Trim();
			remotePassword = StringHelper.yi(a, o + 27, 8).Trim();
			bufferSize = int.Parse(StringHelper.yi(a, o + 35, 5));
			capabilities = StringHelper.yi(a, o + 40, 1).Trim();
			compressionFlag = StringHelper.yi(a, o + 41, 1).Trim();
			flagOne = StringHelper.yi(a, o + 42, 1).Trim();
			specialLogicFlag = StringHelper.yi(a, o + 43, 1).Trim();
			credit = int.Parse(StringHelper.yi(a, o + 44, 3));
			// Below level 5 the extended flag keeps the "N" set by Reset; bytes o+48 to o+51 are
			// reserved and skipped.
			if (protocolLevel >= 5)
			{
				extendedFlag = StringHelper.yi(a, o + 47, 1).Trim();
			}
			userData = StringHelper.yi(a, o + 52, 8).Trim();
			trailer = StringHelper.yV(a, o + 60, 1);
		}

		/// <summary>
		/// Writes the session start record to the packet.
		/// </summary>
		public void WriteRecord(PacketBuffer2 a)
		{
			// Layout: type 1, level 1, SSID 25, password 8, buffer size 5, four one-byte flags,
			// credit 3, five bytes of extended flag or reserve, user data 8, trailer, placing user
			// data at offset 52 and the trailer at 60 as ReadFromBytes expects.
			a.WriteString("X");
			a.WriteString(protocolLevel + "");
			a.WriteFixedString(remoteSsid, 25, "Remote SSID code");
			a.WriteFixedString(remotePassword, 8, "Remote Password");
			a.WriteNumericField(bufferSize, 5, "Data Exchange Buffer Size");
			a.WriteFixedString(capabilities, 1, "Send/Receive Capabilities");
			// These three flags are written unpadded, so each must hold exactly one character or
			// every later field shifts.
			a.WriteString(compressionFlag);
			a.WriteString(flagOne);
			a.WriteString(specialLogicFlag);
			a.WriteNumericField(credit, 3, "Credit");
			if (protocolLevel < 5)
			{
				a.WriteFixedString("", 5, "Reserved");
			}
			else
			{
				// Writes IsExtendedMode rather than the raw flag, which at this level equals
				// whether the flag is Y.
				a.WriteString(IsExtendedMode() ? "Y" : "N");
				a.WriteFixedString("", 4, "Reserved");
			}
			a.WriteFixedString(userData, 8, "User Data");
			a.WriteBytes(trailer);
		}

		/// <summary>
		/// Returns whether receiving is supported.
		/// </summary>
		public bool CanReceive()
		{
			// Only B or R return true; S or any other letter gives false.
			bool a = StringHelper.sj(capabilities, "B") || StringHelper.sj(capabilities, "R");
			return a;
		}
	}
}
