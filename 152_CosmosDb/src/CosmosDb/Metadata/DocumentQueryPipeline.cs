/*
 * Decides which parts of a SELECT can be pushed down to a document collection. CreatePlan resolves
 * the table name, loads the collection schema and binds a SqlRequestBuilder to it before calling
 * the base planner. Each Supports override then asks that builder whether it can take a column,
 * filter, expression or GROUP BY. The builder is the shared state: if any setup step throws, it
 * stays null and every Supports method answers false.
 */
using System;
using System.CodeDom.Compiler;

namespace CosmosDb.Metadata
{
	internal class DocumentQueryPipeline : QueryPipelineBase
	{
		protected internal SqlRequestBuilder PartitionResolver;
		protected internal SchemaCatalog Collection;

		protected internal override QueryPlan CreatePlan(SelectQuery query)
		{
			string tableName;
			ColumnInfo column;
			string partitionPath;
			try
			{
				tableName = this.ResolveName(query.GetTableName());
				this.Collection = ConnectionHelper.GetCollection(Settings, null, query.GetFrom().GetCatalog(), tableName);
				this.PartitionResolver = new SqlRequestBuilder(query, OperationKind.Select, this.Collection);
				column = this.Collection.FindColumn("_rid");
				partitionPath = DocumentDbBase.NormalizeResourcePath(column.GetAttribute("OTHER:PARTITIONPATH"));
				this.PartitionResolver.SetCollectionName(partitionPath);
			}
			catch (Exception)
			{
				// Setup failures are swallowed here. With a null builder nothing is reported as
				// supported, but base.CreatePlan still runs.
				this.PartitionResolver = null;
			}
			QueryPlan result = base.CreatePlan(query);
			return result;
		}

		/// <summary>
		/// A name without a dot comes back unchanged. A dotted name is first looked up as a whole
		/// table, and lookup errors count as not found. If no table matches, the result is
		/// PathHelper.Substring from 0 to the first dot's index, so orders.items gives index 6 and
		/// the prefix orders.
		/// </summary>
		public string ResolveName(string name)
		{
			TableInfo table;
			string result;
			bool flag = !name.Contains(".");
			if (!flag)
			{
				table = null;
				try
				{
					table = ConnectionHelper.FindTable(Settings, name, false);
				}
				catch (ConnectorException)
				{
				}
				flag = !(table == null);
				if (!flag)
				{
					result = PathHelper.Substring(name, 0, name.IndexOf("."));
					return result;
				}
			}
			result = name;
			return result;
		}

		protected internal override bool SupportsColumn(ColumnNode column)
		{
			bool result;
			if (this.PartitionResolver != null)
			{
				try
				{
					result = this.PartitionResolver.RegisterSelectColumn(column);
				}
				catch (Exception)
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected internal override bool SupportsFilter(ExpressionNode expression)
		{
			bool result;
			if (this.PartitionResolver != null)
			{
				try
				{
					result = this.PartitionResolver.ParseFilterExpression(expression, FilterOptions.None, FilterOptions.None);
				}
				catch (Exception)
				{
					// A filter that the builder rejects by throwing is recorded as residual before
					// false is returned.
					this.SetResidual(expression);
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected internal override bool SupportsExpression(ExpressionNode expression)
		{
			bool result = false;
			if (this.PartitionResolver != null)
			{
				try
				{
					if (base.SupportsExpression(expression))
					{
						result = this.PartitionResolver.NeedsDefaultTarget();
					}
				}
				catch (Exception)
				{
					result = false;
				}
			}
			return result;
		}

		protected internal override bool SupportsGroupBy(ExpressionNode expression)
		{
			bool result = false;
			if (this.PartitionResolver != null)
			{
				try
				{
					if (base.SupportsGroupBy(expression))
					{
						result = this.PartitionResolver.AddGroupByColumn(expression);
						if (result)
						{
							// Once the builder takes the GROUP BY, the residual is emptied and
							// pushdown is marked complete.
							this.SetResidual(QueryPipelineBase.EmptyExpression);
							this.SetPushdown(PushdownMode.Complete);
						}
					}
				}
				catch (ConnectorException)
				{
					result = false;
				}
			}
			return result;
		}

		public DocumentQueryPipeline() : base()
		{
		}
	}
}
