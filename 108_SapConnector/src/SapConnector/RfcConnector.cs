/*
 * Builds an RfcFunctionCall from the settings of an ActionContext, mostly as name=value strings
 * passed to ParamWriter.EL. It implements the IBufferWriter members WriteSlot and SetFooter, which
 * record an error status and write log messages. Configure creates a new call bound to this
 * instance and then passes it settings in a fixed order: logging, timeout, recording, byte order,
 * language, connection type, firewall, proxy, raw internalconfig lines, credentials, gateway, SNC
 * and finally the endpoint. The static ConnectionCache is shared by every instance.
 * DisposeCachedConnection calls T on a cached call for which m() holds and then removes its entry,
 * as ConnectionCloser does for each guid it receives.
 */
using System;

namespace SapConnector
{
	internal class RfcConnector : ConnectorBase,IBufferWriter
	{
		/// <summary>
		/// HasStatus is cleared and ParamWriter replaced before anything else, so a status from an
		/// earlier run is not read as this one's and every later call goes to the new instance.
		/// </summary>
		protected internal void Configure(ActionContext context)
		{
			Settings = context;
			HasStatus = false;
			ParamWriter = new RfcFunctionCall(this);

			ParamWriter.V();
			if (!HttpUtil.AK(context.Sr("logfile")))
			{
				this.LogFilePath = context.Sr("logfile");

				ParamWriter.EL("LogPerformanceData=true");

				// Raw-data logging needs a log file and a verbosity value, read through HttpUtil.O
				// with 1 as its second argument, greater than 2.
				if (!HttpUtil.AK(context.Sr("verbosity")) && HttpUtil.O(context.Sr("verbosity"), 1) > 2)
				{
					ParamWriter.EL("LogRawData=True");
				}
			}

			if (!HttpUtil.AK(context.Sr("verbosity")))
			{
				this.Verbosity = HttpUtil.Av(context.Sr("verbosity"));
			}

			ParamWriter.EL("LogStructureParse=True");

			if (!HttpUtil.AK(context.Sr("timeout")))
			{
				ParamWriter.Ek(HttpUtil.T(context,"timeout","sapops"));
			}

			string recordFile = context.Sr("RecordToFile");

			if (!HttpUtil.AK(recordFile))
			{
				ParamWriter.EL("RecordToFile=\"" + recordFile + "\"");
			}

			if (!HttpUtil.AK(context.Sr("charset")))
			{
				this.Charset = context.Sr("charset");
			}

			if (!HttpUtil.AK(context.Sr("EndianType")))
			{
				if (context.Sr("EndianType").ToLower().Equals("little"))
				{
					ParamWriter.EL("IntType=0");
				}
				else if (context.Sr("EndianType").ToLower().Equals("big"))
				{
					ParamWriter.EL("IntType=1");
				}
			}

			if (!HttpUtil.AK(context.Sr("Language")))
			{
				ParamWriter.Eh(context.Sr("Language"));
			}

			// unicodeMode starts true and only CLASSIC turns it off. Names are upper-cased first,
			// so "jco" passes 4 to EJ. Any other non-empty name throws before anything connects.
			bool unicodeMode = true;
			if (!HttpUtil.AK(context.Sr("ConnectionType")))
			{
				string connectionType = context.Sr("ConnectionType").ToUpper();
				if (connectionType.Equals("NETWEAVER"))
				{
					ParamWriter.EJ(0);
				}
				else if (connectionType.Equals("CLASSIC"))
				{
					ParamWriter.EJ(1);
					unicodeMode = false;
				}
				else if (connectionType.Equals("CLASSIC_UNICODE"))
				{
					ParamWriter.EJ(2);
				}
				else if (connectionType.Equals("SOAP"))
				{
					ParamWriter.EJ(3);
				}
				else if (connectionType.Equals("JCO"))
				{
					ParamWriter.EJ(4);
				}
				else
				{
					throw MessageCatalog.CreateException("Client Base","The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", context.Sr("ConnectionType"));
				}
			}

			if (!HttpUtil.AK(context.Sr("UseUnicodeRFC")))
			{
				// UseUnicodeRFC is read last and receives the type-derived flag as its second
				// argument. Its result alone decides whether NonUnicodeMode=True is written.
				unicodeMode = HttpUtil.i(context.Sr("UseUnicodeRFC"),unicodeMode);
			}

			if (!unicodeMode)
			{
				ParamWriter.EL("NonUnicodeMode=True");
			}

			ConfigureFirewall(context);

			ConfigureProxy(context);

			// Each indexed internalconfig value reaches ParamWriter.EL as written, after firewall
			// and proxy and before the credentials.
			if (context.Sj("internalconfig") > 0)
			{
				int configCount = context.Ha().GetAttrCount("internalconfig");
				int i;
				for (i = 0;i < configCount;i++)
				{
					ParamWriter.EL(context.at("internalconfig",i));
				}
			}

			ParamWriter.Ec(context.Sr("Client"));
			ParamWriter.Ei(context.Sr("User"));
			ParamWriter.Er(context.Sr("Password"));

			if (!HttpUtil.AK(context.Sr("Destination")))
			{
				ParamWriter.Ef(context.Sr("Destination"));
			}

			ParamWriter.En(HttpUtil.O(context.Sr("SystemNumber"),0));

			if (!HttpUtil.AK(context.Sr("GatewayHost")))
			{
				ParamWriter.Ep(context.Sr("GatewayHost"));
			}

			if (!HttpUtil.AK(context.Sr("GatewayService")))
			{
				ParamWriter.EQ(context.Sr("GatewayService"));
			}

			bool sncMode = false;
			if (!HttpUtil.AK(context.Sr("SNCMode")))
			{
				sncMode = HttpUtil.i(context.Sr("SNCMode"),false);
			}

			// SNC lines are written only when the SNCMode result is true. The bool is concatenated
			// as text, giving SncMode="True", and each other SNC value is added only when given.
			if (sncMode)
			{
				ParamWriter.EL("SncMode=\"" + sncMode + "\"");
				if (!HttpUtil.AK(context.Sr("SNCName")))
				{
					ParamWriter.EL("SncName=\"" + context.Sr("SNCName") + "\"");
				}

				if (!HttpUtil.AK(context.Sr("SNCQOP")))
				{
					ParamWriter.EL("SncQop=\"" + context.Sr("SNCQOP") + "\"");
				}

				if (!HttpUtil.AK(context.Sr("SNCPartnerName")))
				{
					ParamWriter.EL("SncPartnerName=\"" + context.Sr("SNCPartnerName") + "\"");
				}

				if (!HttpUtil.AK(context.Sr("SNCLibPath")))
				{
					ParamWriter.EL("SncLibPath=\"" + context.Sr("SNCLibPath") + "\"");
				}
			}

			string systemId = context.Sr("SystemId");

			if (!HttpUtil.AK(systemId))
			{
				ParamWriter.EL("SystemID=\"" + systemId + "\"");
			}

			string group = context.Sr("Group");
			if (!HttpUtil.AK(group))
			{
				ParamWriter.EL("Group=\"" + group + "\"");
			}

			// One endpoint is chosen: RFCUrl first, then Host, then MessageServer. The RFCUrl
			// branch also calls EJ(3), the SOAP value, after any EJ call made for ConnectionType.
			// The other branches end with h(). Without any of the three, Configure throws.
			if (!HttpUtil.AK(context.Sr("RFCUrl")))
			{
				ParamWriter.EM(context.Sr("RFCUrl"));
				ParamWriter.EJ(3);
			}
			else if (!HttpUtil.AK(context.Sr("Host")))
			{
				ParamWriter.Ex(context.Sr("Host"));
				ParamWriter.h();
			}
			else if (!HttpUtil.AK(context.Sr("MessageServer")))
			{
				ParamWriter.EL("MessageServer=\"" + context.Sr("MessageServer") + "\"");
				ParamWriter.h();
			}
			else
			{
				throw MessageCatalog.CreateException("Client Base","The Host, MessageServer, or RFCURL must be specified.");
			}
			
		}

		/**
     * A helper method to set the proxy properties.
     */
		protected internal void ConfigureProxy(ActionContext context)
		{
			// With proxy_auto true, only auto-detection is requested and all other proxy settings
			// are ignored. Otherwise nothing is written unless proxy_server is given.
			bool autoDetect = HttpUtil.i(context.Sr("proxy_auto"),false);

			if (autoDetect)
			{
				ParamWriter.EL("RaiseProxyReadErrors=false");
				ParamWriter.EL("ProxyAutoDetect=True");
			}
			else
			{
				if (!HttpUtil.AK(context.Sr("proxy_server")))
				{
					string authScheme = context.Sr("");
					// Scheme names are compared lower-cased: basic 0, digest 1, proprietary 2,
					// none 3, ntlm 4. An unknown name writes no scheme line, but server and port
					// still follow.
					if (!HttpUtil.AK(authScheme))
					{
						if (authScheme.ToLower().Equals("basic"))
						{
							ParamWriter.EL("ProxyAuthScheme=0");
						}
						else if (authScheme.ToLower().Equals("digest"))
						{
							ParamWriter.EL("ProxyAuthScheme=1");
						}
						else if (authScheme.ToLower().Equals("proprietary"))
						{
							ParamWriter.EL("ProxyAuthScheme=2");
						}
						else if (authScheme.ToLower().Equals("none"))
						{
							ParamWriter.EL("ProxyAuthScheme=3");
						}
						else if (authScheme.ToLower().Equals("ntlm"))
						{
							ParamWriter.EL("ProxyAuthScheme=4");
						}
					}

					ParamWriter.EL("ProxyServer=" + context.Sr("proxy_server"));
					ParamWriter.EL("ProxyPort=" + context.Sr("proxy_port"));

					if (!HttpUtil.AK(context.Sr("proxy_user")))
					{
						ParamWriter.EL("ProxyUser=proxy_user");
						ParamWriter.EL("ProxyPassword=proxy_password");
					}

					if (!HttpUtil.AK(context.Sr("proxy_authtoken")))
					{
						ParamWriter.EL("ProxyAuthorization=proxy_authtoken");
					}
				}
			}
		}

		protected internal void ConfigureFirewall(ActionContext context)
		{
			// Nothing is written without firewall_server. The type is matched lower-cased: none 0,
			// tunnel 1, socks4 2, socks5 3. Other values write no FirewallType line, though host
			// and port still follow.
			if (!HttpUtil.AK(context.Sr("firewall_server")))
			{
				string firewallType = context.Sr("firewall_type");
				if (!HttpUtil.AK(firewallType))
				{
					if (firewallType.ToLower().Equals("none"))
					{
						ParamWriter.EL("FirewallType=0");
					}
					else if (firewallType.ToLower().Equals("tunnel"))
					{
						ParamWriter.EL("FirewallType=1");
					}
					else if (firewallType.ToLower().Equals("socks4"))
					{
						ParamWriter.EL("FirewallType=2");
					}
					else if (firewallType.ToLower().Equals("socks5"))
					{
						ParamWriter.EL("FirewallType=3");
					}
				}

				ParamWriter.EL("FirewallHost=" + context.Sr("firewall_server"));
				ParamWriter.EL("FirewallPort=" + context.Sr("firewall_port"));

				if (!HttpUtil.AK(context.Sr("firewall_user")))
				{
					ParamWriter.EL("FirewallUser=firewall_user");
					ParamWriter.EL("FirewallPassword=firewall_password");
				}
			}
		}

		protected internal void DisposeCachedConnection(RfcFunctionCall call,string key)
		{
			// Any exception from m, T or the removal is swallowed, so ConnectionCloser's loop goes
			// on to the next guid. Because removal comes after T in the same try, an entry whose T
			// call throws stays in ConnectionCache.
			try
			{
				if (call.m())
				{
					call.T();
				}

				if (ConnectionCache.ContainsKey(key))
				{
					ConnectionCache.m(key);
				}
			}
			catch (Exception)
			{
				// ignored.
			}
		}

		/// <summary>
		/// Called to indicate that an exception was thrown and processing will stop.
		/// </summary>
		public void WriteSlot(int element,string errMsg)
		{
			// Kept until the next Configure clears HasStatus.
			HasStatus = true;
			StatusCode = element;
			StatusText = errMsg;
		}
		
		/**
     * Called when a logging message is emitted. If a log file is set and the
     * verbosity is 2 or higher, the message is written out.
     */
		public void SetFooter(string message)
		{
			// Verbosity starts at 1, so nothing is logged unless the verbosity setting raises it
			// to 2 or more, even with a log file set.
			if (LogFilePath != null && LogFilePath.Length > 0 && Verbosity >= 2)
			{		
				TraceLogger.B(LogFilePath).V(2,message);
			}
		}
		
		public void WriteKeyed(string id,byte[] data)
		{
		}
		
		public void WriteSink(byte[] data,string value1, string value2, string value3,bool[] flags)
		{
			
		}
		
		public void SetHeader(string msg)
		{
		}

		/// <summary>
		/// Null until Configure creates it; each Configure replaces it with a new instance bound to
		/// this object.
		/// </summary>
		protected internal RfcFunctionCall ParamWriter = null;

		protected internal bool HasStatus = false;

		protected internal int StatusCode = 0;

		protected internal string StatusText = "";

		protected internal string LogFilePath = "";

		protected internal int Verbosity = 1;

		/// <summary>
		/// Filled from the charset setting; Configure only stores it here and does not pass it to
		/// ParamWriter.
		/// </summary>
		protected internal string Charset = "";

		protected internal ActionContext Settings = null;
		/// <summary>
		/// Static, so every RfcConnector and subclass instance, ConnectionCloser included, shares
		/// one store keyed by connection guid.
		/// </summary>
		protected internal static NameValueStore ConnectionCache = new NameValueStore();
	}
}
