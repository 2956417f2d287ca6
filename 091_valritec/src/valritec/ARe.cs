/*
 * Returns the root of the path in the attribute by passing it to Any.RP.
 */
using System.IO;

namespace valritec
{
	// Returns the root directory path of the path represented by the attribute.
	internal class ARe : Ank, gU
    {
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The root directory path.'/></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    string result;
			// When Any.Rx(value) holds, the empty string is returned and Any.RP is not called.
			if (Any.Rx(value))
            {
                result = "";
            }
            else
            {
                result = Any.RP(value);
            }

			return result;
		}

		public ARe()
		{
	}
    }
}
