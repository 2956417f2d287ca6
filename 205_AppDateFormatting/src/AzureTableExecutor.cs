/*
 * Runs one Azure table operation named by the "operation" property. It reads the query and
 * connection attribute sets, prepares the shared output attributes through InitializeContext,
 * picks an operation object with the attributes that operation needs and passes both to
 * op.ExecuteOperation. Queries build an OData query string from the selected columns, the
 * remaining row limit and the AZFilter text from the query builder. Inserts and updates unpack the
 * AZAdd or AZUpdate list into numbered property attributes. Paging resumes from a "rows@next"
 * value that carries the next keys and the count of rows already returned.
 */
using System;

namespace App.DateFormatting {
	/// <summary>
	/// Execute assigns all three fields, and SetQueryAttributes reads them, so it only works when
	/// called from Execute.
	/// </summary>
	internal class AzureTableExecutor : AzureConnectorBase, IOperation {
		private OperationContext operationContext;
		private RowData query;
		private RowData connection;

		public string GetDescription() {
			string result = "";
			return result;
		}

		public void Execute(OperationContext op) {
			this.operationContext = op;
			ConnectionProvider language_client = (ConnectionProvider)op.GetService("language.service");
			this.query = language_client.Get("_query");
			this.connection = language_client.Get("_connection");

			// Creates outputAttributes, and throws first if the account or access key is missing.
			this.InitializeContext(op);

			IOperation executor;
			string operation = op.GetProperty("operation");
			// table takes precedence over tableName, and the chosen value is written to the
			// attributes below.
			string table = StringHelper.IsNullOrEmpty(op.GetProperty("table")) ? op.GetProperty("tableName") : op.GetProperty("table");
			string partition_key = op.GetProperty("partitionkey");
			string row_key = op.GetProperty("rowkey");
			int returned_rows = 0;
			int rows_left = 0;
			string[] values;

			if(StringHelper.IsNullOrEmpty(operation)) {
				throw AzureOpsErrors.CreateError("Execute Operation", "An operation was not specified", new object[0]);
			}

			if(StringHelper.IsNullOrEmpty(table)) {
				throw new OperationException("Azure Error", "No table specified.");
			} else {
				outputAttributes.SetAttr("tablename", table);
				outputAttributes.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
				outputAttributes.SetAttr("query:table", table);
			}

			if(operation.Equals("azurev2TableQuery")) {
				executor = new QueryEntitiesOperation();
				XmlBuilder querystring_builder = new XmlBuilder();

				if(!StringHelper.IsNullOrEmpty(host.GetProperty("rows@next"))) {
					// Split on "|" into next partition key, next row key and rows returned so far;
					// "p1|r9|250" sets pushedRows to 250.
					values = StringHelper.Split(host.GetProperty("rows@next"), true, "|");
					outputAttributes.SetAttr("nextPartitionKey", values[0]);
					outputAttributes.SetAttr("nextRowKey", values[1]);

					returned_rows = StringHelper.ParseInt(values[2], 0);

					outputAttributes.SetAttr("pushedRows", "" + returned_rows);
				}

				// Calculate the rows needed to satisfy the Limit request.
				rows_left = StringHelper.ParseInt(this.query.GetAttr("limit"), 0) - returned_rows;

				string azure_filter = this.query.GetAttr("AZFilter");

				string select_attr = this.query.GetAttr("selectcolumns");

				// "*" is expanded into a comma-separated list of every column name from
				// host.GetColumns.
				if(select_attr.Equals("*")) {
					XmlBuilder columns = new XmlBuilder();
					RowData[] schema_columns = host.GetColumns(new AttributeListFilter(), outputAttributes);

					foreach(RowData column in schema_columns) {
						if(columns.Length() > 0) {
							columns.Write(",");
						}

						columns.Write(column.GetAttr("columnname"));
					}

					select_attr = columns.ToString();
				}

				// $select is always written first, so the checks below always find text and add
				// "&" before $top and $filter.
				querystring_builder.Write("$select=" + StringHelper.UrlEncode(select_attr));

				// Limit the amount of entities retrieved
				if(rows_left > 0) {
					if(querystring_builder.Length() > 0) {
						querystring_builder.Write("&");
					}
					// Requests at most 1000 entities at a time: a limit of 2500 with none returned
					// gives $top=1000. A missing or zero limit leaves rows_left at zero or below,
					// and no $top is sent.
					querystring_builder.Write("$top=" + (rows_left > 1000 ? 1000 : rows_left));
				}

				if(!StringHelper.IsNullOrEmpty(azure_filter)) {
					if(querystring_builder.Length() > 0) {
						querystring_builder.Write("&");
					}

					querystring_builder.Write("$filter=" + StringHelper.UrlEncode(azure_filter));
				}

				outputAttributes.SetAttr("querystring", querystring_builder.ToString());
				outputAttributes.SetAttr("ismetadataquery", "false");
			} else if(operation.Equals("azurev2TableInsert")) {
				executor = new InsertEntityOperation();

				if(StringHelper.IsNullOrEmpty(partition_key) || StringHelper.IsNullOrEmpty(row_key)) {
					throw AzureOpsErrors.CreateError("Execute Operation", "Both a PartitionKey and RowKey must be set to insert a new record into the table.", new object[0]);
				}
			
				// Reads the encoded column list that the query builder produced for this key.
				this.SetQueryAttributes("AZAdd");
			
				outputAttributes.SetAttr("partitionkey", partition_key);
				outputAttributes.SetAttr("rowkey", row_key);
			} else if(operation.Equals("azurev2TableUpdate")) {
				executor = new UpdateEntityOperation();

				if(StringHelper.IsNullOrEmpty(partition_key) || StringHelper.IsNullOrEmpty(row_key)) {
					throw AzureOpsErrors.CreateError("Execute Operation", "Both a PartitionKey and RowKey must be set to update a new record into the table.", new object[0]);
				}

				this.SetQueryAttributes("AZUpdate");

				outputAttributes.SetAttr("partitionkey", partition_key);
				outputAttributes.SetAttr("rowkey", row_key);
			} else if(operation.Equals("azurev2TableDelete")) {
				executor = new DeleteEntityOperation();

				if(StringHelper.IsNullOrEmpty(partition_key) || StringHelper.IsNullOrEmpty(row_key)) {
					throw AzureOpsErrors.CreateError("Excecute Operation", "Both a PartitionKey and RowKey must be set to delete a new record into the table.", new object[0]);
				}

				outputAttributes.SetAttr("partitionkey", partition_key);
				outputAttributes.SetAttr("rowkey", row_key);
			} else if(operation.Equals("azurev2CreateTable")) {
				// Create and drop read "tablename", which replaces the tablename value written
				// above.
				outputAttributes.SetAttr("tablename", op.GetProperty("tablename"));
				executor = new CreateTableOperation();
			} else if(operation.Equals("azurev2DropTable")) {
				outputAttributes.SetAttr("tablename", op.GetProperty("tablename"));
				executor = new DropTableOperation();
			} else {
				throw AzureOpsErrors.CreateError("Execute Operation", "Unsupported operation: {0}.", new object[] { operation });
			}

			// Stops when a limit was set and has already been met. With limit 100 and 100 rows
			// returned, rows_left is 0 and the sum is 100, so nothing is executed. With no limit
			// and no paging, both are 0 and the operation runs.
			if(rows_left + returned_rows > 0 && rows_left <= 0) {
				// Terminate on this request.
				return;
			}
			
			op.ExecuteOperation(executor, outputAttributes);
		}

		/// <summary>
		/// Explicit numbered properties win. When "propertyname#" values exist, only their name,
		/// type and value counts are checked to match. Otherwise the encoded list is parsed into
		/// properties.
		/// </summary>
		private void SetQueryAttributes(string key) {
			if(operationContext.PropertyCount("propertyname#") > 0) {
				int numpropertyname = operationContext.PropertyCount("propertyname#");
				int numpropertydatatype = operationContext.PropertyCount("propertydatatype#");
				int numpropertyvalue = operationContext.PropertyCount("propertyvalue#");

				if(numpropertyname != numpropertydatatype || numpropertyname != numpropertyvalue) {
					throw AzureOpsErrors.CreateError("Execute Operation", "Property name, type, and value counts do not match.", new object[0]);
				}
			} else {
				RowData[] columns = operationContext.GetColumns(new AttributeListFilter(), outputAttributes);

				string[] keys = StringHelper.Split(query.GetAttr(key), true, "%ROW%");
				foreach(string k in keys) {
					string[] validKeyCheck = StringHelper.Split(k, false, "%SEP%");

					// Each row must split into exactly name, value and type.
					if(validKeyCheck.Length != 3) {
						throw AzureOpsErrors.CreateError("Execute Operation", "Failed parsing inputs.", new object[0]);
					}

					string name = validKeyCheck[0];
					string val = validKeyCheck[1];
					string datatype = validKeyCheck[2];
					
					// Edm.String is also the default for literal values, so it is replaced by the
					// datasourcedatatype of the column whose name matches case-insensitively, when
					// one exists.
					if(datatype.Equals("Edm.String")) {
						foreach(RowData column in columns) {
							if(!column.GetAttr("columnName").ToLower().Equals(name.ToLower())) {
								continue;
							}
							datatype = column.GetAttr("datasourcedatatype");
							break;
						}
					}

					// Empty values and system or key fields are skipped; the partition and row
					// keys are set separately by Execute.
					if(!StringHelper.IsNullOrEmpty(val
						) && !(StringUtil.AreEqual(name, "etag")
							|| StringUtil.AreEqual(name, "link")
							|| StringUtil.AreEqual(name, "timestamp")
							|| StringUtil.AreEqual(name, "updated")
							|| StringUtil.AreEqual(name, "rowkey")
							|| StringUtil.AreEqual(name, "partitionkey")
					)) {
						// Each kept property also gets a propertydelete# of "false".
						outputAttributes.SetAttr("propertyname#", name);
						outputAttributes.SetAttr("propertydatatype#", datatype);
						outputAttributes.SetAttr("propertyvalue#", val);
						outputAttributes.SetAttr("propertydelete#", "false");
					}
				}
			}
		}
	}}
