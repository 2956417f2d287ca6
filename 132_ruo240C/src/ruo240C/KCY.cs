/*
 * Renames LOCATE calls with two or three arguments to CHARINDEX and passes the argument list
 * through in the same order; other calls stay unchanged.
 */
namespace ruo240C
{
	internal sealed class KCY : KCP
	{
		private string functionName = "LOCATE";

		public KCY()
		{
			this.t = this.functionName;
		}

		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 2 || arguments.H() == 3)
			{
				result = new vds("CHARINDEX", function.x(), arguments);
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
