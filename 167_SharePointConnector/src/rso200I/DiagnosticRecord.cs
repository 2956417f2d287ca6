/*
 * Holds one diagnostic entry: a numeric code, a state string, native error text and, on copies
 * made by N, a message and subclass origin. Two accessors derive a class-origin label from the
 * state in different ways, and N and g return altered copies rather than changing the record.
 */
using System;

namespace rso200I
{
	/// <summary>
	/// Diagnostic record. It is immutable: message and subclass origin are set only on copies made
	/// by N, and g keeps them.
	/// </summary>
	internal sealed class DiagnosticRecord
	{
		private int code;

		private string sqlState;

		private string nativeError;

		private string subclassOrigin;

		private string errorMessage;

		[System.Runtime.CompilerServices.SpecialName]
		public int X()
		{
			return code;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string w()
		{
			return sqlState;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string j()
		{
			return nativeError;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string H()
		{
			return subclassOrigin;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string d()
		{
			return errorMessage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string s()
		{
			string result;
			// This is a case-insensitive prefix test, so "IM001" and "im999" both give "ODBC 3.0".
			// A null state gives "ISO 9075".
			if (sqlState != null && sqlState.StartsWith("IM", StringComparison.InvariantCultureIgnoreCase))
			{
				result = "ODBC 3.0";
			}
			else
			{
				result = "ISO 9075";
			}
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string A()
		{
			string[] array = new string[42]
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
			// This is an exact, case-sensitive match against the list, so it can differ from s.
			// For example, "IM009" is not listed and yields "ISO 9075" here, but s gives "ODBC
			// 3.0". A null state is not found and also yields "ISO 9075".
			return (Array.IndexOf(array, sqlState) <= -1) ? "ISO 9075" : "ODBC 3.0";
		}

		public DiagnosticRecord N(string errorMessage, string subclassOriginValue)
		{
			// The private copy constructor takes only the code, state and native error. The
			// message and subclass origin therefore come solely from the arguments, and null
			// arguments become empty strings.
			DiagnosticRecord copy = new DiagnosticRecord(this);
			copy.subclassOrigin = ((subclassOriginValue != null) ? subclassOriginValue : string.Empty);
			copy.errorMessage = ((errorMessage != null) ? errorMessage : string.Empty);
			return copy;
		}

		/// <summary>
		/// The copy keeps this record's message and subclass origin.
		/// </summary>
		public DiagnosticRecord g(string nativeError)
		{
			// Unlike N, this stores the new native error exactly as given, including null.
			DiagnosticRecord result = new DiagnosticRecord(code, sqlState, nativeError);
			result.subclassOrigin = subclassOrigin;
			result.errorMessage = errorMessage;
			return result;
		}

		/// <summary>
		/// Records built here have a null message and subclass origin until passed through N.
		/// </summary>
		public DiagnosticRecord(int code, string sqlState, string nativeError)
		{
			this.code = code;
			this.sqlState = sqlState;
			this.nativeError = nativeError;
		}

		private DiagnosticRecord(DiagnosticRecord source)
		{
			code = source.code;
			sqlState = source.sqlState;
			nativeError = source.nativeError;
		}
	}
}
