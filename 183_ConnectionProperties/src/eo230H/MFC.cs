/*
 * Static instance o holds a message table. d builds GX errors via Kq.p with o, and y returns the
 * looked-up text only when kind equals Kq.V and Kv.Qy returns false for that text.
 */
using System;

namespace eo230H
{
	internal class MFC : d
	{
		private qnA<string, string> messages = null;

		protected internal MFC() {
			messages = new qnA<string, string>();
			messages.u("Column {0} is required", "");
		}

		public string y(string kind, string message) {
			string result = message;
			if (kind.Equals(Kq.V)) {
				string translated = messages.V(message);
				if (!Kv.Qy(translated))
				{
					result = translated;
				}
			}
			return result;
		}
		public static GX d(string code, string format, params object[] args) {
			GX error = Kq.p(o, code, format, args);
			return error;
		}

		public static MFC o = new MFC();

	}
}
