/*
 * Builds the text "CALL <cdl> (?, ?, ...)", with one question mark per item k.m() reports; three
 * items give "(?, ?, ?)".
 */
using System.Runtime.CompilerServices;

namespace owo230N
{
	internal sealed class CallStatementWriter : gXr
	{
		public CallStatementWriter(gYX c) : base(c)
		{
		}

		public override string Ig()
		{
			hhb c = new hhb();
			c.kE("CALL ").kE(cdl.ToString());
			hhb e = new hhb();
			gfg<gfJ> k = cdk.ME();
			for (int t = 0; t < k.m(); t++)
			{
				if (e.W() > 0)
				{
					e.kE(", ");
				}
				e.kE("?");
			}
			c.kE(" (").kE(e.ToString()).kE(")");
			string v = c.ToString();
			return v;
		}
	}
}
