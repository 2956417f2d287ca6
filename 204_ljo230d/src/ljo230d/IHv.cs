/*
 * Builds this provider's errors. P creates an Fa through lB.P using the single static instance R.
 * For the key lB.e, y returns the message mapped to the text when one exists and the text itself
 * otherwise.
 */
using System;
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHv : m {
        public static IHv R;
        static IHv()
        {
            R = new IHv();
        }
	public string y(string key, string text)
	{
		string result = text;
		if (key.Equals(lB.e)) {
			string mapped = this.messages.o(text);
			if (!vE.qq(mapped))
			{
				result = mapped;
			}
		}
		return result;
	}
	public static Fa P(string code, string message, params object[] args)
	{
		Fa error = lB.P(R, code, message, args);
		return error;
	}
	private uav<string, string> messages = null;
    }
}
