/*
 * Turns a parsed command and its parameters into a ColumnConverter that maps column names to value
 * text. BuildResult resets per-call fields, then either maps stored-procedure parameters by
 * position or classifies the statement and walks its assigned columns and WHERE comparisons. Each
 * value is parsed with the server culture and formatted with the column culture, then stored
 * through AddValue. Column metadata comes from connection column maps keyed by table name or
 * alias. BuildResult overwrites instance fields, so calls on one instance must not overlap.
 */
using System;

namespace DataProvider
{
	internal class ResultMapper
	{
		public ResultMapper(MongoConnection connection)
		{
			this.connection = connection;
		}

		public ColumnConverter BuildResult(CommandText command, int commandType, QueryParameters parameters)
		{
			this.command = command;
			this.mappedNameIndex = 1;
			this.result = new ColumnConverter();
			int operation = 0;
			// Command type 4 and procedure calls both take the parameter path instead of statement
			// mapping.
			bool flag = commandType == 4 || this.command.IsProcedureCall();
			if (!flag)
			{
				flag = this.command.GetStatement() != null;
				if (flag)
				{
					// If loading the column maps fails, columnMaps keeps its previous contents.
					// Lookups may then return null, and MapColumn's default column info is used.
					try
					{
						this.columnMaps = this.connection.GetColumnMaps(this.command.GetStatement());
					}
					catch (Exception)
					{
					}
				}
				flag = this.command.GetStatementKind() == SqlTypeCode.Unknown;
				if (flag)
				{
					throw CacheErrors.Create("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
				}
				// Update maps to 2, Insert and InsertSelect to 1, Delete to 3 and Upsert to 4; any
				// other kind stays 0. With 0, assigned columns are skipped but criteria are still
				// mapped.
				flag = this.command.GetStatementKind() == SqlTypeCode.Update;
				if (flag)
				{
					operation = 2;
				}
				else
				{
					flag = (this.command.GetStatementKind() == SqlTypeCode.Insert || this.command.GetStatementKind() == SqlTypeCode.InsertSelect);
					if (flag)
					{
						operation = 1;
					}
					else
					{
						flag = (this.command.GetStatementKind() == SqlTypeCode.Delete);
						if (flag)
						{
							operation = 3;
						}
						else
						{
							flag = (this.command.GetStatementKind() == SqlTypeCode.Upsert);
							if (flag)
							{
								operation = 4;
							}
						}
					}
				}
				flag = this.command.GetStatement() != null;
				if (flag)
				{
					this.MapStatement(this.result, this.command.GetStatement(), parameters, operation);
				}
			}
			else
			{
				this.result = this.MapProcedureParameters(parameters);
			}
			return this.result;
		}

		private void MapStatement(ColumnConverter values, CacheScope statement, QueryParameters parameters, int operation)
		{
			bool isInsertSelect = statement is ExpressionNode && ((ExpressionNode)statement).GetSubquery() != null;
			bool isUpdateSelect = statement is QueryNode2 && ((QueryNode2)statement).GetSubquery() != null;
			bool isDeleteSelect = statement is CountQuery && ((CountQuery)statement).GetSubquery() != null;
			// Insert, update or delete statements that carry a subquery produce no values at all.
			bool flag = !isInsertSelect && !isUpdateSelect && !isDeleteSelect;
			if (flag)
			{
				flag = (statement.GetColumns() == null || operation == 0);
				if (!flag)
				{
					ScriptText columns = null;
					Enumerator2<ColumnDefinition> enumerator = statement.GetColumns().GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							ColumnDefinition column = enumerator.Current;
							// For updates, unless RawColumnNames is enabled, each column is
							// checked against table metadata. That metadata is fetched once, on
							// the first column.
							flag = (operation == 2);
							if (flag)
							{
								flag = !ProviderBootstrap.Settings.IsEnabled(ConfigKey.RawColumnNames, false);
								if (flag)
								{
									flag = (columns == null);
									if (flag)
									{
										TableRef table = statement.GetTable();
										string catalog = table.GetCatalog();
										string schema = table.GetSchema();
										string tableName = table.GetName();
										columns = this.connection.GetColumns(catalog, schema, tableName, false, true);
									}
									ResultMapper.ValidateColumn(this.connection, column, columns);
								}
							}
							// Only SourceMapping columns are mapped, and they are stored as
							// assignments so repeated assignments accumulate.
							flag = (column is SourceMapping);
							if (flag)
							{
								this.MapColumn(values, (SourceMapping)column, null, parameters, true);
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
				}
				flag = (statement.GetCriteria() != null);
				if (flag)
				{
					this.MapCriteria(values, statement.GetCriteria(), parameters);
				}
			}
		}

		/// <summary>
		/// NOT is unwrapped and mapped like its operand. Binary comparisons count only when the
		/// column is on the left, so "5 = Col" contributes nothing. Logical expressions recurse
		/// into both sides; other criteria are ignored.
		/// </summary>
		private void MapCriteria(ColumnConverter values, TableSource criteria, QueryParameters parameters)
		{
			bool flag = criteria is NotExpression;
			if (flag)
			{
				this.MapCriteria(values, ((NotExpression)criteria).GetOperand(), parameters);
			}
			else
			{
				flag = (criteria is BinaryExpression);
				if (flag)
				{
					flag = (((BinaryExpression)criteria).GetLeft() is SourceMapping);
					if (flag)
					{
						this.MapColumn(values, (SourceMapping)((BinaryExpression)criteria).GetLeft(), ((BinaryExpression)criteria).GetRight(), parameters, false);
					}
				}
				else
				{
					flag = (criteria is LogicalExpression);
					if (flag)
					{
						this.MapCriteria(values, ((LogicalExpression)criteria).GetLeft(), parameters);
						this.MapCriteria(values, ((LogicalExpression)criteria).GetRight(), parameters);
					}
				}
			}
		}

		private void MapColumn(ColumnConverter values, SourceMapping column, TableSource value, QueryParameters parameters, bool isAssignment)
		{
			// The lower-cased table name is used both for the metadata lookup and as the
			// column-map key when the column has no alias.
			string tableName = this.command.GetStatement().GetTableName().ToLower();
			string columnName = column.GetName();
			// Assignments pass no value, so the column's default expression stands in for it.
			bool flag = (value == null);
			if (flag)
			{
				value = column.GetDefault();
			}
			string mappedName = columnName;
			// With InternalColumnNames enabled, the normalized column name is looked up in table
			// metadata. Its "internalcolumnname" property replaces the key if non-empty; otherwise
			// the original name stays.
			flag = !ProviderBootstrap.Settings.IsEnabled(ConfigKey.InternalColumnNames);
			if (!flag)
			{
				ScriptText tableColumns = this.connection.GetColumns(null, null, tableName, false, true);
				string normalizedName = ResultMapper.NormalizeName(columnName);
				flag = tableColumns.Contains(normalizedName);
				if (flag)
				{
					mappedName = tableColumns.GetProperty(normalizedName, "internalcolumnname");
				}
				flag = (mappedName == null || mappedName.Length <= 0);
				if (flag)
				{
					mappedName = columnName;
				}
			}
			ValueConverter formatter = this.connection.GetColumnCulture();
			ValueConverter parser = this.connection.GetServerCulture();
			ScriptText columns = null;
			flag = (column.GetTableAlias() != null);
			if (flag)
			{
				columns = this.columnMaps.Lookup(column.GetTableAlias().GetName());
			}
			else
			{
				columns = this.columnMaps.Lookup(tableName);
			}
			// Columns missing from the map are treated as data type 16 with size 2000.
			ColumnInfo columnInfo = new ColumnInfo(column.GetName(), 16, 2000);
			flag = (columns != null && columns.Contains(column.GetName()));
			if (flag)
			{
				columnInfo = columns.GetColumn(column.GetName());
			}
			// A parameter is skipped when it is missing, has a null value, or the column name
			// already has an entry. String values are re-parsed and re-formatted unless the data
			// type is 7, 8, 15, 6 or 5, in which case the string passes through. Non-string values
			// are formatted directly.
			flag = IdentifierParser.IsParameter(value);
			if (flag)
			{
				QueryParameter parameter = ResultMapper.FindParameter(parameters, ((BindingExpression)value).GetParameterName());
				flag = (parameter != null && parameter.GetValue() != null && !values.ContainsKey(columnName));
				if (flag)
				{
					object obj = parameter.GetValue();
					string text;
					flag = (obj is string);
					if (flag)
					{
						flag = (columnInfo.GetDataType() != 7 && columnInfo.GetDataType() != 8 && columnInfo.GetDataType() != 15 && columnInfo.GetDataType() != 6 && columnInfo.GetDataType() != 5);
						if (flag)
						{
							object data = parser.Parse((string)obj, columnInfo.GetDataType(), columnInfo.GetSize());
							text = formatter.Format(data);
						}
						else
						{
							text = (string)obj;
						}
					}
					else
					{
						text = formatter.Format(parameter.GetValue());
					}
					this.AddValue(values, mappedName, text, isAssignment);
				}
			}
			else
			{
				// IN-list items are converted one by one, joined with commas and wrapped in
				// parentheses. Only String and Text kinds are quoted: items 'a' and 'b' give
				// "('a','b')", and 1 and 2 give "(1,2)". A skipped parameter leaves an empty
				// entry, for example "(1,,3)".
				flag = (value is InExpression);
				if (flag)
				{
					TextBuilder builder = new TextBuilder();
					TableSource[] items = ((InExpression)value).GetItems();
					for (int num = 0; num < items.Length; num++)
					{
						TableSource item = items[num];
						flag = (builder.GetLength() > 0);
						if (flag)
						{
							builder.Append(",");
						}
						ValueKind valueKind = ValueKind.Unknown;
						string text = "";
						flag = IdentifierParser.IsParameter(item);
						if (flag)
						{
							QueryParameter parameter = ResultMapper.FindParameter(parameters, ((BindingExpression)item).GetParameterName());
							flag = (parameter != null && parameter.GetValue() != null && !values.ContainsKey(columnName));
							if (flag)
							{
								valueKind = BulkInserter.ToValueKind(columnInfo.GetDataType());
								object obj = parameter.GetValue();
								flag = (obj is string);
								if (flag)
								{
									flag = (columnInfo.GetDataType() != 7 && columnInfo.GetDataType() != 8 && columnInfo.GetDataType() != 15 && columnInfo.GetDataType() != 6 && columnInfo.GetDataType() != 5);
									if (flag)
									{
										object data = parser.Parse((string)obj, columnInfo.GetDataType(), columnInfo.GetSize());
										text = formatter.Format(data);
									}
									else
									{
										text = (string)obj;
									}
								}
								else
								{
									text = formatter.Format(obj);
								}
							}
						}
						else
						{
							SqlValue sqlValue = item.GetValue();
							valueKind = sqlValue.GetValueKind();
							string literal = sqlValue.GetText("");
							// Date-time literals are parsed with ValueConverter.Default rather
							// than the server culture, then formatted with the column culture.
							flag = (valueKind == ValueKind.DateTime);
							if (flag)
							{
								object data = ValueConverter.Default.Parse(literal, columnInfo.GetDataType(), columnInfo.GetSize());
								text = formatter.Format(data);
							}
							else
							{
								text = literal;
							}
						}
						flag = (valueKind == ValueKind.String || valueKind == ValueKind.Text);
						if (flag)
						{
							builder.Append("'").Append(text).Append("'");
						}
						else
						{
							builder.Append(text);
						}
					}
					this.AddValue(values, mappedName, "(" + builder.ToString() + ")", isAssignment);
				}
				else
				{
					flag = (value is BindingExpression);
					if (flag)
					{
						SqlValue sqlValue = (value != null) ? value.GetValue() : null;
						// Null literals add nothing. For data types 7, 8 and 15, the literal text
						// is kept as written.
						flag = (sqlValue != null && sqlValue.GetValueKind() != ValueKind.Null);
						if (flag)
						{
							flag = (columnInfo.GetDataType() != 7 && columnInfo.GetDataType() != 8 && columnInfo.GetDataType() != 15);
							string text;
							if (flag)
							{
								object data;
								flag = (sqlValue.GetValueKind() == ValueKind.DateTime);
								if (flag)
								{
									data = ValueConverter.Default.Parse(sqlValue.GetText(null), columnInfo.GetDataType(), columnInfo.GetSize());
								}
								else
								{
									data = parser.Parse(sqlValue.GetText(null), columnInfo.GetDataType(), columnInfo.GetSize());
								}
								text = formatter.Format(data);
							}
							else
							{
								text = sqlValue.GetText(null);
							}
							this.AddValue(values, mappedName, text, isAssignment);
						}
					}
				}
			}
		}

		/// <summary>
		/// Throws ColumnDoesNotExistException for an unknown column. It throws ReadOnlyException
		/// for a read-only column unless allowreadonlycolumnsinupdate is set.
		/// </summary>
		private static void ValidateColumn(MongoConnection connection, ColumnDefinition column, ScriptText columns)
		{
			bool flag = !columns.Contains(column.GetName());
			if (flag)
			{
				throw CacheErrors.Create("ColumnDoesNotExistException", "The column [{0}] does not exist", new object[]
				{
					column.GetName()
				});
			}
			flag = !connection.GetBoolSetting("allowreadonlycolumnsinupdate", false);
			if (flag)
			{
				flag = columns.IsReadOnly(column.GetName());
				if (flag)
				{
					throw CacheErrors.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[]
					{
						column.GetName()
					});
				}
			}
		}

		private static QueryParameter FindParameter(QueryParameters parameters, string name)
		{
			QueryParameter result = BulkInserter.FindParameter(parameters, name);
			return result;
		}

		/// <summary>
		/// Keeps the text before the first '#'; if that text is empty, every '#' becomes '_'
		/// instead. For example, "price#usd" becomes "price", "#id" becomes "_id", and "name" is
		/// unchanged.
		/// </summary>
		private static string NormalizeName(string name)
		{
			bool flag = name.Contains("#");
			string result;
			if (flag)
			{
				string text = ColumnDefinitionBuilder.Substring(name, 0, name.IndexOf('#'));
				flag = NameUtil.IsNullOrEmpty(text);
				if (flag)
				{
					text = NameUtil.Replace(name, "#", "_");
				}
				result = text;
			}
			else
			{
				result = name;
			}
			return result;
		}

		private ColumnConverter MapProcedureParameters(QueryParameters parameters)
		{
			ColumnConverter values = new ColumnConverter();
			ValueConverter formatter = this.connection.GetColumnCulture();
			ValueConverter parser = this.connection.GetServerCulture();
			// For Execute statements the procedure name comes from the command text; otherwise it
			// comes from the statement's table.
			TableRef table = (this.command.GetStatementKind() == SqlTypeCode.Execute) ? new TableRef(this.command.GetText()) : this.command.GetStatement().GetTable();
			ParameterInfo2[] parameterInfos = new ParameterInfo2[0];
			ItemList<ParameterInfo2> inputParameters = new ItemList<ParameterInfo2>();
			// A failed metadata fetch leaves the parameter info list empty, so every parameter
			// falls back to type 16 and size 255.
			try
			{
				parameterInfos = this.connection.GetProcedureParameterRows(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			catch (Exception)
			{
			}
			ParameterInfo2[] array = parameterInfos;
			int num = 0;
			while (num < array.Length)
			{
				ParameterInfo2 info = array[num];
				// Only parameters with direction 1 or 2 are kept. They are matched to the supplied
				// parameters by position, not by name.
				bool flag = info.GetDirection() == 1 || info.GetDirection() == 2;
				if (flag)
				{
					inputParameters.Add(info);
				}
				num++;
			}
			for (int i = 0; parameters != null && i < parameters.GetCount(); i++)
			{
				QueryParameter parameter = parameters.GetAt(i);
				int dataType = 16;
				int scale = 255;
				bool flag = i < inputParameters.GetCount();
				if (flag)
				{
					dataType = inputParameters.GetAt(i).GetDataType();
					scale = inputParameters.GetAt(i).GetSize();
				}
				flag = parameter.GetName() != null && parameter.GetValue() != null;
				if (flag)
				{
					object obj = parameter.GetValue();
					string text = obj.ToString();
					flag = (obj is string);
					if (flag)
					{
						// Here types 7, 8, 15 and 6 pass strings through. If parsing fails, the
						// text stays obj.ToString().
						flag = (dataType != 7 && dataType != 8 && dataType != 15 && dataType != 6);
						if (flag)
						{
							try
							{
								object data = parser.Parse((string)obj, dataType, scale);
								text = formatter.Format(data);
							}
							catch (Exception)
							{
							}
						}
						else
						{
							text = (string)obj;
						}
					}
					else
					{
						text = formatter.Format(parameter.GetValue());
					}
					values.Put(parameter.GetName(), text);
				}
			}
			return values;
		}

		/// <summary>
		/// The key is normalized unless RawColumnNames is enabled. With MappedNames, the real name
		/// is stored under "map:mappednameN" and the value under "mappednameN", where N counts up
		/// from 1 within one BuildResult. Because each key is then unique, no merging happens.
		/// Otherwise, a repeated assignment turns the entry into a list; for example, "a" then "b"
		/// give ["a", "b"]. Non-assignments overwrite.
		/// </summary>
		private void AddValue(ColumnConverter values, string name, string value, bool isAssignment)
		{
			string text = ProviderBootstrap.Settings.IsEnabled(ConfigKey.RawColumnNames) ? name : ResultMapper.NormalizeName(name);
			bool flag = ProviderBootstrap.Settings.IsEnabled(ConfigKey.MappedNames);
			if (flag)
			{
				values.Put("map:mappedname" + this.mappedNameIndex.ToString(), text);
				text = "mappedname" + this.mappedNameIndex++;
			}
			flag = (values.ContainsKey(text) && isAssignment);
			if (flag)
			{
				object obj = values.Get(text);
				flag = (obj is ItemList<string>);
				if (flag)
				{
					((ItemList<string>)obj).Add(value);
				}
				else
				{
					string existing = (string)obj;
					values.Remove(text);
					ItemList<string> list = new ItemList<string>();
					list.Add(existing);
					list.Add(value);
					values.Put(text, list);
				}
			}
			else
			{
				values.Put(text, value);
			}
		}

		private MongoConnection connection;

		private CommandText command;

		/// <summary>
		/// Reset to 1 by each BuildResult and advanced once per stored value while MappedNames is
		/// enabled.
		/// </summary>
		private int mappedNameIndex;

		private ColumnConverter result = new ColumnConverter();

		/// <summary>
		/// Column metadata keyed by table name or alias, loaded by BuildResult and read by
		/// MapColumn.
		/// </summary>
		private TypedHashtable<string, ScriptText> columnMaps = new TypedHashtable<string, ScriptText>();
	}
}
