/*
 * Exception type taking a code and message, optionally with a wrapped inner exception, forwarded
 * unchanged to EdiException.
 */
using System;

namespace ConnectionProperties {
	internal sealed class SmimeParseException : EdiException {
		// Class Constructor.
		internal SmimeParseException(Exception wrapped, int code, string message) : base(wrapped, code, message) {
		}

		internal SmimeParseException(int code, string message) : base(code, message) {
		}


	}

}
