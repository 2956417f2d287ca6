/*
 * Wraps another Rcx as a WhileMatchFilter and embeds the inner filter's Kt output, unquoted, as
 * the filters value; innerFilter must be non-null when Kt runs.
 */
using fendavel;
namespace fendavel
{
	internal sealed class RoJ :Rcx
	{
		private Rcx innerFilter;

		public RoJ(Rcx innerFilter):base()
		{
			this.innerFilter = innerFilter;
		}

		public static RoJ O(Rcx innerFilter)
		{
			RoJ filter = new RoJ(innerFilter);
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			json.So("{\"type\":\"WhileMatchFilter\",\"filters\":").So(innerFilter.Kt()).So("}");
			string result = json.ToString();
			return result;
		}
	}
}
