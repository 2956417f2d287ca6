/*
 * Holds static settings for a remoting service: fixed driver name strings, a registry key name,
 * the connection-string builder type and an empty list of encrypted fields. It also provides a
 * service name chosen by PROTOCOL_TYPE.
 */
using System;

namespace EvdeFen.ODBC.Remoting
{
    /// <summary>
    /// The Remoting configuration settings.
    /// </summary>
    static class ODBCRemotingConfig
    {
        /// <summary>
        /// This field is public and writable, so REMOTING_SERVICE_NAME is worked out from its value
        /// at each read. A value of 1 gives the first name and any other value gives the second.
        /// </summary>
        public static int PROTOCOL_TYPE = 1;
        public static readonly string DRIVER_FULL_NAME = "\r\nEvdeFen ODBC Driver for Office365 2016 (Build: 16.0.5907.0)\r\nCopyright (c) 2016 EvdeFen Software, Inc. - All rights reserved.";
        public static readonly string SQL_DRIVER_NAME = "EvdeFen ODBC Driver For Office365 2016";

        public static string REMOTING_SERVICE_NAME
        {
            get
            {
                string name = PROTOCOL_TYPE == 1 ? "EvdeFen Office365 MySQL Remoting" : "EvdeFen Office365 TDS Remoting";
                return name;
            }
        }

        public static readonly string REG_KEY = "EvdeFen";
        public static readonly Type RSB_ODBC_CONNNECTION_BUILDER = typeof(ODataConnector.ODataConnectionStringBuilder);

        /// <summary>
        /// The array is empty, so no field is listed as encrypted.
        /// </summary>
        public static readonly string[] EncryptedFields = new String[] {};
    }

}
