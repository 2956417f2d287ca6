/*
 * Static driver settings: product and service names, a registry key name, the connection string
 * builder type and the names of the password fields listed as encrypted.
 */
using System;

namespace EvdeFen.ODBC.Remoting {
	static class ODBCRemotingConfig {
		public static string REMOTING_SERVICE_NAME {
			get {
				// PROTOCOL_TYPE 1 selects the MySQL service name; any other value selects the TDS
				// name.
				return PROTOCOL_TYPE == 1 ? "EvdeFen YouTube Analytics MySQL Remoting" : "EvdeFen YouTube Analytics TDS Remoting";
			}
		}
		/// <summary>
		/// Not readonly, so assigning it at runtime changes what REMOTING_SERVICE_NAME returns.
		/// </summary>
		public static int PROTOCOL_TYPE = 1;
		public static readonly string DRIVER_FULL_NAME = "\r\nEvdeFen ODBC Driver for YouTube Analytics 2016 (Build: 16.0.5907.0)\r\nCopyright (c) 2016 EvdeFen Software, Inc. - All rights reserved.";
		public static readonly string SQL_DRIVER_NAME = "EvdeFen ODBC Driver For YouTube Analytics 2016";
		public static readonly string REG_KEY = "EvdeFen";
		public static readonly Type RSB_ODBC_CONNNECTION_BUILDER = typeof(global::YouTubeAnalytics.YouTubeAnalyticsConnectionStringBuilder);
		public static readonly string[] EncryptedFields = new string[] { "FirewallPassword", "ProxyPassword" };
	}
}
