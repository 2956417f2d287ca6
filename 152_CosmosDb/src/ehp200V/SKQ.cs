/*
 * Builds CQ errors through dj.k with the shared instance Y as the first argument. S swaps a value
 * for a text from the messages map when the key equals dj.K.
 */
using System.Resources;

namespace ehp200V
{
	internal class SKQ : h
	{
		public static SKQ Y = new SKQ();

		private gna<string, string> messages = null;

		protected internal SKQ()
		{
			messages = new gna<string, string>();
		}

		public static CQ p(string driverErrMsgPropertyKey, string alternateErrMsg)
		{
			// The first argument fills U's number slot and the second its message slot, so callers
			// such as SKQ.p("500", message) pass the code first.
			CQ cQ = U(driverErrMsgPropertyKey, alternateErrMsg, new object[0]);
			return cQ;
		}

		public static CQ U(string driverErrNumPropertyKey, string driverErrMsgPropertyKey, object[] inserts)
		{
			CQ cQ = dj.k(Y, driverErrNumPropertyKey, driverErrMsgPropertyKey, inserts);
			return cQ;
		}

		public static CQ E(string alternateErrMsg, params object[] inserts)
		{
			// Same as U but with the code fixed to "500", and the inserts are taken as params.
			CQ cQ = dj.k(Y, "500", alternateErrMsg, inserts);
			return cQ;
		}

		public string S(string driverErrNumPropertyKey, string value)
		{
			string result = value;
			// The input value is returned unchanged when the key is not dj.K or when dZ.rK is true
			// for the looked-up text.
			if (driverErrNumPropertyKey.Equals(dj.K))
			{
				string text = messages.c(value);
				if (!dZ.rK(text))
				{
					result = text;
				}
			}
			return result;
		}
	}
}
