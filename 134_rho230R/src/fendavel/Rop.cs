/*
 * An InclusiveStopFilter that keeps one stop row in dmh and emits it through vE.Ci then vE.Ck as
 * the JSON value.
 */
using fendavel;
namespace fendavel
{
	internal sealed class Rop :Rcx
	{
		public Rop(string stopRow):base()
		{
			dmh = stopRow;
		}

		public static Rop D(UfJ<string> parameters)
		{
			Rop filter;
			// Exactly one parameter is accepted; null or any other count throws WY.
			bool invalid = parameters == null || !(parameters.hg() == 1);
			if (!invalid)
			{
				filter = new Rop(parameters.cc(0));
			}
			else
			{
				throw new WY("HbaseFilter", "InclusiveStopFilter excepted one parameter, such as InclusiveStopFilter(stopRow)");
			}
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			json.So("{\"type\":\"InclusiveStopFilter\",\"value\":\"").So(vE.Ck(vE.Ci(dmh))).So("\"}");
			string result = json.ToString();
			return result;
		}
	}
}
