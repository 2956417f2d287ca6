/*
 * Before handing query resolution to its base class, this provider stores the select statement's
 * fields in session storage as a comma-separated table.column list. It also maps known table names
 * to the join that leads back to a parent table. Resolve writes that list only for select queries,
 * and only when no value is stored yet. GetRelations returns a one-element list for recognized
 * names and null for any other name.
 */
namespace ProviderMetadata 
{
	internal class CompanyRelationProvider : RelationProviderBase 
	{
		public CompanyRelationProvider(ConnectionSettings a, IMappingOptions b) : base(a, b) 
		{
			
		}
 
		public override ResolvedQuery Resolve(IExecutionContext a, QueryPlan b, int c) 
		{
			QueryScope f = a.GetScope();
			// l is true for a non-select query or when a projection suffix is already stored, so
			// an existing value is never overwritten.
			bool l = f.GetQuery().GetKind() != QueryKind.Select || !StringHelper.IsNullOrEmpty(SessionStore.Get(SqlSelectCommand.ProjectionSuffix));
			if (!l) 
			{
				SessionStore.Set(SqlSelectCommand.ProjectionSuffix, this.BuildColumnList(f.GetQuery().GetStatement()));
			}
			ResolvedQuery k = base.Resolve(a, b, c);
			return k;
		}
	
		public override ItemList<RelationProviderBase.RelationLink> GetRelations(string a) 
		{
			ItemList<RelationProviderBase.RelationLink> b = new ItemList<RelationProviderBase.RelationLink>();
			RelationProviderBase.RelationLink c;
			ItemList<RelationProviderBase.RelationLink> f;
			// Names are compared ignoring case, so "companystatusupdates" also matches.
			bool k = !StringHelper.EqualsIgnoreCase(a, "CompanyStatusUpdates");
			if (!k) 
			{
				c = new RelationProviderBase.RelationLink("CompanyId", "CompanyList", "Id", "CompanyId", "WHERE State='APPROVED' AND Role='ADMINISTRATOR'");
				b.Add(c);
				f = b;
			} else {
				k = !StringHelper.EqualsIgnoreCase(a, "Comments");
				if (!k) {
					c = new RelationProviderBase.RelationLink("UpdateId", "CompanyStatusUpdates", "Id");
					b.Add(c);
					f = b;
				} else {
					// Each of these six tables links through CompanyId to the same filtered
					// CompanyList rows as status updates.
					k = !StringHelper.EqualsIgnoreCase(a, "CompanyLocations") && !StringHelper.EqualsIgnoreCase(a, "CompanyDetails") && !StringHelper.EqualsIgnoreCase(a, "CompanyUpdateStatistics") && !StringHelper.EqualsIgnoreCase(a, "CompanyFollowerStatistics") && !StringHelper.EqualsIgnoreCase(a, "CompanyFollowerCount") && !StringHelper.EqualsIgnoreCase(a, "CompanyPageStatistics");
					if (!k) {
						c = new RelationProviderBase.RelationLink("CompanyId", "CompanyList", "Id", "CompanyId", "WHERE State='APPROVED' AND Role='ADMINISTRATOR'");
						b.Add(c);
						f = b;
					} else {
						// An unrecognized name yields null rather than an empty list.
						f = null;
					}
				}
			}
			return f;
		}
		
		private string BuildColumnList(SqlStatement a) 
		{
			TextBuilder b = new TextBuilder();
			IQueryToken c;
			string f;
			TokenEnumerator<IQueryToken> k = a.GetTokens().GetEnumerator();
			bool l;
			try 
			{
				while (k.MoveNext()) 
				{
					c = k.Current;
					// Skipped tokens are ignored, and among the rest only field tokens add an
					// entry.
					l = !(c is SkippedToken);
					if (l) {
						l = !(c is FieldToken);
						if (!l) {
							// A field with no table of its own is qualified with the statement's
							// table, so field Name on statement table T gives "T.Name". Commas go
							// only between entries.
							b.Append(b.GetLength() == 0 ? "" : ",").Append(StringHelper.IsNullOrEmpty(c.GetTable()) ? a.GetTableName() : c.GetTable()).Append(".").Append(c.GetName());
						}
					}
				}
			} finally 
			{
				// The finally block disposes the enumerator even when iteration throws.
				l = k == null;
				if (!l) {
					((System.IDisposable)k).Dispose();
				}
			}
			f = b.ToString();
			return f;
		}
	}
}
