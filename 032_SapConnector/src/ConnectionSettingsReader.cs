/*
 * Reads connection settings for SAP connectors from the "_connection" configuration object. Every
 * method reaches it the same way: the request cursor's "language.service" scalar is cast to
 * LanguageService and then asked for "_connection" through CX. CopyConnectionProperties first
 * hands the whole object to CommonHelpers.CopyConfigSettings, then passes each non-empty known key
 * to mC, renaming a few keys on the way. The Get methods each read one key and return it unparsed
 * and unchecked. All methods are static and keep no state, so every call repeats the lookup.
 */
using System;
using System.Text.RegularExpressions;

namespace SapConnector {
    class ConnectionSettingsReader {
        #region Helpers for connectors

        /// <summary>
        /// A known key is passed on only when CommonHelpers.IsNullOrEmpty reports a value, so an
        /// empty configured value leads to no mC call for that key. Most keys keep their name;
        /// SystemID, the Snc* keys and Charset are passed under different spellings.
        /// </summary>
        public static void CopyConnectionProperties(ITableConnection requestCursor, ColumnInfo2 command) {
            // If the scalar is not a LanguageService, the cast throws InvalidCastException. If it
            // is null, the cast yields null and the CX call on the next line throws
            // NullReferenceException.
            LanguageService globalConfigReader = (LanguageService) requestCursor.ReadScalar("language.service");
            ColumnInfo2 globalConfigCursor = globalConfigReader.CX("_connection");
            // This call runs before the individual keys below, so for any key it also handles, the
            // explicit mC calls in this method come after it.
            CommonHelpers.CopyConfigSettings(command, globalConfigCursor);

            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("Client"))) {
                command.mC("Client", globalConfigCursor.Vi("Client"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("User"))) {
                command.mC("User", globalConfigCursor.Vi("User"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("Password"))) {
                command.mC("Password", globalConfigCursor.Vi("Password"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("Host"))) {
                command.mC("Host", globalConfigCursor.Vi("Host"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("Destination"))) {
                command.mC("Destination", globalConfigCursor.Vi("Destination"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("GatewayHost"))) {
                command.mC("GatewayHost", globalConfigCursor.Vi("GatewayHost"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("GatewayService"))) {
                command.mC("GatewayService", globalConfigCursor.Vi("GatewayService"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("SystemNumber"))) {
                command.mC("SystemNumber", globalConfigCursor.Vi("SystemNumber"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("Group"))) {
                command.mC("Group", globalConfigCursor.Vi("Group"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("MessageServer"))) {
                command.mC("MessageServer", globalConfigCursor.Vi("MessageServer"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("SystemID"))) {
                // The source key SystemID is passed on as SystemId, with a lower-case d.
                command.mC("SystemId", globalConfigCursor.Vi("SystemID"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("SncMode"))) {
                // The Snc* keys here and in the next four blocks are passed in upper case: SncMode
                // becomes SNCMode, SncQop becomes SNCQOP, and so on.
                command.mC("SNCMode", globalConfigCursor.Vi("SncMode"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("SncName"))) {
                command.mC("SNCName", globalConfigCursor.Vi("SncName"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("SncQop"))) {
                command.mC("SNCQOP", globalConfigCursor.Vi("SncQop"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("SncPartnerName"))) {
                command.mC("SNCPartnerName", globalConfigCursor.Vi("SncPartnerName"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("SncLibPath"))) {
                command.mC("SNCLibPath", globalConfigCursor.Vi("SncLibPath"));
            }
            // Charset is skipped when it is empty or equals "default" in any letter case, so
            // "Default" is not passed on. A value such as "UTF-8" is passed under the lower-case
            // key "charset".
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("Charset")) && !globalConfigCursor.Vi("Charset").ToLower().Equals("default")) {
                command.mC("charset", globalConfigCursor.Vi("Charset"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("ConnectionType"))) {
                string connectionType = globalConfigCursor.Vi("ConnectionType");
                command.mC("ConnectionType", connectionType);
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("EndianType"))) {
                command.mC("EndianType", globalConfigCursor.Vi("EndianType"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("ReadTableFunction"))) {
                command.mC("ReadTableFunction", globalConfigCursor.Vi("ReadTableFunction"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("RFCUrl"))) {
                command.mC("RFCUrl", globalConfigCursor.Vi("RFCUrl"));
                // This block runs after the ConnectionType block above. Whenever RFCUrl is
                // non-empty, "SOAP" is therefore the last ConnectionType passed, whatever
                // ConnectionType was configured.
                command.mC("ConnectionType", "SOAP");
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("Language"))) {
                command.mC("Language", globalConfigCursor.Vi("Language"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("UseUnicodeRFC"))) {
                command.mC("UseUnicodeRFC", globalConfigCursor.Vi("UseUnicodeRFC"));
            }
            if (!CommonHelpers.IsNullOrEmpty(globalConfigCursor.Vi("RecordToFile"))) {
                command.mC("RecordToFile", globalConfigCursor.Vi("RecordToFile"));
            }
        }

        public static string GetConfiguredValue(ITableConnection requestCursor) {
            LanguageService globalConfigReader = (LanguageService)requestCursor.ReadScalar("language.service");
            ColumnInfo2 clientConfigCursor = globalConfigReader.CX("_connection");
            // The key name comes from CacheConnection.ConnectionObjectKey, and the value is
            // returned as read, with no empty check.
            string location = clientConfigCursor.Vi(CacheConnection.ConnectionObjectKey);

            return location;
        }

        public static string GetMaxRows(ITableConnection requestCursor) {
            //Get Max Rows
            LanguageService globalConfigReader = (LanguageService)requestCursor.ReadScalar("language.service");
            ColumnInfo2 clientConfigCursor = globalConfigReader.CX("_connection");
            // MaxRows is returned as a string; parsing and any handling of empty or non-numeric
            // values are left to the caller.
            string maxRows = clientConfigCursor.Vi("MaxRows");

            return maxRows;
        }
        public static string GetReadTableFunction(ITableConnection requestCursor) {
            LanguageService globalConfigReader = (LanguageService)requestCursor.ReadScalar("language.service");
            ColumnInfo2 clientConfigCursor = globalConfigReader.CX("_connection");
            string readTableFunction = clientConfigCursor.Vi("ReadTableFunction");

            return readTableFunction;
        }

        public static string GetLocation(ITableConnection tableCursor) {
            //Get Location
            LanguageService globalConfigReader = (LanguageService)tableCursor.ReadScalar("language.service");
            ColumnInfo2 clientConfigCursor = globalConfigReader.CX("_connection");
            // Location is returned as read; an empty value is not rejected here.
            string location = clientConfigCursor.Vi("Location");

            return location;
        }

        #endregion
    }
}
