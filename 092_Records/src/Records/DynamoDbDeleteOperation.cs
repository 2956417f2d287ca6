/*
 * Prepares DynamoDB delete requests in one of two ways: one item built from key values, or a batch
 * built from the rows of a temporary table. ExecuteDelete calls ProcessBatch first, and that
 * method only acts in Batch mode. Otherwise ExecuteDelete looks up the table's columns, records
 * key name, type and value attributes on S, adds an optional Expected block and passes a
 * DeleteBatchRequest to dx. Column metadata reaches sven_Columns through AddItem, and each lookup
 * clears that list first, so the list only holds results from the latest df call. The batch path
 * turns each row into attribute text, hands the rows to Q in groups of at most 25, and defines
 * result columns for Status, TableName, Operation and each key column.
 */
using System;
using System.Web;
using System.Security.Cryptography;

namespace Records
{
	internal class DynamoDbDeleteOperation : BatchOperationBase, IQueryHandler, IResultSink
	{
		/// <summary>
		/// The table name goes into sven_TableName before ProcessBatch runs, so the batch and
		/// single-item paths use the same value. When ProcessBatch returns true, everything below
		/// is skipped, including the call to U.
		/// </summary>
		public void ExecuteDelete(ExecutionContext services)
		{
			O(services);
			LanguageService sven_LSService = (LanguageService)services.SB("language.service");
			ColumnMetadata connectionInfo = sven_LSService.SS("_connection");
			sven_TableName = M(services.ST("table"));
			
			if (!ProcessBatch())
			{
				ColumnMetadata queryInfo = sven_LSService.SS("_query");
				
				///////////////////////////////////////
				// Get the Table Definition
				///////////////////////////////////////
				
				// Set up the Table Interface to retrieve the columns for the current
				// table being queried.
				
				S.SetAttr("query:table", services.ST("table"));
				S.SetAttr("connectionobject", connectionInfo.GetAttr("connectionobject"));
				
				// Clearing before df keeps columns from an earlier lookup out of the loop below,
				// because AddItem only appends.
				sven_Columns.Clear();
				services.df(new QueryBuilder(), S, this);
			
				///////////////////////////////////////
				// Find the Primary Key OR All Base Indexes
				///////////////////////////////////////
				for (int x = 0; x < sven_Columns.M(); x++)
				{
					// A column with an internal index name is cached under name_type: for example,
					// 'pk' and 'S' give 'pk_S'. A key column without an internal name uses its own
					// column name, with a type derived from SystemDataType.
					ColumnMetadata col = (ColumnMetadata)sven_Columns.X(x);
					string indexname = col.GetAttr(DescribeTableColumns.InternalNameAttr);
					string indexkeytype = col.GetAttr(DescribeTableColumns.InternalTypeAttr);
					bool iskey = EncodingHelper.J(col.GetAttr("IsKey"), false);
					string columnname = col.GetAttr("ColumnName");
					
					if (!EncodingHelper.eV(indexname))
					{
						svp_KeyCache.O(indexname + "_" + indexkeytype, columnname);
					}
					else if (iskey)
					{
						// After lowercasing, 'Integer' becomes 'integer' and maps to N, 'boolean'
						// maps to B, and any other type string maps to S.
						string keyvaluetype = col.GetAttr("SystemDataType").ToLower();
						if (keyvaluetype.Equals("int") || keyvaluetype.Equals("integer") || keyvaluetype.Equals("double") || keyvaluetype.Equals("double"))
						{
							indexkeytype = "N";
						}
						else if (keyvaluetype.Equals("boolean"))
						{
							indexkeytype = "B";
						}
						else
						{
							indexkeytype = "S";
						}
						
						indexname = columnname;
					}
				
					// Only key columns whose value is present in S contribute. Each one sets all
					// three key_*# attributes together, so a two-part key sets them twice.
					if (!EncodingHelper.eV(S.GetAttr(columnname)) && iskey)
					{
						S.SetAttr("key_name#", indexname);
						S.SetAttr("key_valuetype#", indexkeytype);
						S.SetAttr("key_value#", S.GetAttr(columnname));
					}
				}

				string expected = queryInfo.GetAttr("DynamoDBDelete");
				
				// The Expected block is added only when the query carries a DynamoDBDelete value.
				// That value is placed between an opening '"Expected": {' line and a closing brace
				// line.
				if (!EncodingHelper.eV(expected))
				{
					expected = "  \"Expected\": {\r\n" + expected + "\r\n  }";
					S.SetAttr("expected", expected);
				}
				 
				S.SetAttr("tablename", sven_TableName);
				
				// The list is cleared again before dx, which receives this same object.
				sven_Columns.Clear();				
				dx(new DeleteBatchRequest(), S, this);
				

				U();
			}
		}
		
		/// <summary>
		/// In Batch mode as reported by SystemQuery.M, this does all the batch work and returns
		/// true, or throws when the temporary table name is missing. In any other mode it returns
		/// false and does no batch work.
		/// </summary>
		private bool ProcessBatch()
		{
			bool siv_Processed = false;
			LanguageService sven_LSService = (LanguageService)f.SB("language.service");
			ColumnMetadata sven_QueryInfo = sven_LSService.SS("_query");
			
			SystemQuery.QueryMode sven_Batch = SystemQuery.M(sven_QueryInfo);
			
			if (sven_Batch == SystemQuery.QueryMode.Batch)
			{		
				ColumnMetadata sven_ConnectionInfo = sven_LSService.SS("_connection");
				
				ColumnMetadata sven_Metadata = f.Sk();
			
				// Attach the table and connection object to the service request.
				sven_Metadata.SetAttr("query:table", f.ST("table"));
				sven_Metadata.SetAttr("connectionobject", sven_ConnectionInfo.GetAttr("connectionobject"));
				
				sven_Columns.Clear();
				f.df(new QueryBuilder(), sven_Metadata, this);
				
				// Both maps come from the same column list. Every column's lowercased name maps to
				// its name_type attribute. For key columns only, name_type maps back to the column
				// name, and these entries drive both key capture and the key result columns.
				ColumnMap svp_ColumnNameToAttributeNameMap = new ColumnMap();
				ColumnMap svp_AttributeNameToColumnNameMap = new ColumnMap();
				
				for (int x = 0; x < sven_Columns.M(); x++)
				{
					ColumnMetadata col = (ColumnMetadata)sven_Columns.X(x);
					string indexname = col.GetAttr(DescribeTableColumns.InternalNameAttr);
					string indexkeytype = col.GetAttr(DescribeTableColumns.InternalTypeAttr);
					string columnname = col.GetAttr("ColumnName");
					
					svp_ColumnNameToAttributeNameMap.O(columnname.ToLower(), indexname + "_" + indexkeytype);
					
					bool iskey = EncodingHelper.J(col.GetAttr("iskey"), false);
					
					if (iskey)
					{
						svp_AttributeNameToColumnNameMap.O(indexname + "_" + indexkeytype, columnname);
					}
				}
						
				// The flag is set before the temporary-table check, but a missing name still ends
				// the call with the exception below.
				siv_Processed = true;

				string sven_TempTableName = sven_QueryInfo.GetAttr("TempSelectTable");
				
				if (EncodingHelper.eV(sven_TempTableName))
				{
					throw SqlExceptionFactory.M("Delete", "Unable to determine the name of the temporary table used to perform the batch operation.");
				}				

				ValueCollection svp_DynamoDBDeleteRows = new ValueCollection();
				ValueCollection svp_TemporaryTableKeyData = new ValueCollection();
			
				sven_Columns.Clear();
				
				// When the temporary table has no rows, no attribute text is built and Q is never
				// called, but the result columns are still prepared.
				SystemQuery util = new SystemQuery(f);ColumnMetadata[] rows = util.w(sven_TempTableName);
	
				if (rows.Length > 0)
				{
					// Attribute names are taken from the first row only and then used for every
					// row.
					string[] columnNames = rows[0].ListAttrs("*");
					
					///////////////////////////////////////
					// COLLECT THE TEMPORARY KEY DATA WE'LL USE TO UPDATE THE TEMP TABLE WITH THE RESULTS
					///////////////////////////////////////
					for (int x = 0; x < rows.Length; x++)
					{
						ColumnMetadata row = rows[x];
						
						// For each row, key values are captured under their name_type key and
						// stored at index x. That index matches the row's position in
						// svp_DynamoDBDeleteRows.
						ColumnMap keyValues = new ColumnMap();
						
						KeyEnumerator keyNames = svp_AttributeNameToColumnNameMap.l();
						while (keyNames.Sa())
						{
							string keyName = (string)keyNames.So();
							keyValues.O(keyName, row.GetAttr((string)svp_AttributeNameToColumnNameMap.M(keyName)));
						}
						
						svp_TemporaryTableKeyData.A(keyValues, x);
						
						SqlTextBuilder sven_Builder = new SqlTextBuilder();
		
						for (int colIndex = 0; colIndex < columnNames.Length; colIndex++)
						{
							string sven_PropertyName = columnNames[colIndex];
							// The type starts as S and the field name as the column name; the
							// branches below may override either.
							string sven_ElementOfType = "S";
							string sven_FieldName = sven_PropertyName;
							string sven_Value = row.GetAttr(sven_PropertyName);

							if (EncodingHelper.eV(sven_Value))
							{
								continue;
							}

							// Determine the type of value this is: this could be an S, N, SS or NS type.
							// ElementOfType is the type of DynamoDB element this is.
							
							///////////////////////////////////////
							// Determine the attribute name 
							///////////////////////////////////////

							// If the column is known, use the attribute name and type recorded for it,
							// otherwise the attribute has the same name in the local db as it does in
							// the remote DynamoDB table.
							if (svp_ColumnNameToAttributeNameMap.ContainsKey(sven_PropertyName.ToLower()))	
							{
								// The recorded attribute has the form name_type, so the last
								// underscore splits it. For 'user_id_S', LastIndexOf gives 7, the
								// type call receives 8, and the name call receives 0 and 7.
								string attr = (string)svp_ColumnNameToAttributeNameMap.M(sven_PropertyName.ToLower());
								sven_ElementOfType = TextUtil.U(attr, attr.Length - (attr.Length - attr.LastIndexOf("_") - 1));
								sven_FieldName = TextUtil.A(attr, 0, attr.LastIndexOf("_"));
							}

							// INTEGERS and DOUBLES do not require quotes around them in DynamoDB, 
							// which means INTEGERS, DOUBLES, etc.. and numbers don't need to be quoted like strings.
							else if (EncodingHelper.ex(sven_Value))
							{
								sven_ElementOfType = "N";
							}
							// A bracketed value is a set: either a number set or a string set.
							else if (sven_Value.StartsWith("[") && sven_Value.EndsWith("]"))
							{
								if (BatchOperationBase.I(sven_FieldName, sven_Value))
								{
									sven_ElementOfType = "NS";
								}
								else
								{
									sven_ElementOfType = "SS";
								}
							}
							
							///////////////////////////////////////
							// Print the attribute
							///////////////////////////////////////
							
							if (sven_Builder.b() > 0) sven_Builder.NQ(",\r\n");
							
							sven_Builder.NQ("            " + EncodingHelper.fS(sven_FieldName) + ": {\r\n");
							
							// Scalar N and S values pass through EncodingHelper.fS. Set values are
							// written unchanged, since they already carry their own bracketed
							// list.
							if (sven_ElementOfType.Equals("N") || sven_ElementOfType.Equals("S"))
								{
									sven_Builder.NQ("              " + EncodingHelper.fS(sven_ElementOfType) + ": " + EncodingHelper.fS(sven_Value) + "\r\n");
								}
							else
							{
								sven_Builder.NQ("              " + EncodingHelper.fS(sven_ElementOfType) + ": " + sven_Value + "\r\n"); 
							}
							
							sven_Builder.NQ("            }");
						}
						
						// One entry is added per row, even when every attribute of that row was
						// skipped.
						svp_DynamoDBDeleteRows.Add(sven_Builder.ToString());
					}
				}

				util.A("LastResultInfo");
			
				// The array holds three fixed columns plus one per key attribute; with a two-part
				// key it has five entries.
				ColumnDefinition[] resultset = new ColumnDefinition[svp_AttributeNameToColumnNameMap.n() + 3];
				resultset[0] = new ColumnDefinition("Status", "VARCHAR", 2000);
				resultset[1] = new ColumnDefinition("TableName", "VARCHAR", 255);
				resultset[2] = new ColumnDefinition("Operation", "VARCHAR", 30);

				int svp_ResultSetColIndex = 3;
				
				KeyEnumerator resultKeys = svp_AttributeNameToColumnNameMap.l();
				while (resultKeys.Sa())
				{
					string key = (string)resultKeys.So();
					string columnName = (string)svp_AttributeNameToColumnNameMap.M(key);

					resultset[svp_ResultSetColIndex++] = new ColumnDefinition(columnName, "VARCHAR", 255);
				}

				ColumnDefinition[] resultInfo = util.P(resultset);
				string[] selectedcolumns = new string[resultInfo.Length];
				string svp_SuccessColumn = "";
				
				// These stay at -1 when the definitions returned by util.P contain no column of
				// that name.
				int svp_StatusColIndex = -1;
				int svp_TableColIndex = -1;
				int svp_OperationColIndex = -1;
				int svp_SuccessColIndex = -1;
				
				// The loop records where the fixed columns sit, skips the error columns, and maps
				// every other column name back to its name_type key in selectedcolumns.
				for (int x = 0; x < resultInfo.Length; x++)
				{
					if (resultInfo[x].M().Equals("Status"))
					{
						svp_StatusColIndex = x;
					}
					else if (resultInfo[x].M().Equals("TableName"))
					{
						svp_TableColIndex = x;
					}
					else if (resultInfo[x].M().Equals("Operation"))
					{
						svp_OperationColIndex = x;
					}
					else if (resultInfo[x].M().Equals("Success"))
					{
						svp_SuccessColIndex = x;
					}
					else if (resultInfo[x].M().Equals("ErrorDescription") || resultInfo[x].M().Equals("ErrorMessage") || resultInfo[x].M().Equals("ErrorStatusCode"))
					{
						// Error columns leave their selectedcolumns slot null.
						continue;
					}
					else
					{
						KeyEnumerator keys = svp_AttributeNameToColumnNameMap.l();
						while (keys.Sa())
						{
							string key = (string)keys.So();
							string columnName = (string)svp_AttributeNameToColumnNameMap.M(key);
	
							svp_SuccessColumn = key;
	
							if (resultInfo[x].M().Equals(columnName))
							{							
								selectedcolumns[x] = key;
								
								break;
							}
						}
					}
				}

				// Retry settings are copied from the connection only when they are set.
				if (!EncodingHelper.eV(sven_ConnectionInfo.GetAttr("retrycount")))
				{
					S.SetAttr("retrycount", sven_ConnectionInfo.GetAttr("retrycount"));
				}

				if (!EncodingHelper.eV(sven_ConnectionInfo.GetAttr("retrydelay")))
				{
					S.SetAttr("retrydelay", sven_ConnectionInfo.GetAttr("retrydelay"));
				}
				
				S.SetAttr("tablename", sven_TableName);
				
				for (int x = 0; x < svp_DynamoDBDeleteRows.M(); x++)
				{				
					string rowJSON = (string)svp_DynamoDBDeleteRows.J(x);

					S.SetAttr("deleteitem_json#", rowJSON);
					
					// We've reached the 25 item limit - flush the batch.
					if (S.GetAttrCount("deleteitem_json") == 25)
					{
						// Both calls to Q receive the same key data, result definitions and column
						// indexes built above.
						Q(sven_Batch, util, sven_TableName, svp_TemporaryTableKeyData, resultInfo, selectedcolumns, svp_SuccessColumn, svp_StatusColIndex, svp_TableColIndex, svp_OperationColIndex, svp_SuccessColIndex);
					}
				}

				// If there are trailing rows, flush the batch.
				if (S.GetAttrCount("deleteitem_json") > 0)
				{
					Q(sven_Batch, util, sven_TableName, svp_TemporaryTableKeyData, resultInfo, selectedcolumns, svp_SuccessColumn, svp_StatusColIndex, svp_TableColIndex, svp_OperationColIndex, svp_SuccessColIndex);
				}
				
				util.A(sven_TempTableName);
			}
			
			return siv_Processed;
		}

		/// <summary>
		/// Builds the info block from six fixed fragments in order and returns the combined text;
		/// nothing in it depends on the query.
		/// </summary>
		public string GetDescription()
		{
			SqlTextBuilder foundation = new SqlTextBuilder();

			foundation.NQ("<rsb:info                     desc='Executes a stored procedure.'>");
			foundation.NQ("<input name='*'               desc='Inputs may vary for various operations.' />");
			foundation.NQ("<output name='tablename'           desc='Displayed table name.' />");
			foundation.NQ("<output name='internaltablename'   desc='Internal table name.' />");
			foundation.NQ("<output name='basetemplate'        desc='Base template for the table.' />");
			foundation.NQ("</rsb:info>");

			string rs = foundation.ToString();
			
			return rs;
		}

		/// <summary>
		/// Collects column metadata into sven_Columns. The methods above clear that list before
		/// each df or dx call that receives this object.
		/// </summary>
		public void AddItem(ColumnMetadata column)
		{
			sven_Columns.Add(column);
		}

		/// <summary>
		/// Set by ExecuteDelete, then read by ProcessBatch and by the single-item path.
		/// </summary>
		private string sven_TableName = "";
		private ValueCollection sven_Columns = new ValueCollection();
		/// <summary>
		/// Filled only by the single-item path, mapping name_type, for example 'pk_S', to the
		/// column name.
		/// </summary>
		private ColumnMap svp_KeyCache = new ColumnMap();
	}
}
