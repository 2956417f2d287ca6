/*
 * Base for these rewriters. Each subclass sets FunctionName in its constructor, YE matches only
 * FQk calls whose R() passes aE.Fh against that name, and Yf returns the call itself as the
 * fallback.
 */
using lko230y;

namespace lko230y
{
	internal abstract class FunctionRewriter : FkE
	{
		protected internal string FunctionName;

		public virtual Fcl Yf(FcT call)
		{
			Fcl result = call;
			return result;
		}

		public virtual bool YE(FcT call)
		{
			bool result;
			bool target = !(call is FQk);
			if (!target)
			{
				result = aE.Fh(call.R(), this.FunctionName);
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
