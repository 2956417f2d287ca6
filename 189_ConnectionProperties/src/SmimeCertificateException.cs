/*
 * Exception type with a numeric code and message, optionally wrapping an inner exception; both
 * constructors pass straight to EdiException.
 */
using System;

namespace ConnectionProperties {
	internal sealed class SmimeCertificateException : EdiException {
		// Class Constructor.
		internal SmimeCertificateException(int code, string message) : base(code, message) {
		}

		internal SmimeCertificateException(Exception wrapped, int code, string message) : base(wrapped, code, message) {
		}
	}
}
