/*
 * Row function that returns the row's count attribute, or "0" when that attribute fails the JCC.Jq
 * test; vN and vY both report true.
 */
namespace reo150d
{
	internal sealed class JBB : vh
	{
		public JBB(string name, string returnType, int minArgs, int maxArgs) : base(name, returnType, minArgs, maxArgs)
		{
		}

		public override string d(JyC row, ss state, string[] args, string[] values)
		{
			if (JCC.Jq(row.GetAttr("count")))
			{
				return "0";
			}
			return row.GetAttr("count");
		}

		public override bool vN()
		{
			return true;
		}

		public override bool vY()
		{
			return true;
		}
	}
}
