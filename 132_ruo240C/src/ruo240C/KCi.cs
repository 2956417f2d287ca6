/*
 * Rewrites TRUNC(x) and TRUNC(x, n) as ROUND with a third argument of 1, which makes T-SQL ROUND
 * truncate instead of round; a missing n becomes 0, so TRUNC(2.78) gives ROUND(2.78, 0, 1), which
 * is 2.00.
 */
namespace ruo240C
{
	internal sealed class KCi : KCP
	{
		private string functionName = "TRUNC";

		public KCi()
		{
			this.t = this.functionName;
		}

		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 1 || arguments.H() == 2)
			{
				vsl<vdB> newArguments = new vsl<vdB>(arguments.H());
				newArguments.Add(arguments.x(0));
				if (arguments.H() == 1)
				{
					newArguments.Add(new GHm(GHJ.Integer, "0"));
				}
				else
				{
					newArguments.Add(arguments.x(1));
				}
				newArguments.Add(new GHm(GHJ.Integer, "1"));
				result = new vds("ROUND", function.x(), newArguments);
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
