/*
 * Configures the ParameterBuilder that query operations use, working from the caller's connection
 * fields, and passes itself to the builder as its IFieldReader. ApplyConnectionSettings creates a
 * fresh Builder and applies, in order, logging, timeout, encoding, connection type, Unicode mode,
 * firewall, proxy, raw internalconfig entries, credentials and SNC settings. It then chooses the
 * endpoint, connecting immediately for Host or MessageServer. ReadFieldIndexed records errors in
 * HasError, ErrorCode and ErrorMessage, which callers clear before a request and check when
 * handling failures. ReadFieldName writes trace output at verbosity 2 or above.
 */
using System;

namespace SapConnector {

  internal class RfcConnectionBase : RfcDocConstants, IFieldReader {
    protected internal void ApplyConnectionSettings(ITableConnection setParams) {
      // Builder and HasError are reset on every call. LogFile, Verbosity and Charset keep their
      // earlier values unless the matching field is given.
      Context = setParams;
      HasError = false;
      Builder = new ParameterBuilder(this);
      Builder.reset();

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("logfile"))){
        LogFile = setParams.GetFieldType("logfile");
        Builder.Config("LogPerformanceData=true");
        // Raw data logging requires a log file and a verbosity above 1. An unparsable verbosity
        // counts as 1 here.
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("verbosity")) && CommonHelpers.ParseIntOrDefault(setParams.GetFieldType("verbosity"), 1) > 1){
          Builder.Config("LogRawData=True");
        }
      }

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("verbosity"))){
        // Verbosity is stored separately through ParseInteger, whether or not a log file was
        // given.
        Verbosity = CommonHelpers.ParseInteger(setParams.GetFieldType("verbosity"));
      }

      Builder.Config("LogStructureParse=True");

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("timeout"))){
        // Applied only when a timeout field is present; the value is read through
        // GetIntegerSetting.
        Builder.setTimeout(CommonHelpers.GetIntegerSetting(setParams, "timeout", "sapops"));
      }

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("charset"))){
        Charset = setParams.GetFieldType("charset");
      }

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("EndianType"))){
        // EndianType is case-insensitive: little sets IntType=0, big sets IntType=1, and any other
        // value changes nothing.
        if(setParams.GetFieldType("EndianType").ToLower().Equals("little")){
          Builder.Config("IntType=0");
        }else if(setParams.GetFieldType("EndianType").ToLower().Equals("big")){
          Builder.Config("IntType=1");
        }
      }

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("Language"))){
        Builder.setLanguage(setParams.GetFieldType("Language"));
      }

      // Unicode RFC is assumed unless ConnectionType is Classic. UseUnicodeRFC below can override
      // this in either direction.
      bool useUnicode = true;
      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("ConnectionType"))){
        // Matched after ToUpper, so "NetWeaver" and "netweaver" are equal. An unknown type raises
        // an error that lists the valid names.
        string connectionType = setParams.GetFieldType("ConnectionType").ToUpper();
        if(connectionType.Equals("NETWEAVER")){
          Builder.setConnectionType(0);
        }else if(connectionType.Equals("CLASSIC")){
          Builder.setConnectionType(1);
          useUnicode = false;
        }else if(connectionType.Equals("CLASSIC_UNICODE")){
          Builder.setConnectionType(2);
        }else if(connectionType.Equals("SOAP")){
          Builder.setConnectionType(3);
        }else if(connectionType.Equals("JCO")){
          Builder.setConnectionType(4);
        }else{
          throw MessageCatalog.CreateException("Query Base",
              "The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco",
              new object[] { setParams.GetFieldType("ConnectionType") });
        }
      }

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("UseUnicodeRFC"))){
        // The value derived from the connection type is passed as the default value.
        useUnicode = CommonHelpers.ParseBoolOrDefault(setParams.GetFieldType("UseUnicodeRFC"), useUnicode);
      }

      if(!useUnicode){
        Builder.Config("NonUnicodeMode=True");
      }

      // Firewall settings are applied before proxy settings.
      ApplyFirewallSettings(setParams);
      ApplyProxySettings(setParams);

      string recordToFile = setParams.GetFieldType("RecordToFile");
      if(!CommonHelpers.IsNullOrEmpty(recordToFile)){
        Builder.Config("RecordToFile=\"" + recordToFile + "\"");
      }

      // Each internalconfig value is passed to Config verbatim, after every setting above it. The
      // loop count comes from GetTableList().GetCount.
      if(setParams.GetFieldCount("internalconfig") > 0){
        int configCount = setParams.GetTableList().GetCount("internalconfig");
        for(int i=0;i<configCount;i++){
          Builder.Config(setParams.GetFieldValue("internalconfig", i));
        }
      }

      // Client, User and Password are set even when they are empty, unlike most optional fields
      // here.
      Builder.setClient(setParams.GetFieldType("Client"));
      Builder.setUser(setParams.GetFieldType("User"));
      Builder.setPassword(setParams.GetFieldType("Password"));

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("Destination"))){
        Builder.setDestination(setParams.GetFieldType("Destination"));
      }

      // A missing or unparsable SystemNumber becomes 0.
      Builder.setSystemNumber(CommonHelpers.ParseIntOrDefault(setParams.GetFieldType("SystemNumber"), 0));

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("GatewayHost"))){
        Builder.setGatewayHost(setParams.GetFieldType("GatewayHost"));
      }

      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("GatewayService"))){
        Builder.setGatewayService(setParams.GetFieldType("GatewayService"));
      }

      bool sncMode = false;
      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("SNCMode"))){
        sncMode = CommonHelpers.ParseBoolOrDefault(setParams.GetFieldType("SNCMode"), false);
      }

      // The SNC name, QOP, partner name and library path are applied only when SNCMode parses as
      // true.
      if(sncMode){
        // Concatenating the bool produces SncMode="True", because sncMode is always true in this
        // branch.
        Builder.Config("SncMode=\"" + sncMode + "\"");
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("SNCName"))){
          Builder.Config("SncName=\"" + setParams.GetFieldType("SNCName") + "\"");
        }
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("SNCQOP"))){
          Builder.Config("SncQop=\"" + setParams.GetFieldType("SNCQOP") + "\"");
        }
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("SNCPartnerName"))){
          Builder.Config("SncPartnerName=\"" + setParams.GetFieldType("SNCPartnerName") + "\"");
        }
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("SNCLibPath"))){
          Builder.Config("SncLibPath=\"" + setParams.GetFieldType("SNCLibPath") + "\"");
        }
      }

      string systemId = setParams.GetFieldType("SystemId");
      if(!CommonHelpers.IsNullOrEmpty(systemId)){
        Builder.Config("SystemID=\"" + systemId + "\"");
      }

      string group = setParams.GetFieldType("Group");
      if(!CommonHelpers.IsNullOrEmpty(group)){
        Builder.Config("Group=\"" + group + "\"");
      }

      // Endpoints are checked in priority order: RFCUrl, then Host, then MessageServer. RFCUrl
      // forces connection type 3, overriding any ConnectionType, and does not call connect here;
      // the other two connect immediately.
      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("RFCUrl"))){
        Builder.setRFCUrl(setParams.GetFieldType("RFCUrl"));
        Builder.setConnectionType(3);
      }else if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("Host"))){
        Builder.setHost(setParams.GetFieldType("Host"));
        Builder.connect();
      }else if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("MessageServer"))){
        Builder.Config("MessageServer=\"" + setParams.GetFieldType("MessageServer") + "\"");
        Builder.connect();
      }else{
        // When none of the three is given, no connection is attempted and an error is raised.
        throw MessageCatalog.CreateException("Query Base", "The Host, MessageServer, or RFCURL must be specified.", new object[0]);
      }
    }

    protected internal void ApplyProxySettings(ITableConnection setParams) {
      // When proxy_auto parses as true, auto-detection takes precedence, all manual proxy fields
      // are ignored, and RaiseProxyReadErrors is set to false.
      bool autoDetect = CommonHelpers.ParseBoolOrDefault(setParams.GetFieldType("proxy_auto"), false);
      if(autoDetect){
        Builder.Config("RaiseProxyReadErrors=false");
        Builder.Config("ProxyAutoDetect=True");
      }else if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("proxy_server"))){
        string authScheme = setParams.GetFieldType("");
        // Scheme names are compared case-insensitively: basic is 0, digest 1, proprietary 2, none
        // 3 and ntlm 4. Any other value leaves ProxyAuthScheme unset.
        if(!CommonHelpers.IsNullOrEmpty(authScheme)){
          if(authScheme.ToLower().Equals("basic")){
            Builder.Config("ProxyAuthScheme=0");
          }else if(authScheme.ToLower().Equals("digest")){
            Builder.Config("ProxyAuthScheme=1");
          }else if(authScheme.ToLower().Equals("proprietary")){
            Builder.Config("ProxyAuthScheme=2");
          }else if(authScheme.ToLower().Equals("none")){
            Builder.Config("ProxyAuthScheme=3");
          }else if(authScheme.ToLower().Equals("ntlm")){
            Builder.Config("ProxyAuthScheme=4");
          }
        }
        // ProxyServer and ProxyPort are always written in this branch, even when proxy_port is
        // empty.
        Builder.Config("ProxyServer=" + setParams.GetFieldType("proxy_server"));
        Builder.Config("ProxyPort=" + setParams.GetFieldType("proxy_port"));
        // The proxy password is written only together with a non-empty proxy_user.
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("proxy_user"))){
          Builder.Config("ProxyUser=" + setParams.GetFieldType("proxy_user"));
          Builder.Config("ProxyPassword=" + setParams.GetFieldType("proxy_password"));
        }
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("proxy_authtoken"))){
          Builder.Config("ProxyAuthorization=" + setParams.GetFieldType("proxy_authtoken"));
        }
      }
    }

    /// <summary>
    /// Does nothing unless firewall_server is given.
    /// </summary>
    protected internal void ApplyFirewallSettings(ITableConnection setParams) {
      if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("firewall_server"))){
        string firewallType = setParams.GetFieldType("firewall_type");
        // The firewall types none, tunnel, socks4 and socks5 map to 0 through 3,
        // case-insensitively. Other values leave FirewallType unset.
        if(!CommonHelpers.IsNullOrEmpty(firewallType)){
          if(firewallType.ToLower().Equals("none")){
            Builder.Config("FirewallType=0");
          }else if(firewallType.ToLower().Equals("tunnel")){
            Builder.Config("FirewallType=1");
          }else if(firewallType.ToLower().Equals("socks4")){
            Builder.Config("FirewallType=2");
          }else if(firewallType.ToLower().Equals("socks5")){
            Builder.Config("FirewallType=3");
          }
        }
        Builder.Config("FirewallHost=" + setParams.GetFieldType("firewall_server"));
        Builder.Config("FirewallPort=" + setParams.GetFieldType("firewall_port"));
        // FirewallPassword is written only when firewall_user is non-empty.
        if(!CommonHelpers.IsNullOrEmpty(setParams.GetFieldType("firewall_user"))){
          Builder.Config("FirewallUser=" + setParams.GetFieldType("firewall_user"));
          Builder.Config("FirewallPassword=" + setParams.GetFieldType("firewall_password"));
        }
      }
    }

    /// <summary>
    /// Maps a numeric field type code to its display name. Codes not listed in the switch return an
    /// empty string.
    /// </summary>
    protected internal string GetFieldTypeName(int type) {
      string typeName = "";
      switch(type){
        case 4: typeName = "Binary"; break;
        case 0: typeName = "Characters"; break;
        case 1: typeName = "Date"; break;
        case 23: typeName = "DecF16"; break;
        case 24: typeName = "DecF34"; break;
        case 7: typeName = "Float"; break;
        case 10: typeName = "Int1"; break;
        case 9: typeName = "Int2"; break;
        case 8: typeName = "Integer"; break;
        case 14: typeName = "Null"; break;
        case 6: typeName = "Number"; break;
        case 2: typeName = "PackedDecimal"; break;
        case 29: typeName = "String"; break;
        case 17: typeName = "Structure"; break;
        case 5: typeName = "Table"; break;
        case 3: typeName = "Time"; break;
        case 28: typeName = "XMLData"; break;
        case 30: typeName = "XString"; break;
      }
      return typeName;
    }

    /// <summary>
    /// Sets HasError along with the code and message. Operations clear HasError before their
    /// requests and use it to decide whether to report these values.
    /// </summary>
    public void ReadFieldIndexed(int code, string message) {
      HasError = true;
      ErrorCode = code;
      this.ErrorMessage = message;
    }

    public void ReadFieldName(string message) {
      // Trace output requires a non-empty LogFile and a Verbosity of at least 2.
      if(LogFile != null && LogFile.Length > 0 && Verbosity >= 2){
        TraceWriter.getFile(LogFile).println(2, message);
      }
    }

    public void ReadFieldFlags(byte[] data, string name, string type, string value, bool[] flags) {
    }

    public void ReadFieldText(string text) {
    }

    /// <summary>
    /// Created anew by every ApplyConnectionSettings call; null until then.
    /// </summary>
    protected internal ParameterBuilder Builder = null;
    protected internal bool HasError = false;
    protected internal int ErrorCode = 0;
    protected internal string ErrorMessage = "";
    /// <summary>
    /// An empty value turns tracing off, because every logging check here requires a non-empty
    /// LogFile.
    /// </summary>
    protected internal string LogFile = "";
    /// <summary>
    /// The default of 1 keeps both trace levels used here, 2 and 3, off until the verbosity is
    /// raised.
    /// </summary>
    protected internal int Verbosity = 1;
    /// <summary>
    /// An empty value means query results are decoded with BytesToString instead of a named
    /// encoding.
    /// </summary>
    protected internal string Charset = "";
    protected internal ITableConnection Context = null;
  }//RfcConnectionBase

}// namespace
