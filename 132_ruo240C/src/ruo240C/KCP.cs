/*
 * Base rewriter: RN matches vds calls named t; RM returns them unchanged.
 */
namespace ruo240C
{
	internal abstract class KCP : vWG
	{
		protected internal string t;

		public virtual vdB RM(vdd function)
		{
			return function;
		}

		public virtual bool RN(vdd function)
		{
			return function is vds && UK.Xd(function.I(), this.t);
		}
	}
}
