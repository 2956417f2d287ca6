/*
 * Points a query at the schema cache's provider. Prepare takes the query's table name and creates
 * the results table first when that name is LastResultInfo. It then rewrites the query through the
 * Sqlite dialect against that table, may expand the select, and records parameters. Execute runs
 * the prepared query on the schema provider, and GetColumnMap describes the resolved table from
 * the same provider.
 */
using System;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class SqliteConnectStep : QueryStatement
	{
		/// <summary>
		/// The map holds at most one entry, keyed by the lower-cased table name, and is empty when
		/// Prepare found no table.
		/// </summary>
		protected internal override TypedHashtable<string, DescriptorCollection> GetColumnMap()
		{
			TypedHashtable<string, DescriptorCollection> map = new TypedHashtable<string, DescriptorCollection>();
			if (this.resolvedTable != null)
			{
				CachingProvider provider = this.context.GetSchemaCache().GetSchemaProvider();
				string key = this.resolvedTable.GetTableName();
				map.Set(key.ToLower(), new DescriptorCollection(provider.GetRows(null, null, this.resolvedTable.GetTableName())));
			}
			return map;
		}

		protected internal override void Prepare()
		{
			string text = this.query.T().I();
			// With no table name, Prepare leaves the query, the resolved table and the parameters
			// unchanged.
			if (text != null)
			{
				text = SchemaHelper.StripTableSuffix(text);
				if (MetadataHelper.HX("LastResultInfo", text))
				{
					BulkRowsTable table = this.context.GetMetadataReader();
					if (!table.TableExists("LastResultInfo"))
					{
						table.CreateResultsTable();
					}
				}
				this.resolvedTable = new TableReference2(text);
				IDialect dialect = IDialect.y("Sqlite");
				dialect.l(this.query.T());
				dialect.Wr(this.resolvedTable);
				this.query = CacheQuery.h(dialect.s());
				if (this.query.B() != null && this.resolvedTable != null && !MetadataHelper.Hs(this.resolvedTable.GetTableName()))
				{
					CacheQuery expandedQuery = SelectExpander.ExpandQuery(this.query, this);
					// The query is replaced only when expansion produced a different one.
					if (!expandedQuery.Equals(this.query))
					{
						this.query = expandedQuery;
					}
				}
				// Parameters are recorded against the final query, after any rewrite or expansion.
				this.RecordParameters();
			}
		}

		protected internal override IRowSet Execute()
		{
			CacheManager cacheManager = this.context.GetSchemaCache();
			CachingProvider provider = cacheManager.GetSchemaProvider();
			ExpressionContext expressionContext = new ExpressionContext(this.query, this.timeout);
			return provider.CreateWriter(expressionContext, this.parameters, this.flags);
		}
	}
}
