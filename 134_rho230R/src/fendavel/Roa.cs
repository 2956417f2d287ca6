/*
 * A TimestampsFilter over a list of timestamp strings, which Kt emits as a JSON array of quoted
 * values, each passed through vE.Ci.
 */
using fendavel;
namespace fendavel
{
	internal sealed class Roa :Rcx
	{
		private UfJ<string> timestamps;

		public Roa(UfJ<string> timestamps):base()
		{
			this.timestamps = timestamps;
		}

		public static Roa f(UfJ<string> parameters)
		{
			Roa filter = new Roa(parameters);
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			// For an empty list, no So call runs for the header, the entries or the closing
			// brackets.
			bool hasTimestamps = timestamps != null && timestamps.hg() > 0;
			if (hasTimestamps)
			{
				json.So("{\"type\":\"TimestampsFilter\",\"timestamps\":[");
			}
			int index;
			for (index = 0; index < timestamps.hg(); index++)
			{
				json.So("\"").So(vE.Ci(timestamps.cc(index))).So("\"");
				// A comma follows every entry except the last, so three entries give three quoted
				// items joined by two commas.
				bool notLast = index < timestamps.hg() - 1;
				if (notLast)
				{
					json.So(",");
				}
			}
			bool closeList = timestamps.hg() > 0;
			if (closeList)
			{
				json.So("]}");
			}
			string result = json.ToString();
			return result;
		}
	}
}
