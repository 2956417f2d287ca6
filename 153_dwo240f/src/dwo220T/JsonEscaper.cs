using uTnkHe7;
using MelmeTro;
using slahdb.utils;

namespace dwo220T {
	internal class JsonEscaper {

		public static string Escape(string value) {
			Pkl escaped = new Pkl();
			for (int i = 0; i < value.Length; i++) {
				char ch = value[i];
				if (ch < ' ' || ch > '~' || ch == '"' || ch == '\\') {
					escaped.hA("\\u");
					escaped.hA(string.Format("{0:x4}", (int)ch));
				} else {
					escaped.hA(ch);
				}
			}
			return escaped.ToString();
		}
	}
}
