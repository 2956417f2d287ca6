/*
 * Builds and consumes name/value parameter lists, each a ColumnSpec2 holding entries under
 * "ColumnName" and "ColumnValue" written at the same position so a name and its value stay paired.
 * Lists are filled from a column list, from stored connection rows, or by walking equality
 * conditions of a filter expression and matching their parameter names against supplied values.
 * BuildSqlText turns one such list into a SELECT whose condition ANDs an equality per pair with
 * numbered @ parameters, and ExecuteParameterQuery runs that text and returns each result row as a
 * new list. Several paths swap a display name for the "internalcolumnname" facet value when the
 * UseInternalColumnNames setting check passes.
 */
using ZenraRa;
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ParameterBinder
	{
		/// <summary>
		/// Appends one pair for each column of columns that passes columnCollection.O and, when
		/// searchableOnly is set, is searchable by name. Only ResultColumn entries produce a value:
		/// their expression must be a ColumnRef, read directly when its J() is false and otherwise
		/// looked up by lowercase name in values. Null columns, columnCollection or row add
		/// nothing. The result reflects row.Ne() after the loop, so a row that already held entries
		/// returns true even if nothing was added.
		/// </summary>
		public static bool AppendRowParameters(ColumnList<ColumnBase> columns, DataValueCollection values, ReplacementTemplate template, ColumnCollection2 columnCollection, bool searchableOnly, ColumnSpec2 row)
		{
			if (columns != null && row != null && columnCollection != null)
			{
				Dictionary<string, DataValue> valuesByName = null;
				ItemSequence<ColumnBase> columnSequence = columns.n();
				try
				{
					while (columnSequence.MoveNext())
					{
						ColumnBase column = columnSequence.Current;
						if (columnCollection.O(column.h()) && (!searchableOnly || (searchableOnly && columnCollection.IsSearchableByName(column.h()))))
						{
							string columnName = column.h();
							string columnValue = null;
							if (column is ResultColumn)
							{
								ColumnRef reference = (ColumnRef)((ResultColumn)column).GetExpression();
								if (!reference.J())
								{
									columnValue = reference.be().i(null);
								}
								else
								{
									// The name map is built at most once per call and only when a
									// reference needs it; names are lowercased, so two values
									// whose names differ only in case make Dictionary.Add throw
									// ArgumentException.
									if (valuesByName == null && values != null)
									{
										valuesByName = new Dictionary<string, DataValue>();
										ItemSequence<DataValue> valueSequence = values.n();
										try
										{
											while (valueSequence.MoveNext())
											{
												DataValue value = valueSequence.Current;
												valuesByName.Add(value.GetName().ToLowerInvariant(), value);
											}
										}
										finally
										{
											if (valueSequence != null)
											{
												((IDisposable)valueSequence).Dispose();
											}
										}
									}
									// Matching is case-insensitive because both sides are
									// lowercased; a reference with no matching value adds no pair.
									string key = reference.k(template).ToLowerInvariant();
									if (valuesByName.ContainsKey(key))
									{
										columnValue = valuesByName[key].ToText();
									}
								}
							}
							if (columnName != null && columnValue != null)
							{
								if (FeatureSwitches.Current2.M(SettingKey.UseInternalColumnNames))
								{
									string internalName = columnCollection.g(columnName).GetFacetValue("internalcolumnname");
									if (!string.IsNullOrEmpty(internalName))
									{
										columnName = internalName;
									}
								}
								// Both entries use the same position, keeping the name and its
								// value paired.
								int position = row.em("ColumnName");
								row.Iy("ColumnName", columnName, position);
								row.Iy("ColumnValue", columnValue, position);
							}
						}
					}
				}
				finally
				{
					if (columnSequence != null)
					{
						((IDisposable)columnSequence).Dispose();
					}
				}
			}
			return row != null && row.Ne().Length > 0;
		}

		/// <summary>
		/// Produces one parameter list per stored row of the connection, using only the plan's
		/// hidden columns: each hidden column's display name, lowercased, picks the row's value,
		/// and a column without a value is skipped. Lists that end up empty are dropped, and the
		/// result is true only when at least one list was kept. With no stored rows, rowSets stays
		/// empty and false is returned.
		/// </summary>
		public static bool BuildParameterSets(QueryField field, DataConnection connection, out List<ColumnSpec2> rowSets)
		{
			rowSets = new List<ColumnSpec2>();
			TypedList<ColumnSpec2> rows = (connection.KG() == null) ? null : connection.KG().u();
			if (rows != null)
			{
				// The plan is resolved once from the field's schema, table and column names and
				// reused for every row.
				CommandPlan plan = connection.Y(field.GetSchemaName(), field.GetTableName(), field.GetColumnName());
				Cursor2<ColumnSpec2> rowCursor = rows.CreateEnumerator();
				try
				{
					while (rowCursor.MoveNext())
					{
						ColumnSpec2 row = rowCursor.Current;
						ColumnSpec2 parameters = SchemaFactory.CreateReader();
						Cursor2<ColumnMetadata> columnCursor = plan.R().CreateEnumerator();
						try
						{
							while (columnCursor.MoveNext())
							{
								ColumnMetadata column = columnCursor.Current;
								if (column.IsHidden())
								{
									string columnName = column.GetDisplayName();
									string columnValue = row.eo(columnName.ToLowerInvariant());
									if (columnValue != null)
									{
										if (FeatureSwitches.Current2.M(SettingKey.UseInternalColumnNames))
										{
											string internalName = column.GetFacetValue("internalcolumnname");
											if (!StringUtil.yv(internalName))
											{
												columnName = internalName;
											}
										}
										int position = parameters.em("ColumnName");
										parameters.Iy("ColumnName", columnName, position);
										parameters.Iy("ColumnValue", columnValue, position);
									}
								}
							}
						}
						finally
						{
							if (columnCursor != null)
							{
								((IDisposable)columnCursor).Dispose();
							}
						}
						if (parameters.Ne().Length > 0)
						{
							rowSets.Add(parameters);
						}
					}
				}
				finally
				{
					if (rowCursor != null)
					{
						((IDisposable)rowCursor).Dispose();
					}
				}
			}
			return rowSets.Count > 0;
		}

		/// <summary>
		/// Binds a single list from an equality filter. An Equal leaf whose left side is a
		/// ResultColumn and whose Y() check passes takes its value from the first entry of values
		/// whose name matches the right-hand ColumnRef's parameter name under StringUtil.Ql, and
		/// appends the pair when the column passes O and is searchable. A Like leaf on a searchable
		/// column returns true without adding anything. Other shapes, including Or, return false.
		/// </summary>
		public static bool TryBindSingleColumn(ColumnCollection2 columnCollection, Expression condition, DataValueCollection values, ReplacementTemplate template, ColumnSpec2 row)
		{
			if (condition is LeafExpression)
			{
				LeafExpression comparison = condition as LeafExpression;
				AtomKind kind = comparison.g();
				ExpressionBase left = comparison.L();
				ExpressionBase right = comparison.M();
				if (kind == AtomKind.Equal)
				{
					if (left is ResultColumn && comparison.Y())
					{
						string columnValue = null;
						string columnName = (left as ResultColumn).h();
						string parameterName = (right as ColumnRef).k(template);
						if (columnCollection != null && columnCollection.O(columnName) && columnCollection.IsSearchableByName(columnName))
						{
							ItemSequence<DataValue> valueSequence = values.n();
							try
							{
								while (valueSequence.MoveNext())
								{
									DataValue value = valueSequence.Current;
									if (StringUtil.Ql(parameterName, value.GetName()))
									{
										columnValue = value.ToText();
										break;
									}
								}
							}
							finally
							{
								if (valueSequence != null)
								{
									((IDisposable)valueSequence).Dispose();
								}
							}
							if (columnName != null && columnValue != null)
							{
								if (FeatureSwitches.Current2.M(SettingKey.UseInternalColumnNames))
								{
									string internalName = columnCollection.g(columnName).GetFacetValue("internalcolumnname");
									if (!string.IsNullOrEmpty(internalName))
									{
										columnName = internalName;
									}
								}
								int position = row.em("ColumnName");
								row.Iy("ColumnName", columnName, position);
								row.Iy("ColumnValue", columnValue, position);
								return true;
							}
						}
					}
				}
				else if (kind == AtomKind.Like && left is ResultColumn && right is ColumnRef)
				{
					string columnName = (left as ResultColumn).h();
					if (columnCollection != null && columnCollection.O(columnName) && columnCollection.IsSearchableByName(columnName))
					{
						return true;
					}
				}
			}
			else if (condition is BinaryExpression)
			{
				BinaryExpression binary = condition as BinaryExpression;
				Connective connective = binary.a();
				ExpressionBase left = binary.v();
				ExpressionBase right = binary.t();
				// Only an And whose right side is a leaf and whose left is a leaf or a further
				// binary node is walked, which covers left-nested chains such as (a AND b) AND c.
				// Both sides are always evaluated, right first, so pairs from the right appear
				// before pairs from the left, and one bound side is enough for true.
				if (connective == Connective.And && ((left is BinaryExpression && right is LeafExpression) || (left is LeafExpression && right is LeafExpression)))
				{
					bool rightBound = TryBindSingleColumn(columnCollection, right as Expression, values, template, row);
					bool leftBound = TryBindSingleColumn(columnCollection, left as Expression, values, template, row);
					return leftBound || rightBound;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds alternative lists from a filter: rows[0] collects pairs joined by And, and each
		/// Or branch contributes its own lists. An Equal leaf binds as in TryBindSingleColumn but
		/// writes into rows[0]; Like leaves are not accepted here.
		/// </summary>
		public static bool TryBindColumnList(ColumnCollection2 columnCollection, Expression condition, DataValueCollection values, ReplacementTemplate template, List<ColumnSpec2> rows)
		{
			if (condition is LeafExpression)
			{
				LeafExpression comparison = condition as LeafExpression;
				AtomKind kind = comparison.g();
				ExpressionBase left = comparison.L();
				ExpressionBase right = comparison.M();
				if (kind == AtomKind.Equal)
				{
					if (left is ResultColumn && comparison.Y())
					{
						string columnName = (left as ResultColumn).h();
						string parameterName = (right as ColumnRef).k(template);
						if (columnCollection != null && columnCollection.O(columnName) && columnCollection.IsSearchableByName(columnName))
						{
							string columnValue = null;
							ItemSequence<DataValue> valueSequence = values.n();
							try
							{
								while (valueSequence.MoveNext())
								{
									DataValue value = valueSequence.Current;
									if (StringUtil.Ql(parameterName, value.GetName()))
									{
										columnValue = value.ToText();
										break;
									}
								}
							}
							finally
							{
								if (valueSequence != null)
								{
									((IDisposable)valueSequence).Dispose();
								}
							}
							if (columnName != null && columnValue != null)
							{
								// The first list is created on demand so an And of leaves writes
								// all its pairs into one list.
								if (rows.Count == 0)
								{
									rows.Add(SchemaFactory.CreateReader());
								}
								if (FeatureSwitches.Current2.M(SettingKey.UseInternalColumnNames))
								{
									string internalName = columnCollection.g(columnName).GetFacetValue("internalcolumnname");
									if (!string.IsNullOrEmpty(internalName))
									{
										columnName = internalName;
									}
								}
								int position = rows[0].em("ColumnName");
								rows[0].Iy("ColumnName", columnName, position);
								rows[0].Iy("ColumnValue", columnValue, position);
								return true;
							}
						}
					}
				}
			}
			else if (condition is BinaryExpression)
			{
				BinaryExpression binary = condition as BinaryExpression;
				Connective connective = binary.a();
				ExpressionBase left = binary.v();
				ExpressionBase right = binary.t();
				if (connective == Connective.And)
				{
					if (left is LeafExpression && right is LeafExpression)
					{
						// Both leaves must bind; because && short-circuits, a failing right leaf
						// leaves the left untried, and if the right binds but the left fails, the
						// right's pair remains in rows[0].
						return TryBindColumnList(columnCollection, right as Expression, values, template, rows) && TryBindColumnList(columnCollection, left as Expression, values, template, rows);
					}
				}
				else if (connective == Connective.Or && ((left is BinaryExpression && right is LeafExpression) || (left is LeafExpression && right is LeafExpression) || (columnCollection.B() > 1 && left is BinaryExpression && right is BinaryExpression && (right as BinaryExpression).a() == Connective.And)))
				{
					// An Or is accepted when its right side is a leaf, or when both sides are
					// binary nodes, columnCollection.B() exceeds 1 and the right is an And. Each
					// side binds into its own fresh list so neither branch's pairs merge with the
					// other's.
					List<ColumnSpec2> rightRows = new List<ColumnSpec2>();
					List<ColumnSpec2> leftRows = new List<ColumnSpec2>();
					// Both sides must bind, right first; only then are their lists whose
					// em("ColumnName") is above 0 added, right before left. Example: A = @p OR B =
					// @q with both bound adds two lists, [B] then [A]. On failure nothing is added
					// to rows.
					if (TryBindColumnList(columnCollection, right as Expression, values, template, rightRows) && TryBindColumnList(columnCollection, left as Expression, values, template, leftRows))
					{
						for (int i = 0; i < rightRows.Count; i++)
						{
							if (rightRows[i] != null && rightRows[i].em("ColumnName") > 0)
							{
								rows.Add(rightRows[i]);
							}
						}
						for (int i = 0; i < leftRows.Count; i++)
						{
							if (leftRows[i] != null && leftRows[i].em("ColumnName") > 0)
							{
								rows.Add(leftRows[i]);
							}
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the SELECT from BuildSqlText with its generated parameters and returns one list per
		/// result row holding each non-null column value, named by the internal name when enabled
		/// and present, else by display name. Result rows with no values are skipped. A null
		/// connection or field returns an empty list with resultColumns left null.
		/// </summary>
		public static List<ColumnSpec2> ExecuteParameterQuery(DataConnection connection, QueryField field, ColumnCollection2 columnCollection, ColumnSpec2 row, out ColumnMetadata[] resultColumns)
		{
			resultColumns = null;
			List<ColumnSpec2> rows = new List<ColumnSpec2>();
			if (connection != null && field != null)
			{
				DataValueCollection parameters = new DataValueCollection();
				string commandText = ParameterBinder.BuildSqlText(field, columnCollection, row, connection.k(), out parameters);
				StatementBase statement = null;
				DbConnection2 reader = null;
				try
				{
					// Each value passes through a converter cloned from the connection's and set
					// to round-trip before formatting.
					DataValueConverter converter = connection.KT().Clone();
					converter.SetRoundTrip(true);
					statement = new CommandFactory().VV(connection, 1, commandText);
					reader = statement.oF(parameters);
					resultColumns = reader.HK();
					while (reader.HP())
					{
						ColumnSpec2 resultRow = SchemaFactory.CreateReader();
						for (int i = 0; i < resultColumns.Length; i++)
						{
							object value;
							// Columns whose GetPrecision() is 17 or 6 are read through VD(i, 6)
							// and formatted only when non-null; all others go through HP(i) and
							// are always formatted.
							if (resultColumns[i].GetPrecision() == 17 || resultColumns[i].GetPrecision() == 6)
							{
								value = reader.VD(i, 6);
								if (value != null)
								{
									value = converter.FormatValue(value);
								}
							}
							else
							{
								value = reader.HP(i);
								value = converter.FormatValue(value);
							}
							if (value != null)
							{
								int position = resultRow.em("ColumnName");
								string columnName;
								if (FeatureSwitches.Current2.M(SettingKey.UseInternalColumnNames))
								{
									columnName = resultColumns[i].GetFacetValue("internalcolumnname");
									if (StringUtil.yv(columnName))
									{
										columnName = resultColumns[i].GetDisplayName();
									}
								}
								else
								{
									columnName = resultColumns[i].GetDisplayName();
								}
								resultRow.Iy("ColumnName", columnName, position);
								// The value is stored with as string, so a formatted value of any
								// other type is stored as null.
								resultRow.Iy("ColumnValue", value as string, position);
							}
						}
						if (resultRow.Ne().Length > 0)
						{
							rows.Add(resultRow);
						}
					}
				}
				finally
				{
					// Reader and statement are closed in separate try blocks so a failure closing
					// one still lets the other close; an exception from the query itself still
					// propagates.
					try
					{
						if (reader != null)
						{
							reader.HH();
						}
					}
					catch
					{
					}
					try
					{
						if (statement != null)
						{
							statement.mT();
						}
					}
					catch
					{
					}
				}
			}
			return rows;
		}

		public static string BuildSqlText(QueryField field, ColumnCollection2 columnCollection, ColumnSpec2 row, SqlDialect2 dialect, out DataValueCollection parameters)
		{
			parameters = new DataValueCollection();
			ColumnList<ColumnBase> selectList = new ColumnList<ColumnBase>();
			Expression condition = null;
			Cursor2<ColumnMetadata> columnCursor = columnCollection.R().CreateEnumerator();
			try
			{
				while (columnCursor.MoveNext())
				{
					ColumnMetadata column = columnCursor.Current;
					selectList.Add(new ResultColumn(column.GetDisplayName()));
				}
			}
			finally
			{
				if (columnCursor != null)
				{
					((IDisposable)columnCursor).Dispose();
				}
			}
			// A null row produces no condition at all.
			int count = ((row == null) ? 0 : row.em("ColumnName"));
			for (int i = 0; i < count; i++)
			{
				string columnName = row.HN("ColumnName", i);
				string columnValue = row.HN("ColumnValue", i);
				if (columnCollection.O(columnName))
				{
					if (condition == null)
					{
						// Numbering uses parameters.Count + 1 before the value is added below, so
						// the name in the condition and the stored parameter agree.
						condition = new LeafExpression(new ResultColumn(columnName), AtomKind.Equal, new ColumnRef(new ColumnMeta(global::ValueKind.Parameter, "@" + (parameters.Count + 1))));
					}
					else
					{
						LeafExpression comparison = new LeafExpression(new ResultColumn(columnName), AtomKind.Equal, new ColumnRef(new ColumnMeta(global::ValueKind.Parameter, "@" + (parameters.Count + 1))));
						// Left-nested: each new comparison wraps the condition built so far.
						condition = new BinaryExpression(condition, Connective.And, comparison);
					}
					parameters.Add(new DataValue("@" + (parameters.Count + 1), columnCollection.GetDataTypeByName(columnName), (object)columnValue));
				}
			}
			string sql = "";
			FormulaPrinter printer = FormulaPrinter.M(dialect);
			QueryBlock block = new QueryBlock(dialect);
			if (selectList.Count > 0 && field != null)
			{
				block.SetTableSources(selectList);
				block.SetPrimaryField(field);
				if (condition != null)
				{
					block.SetHavingCondition(condition);
				}
				printer.g(block);
				sql = printer.p();
			}
			return sql;
		}

		/// <summary>
		/// Turns each pair of row into an untyped DataValue named by the column name, in position
		/// order; a null row gives an empty collection.
		/// </summary>
		public static DataValueCollection ToParameterCollection(ColumnSpec2 row)
		{
			DataValueCollection values = new DataValueCollection();
			if (row != null)
			{
				int count = row.em("ColumnName");
				for (int i = 0; i < count; i++)
				{
					string columnName = row.HN("ColumnName", i);
					string columnValue = row.HN("ColumnValue", i);
					DataValue value = new DataValue(columnName, (object)columnValue);
					values.Add(value);
				}
			}
			return values;
		}
	}
}
