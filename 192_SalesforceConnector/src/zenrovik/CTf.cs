/*
 * Builds dM errors through fC.M, using the shared instance p as the message source. t takes no
 * arguments, and K fixes the code to "500". V replaces a message with its entry in messages only
 * when kind equals fC.b and the entry is non-empty; otherwise the message comes back unchanged.
 */
using System;

namespace zenrovik
{
	internal class CTf : f
	{
		public static CTf p = new CTf();

		private XTw<string, string> messages = null;

		protected internal CTf()
		{
			messages = new XTw<string, string>();
		}

		public static dM t(string code, string message)
		{
			return C(code, message, new object[0]);
		}

		public static dM C(string code, string message, object[] args)
		{
			return fC.M(p, code, message, args);
		}

		public static dM K(string message, params object[] args)
		{
			return fC.M(p, "500", message, args);
		}

		public string V(string kind, string message)
		{
			string result = message;
			if (kind.Equals(fC.b))
			{
				string replacement = messages.Pz(message);
				if (!fb.hL(replacement))
				{
					result = replacement;
				}
			}
			return result;
		}
	}
}
