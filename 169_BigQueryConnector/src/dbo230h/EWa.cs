/*
 * Writes one row per procedure, with catalog, schema, name, description and the type "PROCEDURE".
 * ro takes the project and dataset from settings and lets the context's CatalogName and SchemaName
 * replace them. Empty levels are listed through Exu.N and then Exu.P, and E runs for each project
 * and dataset pair. E lists routines with Exu.H and takes the context as an argument rather than
 * using the k field.
 */
using dbo230h;

namespace dbo230h
{
	internal class EWa : RO
	{
		public string Sp()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Reads catalog and schema from each routine's own reference fields, not from the e and g
		/// arguments.
		/// </summary>
		public static void E(hmx c, Kqf d, string e, string g)
		{
			using (KKh<ExC> keys = Exu.H(c, d, e, g).R())
			{
				while (keys.MoveNext())
				{
					ExC exC = keys.Current;
					c.Dx("BaseCatalogName", exC.y.Ca("routineReference_projectId"));
					c.Dx("BaseSchemaName", exC.y.Ca("routineReference_datasetId"));
					c.Dx("ProcedureName", exC.P);
					c.Dx("Description", exC.y.Ca("description"));
					c.Dx("ProcedureType", "PROCEDURE");
					c.ap();
				}
			}
		}

		public void ro(hmx c)
		{
			this.k = c;
			Kqf kqf = Exu.B(c, true);
			Exu.I(kqf, null, null);
			string text = kqf.Ca("DataProjectId");
			string text2 = kqf.Ca("DatasetId");
			if (!aa.SZ(c.Cq("CatalogName")))
			{
				text = c.Cq("CatalogName");
			}
			if (!aa.SZ(c.Cq("SchemaName")))
			{
				text2 = c.Cq("SchemaName");
			}
			// A given ProcedureName gets a single row echoing the names, with no call to Exu and
			// no Description or ProcedureType.
			if (!aa.SZ(c.Cq("ProcedureName")))
			{
				this.k.Dx("BaseCatalogName", text);
				this.k.Dx("BaseSchemaName", text2);
				this.k.Dx("ProcedureName", c.Cq("ProcedureName"));
				this.k.ap();
				return;
			}
			SlR<string> slR = new SlR<string>();
			if (!aa.SZ(text))
			{
				slR.Add(text);
			}
			else
			{
				using (KKh<ExC> keys = Exu.N(this.k, kqf).R())
				{
					while (keys.MoveNext())
					{
						ExC exC = keys.Current;
						slR.Add(exC.P);
					}
				}
			}
			using (KKh<string> keys2 = slR.R())
			{
				while (keys2.MoveNext())
				{
					string text3 = keys2.Current;
					// The dataset list is rebuilt for each project, so an empty dataset is listed
					// separately under each one.
					SlR<string> slR2 = new SlR<string>();
					if (!aa.SZ(text2))
					{
						slR2.Add(text2);
					}
					else
					{
						using (KKh<ExC> keys3 = Exu.P(this.k, kqf, text3).R())
						{
							while (keys3.MoveNext())
							{
								ExC exC = keys3.Current;
								slR2.Add(exC.P);
							}
						}
					}
					using (KKh<string> keys4 = slR2.R())
					{
						while (keys4.MoveNext())
						{
							string current = keys4.Current;
							EWa.E(this.k, kqf, text3, current);
						}
					}
				}
			}
		}

		public hmx k;
	}
}
