/*
 * Returns a message unchanged unless the locale equals ResourceLocale.t and the messages map holds
 * a non-empty translation for it. CreateError builds a ConfigurationException through
 * ResourceLocale.y, using the shared Instance.
 */
using System;

namespace App.Buffers {
	internal class ErrorFactory : ResolverBase {
		private KeyValueMap<string, string> messages;

		protected internal ErrorFactory() {
			messages = new KeyValueMap<string, string>();
		}

		public string Localize(string locale, string message) {
			string localized = message;
			// Calling Equals on locale means a null locale throws here.
			if (locale.Equals(ResourceLocale.t)) {
				string translation = messages.K(message);
				if (!StringHelper.Uh(translation)) {
					localized = translation;
				}
			}
			return localized;
		}

		public static ConfigurationException CreateError(string code, string message, params object[] args) {
			return ResourceLocale.y(Instance, code, message, args);
		}

		public static ErrorFactory Instance = new ErrorFactory();
	}

	internal class LocalizedErrorFactory : ErrorFactory {
		public LocalizedErrorFactory() {
		}
	}
}
