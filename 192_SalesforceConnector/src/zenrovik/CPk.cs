/*
 * A shared instance keeps a table from message templates to Japanese text; V swaps in the stored
 * text for the fC.b language, and J hands that instance to fC.Y for formatting.
 */
using System;
namespace zenrovik
{
	using EvdeFen.ODBCm;
	using EvdeFen.ODBCm.Util;
	
	internal class CPk: f
	{
		public static CPk i;
		
		static CPk() {
			i = new CPk();
		}
		private XTw<string, string> translations = null;
		protected internal CPk() {
			this.translations = new XTw<string, string>();
			translations.qS("Label {0} corresponds to this field.", "\'{0}\' ラベルはこのフィールドに一致します。");
		}

		public string V(string language, string text) {
			// Falls back to the input text for any other language, or when fb.hL accepts the
			// lookup result.
			string result = text;
			if ((language.Equals(fC.b))) {
				string translated = translations.Pz(text);
				if ((fb.hL(translated) == false)) {
					result = translated;
				}
			}
			return result;
		}
		
		public static string J(string format, params object[] args) {
			string message = fC.Y(CPk.i, format, args);
			return message;
		}
	}
}
