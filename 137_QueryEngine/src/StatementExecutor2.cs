using System;

namespace QueryEngine {
	 /// <summary>
	 /// Sends inserts, updates and deletes for a batch of rows as one BatchExecuteStatement request
	 /// built from SQL-like statements.
	 /// </summary>
	 sealed class StatementExecutor2 : IErrorSink, IErrorReporter, IFrameSender {
		 private readonly DataConnection connection;
		 private readonly IDocumentEditor editor;
		 private readonly CommandParameter query;
		 private readonly ColumnMetadataCollection columns;
		 private readonly ConnectionContext3 keyColumns;
		 private readonly ReaderFieldMap fieldMap;
		 private String name = null;
		 private int errorIndex = 0;
		 private readonly ConnectionContext3 results;
		 private readonly ItemList<ConnectionContext3> rows;

		public StatementExecutor2(IDocumentEditor editor, ConnectionContext3 keyColumns, ReaderFieldMap fieldMap) {
			this.editor = editor;
			connection = (DataConnection)editor.GetObject("connection");
			query = (CommandParameter) editor.GetObject("query");
			columns = DbUtilities.GetTableByName(connection, query.GetTable().GetName());
			this.keyColumns = keyColumns;
			this.fieldMap = fieldMap;
			rows = new ItemList<ConnectionContext3>();
			results = new ConnectionContext3();
		}

		public ConnectionContext3 GetResults() {
			return results;
		}

		public void SetCurrentName(String name) {
			this.name = name;
		}

		public void AddRow(ConnectionContext3 row) {
			rows.Add(row);
		}

		public int GetRowCount(){
			return rows.CountItems();
		}

		public String GetTargetName() {
			return name;
		}

		public void Execute(IValueHolder holder){
            try {
                SendBatch();
            } catch (Exception error) {
                // One result per row, indexed from 0, all reporting the same failure.
                for (int i = 0; i < rows.CountItems(); i++) {
                    AddResult("InternalFailure", StringUtil.GetMessage(error), i);
                }
            }
        }

		private void SendBatch() {
			String[] statements = BuildStatements();
			ExpressionBuilder body = new ExpressionBuilder();
			body.SetFormatted(false);

            for (int i = 0; i < statements.Length; i++) {
                // Statements are numbered in row order so each response lines up with its row.
                body.SetValue("$json.Statements[" + i + "].Statement", statements[i], AttributeValueType.StringType);
            }

			HttpRequest request = DynamoDbHelper.CreateErrorHandler(connection);
			request.SetUrl(DynamoDbHelper.ResolveEndpoint(connection));
			DynamoDbHelper.SignRequest(request, connection, "post", body.ToString(), "BatchExecuteStatement");
			JsonStream stream = new JsonStream(editor);
			stream.SetResultHandler(this);
			stream.SetPath("/json/Responses");
			HttpRequestExecutor executor = new HttpRequestExecutor(request, stream);
			executor.SetPayload(body.ToString());
			executor.SendRequest("POST");
		}

		/// <summary>
		/// Called once per response element; the counter is raised after recording, so responses are
		/// recorded from index 0, like exception results.
		/// </summary>
		public void ParseTableDescription(IDocumentEditor document) {
			String message = document.GetCurrentNode().GetString("Error.Message");
			String code = document.GetCurrentNode().GetString("Error.Code");			
			this.AddResult(code, message, this.errorIndex);
			this.errorIndex++;
		}

		private void AddResult(String code, String message, int index) {
            // A row counts as successful exactly when no error message is present; an error code
            // alone does not make it a failure.
            bool success = StringUtil.IsEmpty(message);

			ConnectionContext3 result = new ConnectionContext3();
			result.Put("AffectedRows", success ? "1" : "0");
			result.Put("Success", StringUtil.ToBoolString(success));
			result.Put("ErrorStatusCode", code ?? "");
			result.Put("ErrorMessage", message ?? "");
			results.Put("" + index, result);
		}

		private static String QuoteLiteral(String value) {
			// Single quotes are doubled for the literal, e.g. O'Neil gives 'O''Neil'.
			return "'" + (value ?? "").Replace("'", "''") + "'";
		}

		private String[] BuildStatements() {
			String[] statements = new String[rows.CountItems()];
			String tableName = query.GetTable().GetName();
			
			for (int i = 0; i < rows.CountItems(); i++) {
				String statement = null;

				if (query.GetOperationType() == OperationType.Insert) {
                    SqlBuilder names = new SqlBuilder();
                    SqlBuilder values = new SqlBuilder();
                    IColumnInfo[] fields = fieldMap.FieldInfos;

                    for (int j = 0; j < fields.Length; j++) {
                        IColumnInfo field = fields[j];
                        String fieldName = field.GetName();

                        String value = (String) rows.GetAt(i).Get(fieldName);
                        // A missing value becomes the bare null literal and is never quoted.
                        if (value == null) {
                            value = "null";
                        } else if (DbUtilities.MapTypeCode(field.GetDataType(), TypeMap<TypeKind>.StringType) == TypeMap<TypeKind>.StringType) {
                            value = QuoteLiteral(value);
                        }

                        names.Append("\"").Append(fieldName).Append("\"").Append(",");
                        values.Append(value).Append(",");
                    }

					// Drops the trailing comma after the last name and value.
					names.SetLength(names.GetLength() - 1);
					values.SetLength(values.GetLength() - 1);
					
					SqlBuilder insert = new SqlBuilder().Append("INSERT INTO ").Append("\"").Append(tableName).Append("\"").Append(" ").Append("(").Append(names).Append(")")
							.Append("VALUES (").Append(values).Append(")");

					CommandParameter parsed = DynamoDbHelper.ParseExpression(insert.ToString());
					DynamoDbHelper.ConvertAndWrite(connection, columns, parsed);
					statement = DynamoDbHelper.RunExpression(parsed, columns);

				} else if (query.GetOperationType() == OperationType.Update) {
					SqlBuilder update = new SqlBuilder();
					SqlBuilder assignments = new SqlBuilder();
					SqlBuilder conditions = new SqlBuilder();

					update.Append("UPDATE \"").Append(tableName).Append("\"").Append(" ").Append("SET").Append(" ");

                    IColumnInfo[] fields = fieldMap.FieldInfos;
                    for (int j = 0; j < fields.Length; j++) {
                        IColumnInfo field = fields[j];
                        String fieldName = field.GetName();

                        String value = (String) rows.GetAt(i).Get(fieldName);

                        SqlBuilder pair = new SqlBuilder();
						pair.Append("\"").Append(field.GetName()).Append("\"");

                        if (value == null) {
                            value = "null";
                        } else if (DbUtilities.MapTypeCode(field.GetDataType(), TypeMap<TypeKind>.StringType) == TypeMap<TypeKind>.StringType) {
                            value = QuoteLiteral(value);
                        }

                        pair.Append("=").Append(value);

						// Key columns, matched in lower case, go into the WHERE clause; all other
						// columns go into SET.
						if (keyColumns.ContainsKey(field.GetName().ToLower())) {
							conditions.Append(conditions.GetLength() == 0 ? "" : " AND ").Append(pair);
						} else {
							assignments.Append(assignments.GetLength() == 0 ? "" : ",").Append(pair);
						}
                    }

					// With no non-key columns the SET list is empty.
					update.Append(assignments).Append(" ").Append(" WHERE ").Append(conditions);

					CommandParameter parsed = DynamoDbHelper.ParseExpression(update.ToString());
					DynamoDbHelper.ConvertAndWrite(connection, columns, parsed);
					statement = StringUtil.Clean(DynamoDbHelper.RunExpression(parsed, columns));

				} else if (query.GetOperationType() == OperationType.Delete) {
					SqlBuilder delete = new SqlBuilder();
					delete.Append("DELETE FROM \"").Append(tableName).Append("\"").Append(" ").Append("WHERE").Append(" ");

                    IColumnInfo[] fields = fieldMap.FieldInfos;
                    for (int j = 0; j < fields.Length; j++) {
                        IColumnInfo field = fields[j];

                        String fieldName = field.GetName();
                        String value = (String) rows.GetAt(i).Get(fieldName);

                        delete.Append("\"").Append(field.GetName()).Append("\"").Append(" ");
                        // Unlike insert and update, a null value in a string column is not turned
                        // into the null literal.
                        if(DbUtilities.MapTypeCode(field.GetDataType(), AttributeValueType.StringType) == AttributeValueType.StringType) {
							value = QuoteLiteral(value);
						} else if (value == null) {
							value = "null";
						}
                        delete.Append(" ").Append("=").Append(" ").Append(value).Append(" AND ");
                    }
					// Removes the trailing " AND " (five characters).
					delete.SetLength(delete.GetLength() - 5);

					CommandParameter parsed = DynamoDbHelper.ParseExpression(delete.ToString());
					DynamoDbHelper.ConvertAndWrite(connection, columns, parsed);
					statement = DynamoDbHelper.RunExpression(parsed, columns);
			    }
				
				statements[i] = statement;
			}

			return statements;
		}

	}
}
