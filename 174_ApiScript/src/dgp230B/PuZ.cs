using System;

namespace dgp230B
{
	/// <summary>Implements the DropSchemaStatement class for the MongoDB provider.</summary>
	/// <remarks>The DropSchemaStatement class is used in the execution of SQL DROP SCHEMA queries against the
	/// provider. It is used in combination with other classes to correctly execute a SQL DROP SCHEMA query.</remarks>
	internal sealed class PuZ : RZ
	{
		protected internal override eD Ms()
		{
			Dc source = W();
			jPb execData = new jPb(C, E, null, null);
			P = wr(source, execData);
			// The DDL runs first; the cache reset follows only when option 121 is on.
			eD res = W().KM(P, u, bnl);

			if (bni.we((jWG)121, false))
			{
				try
				{
					m();
				}
				catch (Exception ex)
				{
					bni.KC(3, XH.TP, ("Resetting cache in DROP SCHEMA statement is failed. Error: "
								+ Ga.Ld(ex)), new object[0]);
				}
			}

			return (res);
		}

		protected internal override void Mx()
		{
			base.Mx();
			// Checked only when s is set; permission Zy.A covers all schema and table DDL.
			if (s && !bni.bK(Zy.A))
				throw Zc.q("DropSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"DROP SCHEMA"});
		}
	}
}
