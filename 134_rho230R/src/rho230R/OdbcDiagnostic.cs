/*
 * Holds one diagnostic record (native error code, SQLSTATE and message) with optional connection
 * and server names, and reports the record's class origin in two ways. No method changes a record
 * after it is built. N and r return new copies with the names or the message replaced, and leave
 * the source as it was.
 */
using System;

namespace rho230R
{
	internal sealed class OdbcDiagnostic
	{
		private int nativeError;
		private string sqlState;
		private string message;
		private string connectionName = null;
		private string serverName = null;
		public OdbcDiagnostic(int nativeError, string sqlState, string message)
		{
			this.nativeError = nativeError;
			this.sqlState = sqlState;
			this.message = message;
		}
		/// <summary>
		/// Copies only the three core fields, so the copy's names stay null until N sets them on
		/// it.
		/// </summary>
		private OdbcDiagnostic(OdbcDiagnostic other)
		{
			this.nativeError = other.nativeError;
			this.sqlState = other.sqlState;
			this.message = other.message;
		}
		public int r()
		{
			return this.nativeError;
		}
		public string x()
		{
			return this.sqlState;
		}
		public string H()
		{
			return this.message;
		}
		public string J()
		{
			return this.connectionName;
		}
		public string A()
		{
			return this.serverName;
		}
		/// <summary>
		/// Class origin comes from the SQLSTATE prefix: "IM002" gives "ODBC 3.0", while "42000" or
		/// a null state gives "ISO 9075".
		/// </summary>
		public string M()
		{
			bool flag = this.sqlState != null && this.sqlState.StartsWith("IM", StringComparison.InvariantCultureIgnoreCase);
			string result;
			if(flag)
			{
				result = "ODBC 3.0";
				return result;
			}
			result = "ISO 9075";
			return result;
		}
		/// <summary>
		/// Gives the same two results as M, but by exact match against a fixed list: "42S02" gives
		/// "ODBC 3.0", while "42000" or a null state falls through to "ISO 9075".
		/// </summary>
		public string e()
		{
			string[] array = new string[]
			{
				"01S00",
				"01S01",
				"01S02",
				"01S06",
				"01S07",
				"07S01",
				"08S01",
				"21S01",
				"21S02",
				"25S01",
				"25S02",
				"25S03",
				"42S01",
				"42S02",
				"42S11",
				"42S12",
				"42S21",
				"42S22",
				"HY095",
				"HY097",
				"HY098",
				"HY099",
				"HY100",
				"HY101",
				"HY105",
				"HY107",
				"HY109",
				"HY110",
				"HY111",
				"HYT00",
				"HYT01",
				"IM001",
				"IM002",
				"IM003",
				"IM004",
				"IM005",
				"IM006",
				"IM007",
				"IM008",
				"IM010",
				"IM011",
				"IM012"
			};
			return (Array.IndexOf<string>(array, this.sqlState) > -1) ? "ODBC 3.0" : "ISO 9075";
		}
		/// <summary>
		/// Null arguments become empty strings, so J and A on the returned copy never return null.
		/// </summary>
		public OdbcDiagnostic N(string server, string connection)
		{
			OdbcDiagnostic result = new OdbcDiagnostic(this)
			{
				connectionName = ((connection == null) ? string.Empty : connection),
				serverName = ((server == null) ? string.Empty : server)
			};
			return result;
		}
		public OdbcDiagnostic r(string newMessage)
		{
			// The new record keeps the connection and server names.
			OdbcDiagnostic result = new OdbcDiagnostic(this.nativeError, this.sqlState, newMessage);
			result.connectionName = this.connectionName;
			result.serverName = this.serverName;
			return result;
		}
	}
}
