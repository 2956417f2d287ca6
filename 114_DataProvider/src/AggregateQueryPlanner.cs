/*
 * Builds a record cursor for an aggregate query by setting up an aggregate command, a connection
 * descriptor and a result shape, then working out column metadata for each query column. A first
 * pass over the query columns maps each one to a result path for the shape. A second pass keeps
 * only plain columns and MIN, MAX or SUM calls, and sends those to the translator for metadata.
 * COUNT, COUNT_DISTINCT and AVG get fixed integer or double metadata instead. Any column with no
 * matching metadata falls back to a name-and-alias entry.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;

namespace DataProvider
{
	internal sealed class AggregateQueryPlanner : PlanBuilderBase
	{
		protected internal AggregateQueryPlanner(IDataSource dataSource, MongoConnection2 connection, CacheScope scope, QueryParameters parameters) : base(dataSource, connection, scope, parameters)
		{
		}

		protected internal override IRecordCursor BuildPlan()
		{
			this.Builder = new AggregateCommand(this.Config, this.Settings);
			this.Descriptor = new ConnectionInfo(this.TargetName, MessageFactory.CommandCollection, this.Settings.Database);
			// The simple planner treats -1 as an unset limit and never copies it, so this
			// descriptor carries no row limit from the query.
			this.Descriptor.receivedCount = -1;
			// Picks the result path by server version: 3.4 gives Major 3, Minor 4, so false and
			// ".result"; 3.5 or 4.0 give true and ".cursor.firstBatch".
			bool flag = this.Settings.ServerVersion.Major > 3
				|| (this.Settings.ServerVersion.Major == 3 && this.Settings.ServerVersion.Minor >= 5);
			CollectionInfo collectionInfo;
			if (flag)
			{
				collectionInfo = CollectionInfo.Create(new TableRef(MessageFactory.CommandCollection + ".cursor.firstBatch"));
			}
			else
			{
				collectionInfo = CollectionInfo.Create(new TableRef(MessageFactory.CommandCollection + ".result"));
			}
			SelectStatement statement = new SelectStatement(null);
			Collection<ColumnDefinition> mappedColumns = new Collection<ColumnDefinition>();
			Enumerator2<ColumnDefinition> enumerator = this.Query.GetColumns().Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition column = enumerator.Current;
					// A distinct alias is used directly as the result path. Otherwise the path is
					// parsed from alias and name, using "," and the first configured separator,
					// and rebuilt joined with "_".
					flag = column.HasDistinctAlias();
					ColumnDefinition item;
					if (flag)
					{
						item = new SourceMapping(column.GetAlias());
					}
					else
					{
						PathNode pathNode = PathNode.ParseDelimited(column.GetAlias(), column.GetName(), ",", this.Settings.Separators[0]);
						item = new SourceMapping(PathNode.BuildValue(pathNode, "_"));
					}
					mappedColumns.Add(item);
				}
			}
			finally
			{
				// Disposal sits in finally so the enumerator is released even if mapping a column
				// throws.
				flag = (enumerator != null);
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			statement.SetColumns(mappedColumns);
			statement.SetFirstSource(this.Query.GetTable());
			// The column map built from the mapped columns and the query's table supplies the data
			// and id columns of the result shape.
			ColumnMap2 columnMap = ColumnMap2.Build(statement);
			this.ResultShape = new MultiPathBuilder(this.Settings, collectionInfo.Table, columnMap.DataColumns, columnMap.IdColumns);
			this.Builder.Initialize(this.Query);
			// The builder is initialized from the query before its opening and closing bytes are
			// stored on the descriptor for the paged reader.
			this.Descriptor.pendingBytes = this.Builder.GetOpeningBytes();
			this.Descriptor.bufferedBytes = this.Builder.GetClosingBytes();
			this.Translator = new ChildNodeProvider(this.Context, this.Config.GetDataSourceName());
			// This second pass reuses the statement so the translator sees only source columns;
			// other function calls pass through unchanged.
			Collection<ColumnDefinition> sourceColumns = new Collection<ColumnDefinition>();
			enumerator = this.Query.GetColumns().Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition column = enumerator.Current;
					ColumnDefinition sourceColumn = column;
					FunctionCall functionCall = column as FunctionCall;
					bool flag2 = functionCall != null;
					if (flag2)
					{
						flag = (NameUtil.EqualsIgnoreCase("MIN", column.GetName()) || NameUtil.EqualsIgnoreCase("MAX", column.GetName()) || NameUtil.EqualsIgnoreCase("SUM", column.GetName()));
						if (flag)
						{
							ColumnDefinition argument = (ColumnDefinition)functionCall.GetArguments().GetAt(0);
							// Only the first argument is read, and the call's alias is kept so
							// metadata can be matched back below.
							sourceColumn = new SourceMapping(argument.GetName(), functionCall.GetAlias());
						}
						else
						{
							flag = (NameUtil.EqualsIgnoreCase("COUNT", column.GetName()) || NameUtil.EqualsIgnoreCase("COUNT_DISTINCT", column.GetName()));
							if (flag)
							{
								// COUNT, COUNT_DISTINCT and AVG are dropped here because their
								// metadata is built with fixed types below.
								sourceColumn = null;
							}
							else
							{
								flag = NameUtil.EqualsIgnoreCase("AVG", column.GetName());
								if (flag)
								{
									sourceColumn = null;
								}
							}
						}
					}
					flag = (sourceColumn != null);
					if (flag)
					{
						sourceColumns.Add(sourceColumn);
					}
				}
			}
			finally
			{
				flag = (enumerator != null);
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			statement.SetColumns(sourceColumns);
			ColumnInfo[] array = new ColumnInfo[0];
			// If every column was dropped, the translator is not called and the array stays empty,
			// so lookups below fall back.
			flag = (sourceColumns.GetCount() > 0);
			if (flag)
			{
				array = this.Translator.ReadRowsWithFilter(this.TargetName, statement);
			}
			// Holds one entry per query column, in query order, each tagged with its index i.
			ColumnInfo[] array2 = new ColumnInfo[this.Query.GetColumns().GetCount()];
			for (int i = 0; i < array2.Length; i++)
			{
				ColumnDefinition queryColumn = this.Query.GetColumns().GetAt(i);
				flag = (NameUtil.EqualsIgnoreCase("AVG", queryColumn.GetName()) && queryColumn is FunctionCall);
				if (flag)
				{
					// AVG is always typed "double" with code 8, whatever its argument's type.
					int[] sizes = TypeSizeHelper.GetSizes(8, null, null);
					ColumnInfo columnInfo = new ColumnInfo(i, queryColumn.GetName(), this.Config.GetDataSourceName(), this.TargetName, this.Query.GetSchemaName(), this.Query.GetTable().GetAlias(), queryColumn.GetName(), queryColumn.GetAlias(), 8, sizes[0], sizes[1], sizes[2], "double", false, false, false, false, true, false, false, null, null, null);
					array2[i] = columnInfo;
				}
				else
				{
					flag = ((NameUtil.EqualsIgnoreCase("COUNT", queryColumn.GetName()) || NameUtil.EqualsIgnoreCase("COUNT_DISTINCT", queryColumn.GetName())) && queryColumn is FunctionCall);
					if (flag)
					{
						int[] sizes = TypeSizeHelper.GetSizes(11, null, null);
						ColumnInfo columnInfo = new ColumnInfo(i, queryColumn.GetName(), this.Config.GetDataSourceName(), this.TargetName, this.Query.GetSchemaName(), this.Query.GetTable().GetAlias(), queryColumn.GetName(), queryColumn.GetAlias(), 11, sizes[0], sizes[1], sizes[2], "integer", false, false, false, false, true, false, false, null, null, null);
						array2[i] = columnInfo;
					}
					else
					{
						flag = ((NameUtil.EqualsIgnoreCase("MIN", queryColumn.GetName()) || NameUtil.EqualsIgnoreCase("MAX", queryColumn.GetName()) || NameUtil.EqualsIgnoreCase("SUM", queryColumn.GetName())) && queryColumn is FunctionCall);
						if (flag)
						{
							ColumnDefinition argument = (ColumnDefinition)((FunctionCall)queryColumn).GetArguments().GetAt(0);
							ColumnInfo match = null;
							foreach (ColumnInfo candidate in array)
							{
								// Both must match, so MAX(price) AS top matches a candidate with
								// column name "price" and alias "top". The first match wins.
								flag = (NameUtil.EqualsIgnoreCase(argument.GetName(), candidate.GetColumnName()) && NameUtil.EqualsIgnoreCase(queryColumn.GetAlias(), candidate.GetAlias()));
								if (flag)
								{
									match = candidate;
									break;
								}
							}
							flag = (match != null);
							if (flag)
							{
								array2[i] = new ColumnInfo(i, match);
							}
							else
							{
								// With no metadata match, the entry holds only the call's name and
								// alias.
								array2[i] = new ColumnInfo(i, new ColumnInfo(queryColumn.GetName(), queryColumn.GetAlias()));
							}
						}
						else
						{
							ColumnInfo match = null;
							foreach (ColumnInfo candidate in array)
							{
								// Columns that are not MIN, MAX, SUM, COUNT or AVG calls are
								// matched on alias alone.
								flag = NameUtil.EqualsIgnoreCase(queryColumn.GetAlias(), candidate.GetAlias());
								if (flag)
								{
									match = candidate;
									break;
								}
							}
							flag = (match != null);
							if (flag)
							{
								array2[i] = new ColumnInfo(i, match);
							}
							else
							{
								array2[i] = new ColumnInfo(i, new ColumnInfo(queryColumn.GetName(), queryColumn.GetAlias()));
							}
						}
					}
				}
			}
			return new ColumnReader(array2, new PagedResultReader(this.Context, this.Descriptor, this.ResultShape), this.Config);
		}
	}
}
