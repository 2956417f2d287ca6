/*
 * Picks the batch executor for a connection: pNY when qr.cj finds the mode equal to pNz.edv, pNi
 * otherwise. Both are built from the connection's mz() and mq().
 */
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUX
	{
		protected internal th J;

		protected internal string m;

		public pUX(th J, string m)
		{
			this.J = J;
			this.m = m;
		}

		public wt Q(pim connection)
		{
			wt result;
			if (qr.cj(this.m, pNz.edv))
			{
				result = new pNY(this.J, connection.mz(), connection.mq());
			}
			else
			{
				result = new pNi(this.J, connection.mz(), connection.mq());
			}
			return result;
		}
	}
}
