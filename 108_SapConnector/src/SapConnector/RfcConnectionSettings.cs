using System;

namespace SapConnector
{
	///summary>
	///Base class for SAP query operations
	///</summary>
	internal class RfcConnectionSettings : ConnectorBase, IMultiWriter
	{
		///summary>
		///Loads and starts the connection using the attributes provided
		///</summary>
		protected internal void ApplyConnectionSettings(ActionContext context)
		{
			Request = context;
			HasErrorDetails = false;
			Builder = new ConnectionStringBuilder(this);
			Builder.lU();
			
			bool unicode;
			{
				string connectionType;
				string value;
				/// <summary> Check for logfile param </summary>
				value = context.Sr("logfile");
				if (!HttpUtil.AK(value))
				{
					/// <summary> Save logfile name to output messages later </summary>
					LogPath = context.Sr("logfile");
					Builder.nB("LogPerformanceData=true");
					/// <summary> Check for verbosity param</summary>
					value = context.Sr("verbosity");
					if (!HttpUtil.AK(value))
					{
						if (HttpUtil.O(context.Sr("verbosity"), 1) > 1)
						{
							Builder.nB("LogRawData=True");
						}
					}
				}
				/// <summary> Check for verbosity param</summary>
				value = context.Sr("verbosity");
				if (!HttpUtil.AK(value))
				{
					Verbosity = HttpUtil.Av(context.Sr("verbosity"));
				}
				Builder.nB("LogStructureParse=True");
				/// <summary> Check for timeout param </summary>
				value = context.Sr("timeout");
				if (!HttpUtil.AK(value))
				{
					Builder.nS(HttpUtil.T(context, "timeout", "sapops"));
				}
				/// <summary> Check for charset param </summary>
				value = context.Sr("charset");
				if (!HttpUtil.AK(value))
				{
					Charset = context.Sr("charset");
				}
				/// <summary> Check for int order param </summary>
				value = context.Sr("EndianType");
				if (!HttpUtil.AK(value))
				{
					if (context.Sr("EndianType").ToLower().Equals("little"))
					{
						Builder.nB("IntType=" + 0);
					}
					else if (context.Sr("EndianType").ToLower().Equals("big"))
					{
						Builder.nB("IntType=" + 1);
					}
				}
				/// <summary> Check for Language param </summary>
				value = context.Sr("Language");
				if (!HttpUtil.AK(value))
				{
					Builder.nW(context.Sr("Language"));
				}
				
				unicode = true;
				/// <summary> Check for type param </summary>
				value = context.Sr("ConnectionType");
				if (!HttpUtil.AK(value))
				{
					connectionType = context.Sr("ConnectionType").ToUpper();
					if (connectionType.Equals("NETWEAVER"))
					{
						Builder.nM(0);
					}
					else if (connectionType.Equals("CLASSIC"))
					{
						Builder.nM(1);
						unicode = false;
					}
					else if (connectionType.Equals("CLASSIC_UNICODE"))
					{
						Builder.nM(2);
					}
					else if (connectionType.Equals("SOAP"))
					{
						Builder.nM(3);
					}
					else if (connectionType.Equals("JCO"))
					{
						Builder.nM(4);
					}
					else
					{
						throw MessageCatalog.CreateException("Query Base", "The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", new object[] { context.Sr("ConnectionType") });
					}
				}
				/// <summary> Check for UUR param </summary>
				value = context.Sr("UseUnicodeRFC");
				if (!HttpUtil.AK(value))
				{
					unicode = HttpUtil.i(context.Sr("UseUnicodeRFC"), unicode);
				}
				if (!unicode)
				{
					Builder.nB("NonUnicodeMode=True");
				}
			}
			
			/// <summary> Load firewall settings</summary>
			ApplyFirewallSettings(context);
			/// <summary> Load proxy settings</summary>
			ApplyProxySettings(context);

            /**
             *  Check and set RecordToFile
             */
            {
                string recFile;
                recFile = context.Sr("RecordToFile");
                if (!HttpUtil.AK(recFile))
                {
                    Builder.nB("RecordToFile=\"" + recFile + "\"");
                }
            }


			{
				/// <summary> Load the internal config settings</summary>
				int count, index;
				if (context.Sj("internalconfig") > 0)
				{
					count = context.Ha().GetAttrCount("internalconfig");
					for (index = 0; index < count; index++)
					{
						Builder.nB(context.at("internalconfig", index));
					}
				}
			}
			
			/// <summary> Load all connection information</summary>
			Builder.nt(context.Sr("Client"));
			Builder.nC(context.Sr("User"));
			Builder.nU(context.Sr("Password"));
			{
				/// <summary> Check for destination param</summary>
				string value;
				value = context.Sr("Destination");
				if (!HttpUtil.AK(value))
				{
					Builder.nH(context.Sr("Destination"));
				}
			}
			Builder.na(HttpUtil.O(context.Sr("SystemNumber"), 0));
			{
				/// <summary> Check for host param</summary>
				string value;
				value = context.Sr("GatewayHost");
				if (!HttpUtil.AK(value))
				{
					Builder.nE(context.Sr("GatewayHost"));
				}
			}
			{
				/// <summary> Check for server param</summary>
				string value;
				value = context.Sr("GatewayService");
				if (!HttpUtil.AK(value))
				{
					Builder.nR(context.Sr("GatewayService"));
				}
			}
			bool sncMode;

			/// <summary> Set SNC</summary>
			sncMode = false;
			{
				/// <summary> Check for snc mode</summary>
				string value;
				value = context.Sr("SNCMode");
				if (!HttpUtil.AK(value))
				{
					sncMode = HttpUtil.i(context.Sr("SNCMode"), false);
				}
				if (sncMode)
				{
					Builder.nB("SncMode=\"" + sncMode + "\"");
					{
						/// <summary> Check for SNC name</summary>
						value = context.Sr("SNCName");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("SncName=\"" + context.Sr("SNCName") + "\"");
						}
					}
					{
						/// <summary> Check for SNC qop </summary>
						value = context.Sr("SNCQOP");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("SncQop=\"" + context.Sr("SNCQOP") + "\"");
						}
					}
					{
						/// <summary> Check for server name</summary>
						value = context.Sr("SNCPartnerName");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("SncPartnerName=\"" + context.Sr("SNCPartnerName") + "\"");
						}
					}
					{
						/// <summary> Check for lib path</summary>
						value = context.Sr("SNCLibPath");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("SncLibPath=\"" + context.Sr("SNCLibPath") + "\"");
						}
					}
				}
			}
			{
				/// <summary> Check for system ID </summary>
				string value;
				string str;
				
				value = context.Sr("SystemId");
				str = context.Sr("SystemId");
				if (!HttpUtil.AK(value))
				{
					Builder.nB("SystemID=\"" + str + "\"");
				}
			}
			{
				/// <summary> Check for group </summary>
				string value;
				string str;
				
				value = context.Sr("Group");
				str = context.Sr("Group");
				if (!HttpUtil.AK(value))
				{
					Builder.nB("Group=\"" + str + "\"");
				}
			}
			{
				/// <summary> Check for Rfc Url param</summary>
				string value;
				value = context.Sr("RFCUrl");
				if (!HttpUtil.AK(value))
				{
					Builder.nD(context.Sr("RFCUrl"));
					Builder.nM(3);
				}
				else
				{
					/// <summary> Check for Host</summary>
					value = context.Sr("Host");
					if (!HttpUtil.AK(value))
					{
						Builder.nv(context.Sr("Host"));
						Builder.lr();
					}
					else
					{
						/// <summary> Check for MessageServer</summary>
						value = context.Sr("MessageServer");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("MessageServer=\"" + context.Sr("MessageServer") + "\"");
							Builder.lr();
						}
						else
						{
							throw MessageCatalog.CreateException("Query Base", "The Host, MessageServer, or RFCURL must be specified.", new object[0]);
						}
					}
				}
			}
		}
		
		///summary>
		///Sets the proxy information on the connection
		///</summary>
		protected internal void ApplyProxySettings(ActionContext context)
		{
			bool autoDetect;
			{
				/// <summary> Check if using the auto ie proxy settings</summary>
				autoDetect = HttpUtil.i(context.Sr("proxy_auto"), false);
			}
			if (autoDetect)
			{
				Builder.nB("RaiseProxyReadErrors=false");
				Builder.nB("ProxyAutoDetect=True");
			}
			else
			{
				/// <summary> Check for proxy server to determine using a proxy</summary>
				string value;
				value = context.Sr("proxy_server");
				if (!HttpUtil.AK(value))
				{
					/// <summary> Check for and set the auth scheme</summary>
					string scheme;
					value = context.Sr("");
					scheme = context.Sr("");
					if (!HttpUtil.AK(value))
					{
						if (scheme.ToLower().Equals("basic"))
						{
							Builder.nB("ProxyAuthScheme=" + 0);
						}
						else if (scheme.ToLower().Equals("digest"))
						{
							Builder.nB("ProxyAuthScheme=" + 1);
						}
						else if (scheme.ToLower().Equals("proprietary"))
						{
							Builder.nB("ProxyAuthScheme=" + 2);
						}
						else if (scheme.ToLower().Equals("none"))
						{
							Builder.nB("ProxyAuthScheme=" + 3);
						}
						else if (scheme.ToLower().Equals("ntlm"))
						{
							Builder.nB("ProxyAuthScheme=" + 4);
						}
					}
					Builder.nB("ProxyServer=" + context.Sr("proxy_server"));
					Builder.nB("ProxyPort=" + context.Sr("proxy_port"));
					
					/// <summary> Set username and password if given</summary>
					{
						/// <summary> Check for username</summary>
						value = context.Sr("proxy_user");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("ProxyUser=proxy_user");
							Builder.nB("ProxyPassword=proxy_password");
						}
					}
					/// <summary> Check for auth token</summary>
					{
						value = context.Sr("proxy_authtoken");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("ProxyAuthorization=proxy_authtoken");
						}
					}
				}
			}
		}
		
		///summary>
		///Sets the firewall information on the connection
		///</summary>
		protected internal void ApplyFirewallSettings(ActionContext context)
		{
			/// <summary> Read + Process Firewall</summary>
			/// <summary> Check to ensure not empty firewall server</summary>
			{
				/// <summary> Check for server param</summary>
				string value;
				value = context.Sr("firewall_server");
				if (!HttpUtil.AK(value))
				{
					string str;
					
					/// <summary> Check for the type to set if given</summary>
					value = context.Sr("firewall_type");
					str = context.Sr("firewall_type");
					if (!HttpUtil.AK(value))
					{
						if (str.ToLower().Equals("none"))
						{
							Builder.nB("FirewallType=" + 0);
						}
						else if (str.ToLower().Equals("tunnel"))
						{
							Builder.nB("FirewallType=" + 1);
						}
						else if (str.ToLower().Equals("socks4"))
						{
							Builder.nB("FirewallType=" + 2);
						}
						else if (str.ToLower().Equals("socks5"))
						{
							Builder.nB("FirewallType=" + 3);
						}
					}
					/// <summary> Set server and port</summary>
					Builder.nB("FirewallHost=" + context.Sr("firewall_server"));
					Builder.nB("FirewallPort=" + context.Sr("firewall_port"));
					/// <summary> Set username and password if given</summary>
					{
						/// <summary> Check for username</summary>
						value = context.Sr("firewall_user");
						if (!HttpUtil.AK(value))
						{
							Builder.nB("FirewallUser=firewall_user");
							Builder.nB("FirewallPassword=firewall_password");
						}
					}
				}
			}
		}
		
		///summary>
		///Returns the string representation of the type of field
		///</summary>
		///
		///<param name="fieldType">The type of field to determine
		///</param>
		///<returns>
		///The string representation of the type
		///</returns>
		protected internal string GetFieldTypeName(int fieldType)
		{
			string name = "";
			string result;
			
			if (fieldType == 4)
			{
				name = "Binary";
			}
			else if (fieldType == 0)
			{
				name = "Characters";
			}
			else if (fieldType == 1)
			{
				name = "Date";
			}
			else if (fieldType == 23)
			{
				name = "DecF16";
			}
			else if (fieldType == 24)
			{
				name = "DecF34";
			}
			else if (fieldType == 7)
			{
				name = "Float";
			}
			else if (fieldType == 10)
			{
				name = "Int1";
			}
			else if (fieldType == 9)
			{
				name = "Int2";
			}
			else if (fieldType == 8)
			{
				name = "Integer";
			}
			else if (fieldType == 14)
			{
				name = "Null";
			}
			else if (fieldType == 6)
			{
				name = "Number";
			}
			else if (fieldType == 2)
			{
				name = "PackedDecimal";
			}
			else if (fieldType == 29)
			{
				name = "String";
			}
			else if (fieldType == 17)
			{
				name = "Structure";
			}
			else if (fieldType == 5)
			{
				name = "Table";
			}
			else if (fieldType == 3)
			{
				name = "Time";
			}
			else if (fieldType == 28)
			{
				name = "XMLData";
			}
			else if (fieldType == 30)
			{
				name = "XString";
			}
			result = name;
			return result;
		}
		
		///summary>
		///Sets last exception
		///</summary>
		public void WriteIndexed(int code, string message)
		{
			HasErrorDetails = true;
			ErrorCode = code;
			ErrorText = message;
		}
		
		///summary>
		///Reports string debugging messages
		///</summary>
		public void SetSchema(string message)
		{
			if (((LogPath != null) && (LogPath.Length > 0)) && (Verbosity >= 2))
			{
				TraceLogger.B(LogPath).V(2, message);
			}
		}
		
		///summary>
		///Occurs when call responses are received - used for Journaling
		///</summary>
		public void WriteMulti(byte[] data, string first, string second, string third, bool[] flags)
		{
		}
		
		///summary>
		///Occurs when call responses are received - used for logging
		///</summary>
		public void SetCatalog(string message)
		{
		}
		
		/// <summary> The connection builder </summary>
		protected internal ConnectionStringBuilder Builder = null;
		/// <summary> For obtaining errors</summary>
		protected internal bool HasErrorDetails = false;
		protected internal int ErrorCode = 0;
		protected internal string ErrorText = "";
		/// <summary> Logging</summary>
		protected internal string LogPath = "";
		protected internal int Verbosity = 1;
		/// <summary> Output encoding </summary>
		protected internal string Charset = "";
		protected internal ActionContext Request = null;
		public RfcConnectionSettings() : base()
		{
		}
	}
}
