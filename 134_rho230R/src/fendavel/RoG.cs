/*
 * A ColumnPrefixFilter that keeps its prefix in the inherited dmh field and emits it through vE.Ci
 * then vE.Ck as the JSON value.
 */
using fendavel;
namespace fendavel
{
	internal sealed class RoG :Rcx
	{
		public RoG(string columnPrefix):base()
		{
			dmh = columnPrefix;
		}

		public static RoG O(UfJ<string> parameters)
		{
			RoG filter;
			// Exactly one parameter is accepted; null or any other count throws WY.
			bool invalid = parameters == null || !(parameters.hg() == 1);
			if (!invalid)
			{
				filter = new RoG(parameters.cc(0));
			}
			else
			{
				throw new WY("HbaseFilter", "ColumnPrefixFilter excepted one parameter, such as ColumnPrefixFilter(columnPrefix)");
			}
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			json.So("{\"type\":\"ColumnPrefixFilter\",\"value\":\"").So(vE.Ck(vE.Ci(dmh))).So("\"}");
			string result = json.ToString();
			return result;
		}
	}
}
