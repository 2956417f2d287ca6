/*
 * Message table whose constructor seeds three entries, plus a factory b that builds wv errors
 * through qg.N with the shared instance i passed as the table.
 */
using System;
namespace jwo230I {
	internal class DMT : I {
		private fgH<string, string> messages = null;

		protected internal DMT() {
			this.messages = new fgH<string, string>();
			this.messages.xK("A metadata folder must be specified.", "Metadata folder must be specified.");
			this.messages.xK("The URL {0} could not be parsed. The URL must end with .xsd.", "The URL {0} could not be parsed. The URL must end with .xsd.");
			this.messages.xK("The type {0} for element {1} was not recognized.", "The type {0} for element {1} was not recognized.");
		}
		/// <summary>
		/// The table is consulted only when language equals qg.V. A lookup result passing the Hw.Fe
		/// check replaces text, and otherwise text comes back unchanged. A null language throws
		/// NullReferenceException.
		/// </summary>
		public string m(string language, string text) {
			string translated = text;
			bool other = !language.Equals(qg.V);
			if (!other) {
				string found = this.messages.t(text);
				other = Hw.Fe(found);
				if (!other) {
					translated = found;
				}
			}
			string result = translated;
			return result;
		}

		public static wv b(string category, string message, params object[] arguments) {
			wv error = qg.N(i, category, message, arguments);
			return error;
		}
		public static DMT i = new DMT();
	}
}
