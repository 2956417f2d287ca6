/*
 * Turns the query's sort keys into a SOQL ORDER BY fragment. BuildOrderBy walks the keys, and
 * AppendOrderByItem writes each key into a single shared SqlBuilder. Function keys are rendered by
 * the expression processor. Column keys are first checked against table metadata for sortability,
 * child-relationship projection and address compound types. A key that cannot be ordered adds
 * nothing, or raises an error when isBiDirectional is false.
 */
using System;

namespace SalesforceConnector
{
	/// <summary>
	/// This class handles the translation of the client ORDER BY clause to a SOQL fragment.
	/// </summary>
	internal class OrderByBuilder
	{
		private readonly ConnectionHandle connection;
		private readonly SelectClauseBuilder expressionProcessor;
		private readonly RelationshipFieldBuilder projector;
		private readonly bool isBiDirectional;
		private readonly bool wizardMode;
		private readonly ObjectList<object> errors;
		private readonly QueryEntry query;

		public OrderByBuilder(ConnectionHandle conn, QueryEntry query, ObjectList<object> errors, RelationshipFieldBuilder projector, SelectClauseBuilder expression_processor, bool is_bidirectional, bool wizard_mode)
		{
			this.query = query;
			connection = conn;
			this.errors = errors;
			wizardMode = wizard_mode;
			isBiDirectional = is_bidirectional;
			expressionProcessor = expression_processor;
			this.projector = projector;
		}

		/// <summary>
		/// Returns the SOQL ORDER BY clause corresponding to the client query.
		/// </summary>
		public string BuildOrderBy()
		{
			SqlBuilder result = new SqlBuilder();

			QueryEntry query = this.query;
			if (query != null)
			{
				BatchList<Literal> orderBy = query.ME();
				if (orderBy != null)
				{
					BatchEnumerator<Literal> enumerator = orderBy.k();
					try
					{
						while (enumerator.MoveNext())
						{
							Literal sort_expr = enumerator.get_Current();
							int lengthBefore = result.X();
							AppendOrderByItem(sort_expr, result);

							if (sort_expr.W() && result.X() > lengthBefore)
							{
								// The NULLS clause is added only when AppendOrderByItem wrote
								// an expression for this key.
								result.Rb(" NULLS ").Rb(sort_expr.J() ? "FIRST" : "LAST");
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((System.IDisposable)enumerator).Dispose();
						}
					}
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Uses the builder's current length to decide whether a separator is needed, so the first
		/// key gets none. Function keys are joined with "," and column keys with ", ". A function
		/// key gets " DESC" only when descending, while a column key always gets an explicit ASC or
		/// DESC.
		/// </summary>
		public void AppendOrderByItem(Literal key, SqlBuilder result)
		{
			ColumnEntry column = (ColumnEntry)key.L();
			if (column is FunctionExpression)
			{
				// sorting on expression
				string expr2 = this.expressionProcessor.BuildFunctionExpression((FunctionExpression)column);
				// An empty translation drops the key entirely, with no separator and no direction.
				if (DataUtils.sg(expr2))
				{
					return;
				}
				if (result.X() > 0)
				{
					result.Rb(",");
				}
				result.Rb(expr2);
				if (key.p() == SortDirection.Descending)
				{
					result.Rb(" DESC");
				}
			}
			else
			{
				// sorting on column
				string colnm = column.n();
				EventEntity source = QueryHelpers.ResolveTable(column, this.query.hh());
				string parentName = source.L();
				FieldTable parentMeta = QueryMetadata.z((ConnectionSettings)this.connection, parentName);

				// If the metadata "sortable" attribute is not true, the column is skipped
				// silently, without adding an error.
				if (!DataUtils.Ar(parentMeta.Eu(colnm, "sortable"), true))
				{
					return;
				}
				// If the child-relationship projector yields an empty select, the error is
				// collected or thrown. In the collected case colnm stays empty, so the check below
				// appends nothing.
				if (this.projector is ChildRelationshipFieldBuilder)
				{
					RelationshipFieldInfo projColumn = this.projector.BuildFieldInfo(column);
					colnm = projColumn.Select;
					if (DataUtils.sg(colnm))
					{
						QueryHelpers.CollectOrThrow(errors, key, "300", "OrderBy child field in parent-to-child relationship is not supported.", this.isBiDirectional);
					}
				}
				if (!colnm.Equals(""))
				{
					// sanity check - is this a valid column?
					if (DataUtils.Ar(this.connection.wP("AggregateCompoundFields"), false))
					{
						FieldDescriptor2[] md = parentMeta.p();
						for (int idx = 0; idx < md.Length; idx++)
						{
							FieldDescriptor2 qci = md[idx];
							if (DataUtils.AM(qci.A(), colnm))
							{
								string colType = SalesforceDataLoader.GetCompoundFieldType(qci);
								if ("address".Equals(colType))
								{
									if (!this.isBiDirectional)
									{
										throw new SoapFaultException("500", "Field '{0}' can not be ordered in a query call.", colnm);
									}
									return;
								}
								break;
							}
						}
					}

					if (result.X() > 0)
					{
						result.Rb(", ");
					}
					// The column name is resolved through wizardMode before the direction is
					// appended.
					result.Rb(SalesforceDataLoader.ResolveFieldName(wizardMode, (ConnectionSettings)connection, parentName, colnm));
					result.Rb(" ").Rb((key.p() == SortDirection.Ascending) ? "ASC" : "DESC");
				}
			}
		}
	}
}
