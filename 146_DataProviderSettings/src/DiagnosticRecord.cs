/*
 * Holds one diagnostic: a native code, a SQLSTATE, a message and optional source and origin
 * strings. Fields change only inside the constructors and on the new record a With method builds,
 * so a record never changes once returned. That lets OdbcErrors share its records and callers
 * tailor copies. Two properties sort the state under ODBC 3.0 or ISO 9075, each by its own rule.
 */
namespace DataProviderSettings
{
	using System;

	internal sealed class DiagnosticRecord
	{
		#region Private Fields

		private int nativeErrorCode;

		private string sqlState;

		private string message;

		/// <summary>
		/// Stays null on records from the public constructor; only WithContext and WithMessage fill
		/// it.
		/// </summary>
		private string source;

		private string origin;

		#endregion

		#region Public Constructors

		public DiagnosticRecord(int nativeErrorCode, string sqlState, string message)
		{
			this.nativeErrorCode = nativeErrorCode;
			this.sqlState = sqlState;
			this.message = message;
		}

		#endregion

		#region Private Constructors

		/// <summary>
		/// Copies only code, state and message, leaving source and origin null for WithContext to
		/// set.
		/// </summary>
		private DiagnosticRecord(DiagnosticRecord record)
		{
			this.nativeErrorCode = record.nativeErrorCode;
			this.sqlState = record.sqlState;
			this.message = record.message;
		}

		#endregion

		#region Public Properties

		public int NativeErrorCode
		{
			get { return this.nativeErrorCode; }
		}

		public string SqlState
		{
			get { return this.sqlState; }
		}

		public string Message
		{
			get { return this.message; }
		}

		public string Source
		{
			get { return this.source; }
		}

		public string Origin
		{
			get { return this.origin; }
		}

		public string Standard
		{
			get
			{
				// Case-insensitive prefix test: "IM002" or "im002" gives "ODBC 3.0"; null or
				// "HY000" gives "ISO 9075".
				return this.sqlState != null && this.sqlState.StartsWith("IM", StringComparison.InvariantCultureIgnoreCase) ? "ODBC 3.0" : "ISO 9075";
			}
		}

		public string SqlStateStandard
		{
			get
			{
				string[] odbcStates = new string[] { "01S00", "01S01", "01S02", "01S06", "01S07", "07S01", "08S01", "21S01", "21S02", "25S01", "25S02", "25S03", "42S01", "42S02", "42S11", "42S12", "42S21", "42S22", "HY095", "HY097", "HY098", "HY099", "HY100", "HY101", "HY105", "HY107", "HY109", "HY110", "HY111", "HYT00", "HYT01", "IM001", "IM002", "IM003", "IM004", "IM005", "IM006", "IM007", "IM008", "IM010", "IM011", "IM012" };

				// Exact, case-sensitive match against the list: "42S02" gives ODBC 3.0, while null
				// or "HY000" give ISO 9075. Unlike Standard, "IM009" is not listed, so it reads
				// ISO 9075 here.
				return Array.IndexOf(odbcStates, this.sqlState) > -1 ? "ODBC 3.0" : "ISO 9075";
			}
		}

		#endregion

		#region Public Methods

		public DiagnosticRecord WithContext(string origin, string source)
		{
			DiagnosticRecord record = new DiagnosticRecord(this);
			// Null context becomes empty strings, so records from this method never carry null
			// source or origin.
			record.source = source == null ? string.Empty : source;
			record.origin = origin == null ? string.Empty : origin;

			return record;
		}

		public DiagnosticRecord WithMessage(string message)
		{
			// Keeps code, state and context and replaces only the message.
			DiagnosticRecord record = new DiagnosticRecord(this.nativeErrorCode, this.sqlState, message);
			record.source = this.source;
			record.origin = this.origin;

			return record;
		}

		#endregion
	}
}
