using System;
using EvdeFen.Sql;

namespace QueryRewriting {

    internal class SapConnectionSettingsWriter {
        
        /**
          * Copies all connection parameters onto the row
          */
        public static void ApplyConnectionSettings(ResultRow d, Connection e) {

            // Base settings are copied first, and the specific settings below overwrite them.
            ColumnMapRewriter.c(d, e);
    
            d.sf("connectionid", e.GetSettingString("_userconnection"));
      
            string conType;

            // Empty settings are skipped, so they never overwrite values already on the row.
            if (!StringUtil2.CZ(e.GetSettingString("Client"))) {
                d.sf("Client", e.GetSettingString("Client"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("user"))) {
                d.sf("User", e.GetSettingString("user"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("password"))) {
                d.sf("Password", e.GetSettingString("password"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("X509Certificate"))) {
                d.sf("X509Certificate", e.GetSettingString("X509Certificate"));
            }

            if (!StringUtil2.CZ(e.GetSettingString("Host"))) {
                d.sf("Host", e.GetSettingString("Host"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("Destination"))) {
                d.sf("Destination", e.GetSettingString("Destination"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("GatewayHost"))) {
                d.sf("GatewayHost", e.GetSettingString("GatewayHost"));
            }


            if (!StringUtil2.CZ(e.GetSettingString("GatewayService"))) {
                d.sf("GatewayService", e.GetSettingString("GatewayService"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("SystemNumber"))) {
                d.sf("SystemNumber", e.GetSettingString("SystemNumber"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("Group"))) {
                d.sf("Group", e.GetSettingString("Group"));
            }


            if (!StringUtil2.CZ(e.GetSettingString("MessageServer"))) {
                d.sf("MessageServer", e.GetSettingString("MessageServer"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("MessageServerService"))) {
                d.sf("MessageServerService", e.GetSettingString("MessageServerService"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("SystemID"))) {
                d.sf("SystemId", e.GetSettingString("SystemID"));
            }


            if (!StringUtil2.CZ(e.GetSettingString("SncMode"))) {
                d.sf("SNCMode", e.GetSettingString("SncMode"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("SncName"))) {
                d.sf("SNCName", e.GetSettingString("SncName"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("SncQop"))) {
                d.sf("SNCQOP", e.GetSettingString("SncQop"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("SncPartnerName"))) {
                d.sf("SNCPartnerName", e.GetSettingString("SncPartnerName"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("SncLibPath"))) {
                d.sf("SNCLibPath", e.GetSettingString("SncLibPath"));
            }
            if (!StringUtil2.CZ(e.GetSettingString("SncSSO"))) {
                d.sf("SNCSSO", e.GetSettingString("SncSSO"));
            }


            // "default" in any case leaves the charset unset, so the default applies.
            if (!StringUtil2.CZ(e.GetSettingString("Charset")) && !"default".Equals(e.GetSettingString("Charset").ToLower())) {
                d.sf("charset", e.GetSettingString("Charset"));
            }

            if (!StringUtil2.CZ(e.GetSettingString("ReadTableDelimiter"))) {
                d.sf("Delimiter", e.GetSettingString("ReadTableDelimiter"));
            }

            if (!StringUtil2.CZ(e.GetSettingString("ConnectionType"))) {
                conType = e.GetSettingString("ConnectionType");
                d.sf("ConnectionType", conType);
            }
            // AUTO is not passed on, so endian detection is left to the other side.
            if (!StringUtil2.CZ(e.GetSettingString("EndianType")) && !StringUtil2.uQ("AUTO", e.GetSettingString("EndianType"))) {
                d.sf("EndianType", e.GetSettingString("EndianType"));
            }
            
            // A remote URL forces the SOAP connection type and overrides any ConnectionType copied
            // above.
            if (!StringUtil2.CZ(e.GetSettingString("RFCUrl"))) {
                d.sf("RFCUrl", e.GetSettingString("RFCUrl"));
                d.sf("ConnectionType", "SOAP");
            }

            if (!StringUtil2.CZ(e.GetSettingString("Language"))) {
                d.sf("Language", e.GetSettingString("Language"));
            }

            if (!StringUtil2.CZ(e.GetSettingString("UseUnicodeRFC"))) {
                d.sf("UseUnicodeRFC", e.GetSettingString("UseUnicodeRFC"));
            }
            
            if (!StringUtil2.CZ(e.GetSettingString("LogSapData"))) {
                d.sf("LogSapData", e.GetSettingString("LogSapData"));
            }

            if (!StringUtil2.CZ(e.GetSettingString("WhitespaceToNull"))) {
                d.sf("WhitespaceToNull", e.GetSettingString("WhitespaceToNull"));
            }
            
            if (!StringUtil2.CZ(e.GetSettingString("BAPINameSeparator"))) {
                d.sf("BAPINameSeparator", e.GetSettingString("BAPINameSeparator"));
            }
            
            if (!StringUtil2.CZ(e.GetSettingString("SAPEdition"))) {
                d.sf("SAPEdition", e.GetSettingString("SAPEdition"));
            }
            
            if (!StringUtil2.CZ(e.GetSettingString("CloudServerPort"))) {
                d.sf("CloudServerPort", e.GetSettingString("CloudServerPort"));
            }
            
            if (!StringUtil2.CZ(e.GetSettingString("ReadTableFunction"))) {
                d.sf("ReadTableFunction", e.GetSettingString("ReadTableFunction"));
            }
            
            if (!StringUtil2.CZ(e.GetSettingString("JCOSerializationFormat"))) {
                d.sf("JCOSerializationFormat", e.GetSettingString("JCOSerializationFormat"));
            }
		}
	}
}
