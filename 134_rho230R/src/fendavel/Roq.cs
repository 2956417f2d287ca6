/*
 * Wraps another Rcx as a SkipFilter and embeds the inner filter's Kt output, unquoted, as the
 * filters value; innerFilter must be non-null when Kt runs.
 */
using fendavel;
namespace fendavel
{
	internal sealed class Roq :Rcx
	{
		private Rcx innerFilter;
		internal static byte[] h;

		public Roq(Rcx innerFilter):base()
		{
			this.innerFilter = innerFilter;
		}

		public static Roq e(Rcx innerFilter)
		{
			Roq filter = new Roq(innerFilter);
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			json.So("{\"type\":\"SkipFilter\",\"filters\":").So(innerFilter.Kt()).So("}");
			string result = json.ToString();
			return result;
		}
	}
}
