/*
 * Copies SAP connection settings from the connection into the property set, after LX.G has run on
 * both. Most settings are copied only when tQ.nd does not flag them, some under new key names,
 * such as SystemID to SystemId or ReadTableDelimiter to Delimiter. A few values are filtered out,
 * and one overrides another.
 */
using System.Data.Common;

namespace rys250J
{
    internal class iSZ
    {
        /// <summary>
        /// The order of the writes matters only where a later write overrides an earlier one, as it
        /// does with RFCUrl and ConnectionType.
        /// </summary>
        public static void k(iXU props, nm conn)
        {
            LX.G(props, conn);

            // connectionid is written unconditionally, with no tQ.nd check on _userconnection.
            props.vB("connectionid", conn.tL("_userconnection"));

            if (!tQ.nd(conn.tL("Client")))
                props.vB("Client", conn.tL("Client"));

            if (!tQ.nd(conn.tL("user")))
                props.vB("User", conn.tL("user"));

            if (!tQ.nd(conn.tL("password")))
                props.vB("Password", conn.tL("password"));

            if (!tQ.nd(conn.tL("X509Certificate")))
                props.vB("X509Certificate", conn.tL("X509Certificate"));

            if (!tQ.nd(conn.tL("Host")))
                props.vB("Host", conn.tL("Host"));

            if (!tQ.nd(conn.tL("Destination")))
                props.vB("Destination", conn.tL("Destination"));

            if (!tQ.nd(conn.tL("GatewayHost")))
                props.vB("GatewayHost", conn.tL("GatewayHost"));

            if (!tQ.nd(conn.tL("GatewayService")))
                props.vB("GatewayService", conn.tL("GatewayService"));

            if (!tQ.nd(conn.tL("SystemNumber")))
                props.vB("SystemNumber", conn.tL("SystemNumber"));

            if (!tQ.nd(conn.tL("Group")))
                props.vB("Group", conn.tL("Group"));

            if (!tQ.nd(conn.tL("MessageServer")))
                props.vB("MessageServer", conn.tL("MessageServer"));

            if (!tQ.nd(conn.tL("MessageServerService")))
                props.vB("MessageServerService", conn.tL("MessageServerService"));

            if (!tQ.nd(conn.tL("SystemID")))
                props.vB("SystemId", conn.tL("SystemID"));

            if (!tQ.nd(conn.tL("SncMode")))
                props.vB("SNCMode", conn.tL("SncMode"));

            if (!tQ.nd(conn.tL("SncName")))
                props.vB("SNCName", conn.tL("SncName"));

            if (!tQ.nd(conn.tL("SncQop")))
                props.vB("SNCQOP", conn.tL("SncQop"));

            if (!tQ.nd(conn.tL("SncPartnerName")))
                props.vB("SNCPartnerName", conn.tL("SncPartnerName"));

            if (!tQ.nd(conn.tL("SncLibPath")))
                props.vB("SNCLibPath", conn.tL("SncLibPath"));

            if (!tQ.nd(conn.tL("SncSSO")))
                props.vB("SNCSSO", conn.tL("SncSSO"));

            // A Charset of default is skipped in any letter case, because ToLower is applied
            // before the comparison.
            if (!tQ.nd(conn.tL("Charset")) && !conn.tL("Charset").ToLower().Equals("default"))
                props.vB("charset", conn.tL("Charset"));

            if (!tQ.nd(conn.tL("ReadTableDelimiter")))
                props.vB("Delimiter", conn.tL("ReadTableDelimiter"));

            if (!tQ.nd(conn.tL("ConnectionType")))
            {
                string s = conn.tL("ConnectionType");
                props.vB("ConnectionType", s);
            }

            // An EndianType of AUTO is left out of props.
            if (!tQ.nd(conn.tL("EndianType")) && !tQ.Eo("AUTO", conn.tL("EndianType")))
                props.vB("EndianType", conn.tL("EndianType"));

            // This comes after the ConnectionType copy, so an RFCUrl forces ConnectionType to SOAP
            // and overrides any configured type.
            if (!tQ.nd(conn.tL("RFCUrl")))
            {
                props.vB("RFCUrl", conn.tL("RFCUrl"));
                props.vB("ConnectionType", "SOAP");
            }

            // iSU.Sv later reads this Language value from the same properties.
            if (!tQ.nd(conn.tL("Language")))
                props.vB("Language", conn.tL("Language"));

            if (!tQ.nd(conn.tL("UseUnicodeRFC")))
                props.vB("UseUnicodeRFC", conn.tL("UseUnicodeRFC"));

            if (!tQ.nd(conn.tL("LogSapData")))
                props.vB("LogSapData", conn.tL("LogSapData"));

            if (!tQ.nd(conn.tL("CheckDecimalNotation")))
                props.vB("CheckDecimalNotation", conn.tL("CheckDecimalNotation"));

            if (!tQ.nd(conn.tL("WhitespaceToNull")))
                props.vB("WhitespaceToNull", conn.tL("WhitespaceToNull"));

            // iSU.i reads this copied separator back from the properties into ebn.
            if (!tQ.nd(conn.tL("BAPINameSeparator")))
                props.vB("BAPINameSeparator", conn.tL("BAPINameSeparator"));

            if (!tQ.nd(conn.tL("SAPEdition")))
                props.vB("SAPEdition", conn.tL("SAPEdition"));

            if (!tQ.nd(conn.tL("CloudServerPort")))
                props.vB("CloudServerPort", conn.tL("CloudServerPort"));

            if (!tQ.nd(conn.tL("ReadTableFunction")))
                props.vB("ReadTableFunction", conn.tL("ReadTableFunction"));
        }
    }
}
