/*
 * Rewrites an argument-less CURRENT_DATE as CAST(GETDATE() AS date), reusing the empty argument
 * list for GETDATE, so the time of day is dropped; other calls stay unchanged.
 */
using System;

namespace ruo240C
{
	internal sealed class KCx : KCP
	{
		private string functionName = "CURRENT_DATE";

		public KCx()
		{
			this.t = this.functionName;
		}

		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 0)
			{
				vsl<vdB> newArguments = new vsl<vdB>(2);
				newArguments.Add(new vds("GETDATE", arguments));
				newArguments.Add(new GHm(GHJ.String, "date"));
				result = new vds("CAST", function.x(), newArguments);
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
