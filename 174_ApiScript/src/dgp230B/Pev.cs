namespace dgp230B
{
	/// <summary>Implements the UpdateViewStatement class for the MongoDB provider.</summary>
	/// <remarks>The UpdateViewStatement class is used in the execution of SQL CREATE, ALTER, and DROP VIEW queries
	/// against the provider. It is used in combination with other classes to correctly execute a SQL CREATE, ALTER, or
	/// DROP VIEW query.</remarks>
	internal sealed class Pev : RZ
	{
		protected internal override void Mx()
		{
			base.Mx();
			string sQuery;
			PLv viewSymbol;
			// The name of the operation in the error depends on which view clause the query holds;
			// it is "Unknown" if none matches.
			if (s && !bni.bK(Zy.n))
			{
				sQuery = "Unknown";
				if (C.k() != null)
				{
					sQuery = "CREATE LOCAL VIEW";
				}
				else
				{
					if (C.fC() != null)
					{
						sQuery = "ALTER LOCAL VIEW";
					}
					else
					{
						if (C.o() != null)
						{
							viewSymbol = C.o();
                            // A DROP counts as a local view drop only when the dropped object's
                            // type is "LOCAL VIEW".
                            if (Ga.uQ(viewSymbol.c(), "LOCAL VIEW"))
							{
                                sQuery = "DROP LOCAL VIEW";
							}
						}
					}
				}

				throw Zc.q("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
							sQuery});
			}
		}

		protected internal override eD Ms()
		{
			jPb execData = new jPb(C, E, null, null);
			Dc source = W();
            // The query goes straight through uP here, not through wr as in the table statements.
            P = source.uP(execData);
            eD res = source.KM(P, u, bnl);
			return (res);
		}
	}
}
