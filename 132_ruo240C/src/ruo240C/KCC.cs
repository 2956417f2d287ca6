/*
 * Turns an argument-less CURRENT_TIMESTAMP call into a vsC node holding the name as a string
 * literal plus the call's x() and A(); other calls stay unchanged.
 */
using System;

namespace ruo240C
{
	internal sealed class KCC : KCP
	{
		private string functionName = "CURRENT_TIMESTAMP";

		public KCC()
		{
			this.t = this.functionName;
		}

		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 0)
			{
				result = new vsC(function.x(), new GHm(GHJ.String, this.functionName), function.A());
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
