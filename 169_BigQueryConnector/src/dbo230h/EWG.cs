/*
 * Writes one row to the context in S per dataset, with schema and catalog names and, for listed
 * datasets, the region. ro picks the scope: one "dummy" row when aa.SZ holds for OAuthAccessToken,
 * only the given CatalogName project when one is set, and otherwise the fixed "EvdeFen" row (only
 * when jD.Tn is false) followed by the datasets of each project Exu.N yields.
 */
using dbo230h;

namespace dbo230h
{
	internal class EWG : RO
	{
		public string Sp()
		{
			string result = "";
			return result;
		}

		private void AddDatasets(Kqf settings, string projectId, bool allowBuiltIn)
		{
			// With allowBuiltIn set and a project matching "EvdeFen", one fixed row is written and
			// Exu.P is never called.
			if (allowBuiltIn && aa.PV(projectId, "EvdeFen"))
			{
				this.S.Dx("BaseSchemaName", "Google BigQuery");
				this.S.Dx("BaseCatalogName", "EvdeFen");
				this.S.ap();
				return;
			}
			using (KKh<ExC> keys = Exu.P(this.S, settings, projectId).R())
			{
				while (keys.MoveNext())
				{
					ExC exC = keys.Current;
					this.S.Dx("BaseSchemaName", exC.P);
					this.S.Dx("BaseCatalogName", exC.y.Ca("datasetReference_projectId"));
					this.S.Dx("other:region", exC.y.Ca("location"));
					this.S.ap();
				}
			}
		}

		public void ro(hmx c)
		{
			this.S = c;
			Kqf kqf = Exu.B(c, true);
			bool flag = jD.Tn(this.S);
			if (aa.SZ(kqf.Ca("OAuthAccessToken")))
			{
				this.S.Dx("CatalogName", "dummy");
				this.S.Dx("BaseCatalogName", "dummy");
				this.S.Dx("SchemaName", "dummy");
				this.S.Dx("BaseSchemaName", "dummy");
				this.S.ap();
				return;
			}
			string text = c.Cq("CatalogName");
			if (!aa.SZ(text))
			{
				this.AddDatasets(kqf, text, !flag);
				return;
			}
			if (!flag)
			{
				this.AddDatasets(kqf, "EvdeFen", true);
			}
			using (KKh<ExC> keys = Exu.N(this.S, kqf).R())
			{
				while (keys.MoveNext())
				{
					ExC exC = keys.Current;
					// Passing false sends even an "EvdeFen" project from the list through Exu.P,
					// so it is not given the fixed row a second time.
					this.AddDatasets(kqf, exC.P, false);
				}
			}
		}

		/// <summary>
		/// Set by ro before AddDatasets runs; AddDatasets writes through it and depends on that
		/// order.
		/// </summary>
		public hmx S;
	}
}
