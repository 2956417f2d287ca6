/*
 * Static driver settings: a protocol switch and the remoting service name chosen from it, driver
 * display names, a registry key name, the connection-string builder type, and the names of
 * properties marked as encrypted.
 */
using System;


namespace EvdeFen.ODBC.Remoting {
    internal static class ODBCRemotingConfig {
        public static int PROTOCOL_TYPE = 1;
        /// <summary>
        /// Computed again on every read, so a PROTOCOL_TYPE of 1 gives the first name and any other
        /// value gives the second.
        /// </summary>
        public static string REMOTING_SERVICE_NAME {
            get {
                return PROTOCOL_TYPE == 1 ? "EvdeFen Smartsheet MySQL Remoting" : "EvdeFen Smartsheet TDS Remoting";
            }
        }
        public static readonly String DRIVER_FULL_NAME = "\r\nEvdeFen ODBC Driver for Smartsheet 2016 (Build: 16.0.5907.0)\r\nCopyright (c) 2016 EvdeFen Software, Inc. - All rights reserved.";
        public static readonly string SQL_DRIVER_NAME = "EvdeFen ODBC Driver For Smartsheet 2016";
        public static readonly string REG_KEY = "EvdeFen";
        public static readonly Type RSB_ODBC_CONNNECTION_BUILDER = typeof(App.Identity.ProviderConnectionStringBuilder);
        public static readonly string[] EncryptedFields = { "FirewallPassword", "ProxyPassword" };
    }
}
