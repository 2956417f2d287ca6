/*
 * Message table for language qg.V whose lookup table is created empty and receives no entries in
 * this class. m returns text unchanged unless the lookup result passes the Hw.Fe check, and H
 * holds the shared instance.
 */
using System;
namespace jwo230I {
	internal class DMS : I {
		private fgH<string, string> messages = null;

		protected internal DMS() {
			this.messages = new fgH<string, string>();
		}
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

		public static DMS H = new DMS();
	}
}
