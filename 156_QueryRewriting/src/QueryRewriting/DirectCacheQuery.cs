/*
 * Builds results by sending the statement straight to the statement factory, bypassing the base
 * class's autocache and table-function handling. PrepareExecution only binds parameters and
 * rewrites the projection. CreatePlan returns a column-only result when flag bit two is set and
 * selecting from no table is disallowed; otherwise it runs BuildQuery.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// Builds a result from a table without using the cache.
	/// </summary>
	internal class DirectCacheQuery : CacheQueryBase
	{
		/// <summary>
		/// Binds the parameters and rewrites the projection.
		/// </summary>
		public override void PrepareExecution()
		{
			// Base PrepareExecution is not called, so CacheMode is never defaulted here.
			BindParameters();
			RewriteWithProjection();
		}

		/// <summary>
		/// Executes the statement.
		/// </summary>
		/// <returns>The result.</returns>
		public override IItemCollection CreatePlan()
		{
			bool repositioning = CacheFlagTests.HasBitTwo(executionFlags);
			if (repositioning && !dataSource.PQ(OptionKey.allowSelectFromNoTable, false))
			{
				ICommandText tableView = query;
				SelectQuery table = this.GetObjectNameValue();
				PropertyDictionary<string, ColumnList2> tableSchemas = new PropertyDictionary<string, ColumnList2>();
				if (table != null && table.GetName() != null)
				{
					var schemaOptions = new SchemaOptions();
					schemaOptions.UseSchema = false;
					schemaOptions.UseCache = false;
					schemaOptions.UseLocks = false;
					schemaOptions.AllowNulls = false;
					// Column metadata is read with every schema option switched off.
					ColumnInfo2[] columns = dataSource.l(table.GetCatalog(), table.GetSchema(), table.GetName(), schemaOptions);
					ExpressionList<Expression2> columnNames = new ExpressionList<Expression2>();
					for (int i = 0; i < columns.Length; i++)
					{
						// Only columns passing SS() are projected; if none pass, tableView stays
						// the original query and tableSchemas stays empty.
						if (columns[i].SS())
						{
							columnNames.Add(new ColumnReference(columns[i].J()));
						}
					}

					if (columnNames.l() > 0)
					{
						SelectNode selectNode = new SelectNode(null);
						selectNode.ix(columnNames);
						selectNode.iM(objectName);

						tableView = new ICommandText(selectNode);

						// Keyed by the lower-cased table name, so "Orders" is stored as "orders".
						tableSchemas.W(table.GetName().ToLower(), new ColumnList2(columns));
					}
				}

				// The empty ResultList gives a result that carries column descriptions but no
				// rows.
				MaterializedResultSet selectIntoB = new MaterializedResultSet(dataSource, tableView.c(), new ResultList<ResultRow>());
				selectIntoB.Setup(tableSchemas);

				return selectIntoB;
			}
			else
			{
				return BuildQuery();
			}
		}

		/// <summary>
		/// Disallows setting up autocache.
		/// </summary>
		/// <param name="rdcf">The statement.</param>
		public override void ApplyOptions(ICommandText rdcf)
		{
		}
		
		/// <summary>
		/// Gets the node that executes the query.
		/// </summary>
		/// <returns>The node.</returns>
		protected internal override IItemCollection BuildQuery()
		{
			IQuerySource factory = this.GetStatementFactory();
			ConnectionSource source = new ConnectionSource(query, this.GetTimeout(), null, null);
			int cache = GetFlags();
			// preparedStatement is kept on the instance and then run with the bound parameters and
			// flags.
			this.preparedStatement = factory.GetItem(source);

			IItemCollection retVal = factory.GetItemOptions(this.preparedStatement, this.boundParameters, cache);
			return retVal;
		}
	}
}
