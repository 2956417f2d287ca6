/*
 * Walks a query and collects its LPF column references, skipping gtR. They are keyed by
 * lower-cased name, so a later reference replaces an earlier one with the same name. Y returns
 * them, or an empty list if the walk throws.
 */
namespace dds240O
{
	internal class OyL : XO
	{
		private gUk<string, LAP>    columns = new gUk<string, LAP>();


		public Lyk<LAP> v()
		{
			Lyk<LAP>    list = new Lyk<LAP>();
			string[]    keys = jd.Lr(columns);
			foreach (string key in keys)
			{
				list.Add(columns.T(key));
			}
			Lyk<LAP> result = list;
			return result;
		}

		public static Lyk<LAP> Y(LAn query)
		{
			OyL         collector;
			Lyk<LAP>    result;
			try
			{
				collector = new OyL();
				collector.OS(query);
				result = collector.v();
			}
			catch (System.Exception)
			{
				result = new Lyk<LAP>();
			}
			return result;
		}

		protected override LAP Ou(LAP node)
		{
			LAP     result;
			bool    skip = !(node is LPF) || node is gtR;
			if (!skip)
			{
				columns.F(node.P().ToLower(), node);
			}
			result = base.Ou(node);
			return result;
		}
	}
}
