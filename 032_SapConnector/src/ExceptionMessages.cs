/*
 * Holds one shared translation table for connector error messages and builds RfcException objects
 * through the shared Instance. Translate substitutes the stored Japanese text only for the
 * language TextUtil.cmr. The single entry is the URL error raised by HttpConnection.
 */
using System;

namespace SapConnector {
internal class ExceptionMessages : ConnectorBase {
	private TableMap<string, string> translations = null;
	protected internal ExceptionMessages() {
		translations = new TableMap<string, string>();
		translations.w("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
	}
	public string Translate(string language, string message) {
		string result = message;
		// language must not be null, since Equals is called on it.
		bool skip = !language.Equals(TextUtil.cmr);
		if (!skip) {
			string translated = translations.a(message);
			skip = translated != null;
			if (skip) {
				result = translated;
			}
		}
		return result;
	}
	public static RfcException CreateException(string errorType, string message, params object[] args) {
		RfcException exception = TextUtil.w(Instance, errorType, message, args);
		return exception;
	}
	public static ExceptionMessages Instance = new ExceptionMessages();
}
}
