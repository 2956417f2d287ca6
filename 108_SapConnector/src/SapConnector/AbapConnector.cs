/*
 * Turns the settings of an ActionContext into connection properties on an AbapParamWriter, mostly
 * as name=value strings passed to Writer.z. Configure builds a new writer bound to this instance.
 * It then feeds the writer settings in a fixed order: logging, timeout, byte order, language,
 * connection type, firewall, proxy, recording, raw internalconfig lines, credentials, gateway, SNC
 * and finally the endpoint. The IChunkWriter members WriteChunkIndexed and SetChunkPath record an
 * error status and write log messages. Writer is null until Configure runs, so AbapExecutor.Run
 * calls Configure first.
 */
using System;

namespace SapConnector
{
	internal class AbapConnector : ConnectorBase,IChunkWriter
	{
		/// <summary>
		/// The writer is replaced and HasStatus cleared before anything else, so every later call
		/// goes to the new instance and a status left from an earlier run cannot be read as this
		/// run's. The endpoint block runs last so it can follow the connection type chosen earlier.
		/// </summary>
		protected internal void Configure(ActionContext context)
		{
			Settings = context;
			HasStatus = false;
			this.Writer = new AbapParamWriter(this);
			this.Writer.A();

			// Raw-data logging is requested only when a log file is given and the verbosity value,
			// read through HttpUtil.O with 1 as its second argument, is greater than 1.
			if (!HttpUtil.AK(context.Sr("logfile")))
			{
				this.LogFilePath = context.Sr("logfile");

				this.Writer.z("LogPerformanceData=true");

				if (!HttpUtil.AK(context.Sr("verbosity")) && HttpUtil.O(context.Sr("verbosity"), 1) > 1)
				{
					this.Writer.z("LogRawData=True");
				}
			}

			if (!HttpUtil.AK(context.Sr("verbosity")))
			{
				this.Verbosity = HttpUtil.Av(context.Sr("verbosity"));
			}

			this.Writer.z("LogStructureParse=True");

			if (!HttpUtil.AK(context.Sr("timeout")))
			{
				this.Writer.e(HttpUtil.T(context,"timeout","sapops"));
			}

			if (!HttpUtil.AK(context.Sr("EndianType")))
			{
				if (context.Sr("EndianType").ToLower().Equals("little"))
				{
					this.Writer.z("IntType=0");
				}
				else if (context.Sr("endiantype").ToLower().Equals("big"))
				{
					this.Writer.z("IntType=1");
				}
			}

			if (!HttpUtil.AK(context.Sr("Language")))
			{
				this.Writer.i(context.Sr("Language"));
			}

			// unicodeMode starts true and only CLASSIC turns it off. Names are upper-cased before
			// matching, so "classic_unicode" matches CLASSIC_UNICODE, passes 2 to Writer.s and
			// keeps unicode on. Any other non-empty name throws before anything connects.
			bool unicodeMode = true;
			if (!HttpUtil.AK(context.Sr("ConnectionType")))
			{
				string connectionType = context.Sr("ConnectionType").ToUpper();
				if (connectionType.Equals("NETWEAVER"))
				{
					this.Writer.s(0);
				}
				else if (connectionType.Equals("CLASSIC"))
				{
					this.Writer.s(1);
					unicodeMode = false;
				}
				else if (connectionType.Equals("CLASSIC_UNICODE"))
				{
					this.Writer.s(2);
				}
				else if (connectionType.Equals("SOAP"))
				{
					this.Writer.s(3);
				}
				else if (connectionType.Equals("JCO"))
				{
					this.Writer.s(4);
				}
				else
				{
					throw MessageCatalog.CreateException("ABAP Base","The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco", context.Sr("ConnectionType"));
				}
			}

			// UseUnicodeRFC is read after ConnectionType and receives the type-derived flag as its
			// second argument. unicodeMode is then taken from that call's result, which alone
			// decides whether NonUnicodeMode=True is written.
			if (!HttpUtil.AK(context.Sr("UseUnicodeRFC")))
			{
				unicodeMode = HttpUtil.i(context.Sr("UseUnicodeRFC"),unicodeMode);
			}

			if (!unicodeMode)
			{
				this.Writer.z("NonUnicodeMode=True");
			}

			ConfigureFirewall(context);

			ConfigureProxy(context);

			string recordFile = context.Sr("RecordToFile");

			if (!HttpUtil.AK(recordFile))
			{
				this.Writer.z("RecordToFile=\"" + recordFile + "\"");
			}

			// Each indexed internalconfig value is passed to Writer.z as written, after the
			// firewall and proxy entries and before the credentials.
			if (context.Sj("internalconfig") > 0)
			{
				int configCount = context.Ha().GetAttrCount("internalconfig");
				int i;
				for (i = 0;i < configCount;i++)
				{
					this.Writer.z(context.at("internalconfig",i));
				}
			}

			this.Writer.L(context.Sr("Client"));
			this.Writer.m(context.Sr("User"));
			this.Writer.w(context.Sr("Password"));

			if (!HttpUtil.AK(context.Sr("Destination")))
			{
				this.Writer.V(context.Sr("Destination"));
			}

			this.Writer.K(HttpUtil.O(context.Sr("SystemNumber"),0));

			if (!HttpUtil.AK(context.Sr("GatewayHost")))
			{
				this.Writer.Q(context.Sr("GatewayHost"));
			}

			if (!HttpUtil.AK(context.Sr("GatewayService")))
			{
				this.Writer.O(context.Sr("GatewayService"));
			}

			bool sncMode = false;
			if (!HttpUtil.AK(context.Sr("SNCMode")))
			{
				sncMode = HttpUtil.i(context.Sr("SNCMode"),false);
			}

			// SNC lines are written only when the SNCMode result is true. The bool is concatenated
			// as text, so the first line reads SncMode="True". Name, QOP, partner name and library
			// path are each added only when given.
			if (sncMode)
			{
				this.Writer.z("SncMode=\"" + sncMode + "\"");
				if (!HttpUtil.AK(context.Sr("SNCName")))
				{
					this.Writer.z("SncName=\"" + context.Sr("SNCName") + "\"");
				}

				if (!HttpUtil.AK(context.Sr("SNCQOP")))
				{
					this.Writer.z("SncQop=\"" + context.Sr("SNCQOP") + "\"");
				}

				if (!HttpUtil.AK(context.Sr("SNCPartnerName")))
				{
					this.Writer.z("SncPartnerName=\"" + context.Sr("SNCPartnerName") + "\"");
				}

				if (!HttpUtil.AK(context.Sr("SNCLibPath")))
				{
					this.Writer.z("SncLibPath=\"" + context.Sr("SNCLibPath") + "\"");
				}
			}

			string systemId = context.Sr("SystemId");

			if (!HttpUtil.AK(systemId))
			{
				this.Writer.z("SystemID=\"" + systemId + "\"");
			}

			string group = context.Sr("Group");
			if (!HttpUtil.AK(group))
			{
				this.Writer.z("Group=\"" + group + "\"");
			}

			// One endpoint is chosen, in the priority RFCUrl, then Host, then MessageServer. The
			// RFCUrl branch also calls Writer.s(3), the value used for SOAP, after any Writer.s
			// call made for ConnectionType. The other two branches end with Writer.J(). With none
			// of the three given, Configure throws.
			if (!HttpUtil.AK(context.Sr("RFCUrl")))
			{
				this.Writer.N(context.Sr("RFCUrl"));
				this.Writer.s(3);
			}
			else if (!HttpUtil.AK(context.Sr("Host")))
			{
				this.Writer.P(context.Sr("Host"));
				this.Writer.J();
			}
			else if (!HttpUtil.AK(context.Sr("MessageServer")))
			{
				this.Writer.z("MessageServer=\"" + context.Sr("MessageServer") + "\"");
				this.Writer.J();
			}
			else
			{
				throw MessageCatalog.CreateException("ABAP Base","The Host, MessageServer, or RFCURL must be specified.");
			}
		}

		/**
     * A helper method to set the proxy properties.
     */
		protected internal void ConfigureProxy(ActionContext context)
		{
			// With proxy_auto true, only auto-detection is requested and every other proxy setting
			// is ignored. Otherwise nothing is written unless proxy_server is given.
			bool autoDetect = HttpUtil.i(context.Sr("proxy_auto"),false);

			if (autoDetect)
			{
				this.Writer.z("RaiseProxyReadErrors=false");
				this.Writer.z("ProxyAutoDetect=True");
			}
			else
			{
				if (!HttpUtil.AK(context.Sr("proxy_server")))
				{
					string authScheme = context.Sr("");
					// Scheme names are compared lower-cased: basic 0, digest 1, proprietary 2,
					// none 3, ntlm 4. An unrecognised name writes no ProxyAuthScheme line, but the
					// server and port lines still follow.
					if (!HttpUtil.AK(authScheme))
					{
						if (authScheme.ToLower().Equals("basic"))
						{
							this.Writer.z("ProxyAuthScheme=0");
						}
						else if (authScheme.ToLower().Equals("digest"))
						{
							this.Writer.z("ProxyAuthScheme=1");
						}
						else if (authScheme.ToLower().Equals("proprietary"))
						{
							this.Writer.z("ProxyAuthScheme=2");
						}
						else if (authScheme.ToLower().Equals("none"))
						{
							this.Writer.z("ProxyAuthScheme=3");
						}
						else if (authScheme.ToLower().Equals("ntlm"))
						{
							this.Writer.z("ProxyAuthScheme=4");
						}
					}

					this.Writer.z("ProxyServer=" + context.Sr("proxy_server"));
					this.Writer.z("ProxyPort=" + context.Sr("proxy_port"));

					if (!HttpUtil.AK(context.Sr("proxy_user")))
					{
						this.Writer.z("ProxyUser=proxy_user");
						this.Writer.z("ProxyPassword=proxy_password");
					}

					if (!HttpUtil.AK(context.Sr("proxy_authtoken")))
					{
						this.Writer.z("ProxyAuthorization=proxy_authtoken");
					}
				}
			}
		}

		protected internal void ConfigureFirewall(ActionContext context)
		{
			// Nothing is written unless firewall_server is given. The type is matched lower-cased:
			// none 0, tunnel 1, socks4 2, socks5 3. Any other type writes no FirewallType line,
			// yet host and port are still passed on.
			if (!HttpUtil.AK(context.Sr("firewall_server")))
			{
				string firewallType = context.Sr("firewall_type");
				if (!HttpUtil.AK(firewallType))
				{
					if (firewallType.ToLower().Equals("none"))
					{
						this.Writer.z("FirewallType=0");
					}
					else if (firewallType.ToLower().Equals("tunnel"))
					{
						this.Writer.z("FirewallType=1");
					}
					else if (firewallType.ToLower().Equals("socks4"))
					{
						this.Writer.z("FirewallType=2");
					}
					else if (firewallType.ToLower().Equals("socks5"))
					{
						this.Writer.z("FirewallType=3");
					}
				}

				this.Writer.z("FirewallHost=" + context.Sr("firewall_server"));
				this.Writer.z("FirewallPort=" + context.Sr("firewall_port"));

				if (!HttpUtil.AK(context.Sr("firewall_user")))
				{
					this.Writer.z("FirewallUser=firewall_user");
					this.Writer.z("FirewallPassword=firewall_password");
				}
			}
		}

		/// <summary>
		/// Called to indicate that an exception was thrown and processing will stop.
		/// </summary>
		public void WriteChunkIndexed(int element,string errMsg)
		{
			// The code and text are kept until the next Configure. AbapExecutor.Run reads them in
			// its catch block to build its error message.
			HasStatus = true;
			StatusCode = element;
			StatusText = errMsg;
		}
		
		/**
     * Called when a logging message is emitted. If a log file is set and the
     * verbosity is 2 or higher, the message is written out.
     */
		public void SetChunkPath(string message)
		{
			// Verbosity starts at 1, so these messages stay off unless the verbosity setting
			// raises it, even when a log file is set.
			if (this.LogFilePath != null && this.LogFilePath.Length > 0 && Verbosity >= 2)
			{		
				TraceLogger.B(this.LogFilePath).V(2,message);
			}
		}

		public void WriteChunk(byte[] data,string value1, string value2, string value3,bool[] flags)
		{
		}
		
		public void SetChunkName(string msg)
		{
		}

		/// <summary>
		/// Null until Configure creates it; each Configure call replaces it with a new instance
		/// bound to this object.
		/// </summary>
		protected internal AbapParamWriter Writer = null;

		/// <summary>
		/// Set only by WriteChunkIndexed and cleared at the start of Configure.
		/// </summary>
		protected internal bool HasStatus = false;

		protected internal int StatusCode = 0;

		protected internal string StatusText = "";

		/// <summary>
		/// An empty or null value turns trace logging off; Configure fills it from logfile.
		/// </summary>
		protected internal string LogFilePath = "";

		protected internal int Verbosity = 1;

		/// <summary>
		/// Holds the context of the most recent Configure call.
		/// </summary>
		protected internal ActionContext Settings = null;
	}
}
