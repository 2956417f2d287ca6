using System;

namespace dgp230B
{
	/// <summary>Implements the CreateSchemaStatement class for the MongoDB provider.</summary>
	/// <remarks>The CreateSchemaStatement class is used in the execution of SQL CREATE SCHEMA queries against the
	/// provider. It is used in combination with other classes to correctly execute a SQL CREATE SCHEMA query.</remarks>
	internal sealed class PuF : RZ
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
					bni.KC(3, XH.TP, ("Resetting cache in CREATE SCHEMA statement is failed. Error: "
                                + Ga.Ld(ex)), new object[0]);
				}
			}

			return (res);
		}

		protected internal override void Mx()
		{
			base.Mx();
			// Checked only when s is set; schema and table DDL all share permission Zy.A.
			if (s && !bni.bK(Zy.A))
				throw Zc.q("CreateSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							"CREATE SCHEMA"});
		}
	}
}
