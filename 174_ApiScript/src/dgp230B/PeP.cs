using System;

namespace dgp230B
{
	/// <summary>Implements the DropTableStatement class for the MongoDB provider.</summary>
	/// <remarks>The DropTableStatement class is used in the execution of SQL DROP TABLE queries against the
	/// provider. It is used in combination with other classes to correctly execute a SQL DROP TABLE query.</remarks>
	internal sealed class PeP : RZ
	{
		protected internal override eD Ms()
		{
			jPb execData = new jPb(C, E, null, null);
			Dc source = W();
			P = wr(source, execData);
			// The DDL runs first; the cache reset follows only when option 121 is on.
			eD res = source.KM(P, u, bnl);

			if (bni.we((jWG)121, false))
			{
				try
				{
					m();
				}
				catch (Exception ex)
				{
					bni.KC(3, XH.TP, ("Resetting cache in DROP TABLE statement is failed. Error: " 
								+ Ga.Ld(ex)), new object[0]);
				}
			}

			return (res);
		}

		protected internal override void Mx()
		{
			base.Mx();
			if (s && !bni.bK(Zy.A))
				throw Zc.q("DropTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"DROP"});
		}
	}
}
