/*
 * Creates ConnectorExceptions through ProviderCulture.j with the shared Instance, and translates
 * messages. GetMessage returns the value messages.B gives for the message only when the language
 * equals ProviderCulture.W and cI does not flag that value; in every other case it returns the
 * message unchanged.
 */
using System;

namespace CosmosDb.Metadata {
 using System;

	internal class ErrorMessageFactory: F {
		public static ConnectorException CreateException(string code, string message, params object[] args) {
			ConnectorException exception = ProviderCulture.j(Instance, code, message, args);
			return exception;
		}
		public string GetMessage(string language, string message) {
			string result = message;
			if (language.Equals(ProviderCulture.W)) {
				string translated = messages.B (message);
				if (!ConnectionStringUtil.cI(translated)) {
					result = translated;
				}
			}
			return result;
		}
		protected internal ErrorMessageFactory() {
			messages = new Dictionary<string, string>();
			messages.s ("Column {0} is required", "");
			messages.s("Operator {0} not supported", "");
		}
		private Dictionary<string, string> messages;
		public static ErrorMessageFactory Instance = new ErrorMessageFactory();
	}
}
