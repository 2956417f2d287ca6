/*
 * Decides whether metadata should be generated for a SQL statement. Generate stores the request
 * and calls Initialize, which creates a JIRAMetadataAdapter and turns on search mode when the SQL
 * parameters set other:IsSearch or other:IsIssues. It then hands the SQL, statement, connection
 * info and context properties to the adapter. The answer is GEN_METADATA only when the statement
 * has a query context and ShouldUseMetadata agrees; otherwise it is DO_NOTHING.
 */
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.metadata
{
	internal class PseudoMetadataProvider : QueryMetadataProvider
	{
		public override void Initialize()
		{
			this.m_adpMetadataAdapter = new JIRAMetadataAdapter();

			// Reads parameters from the SQL of the stored request, so m_requestMessage must be set
			// before this runs.
			var parms = QueryUtils.GetParametersFromQuery(this.m_requestContext, null, null, this.m_requestMessage.GetRequest().GetStatement().GetSql(), true, false);
			var IsSearch = Utils.ToBoolean(parms.GetValue("other:IsSearch"), false);
			((JIRAMetadataAdapter)this.m_adpMetadataAdapter).SetIsSearch(IsSearch || Utils.ToBoolean(parms.GetValue("other:IsIssues"), false));
		}

		protected internal override bool ShouldUseMetadata(QueryContext context)
		{
			try
			{
				// If we've been specified to handle the criteria client side
				// then we don't need to generate the metadata.
				if (Utils.ToBoolean(this.m_requestContext.GetProperty("HandleCriteriaClientSide"), false))
					return false;
			}
			catch (ProviderException)
			{
				// Skip - there was no HandleCriteriaClientSide prop.
			}

			return base.ShouldUseMetadata(context);
		}

		public override MetadataResponse Generate(QueryRequest query)
		{
			// The request is stored first because Initialize reads the SQL from it.
			this.m_requestMessage = query;
			QueryStatement statement = this.m_requestMessage.GetRequest().GetStatement();
			this.m_queryCtxProps = QueryUtils.GetContextProperties(this.m_requestContext, statement.GetSql());
			Initialize();
			this.m_adpMetadataAdapter.SetProperties(QueryUtils.GetContextProperties(this.m_requestContext, statement.GetSql()));
			this.m_adpMetadataAdapter.SetConnectionInfo(this.m_requestMessage.GetRequest().GetConnectionInfo());
			this.m_adpMetadataAdapter.SetSql(statement.GetSql());
			this.m_adpMetadataAdapter.SetStatement(statement);

			QueryContext queryCtx = statement.GetQueryContext();
			// A statement without a query context never generates metadata.
			var use_metadata = queryCtx != null && ShouldUseMetadata(queryCtx);
			return use_metadata ? new MetadataActionResponse(Data_Table_Table_Return_ValueEnum.GEN_METADATA) : new MetadataActionResponse(Data_Table_Table_Return_ValueEnum.DO_NOTHING);
		}
	}
}
