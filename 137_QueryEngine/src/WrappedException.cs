/*
 * CdcException with an empty number, built from a message, or from another exception whose message
 * it takes and which it keeps as the inner exception.
 */
using System;
namespace QueryEngine {
	using QueryEngine;
	internal class WrappedException: CdcException {

		public WrappedException(string message): base("",message) {
		}
		public WrappedException(Exception exception): base("",exception.Message,exception) {
		}
	}
}
