using System;

namespace QueryEngine {
	 /// <summary>
	 /// Writes rows through BatchWriteItem as full PutRequests, checking existing items first to
	 /// mimic insert and update rules.
	 /// </summary>
	 sealed class BatchWriteExecutor : IErrorSink, IErrorReporter, IFrameSender {
		 private readonly IDocumentEditor editor;
		 private readonly ReaderFieldMap fieldMap;
		 private readonly DataConnection connection;
		 private readonly String tableName;
		 private readonly OperationType operation;
		 private String name = null;
		 private readonly ConnectionContext3 pendingItems = new ConnectionContext3();
		 private readonly ItemList<ConnectionContext3> rows = new ItemList<ConnectionContext3>();
		 private readonly ConnectionContext3 results = new ConnectionContext3();

		public BatchWriteExecutor(IDocumentEditor editor, ReaderFieldMap fieldMap) {
			CommandParameter query = (CommandParameter) editor.GetObject("query");
			this.editor = editor;
            connection = (DataConnection)editor.GetObject("connection");
			tableName = query.GetTable().GetName();
			operation = query.GetOperationType();
			this.fieldMap = fieldMap;
		}

		public String GetTargetName() {
			return name;
		}

		public void Execute(IValueHolder holder){
            try {
                WriteItems();
            } catch (Exception error) {
                for (int i = 0; i < rows.CountItems(); i++) {
                    AddResult("InternalFailure", StringUtil.GetMessage(error), i);
                }

                pendingItems.Clear();
            }
		}

		private void WriteItems() {
			String requestPath = "/json/RequestItems/" + tableName;
			ExpressionBuilder request = new ExpressionBuilder();
			request.SetFormatted(false);
			ExpressionBuilder item = new ExpressionBuilder();
			item.SetFormatted(false);
			// Merge mode lets new column values overlay the existing item loaded for updates.
			item.SetMergeMode(true);

            for (int i = 0; i < rows.CountItems(); i++) {
                item.Reset();

                ItemLoader loader = new ItemLoader();
                ConnectionContext3 keys = new ConnectionContext3();
                IColumnInfo[] fields = fieldMap.FieldInfos;

                for (int j = 0; j < fields.Length; j++) {
                    IColumnInfo field = fields[j];

                    if (field.IsKey()) {
                        // Only key fields are used to look up the existing item.
                        keys.Put(field.GetName(), rows.GetAt(i).Get(field.GetName()));
                    }
                }

                loader.Execute(editor, keys);

                if (operation == OperationType.Insert) {
                    // Inserting a key that already exists is reported as a duplicate, and that row
                    // is not sent.
                    if (loader.HasAggregate()) {
                        AddResult("DuplicateItemException", "Duplicate primary key exists in table", i);
                        continue;
                    }
                } else {
                    if (loader.HasAggregate()) {
                        // For update and delete the stored item is the base, so attributes not in
                        // the row are kept.
                        item.SetJson("$json", loader.GetAggregate());
                    } else {
                        AddResult("ItemDoesNotExist", "[ItemDoesNotExist] The conditional request failed.", i);
                        continue;
                    }
                }

                IColumnInfo[] columns = fieldMap.FieldInfos;
                for (int j = 0; j < columns.Length; j++) {
                    IColumnInfo column = columns[j];
                    String columnName = column.GetName();
                    String value = (String) rows.GetAt(i).Get(columnName);

                    AddAttribute(item, column, columnName, value);
                }

                request.SetJson(requestPath + "[" + i + "]/PutRequest/Item", item.ToString());
                // Pending entries are keyed by the item text and mapped to the row
                // index; unprocessed items are matched back through this map.
                pendingItems.Put(item.ToString(), i);
            }

            // With every row rejected above, no request is sent.
            if (request.ToString().Length > 0) {
                request.SetValue("$json.ReturnItemCollectionMetrics", "SIZE", AttributeValueType.StringType);
                SendBatchWrite(request.ToString());
            }

            KeyEnumerator pending = pendingItems.GetKeys();
            while (pending.HasNext()) {
                int index = (int) pendingItems.Get(pending.Next());
                // Whatever is still pending after unprocessed items are removed is counted as
                // written.
                AddResult(null, null, index);
            }
		}

		private void SendBatchWrite(String payload){
			HttpRequest request = DynamoDbHelper.CreateErrorHandler(connection);
			request.SetUrl(DynamoDbHelper.ResolveEndpoint(connection));
			DynamoDbHelper.SignRequest(request, connection, "post", payload.ToString(), "BatchWriteItem");
			JsonNodeFilter filter = new JsonNodeFilter(editor);
			filter.SetResultHandler(this);
			filter.SetPath("/json/UnprocessedItems/" + tableName);
			ConnectionContext3 elements = new ConnectionContext3();
			elements.Put("/json/UnprocessedItems/" + tableName + "/PutRequest/Item", "itemAggregate");
            filter.SetElementMap(elements);
            filter.SetResultHandler(this);
			HttpRequestExecutor executor = new HttpRequestExecutor(request, filter);
			executor.SetPayload(payload);
			executor.SendRequest("POST");
		}

		public void ParseTableDescription(IDocumentEditor document) {
			String unprocessed = document.GetCurrentNode().GetString("itemAggregate");
			// Unprocessed items are reported as failures and removed so they are not later marked
			// successful.
			int index = (int) pendingItems.Get(unprocessed);
			AddResult("InternalServerError", "Internal Server Error. Probably quota exceed issue.", index);
			pendingItems.Remove(unprocessed);						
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

		private void AddAttribute(ExpressionBuilder item, IColumnInfo column, String columnName, String value) {
			String dynamoType = null;
			
			if (column != null) {
				dynamoType = column.GetProperty("other:dynamodatatype");
			}

			// A null value is written as the NULL type with value true.
			if (value == null) {
				dynamoType = "NULL";
				value = "true";
			} else if (StringUtil.IsEmpty(dynamoType)) {
				// With no declared type, a value that decodes as base64 is sent as binary;
				// otherwise it falls back to string.
				try {
					StringUtil.DecodeBase64(value);
					dynamoType = "B";
				} catch (Exception) {}
			}

			if (StringUtil.IsEmpty(dynamoType)) {
				dynamoType = "S";
			}

			String path = "$json." + DynamoDbHelper.BuildAttributeValue(columnName, DynamoDbHelper.GetSeparatorChar(connection), dynamoType);
			item.SetValue(path, value, TypeMap<TypeKind>.StringType);
		}

		private void AddResult(String code, String message, int index) {
            bool success = StringUtil.IsEmpty(message);

			ConnectionContext3 result = new ConnectionContext3();
			result.Put("AffectedRows", success ? "1" : "0");
			result.Put("Success", StringUtil.ToBoolString(success));
			result.Put("ErrorStatusCode", code ?? "");
			result.Put("ErrorMessage", message ?? "");
			results.Put("" + index, result);
		}

	}
}
