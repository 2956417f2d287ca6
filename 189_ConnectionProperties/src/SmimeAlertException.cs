/*
 * Exception type with a numeric code and message, optionally wrapping an inner exception, passed
 * straight to EdiException.
 */
using System;

namespace ConnectionProperties {
	internal sealed class SmimeAlertException : EdiException {
		internal SmimeAlertException(Exception wrapped, int code, string message) : base(wrapped, code, message) {
		}

		internal SmimeAlertException(int code, string message) : base(code, message) {
		}
	}
}
