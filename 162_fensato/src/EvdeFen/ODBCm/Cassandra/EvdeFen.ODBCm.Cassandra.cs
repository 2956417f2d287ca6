/*
 * Defines event arguments that carry an integer code and a message text.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;
using System.Security;

namespace EvdeFen.ODBCm.Cassandra {
	public class MessageEventArgs : System.EventArgs {
		private int code;
		private string message;

		/// <summary>
		/// Stores both values as given, with no null or range check.
		/// </summary>
		public MessageEventArgs(int code, string message) {
			this.code = code;
			this.message = message;
		}
	}
}
