/*
 * Holds the logon settings for an RFC connection and turns them into a single logon string. Most
 * settings live in TextBuffer3 fields. Each setter stores its value through the buffer's G call
 * and returns what G returns. Each getter reads the value back through w. The system number,
 * connection type and the SNC flag and quality level are plain fields whose setters always return
 * 0. BuildLogonString reads everything back through the getters and writes space-separated
 * KEY=value pairs. It chooses system-number or message-server addressing, and adds SNC pairs only
 * when SNC is switched on.
 */
namespace SapConnector
{
	internal sealed class ConnectionParameters:RfcParamBase
	{
		internal int systemNumber;
		internal int connectionType;
		/// <summary>
		/// Field initializers run before this body even though the fields are declared below it, so
		/// language already holds a buffer when G("EN") is called here.
		/// </summary>
		public ConnectionParameters()
		{
			systemNumber = 0;
			language.G("EN");
			connectionType = 0;
			useSnc = false;
			// -1 marks the quality of protection as unset; BuildLogonString leaves SNC_QOP out
			// while it has this value.
			sncQop = - 1;
		}
		internal TextBuffer3 client = new TextBuffer3();
		internal TextBuffer3 destination = new TextBuffer3();
		internal TextBuffer3 gatewayHost = new TextBuffer3();
		internal TextBuffer3 gatewayService = new TextBuffer3();
		internal TextBuffer3 appServerHost = new TextBuffer3();
		internal TextBuffer3 password = new TextBuffer3();
		internal TextBuffer3 user = new TextBuffer3();
		internal TextBuffer3 language = new TextBuffer3();
		internal TextBuffer3 sapRouter = new TextBuffer3();
		internal TextBuffer3 messageServerHost = new TextBuffer3();
		internal TextBuffer3 group = new TextBuffer3();
		internal TextBuffer3 r3Name = new TextBuffer3();
		internal TextBuffer3 sncMyName = new TextBuffer3();
		internal TextBuffer3 sncPartnerName = new TextBuffer3();
		internal TextBuffer3 sncLibrary = new TextBuffer3();
		private bool useSnc;
		private int sncQop;
		public string GetClient()
		{
			string result = this.client.w();
			return result;
		}
		public string GetDestination()
		{
			string result = this.destination.w();
			return result;
		}
		public string GetGatewayHost()
		{
			string result = this.gatewayHost.w();
			return result;
		}
		public string GetGatewayService()
		{
			string result = this.gatewayService.w();
			return result;
		}
		public string GetAppServerHost()
		{
			string result = this.appServerHost.w();
			return result;
		}
		public string GetPassword()
		{
			string result = this.password.w();
			return result;
		}
		public int GetSystemNumber()
		{
			int result = this.systemNumber;
			return result;
		}
		public string GetUser()
		{
			string result = this.user.w();
			return result;
		}
		public string GetLanguage()
		{
			string result = this.language.w();
			return result;
		}
		public string GetSapRouter()
		{
			string result = this.sapRouter.w();
			return result;
		}
		public int GetConnectionType()
		{
			int result = this.connectionType;
			return result;
		}
		public string GetMessageServerHost()
		{
			string result = this.messageServerHost.w();
			return result;
		}
		public string GetGroup()
		{
			string result = this.group.w();
			return result;
		}
		public string GetR3Name()
		{
			string result = this.r3Name.w();
			return result;
		}
		public string GetSncMyName()
		{
			string result = this.sncMyName.w();
			return result;
		}
		public string GetSncPartnerName()
		{
			string result = this.sncPartnerName.w();
			return result;
		}
		public string GetSncLibrary()
		{
			string result = this.sncLibrary.w();
			return result;
		}
		public bool UseSnc()
		{
			bool result = this.useSnc;
			return result;
		}
		public int GetSncQop()
		{
			int result = this.sncQop;
			return result;
		}
		public int SetClient(string value)
		{
			int result = this.client.G(value);
			return result;
		}
		public int SetDestination(string value)
		{
			int result = this.destination.G(value);
			return result;
		}
		public int SetGatewayHost(string value)
		{
			int result = this.gatewayHost.G(value);
			return result;
		}
		public int SetGatewayService(string value)
		{
			int result = this.gatewayService.G(value);
			return result;
		}
		public int SetAppServerHost(string value)
		{
			int result = this.appServerHost.G(value);
			return result;
		}
		public int SetPassword(string value)
		{
			int result = this.password.G(value);
			return result;
		}
		public int SetSystemNumber(int value)
		{
			this.systemNumber = value;
			int result = 0;
			return result;
		}
		public int SetUser(string value)
		{
			int result = this.user.G(value);
			return result;
		}
		public int SetLanguage(string value)
		{
			int result = this.language.G(value);
			return result;
		}
		public int SetSapRouter(string value)
		{
			int result = this.sapRouter.G(value);
			return result;
		}
		public int SetMessageServerHost(string value)
		{
			int result = this.messageServerHost.G(value);
			return result;
		}
		public int SetGroup(string value)
		{
			int result = this.group.G(value);
			return result;
		}
		public int SetR3Name(string value)
		{
			int result = this.r3Name.G(value);
			return result;
		}
		public int SetUseSnc(bool value)
		{
			this.useSnc = value;
			int result = 0;
			return result;
		}
		public int SetSncQop(int value)
		{
			this.sncQop = value;
			int result = 0;
			return result;
		}
		public int SetSncMyName(string value)
		{
			int result = this.sncMyName.G(value);
			return result;
		}
		public int SetSncPartnerName(string value)
		{
			int result = this.sncPartnerName.G(value);
			return result;
		}
		public int SetSncLibrary(string value)
		{
			int result = this.sncLibrary.G(value);
			return result;
		}
		public int SetConnectionType(int value)
		{
			if (value < 0 && value > 4)
			{
				throw new RfcException(817, "Invalid connection type value.");
			}
			this.connectionType = value;
			int result = 0;
			return result;
		}
		/// <summary>
		/// Clears the logon and addressing fields but leaves sapRouter, connectionType, useSnc,
		/// sncQop and the three SNC name fields as they were. Language is set back to "EN" rather
		/// than emptied, matching the constructor.
		/// </summary>
		public int ResetParameters()
		{
			this.client.R();
			this.destination.R();
			this.gatewayHost.R();
			this.gatewayService.R();
			this.appServerHost.R();
			this.password.R();
			this.systemNumber = 0;
			this.user.R();
			this.messageServerHost.R();
			this.group.R();
			this.r3Name.R();
			this.language.G("EN");
			int result = 0;
			return result;
		}
		/// <summary>
		/// Reads value.Length directly, so a null string throws NullReferenceException; AppendText
		/// therefore needs non-null values from the getters.
		/// </summary>
		public int GetStringLength(string value)
		{
			int result = value.Length;
			return result;
		}
		/// <summary>
		/// Always writes " KEY=value" with a leading space, even when value is 0, because numbers
		/// are never skipped the way empty text is.
		/// </summary>
		private int AppendNumber(TextBuffer3 buffer, string key, int value)
		{
			int result = 0;
			buffer.T(' ');
			buffer.J(key);
			buffer.T('=');
			buffer.Y(value);
			return result;
		}
		private int AppendText(TextBuffer3 buffer, string key, string value)
		{
			int result = this.AppendText(buffer, key, value, false);
			return result;
		}
		/// <summary>
		/// An empty value writes nothing at all, so unset settings produce no "KEY=" pair. When
		/// quoted is true the value is wrapped in double quotes, for values that may contain
		/// spaces.
		/// </summary>
		private int AppendText(TextBuffer3 buffer, string key, string value, bool quoted)
		{
			int result = 0;
			if (this.GetStringLength(value) == 0)
			{
				return 0;
			}
			buffer.T(' ');
			buffer.J(key);
			buffer.T('=');
			if (quoted)
			{
				buffer.T('"');
			}
			buffer.J(value);
			if (quoted)
			{
				buffer.T('"');
			}
			return result;
		}
		/// <summary>
		/// Starts the buffer over with R, the same call ResetParameters uses to clear fields, then
		/// writes "TYPE=3 ". Every pair adds its own leading space, so two spaces follow TYPE=3.
		/// With client "800" and user "U" the text begins "TYPE=3  CLIENT=800 USER=U".
		/// connectionType is not written here.
		/// </summary>
		public int BuildLogonString(TextBuffer3 buffer)
		{
			int result = 0;
			buffer.R();
			buffer.G("TYPE=3 ");
			this.AppendText(buffer, "CLIENT", this.GetClient());
			this.AppendText(buffer, "USER", GetUser());
			this.AppendText(buffer, "PASSWD", GetPassword());
			this.AppendText(buffer, "LANG", GetLanguage());
			this.AppendText(buffer, "DEST", GetDestination());
			this.AppendText(buffer, "GWHOST", GetGatewayHost());
			this.AppendText(buffer, "GWSERV", GetGatewayService());
			this.AppendText(buffer, "ASHOST", GetAppServerHost());
			// Without a message server host the connection addresses a single server by SYSNR.
			// With one, SYSNR is left out and MSHOST, R3NAME and a quoted GROUP are written
			// instead; for example, MSHOST=ms1 R3NAME=PRD GROUP="PUBLIC".
			if (this.GetStringLength(GetMessageServerHost()) == 0)
			{
				this.AppendNumber(buffer, "SYSNR", GetSystemNumber());
			}
			else
			{
				this.AppendText(buffer, "MSHOST", GetMessageServerHost());
				this.AppendText(buffer, "R3NAME", GetR3Name());
				this.AppendText(buffer, "GROUP", GetGroup(), true);
			}
			// SNC pairs appear only when SetUseSnc(true) was called; SNC_MODE is then always 1,
			// and SNC_LIB is quoted.
			if (UseSnc())
			{
				this.AppendNumber(buffer, "SNC_MODE", 1);
				if (this.GetSncQop() != - 1)
				{
					this.AppendNumber(buffer, "SNC_QOP", this.GetSncQop());
				}
				this.AppendText(buffer, "SNC_MYNAME", GetSncMyName());
				this.AppendText(buffer, "SNC_PARTNERNAME", GetSncPartnerName());
				this.AppendText(buffer, "SNC_LIB", GetSncLibrary(), true);
			}
			return result;
		}
	}
}
