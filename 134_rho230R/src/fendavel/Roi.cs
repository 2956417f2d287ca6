/*
 * A MultipleColumnPrefixFilter over a list of prefix strings, which Kt emits as a JSON array of
 * quoted values, each passed through vE.Ci then vE.Ck.
 */
using fendavel;
namespace fendavel
{
	internal sealed class Roi :Rcx
	{
		private UfJ<string> prefixes;

		public Roi(UfJ<string> prefixes):base()
		{
			this.prefixes = prefixes;
		}

		public static Roi i(UfJ<string> parameters)
		{
			Roi filter = new Roi(parameters);
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			// For an empty list, no So call runs for the header, the entries or the closing
			// brackets.
			bool hasPrefixes = prefixes != null && prefixes.hg() > 0;
			if (hasPrefixes)
			{
				json.So("{\"type\":\"MultipleColumnPrefixFilter\",\"prefixes\":[");
			}
			int index;
			for (index = 0; index < prefixes.hg(); index++)
			{
				json.So("\"").So(vE.Ck(vE.Ci(prefixes.cc(index)))).So("\"");
				// A comma follows every entry except the last, so three prefixes give three quoted
				// items joined by two commas.
				bool notLast = index < prefixes.hg() - 1;
				if (notLast)
				{
					json.So(",");
				}
			}
			bool closeList = prefixes.hg() > 0;
			if (closeList)
			{
				json.So("]}");
			}
			string result = json.ToString();
			return result;
		}
	}
}
