/*
 * Holds the fixed driver name strings and a registry key name. It also holds a settable protocol
 * switch that picks the remoting service name, the connection-builder type, and the names of the
 * properties that are kept encrypted.
 */
using djo160V;

namespace EvdeFen.ODBC.Remoting
{
    internal static class ODBCRemotingConfig
    {
        public static readonly string DRIVER_FULL_NAME = "\r\nEvdeFen ODBC Driver for JSON 2016 (Build: 16.0.5907.0)\r\nCopyright (c) 2016 EvdeFen Software, Inc. - All rights reserved.";
        public static readonly string SQL_DRIVER_NAME = "EvdeFen ODBC Driver For JSON 2016";
        public static readonly string REG_KEY = "EvdeFen";
        /// <summary>
        /// Public and writable; the service name below is derived from it on each read, with 1
        /// giving the first name and any other value the second.
        /// </summary>
        public static int PROTOCOL_TYPE = 1;
        public static string REMOTING_SERVICE_NAME
        {
            get
            {
                return PROTOCOL_TYPE == 1 ? "EvdeFen JSON MySQL Remoting" : "EvdeFen JSON TDS Remoting";
            }
        }
        public static readonly System.Type RSB_ODBC_CONNNECTION_BUILDER = typeof(Mw);
        public static readonly string[] EncryptedFields = { "FirewallPassword", "ProxyPassword"};
    }
}
