/*
 * Assembles the clause writers for one query from a DescribeProvider and hands out their text. The
 * constructor builds a RelationshipGraph only when describe.Po() is non-null. It takes the table
 * name from the graph root when relationships were accepted, then creates one FieldResolver and
 * one SelectClauseWriter that all other writers share. Group-by, order-by and where writers exist
 * only when their describe part, or the join or ExposeConceptualEntities condition, is present.
 * The text getters return an empty string for any writer left null. Relationships the graph cannot
 * use are added to the caller's unmatched list.
 */
namespace SalesforceConnector
{
	internal class QueryPlan
	{
		private readonly string tableName;
		private GroupByWriter groupBy;
		private OrderByWriter orderBy;
		private SoqlWhereBuilder whereBuilder;
		private RelationshipGraph graph;
		private readonly SelectClauseWriter selectWriter;
		private readonly SelectListBuilder selectList;
		public QueryPlan(ConfigProvider settings, DescribeProvider describe, ItemList<object> unmatched, bool useFriendlyNames, bool convertCurrency)
		{
			if (describe.Po() != null)
			{
				this.graph = new RelationshipGraph(settings, describe, unmatched, ColumnResolver.CollectSources(describe), useFriendlyNames);
				this.graph.EnsureBuilt();
			}
			// Without a graph, or with no accepted relationships, the table name comes straight
			// from the describe data.
			if (this.graph != null && this.graph.GetRelationshipCount() > 0)
			{
				this.tableName = this.graph.GetRootTableName();
			}
			else
			{
				this.tableName = ColumnResolver.GetTableName(describe);
			}
			FieldResolver resolver = QueryFactory.Create(this.graph, settings, describe, convertCurrency);
			this.selectWriter = new SelectClauseWriter(settings, resolver, convertCurrency, useFriendlyNames);
			this.selectList = ProjectionFactory.Create(resolver, this.selectWriter, this.graph, settings, describe);
			if (describe.PZ() != null)
			{
				this.groupBy = new GroupByWriter(settings, describe, resolver, this.selectWriter, convertCurrency, useFriendlyNames);
			}
			if (describe.PG() != null)
			{
				this.orderBy = new OrderByWriter(settings, describe, unmatched, resolver, this.selectWriter, convertCurrency, useFriendlyNames);
			}
			// A where builder is also needed when the root join is a left outer with
			// relationships, or when conceptual entities are exposed, because those cases add
			// criteria even without explicit filters.
			if (describe.Ph() != null || describe.R() != null || (this.graph != null && this.graph.GetRelationships().Pk() > 0 && this.graph.GetRootKind() == QueryOperation.LeftOuter) || SafeStringUtil.yH(settings.sG("ExposeConceptualEntities"), false))
			{
				this.whereBuilder = new SoqlWhereBuilder(settings, describe, unmatched, this.graph, resolver, this.selectWriter, convertCurrency, useFriendlyNames);
			}
		}
		/// <summary>
		/// Despite its name, returns the select list text built by selectList.
		/// </summary>
		public string GetTableName()
		{
			string result = this.selectList.BuildSelectList();
			return result;
		}
		public ItemList<int> GetColumnIndexes()
		{
			ItemList<int> result = this.selectList.GetDeferredIndexes();
			return result;
		}
		/// <summary>
		/// EnsureBuilt does nothing after the first build, so this returns the same graph, or null
		/// when describe.Po() was null.
		/// </summary>
		public RelationshipGraph GetRelationshipGraph()
		{
			if (this.graph != null)
			{
				this.graph.EnsureBuilt();
			}
			return this.graph;
		}
		public string GetConceptualText()
		{
			string result;
			if (this.whereBuilder == null)
			{
				result = "";
			}
			else
			{
				result = this.whereBuilder.BuildWhereClause();
			}
			return result;
		}
		public string GetReferenceText()
		{
			string result;
			if (this.orderBy == null)
			{
				result = "";
			}
			else
			{
				// The order-by writer receives the table name chosen in the constructor.
				result = this.orderBy.BuildOrderBy(this.tableName);
			}
			return result;
		}
		public string GetChildText()
		{
			string result;
			if (this.groupBy == null)
			{
				result = "";
			}
			else
			{
				result = this.groupBy.BuildGroupBy();
			}
			return result;
		}
		/// <summary>
		/// Returns the size specification from selectList, not a where clause.
		/// </summary>
		public string GetWhereClause()
		{
			string result = this.selectList.BuildSizeSpec();
			return result;
		}
		public string GetConceptualDetail()
		{
			string result;
			if (this.whereBuilder == null)
			{
				result = "";
			}
			else
			{
				result = this.whereBuilder.BuildRootCriteria();
			}
			return result;
		}
		public OrderByWriter GetReferenceBuilder()
		{
			OrderByWriter result = this.orderBy;
			return result;
		}
		public GroupByWriter GetChildBuilder()
		{
			GroupByWriter result = this.groupBy;
			return result;
		}
		public SelectClauseWriter GetJoinPlanner()
		{
			SelectClauseWriter result = this.selectWriter;
			return result;
		}
		public string GetConceptualName()
		{
			string result;
			if (this.whereBuilder == null)
			{
				result = "";
			}
			else
			{
				result = this.whereBuilder.GetFilterScope();
			}
			return result;
		}
	}
}
