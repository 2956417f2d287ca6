/*
 * Supplies the message table used when the operations build exceptions through Sz.C, with a single
 * shared Instance. The private constructor fills the table with message templates, u swaps in an
 * entry only for the Sz.F language, and CreateException passes Instance with the code, message and
 * format arguments to Sz.C.
 */
using System;
using MelmeTro;
using slahdb.utils;
using uTnkHe7;

namespace dwo220T {
	class OperationsExceptions: j {
		/// <summary>
		/// Each entry pairs a message template, with {0} placeholders, with an empty second value.
		/// </summary>
		private OperationsExceptions() {
			
			//  Required
			messages.Rf("Column {0} is required", "");

			// Unsupported operator
			messages.Rf("Operator {0} not supported", "");
			
			// Query field missing
			messages.Rf("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");

			messages.Rf("When specifying the {0} you should also specify a search term.", "");
			
		}
		
		PoP<string, string> messages = new PoP<string, string>();
		
		public string u(string language, string message) {
			string result = message;
			// The message is returned unchanged unless language equals Sz.F and the looked-up
			// entry passes the Wv.gm check; language must not be null here.
			if (language.Equals(Sz.F)) {
				string localized = messages.H(message);
				if (!Wv.gm(localized)) {
					result = localized;
				}
			}
			return result;
		}
		public static MelmeTro.RSBException CreateException(string code, string message, params object[] args) {
			MelmeTro.RSBException exception = Sz.C(Instance, code, message, args);
			return exception;
		}
		/// <summary>
		/// The private constructor makes this static field the only way to get an instance.
		/// </summary>
		public static OperationsExceptions Instance = new OperationsExceptions();
	}
}
