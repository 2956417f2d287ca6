/*
 * A ColumnPaginationFilter built from exactly two parameters, limit then offset, which Kt emits
 * through vE.Ci as quoted strings in a JSON object.
 */
using fendavel;
namespace fendavel
{
	internal sealed class RoE :Rcx
	{
		private string limit;
		private string offset;

		public RoE(string limit, string offset):base()
		{
			this.limit = limit;
			this.offset = offset;
		}

		public static RoE B(UfJ<string> parameters)
		{
			RoE filter;
			// Null parameters, or any count other than two, throw WY.
			bool invalid = parameters == null || !(parameters.hg() == 2);
			if (!invalid)
			{
				filter = new RoE(parameters.cc(0), parameters.cc(1));
			}
			else
			{
				throw new WY("HbaseFilter", "ColumnPaginationFilter excepted two parameters, such as ColumnPaginationFilter(limit, offset)");
			}
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			json.So("{\"type\":\"ColumnPaginationFilter\",\"limit\":\"").So(vE.Ci(limit)).So("\" ,\"offset\":\"").So(vE.Ci(offset)).So("\"}");
			string result = json.ToString();
			return result;
		}
	}
}
