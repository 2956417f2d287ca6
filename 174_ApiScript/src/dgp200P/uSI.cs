/*
 * Holds the argument list given at construction in the read-only field X, for subclasses that
 * implement Ag against a uuh writer.
 */
using System.Data.Common;

namespace dgp200P
{
	internal abstract class uSI
	{
		protected internal readonly lTh<lTI> X;
		internal abstract void Ag(uuh writer);
		protected internal uSI(lTh<lTI> arguments)
		{
			this.X = arguments;
		}
	}
}
