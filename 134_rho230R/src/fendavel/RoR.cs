/*
 * A ColumnCountGetFilter holding one limit string, accepted only as a single parameter and emitted
 * by Kt as a quoted limit in JSON.
 */
using fendavel;
namespace fendavel
{
	internal sealed class RoR :Rcx
	{
		private string limit;

		public RoR(string limit):base()
		{
			this.limit = limit;
		}

		public static RoR e(UfJ<string> parameters)
		{
			RoR filter;
			// Null, or a count other than one, throws WY instead of building a filter.
			bool invalid = parameters == null || !(parameters.hg() == 1);
			if (!invalid)
			{
				filter = new RoR(parameters.cc(0));
			}
			else
			{
				throw new WY("HbaseFilter", "ColumnCountGetFilter excepted one parameter, such as ColumnCountGetFilter(limit)");
			}
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			json.So("{\"type\":\"ColumnCountGetFilter\",\"limit\":\"").So(vE.Ci(limit)).So("\"}");
			string result = json.ToString();
			return result;
		}
	}
}
