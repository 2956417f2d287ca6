/*
 * Answers queries by binding values into a BindingContext taken from the connection's command
 * builder. Prepare runs ValidateQuery, PrepareSession and PrepareQuery, sets the base Statement
 * and returns a null cursor. PrepareQuery normalises the table name, repoints a clone of the query
 * at it, and builds the binding plus per-column ParameterConverters. ExecuteCore then adds rows
 * from literal and parameter values or from a nested select, hands TableIdentifier, DeleteSelect
 * and DropTableCommand targets to the builder, and runs anything else as a normal statement.
 */
using System;

namespace QueryEngine
{
	internal sealed class ParameterBindStatement : QueryCommandBase
	{
		/// <summary>
		/// Set in PrepareQuery only when the target has a table name and the query has a z() part.
		/// While it is null, InsertValues and InsertFromSelect add nothing and just return their
		/// result.
		/// </summary>
		private BindingContext binding;
		/// <summary>
		/// One slot per column of CurrentQuery.z(), indexed in the same order. A slot stays null
		/// when no conversion applies, and FormatValue then uses the default formatting.
		/// </summary>
		private ParameterConverter[] converters;

		public override IResultCursor Prepare()
		{
			ValidateQuery();
			PrepareSession();
			PrepareQuery();
			base.Statement = new ConnectionContext2(Connection, new DbRequest(CurrentQuery, 1));
			// Callers get no cursor from Prepare; the prepared state lives in Statement and the
			// fields above.
			IResultCursor cursor = null;
			return cursor;
		}

		protected internal override void PrepareQuery()
		{
			if (CurrentQuery.U() != null)
			{
				string tableName = CurrentQuery.U().A();

				if (tableName != null)
				{
					tableName = MetaHelper.R(tableName);
					QualifiedName = new TableInfo(QualifiedName.I(), QualifiedName.V(), tableName);

					// For the LastResultInfo table, the results table is created on demand so the
					// binding that follows can find it.
					if (StringUtil.Ay("LastResultInfo", tableName))
					{
						BulkRowsTable resultsTable = Connection.qq();

						if (!resultsTable.TableExistsByName("LastResultInfo"))
						{
							resultsTable.CreateResultsTable();
						}
					}

					// The query is cloned with fq() and its target repointed at the normalised
					// QualifiedName before it replaces CurrentQuery.
					CommandParameter query = (CommandParameter)CurrentQuery.fq();

					query.U().KP(QualifiedName);
					CurrentQuery = query;

					if (CurrentQuery.z() != null)
					{
						ColumnMetadataCollection metadata = LoadColumnMetadata();

						NodeList<Expression> columns = CurrentQuery.z().fJ();
						int columnCount = columns.fv();

						converters = new ParameterConverter[columnCount];

						binding = Connection.Dv().C().ho(QualifiedName, true);

						for (int i = 0; i < columnCount; i++)
						{
							Expression column = columns.A(i);
							// Every column is passed to binding.F, whether or not it gets a
							// converter.
							binding.F(column);

							// A converter is made only when four conditions hold: the column is
							// not a parameter (fP() is false), its value is a string, metadata
							// holds the column, and its type code is one of 7, 8, 15, 6 or 5. For
							// example, a string literal for a column of type 15 gets a converter
							// sized with mG().
							if (!column.fP() && column.Q().Y() is string)
							{
								if (metadata != null && metadata.U(column.e()))
								{
									IColumnInfo columnInfo = metadata.FindColumn(column.e());
									int dataType = columnInfo.mm();

									if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType || 5 == dataType)
									{
										int size = columnInfo.mG();
										converters[i] = new ParameterConverter(Connection.qa(), Connection.DZ(), dataType, size);
									}
								}
							}
						}
					}
				}
			}
		}

		protected internal override DataReader ExecuteCore()
		{
			CommandBuilder builder = Connection.Dv().C();
			DbObject target = CurrentQuery.U();

			// An insert with an H() source copies rows from that select; otherwise values come
			// from the insert's own column list.
			if (target is InsertSelect)
			{
				InsertSelect insert;
				insert = (InsertSelect)target;

				if (insert.H() != null)
				{
					return InsertFromSelect((InsertSelect)target, binding);
				}
				else
				{
					return InsertValues((InsertSelect)target, binding);
				}
			}
			else if (target is TableIdentifier)
			{
				builder.S((TableIdentifier)target);
				return new QueryBuilder(Connection, null).x(0).R();
			}
			else if (target is DeleteSelect)
			{
				builder.k((DeleteSelect)target);
				return new QueryBuilder(Connection, null).x(0).R();
			}
			else if (target is DropTableCommand)
			{
				builder.A((DropTableCommand)target);
				return (new QueryBuilder(Connection, null)).x(0).R();
			}

			// Any other target is executed as a regular statement through the builder.
			base.Statement = builder.oG(new DbRequest(CurrentQuery, Position, null, null));
			return builder.lu(base.Statement, Parameters, base.ExecutionMode);
		}

		private DataReader InsertValues(InsertSelect insert, BindingContext context)
		{
			NodeList<Expression> columns;
			int columnIndex, parameterIndex;
			JsonArray row;

			if (binding != null)
			{
				columns = insert.fJ();
				parameterIndex = 0;
				// Each row starts as a JsonArray sized and initialised from context.U(). Values
				// are placed at the column's index in the context, not at their position in the
				// insert list.
				row = new JsonArray(context.U());
				row.C(context.U());

				for (int i = 0; i < columns.fv(); i++)
				{
					Expression column = columns.A(i);

					columnIndex = context.Q(column.e());

					string value = null;
					if (column.fP())
					{
						// Parameter markers consume Parameters in order, and running out or
						// meeting a null parameter throws CdcException. For example, two markers
						// with one supplied parameter fail on the second marker.
						if (parameterIndex >= Parameters.fv())
						{
							throw new CdcException("EvdeFenStatement", ErrorFactory2.x("Unable to bind the parameter: {0}.", ((BoolConstant)column.fG()).S()));
						}

						IParameterItem parameter = Parameters.A(parameterIndex++);

						if (parameter == null)
						{
							throw new CdcException("EvdeFenStatement", ErrorFactory2.x("Unable to bind the parameter: {0}.", ((BoolConstant)column.fG()).S()));
						}

						value = MarkerStyle.lP(parameter.j(), null, Connection.DN(), System.Globalization.CultureInfo.CurrentCulture);
					}
					else
					{
						// Literal columns go through FormatValue with their position i, which
						// selects the matching converter.
						value = FormatValue(column, i);
					}

					// A null value is stored as NullMarkers.fvd rather than null.
					row.F(columnIndex, value == null ? NullMarkers.fvd : value);
				}

				context.O(row);
			}

			// The result is built with 1 whether or not a row was bound.
			return new QueryBuilder(Connection, null).x(1).R();
		}

		private DataReader InsertFromSelect(InsertSelect insert, BindingContext context)
		{
			ColumnSet source = insert.H();

			if (binding != null)
			{
				QueryCommandBase command;
				DataReader reader;

				// The source select runs as its own statement with the same Parameters.
				command = new StatementBuilder().BuildStatement(Connection, new CommandParameter(source));
				reader = command.Execute(Parameters);

				while (reader.HasRows())
				{
					int valueIndex = 0;
					NodeList<Expression> columns = ExpandColumns(source);

					JsonArray row = new JsonArray(context.U());
					row.C(context.U());

					for (int i = 0; i < columns.fv(); i++)
					{
						Expression column = columns.A(i);
						int columnIndex = context.Q(column.e());

						// Values are read by position in the select list and stored at the target
						// column's index in the context.
						string value = (string)reader.GetMappedValue(valueIndex++, 16);

						row.F(columnIndex, value);
					}

					context.O(row);
				}
			}

			return (new QueryBuilder(Connection, null)).x(1).R();
		}

		private ColumnMetadataCollection LoadColumnMetadata()
		{
			string tableName = QualifiedName.A();
			// Metadata is looked up under the normalised name. Any exception is logged at level 1
			// and null is returned, which leaves every converter slot empty.
			tableName = tableName != null ? MetaHelper.R(tableName) : tableName;

			ColumnOptions options = new ColumnOptions();
			options.q = true;
			options.e = false;
			options.c = false;

			try
			{
				return new ColumnMetadataCollection(Connection.x(QualifiedName.I(), QualifiedName.V(), tableName, options));
			}
			catch (Exception ex)
			{
				Connection.li(StringUtil.jE(ex), 1, "META", "Cache ");	
			}

			return null;
		}

		private string FormatValue(Expression column, int index)
		{
			MarkerStyle value = column.Q();
			object rawValue = value.Y();

			// DataKind.a values give null, which InsertValues stores as NullMarkers.fvd. A string
			// with a converter is reformatted, and everything else goes through value.Q(null).
			if (value.U() == DataKind.a)
			{
				return null;
			}
			else if (rawValue is string)
			{
				if (converters[index] != null)
				{
					return converters[index].Format((string)rawValue);
				}
			}

			return value.Q(null);
		}

		private NodeList<Expression> ExpandColumns(ColumnSet source)
		{
			NodeList<Expression> expanded = new NodeList<Expression>();
			NodeList<Expression> columns = source.fJ();

			for (int i = 0; i < columns.fv(); i++)
			{
				Expression column = columns.A(i);

				if (column is ProjectionClause)
				{
					IColumnInfo[] tableColumns;

					// A ProjectionClause expands into one column per table column. The columns
					// come from the binding when IdentifierValidator.M accepts the source name,
					// otherwise from connection metadata for the source table.
					if (IdentifierValidator.M(source.A()))
					{
						tableColumns = binding.M();
					}
					else
					{
						TableInfo table = source.fu();
						tableColumns = Connection.yD(table.I(), table.V(), table.A());
					}

					foreach (IColumnInfo tableColumn in tableColumns)
					{
						expanded.Add(new ColumnExpression(tableColumn.mf()));
					}
				}
				else
				{
					expanded.Add(column);
				}
			}

			NodeList<Expression> result = expanded;
			return result;
		}
	}
}
