/*
 * Deletes table items either one at a time or, when the query's schema mode is Batch, for every
 * row of a temporary table. Execute calls TryBatchDelete first and falls back to the single-item
 * path only when it returns false. Both paths get column metadata by running QueryTableOperation
 * with this instance as the result sink, so AddRow fills m_columns; each path clears m_columns
 * before such a run. The batch path turns each temporary-table row into a JSON attribute block,
 * passes the blocks to b in groups of 25 plus a final remainder, and sets up a LastResultInfo
 * table.
 */
using System;
using System.Windows.Forms;

namespace App.Errors
{
	class DeleteOperation : BaseOperation, IOperation, IResultSink
	{

		public void Execute(IOperationContext rocommandstruct)
		{
			//Get the common object model elements
			this.u(rocommandstruct);
			// The "_connection" and "_query" rows from the language service supply the connection
			// object and the delete clause. m_tablename must be set here because TryBatchDelete
			// also reads it.
			ILanguageService languageService = (ILanguageService)rocommandstruct.iM("language.service");
			IDataRow connectioninfo = languageService.ii("_connection");
			m_tablename = s(rocommandstruct.iR("table"));

			// A true result means the batch path already did all the work, so the single-item
			// delete is skipped.
			bool _runonconnectenabled = TryBatchDelete();
			if(!_runonconnectenabled)
			{
				//Get a reference to the _query object
				IDataRow queryobject = languageService.ii("_query");

				//Set the table name
				L.dE("query:table", rocommandstruct.iR("table"));

				//Set the connection object
				L.dE("connectionobject", connectioninfo.xd("connectionobject"));

				//Get the columns of the table
				m_columns.Clear();
				rocommandstruct.gA(new QueryTableOperation(), L, this);

				//Get the name and value type of the partition and sort keys
				for(int i=0; i<m_columns.y(); i+=1)
				{
					IDataRow input = (IDataRow) m_columns.k(i);

					string keyname = input.xd(TableColumnsOperation.InternalNameKey);
					string keyvaluetype = input.xd(TableColumnsOperation.InternalTypeKey);
					bool iskey = JsonHelper.G(input.xd("IsKey"), false);
					string columnname = input.xd("ColumnName");

					// A column with an internal name is recorded under "name_type", e.g. "id" and
					// "N" give "id_N". A key column without one gets its type from SystemDataType:
					// "Integer" lowercases to "integer" and gives "N", "Boolean" gives "B", and
					// anything else gives "S".
					if(!JsonHelper.nP(keyname))
					{
						m_keycolumns.B(keyname + "_" + keyvaluetype, columnname);
					}
					else if(iskey)
					{
						string systemdatatype = input.xd("SystemDataType").ToLower();
						if(systemdatatype.Equals("int") || systemdatatype.Equals("integer") || systemdatatype.Equals("double") || systemdatatype.Equals("double"))
						{
							keyvaluetype = "N";
						}
						else if(systemdatatype.Equals("boolean"))
						{
							keyvaluetype = "B";
						}
						else
						{
							keyvaluetype = "S";
						}
						keyname = columnname;
					}

					//Set the key conditions from the given key values
					if(iskey && !JsonHelper.nP(L.xd(columnname)))
					{
						L.dE("key_name#", keyname);
						L.dE("key_valuetype#", keyvaluetype);
						L.dE("key_value#", L.xd(columnname));
					}
				}

				//Get the delete clause
				string condition = queryobject.xd("DynamoDBDelete");
				// An empty clause adds no "expected" entry. Otherwise clause X becomes an
				// "Expected" member wrapping X between CRLF-separated braces.
				if(!JsonHelper.nP(condition))
				{
					condition = "  \"Expected\": {\r\n" + condition + "\r\n  }";
					L.dE("expected", condition);
				}

				L.dE("tablename", m_tablename);

				//Run the delete
				m_columns.Clear();
				this.u(new DeleteBatchCommand(), L, this);

				//Enumerate
				h();
			}
		}
				
	
		//This method determines whether the operation runs in batch mode.  if it does, it deletes every row of the
		//temporary table and records the results in the LastResultInfo table.  this method is called by Execute() before
		//the normal single item delete.
		private bool TryBatchDelete()
		{

			// Unless the mode read from "_query" is Batch, this returns false and touches nothing.
			bool runonconnecthandled = false;
			ILanguageService languageService = (ILanguageService)Q.iM("language.service");
			IDataRow queryinfo = languageService.ii("_query");
			TableSchema.SchemaMode rocommandstructoperation = TableSchema.r(queryinfo);
			if(rocommandstructoperation == TableSchema.SchemaMode.Batch)
			{
				IDataRow searchobject = languageService.ii("_connection");
				// A separate row from Q.iT() carries the table and connection inputs for the
				// column lookup, rather than L as in Execute.
				IDataRow temp_runtime = Q.iT();
				temp_runtime.dE("query:table", Q.iR("table"));
				temp_runtime.dE("connectionobject", searchobject.xd("connectionobject"));

				m_columns.Clear();
				Q.gA(new QueryTableOperation(), temp_runtime, this);
				
				// columnnames maps each lowercased display name to "internalname_type".
				// previouscurrentvalues maps "internalname_type" back to the display name, for key
				// columns only.
				ColumnDictionary columnnames = new ColumnDictionary();
				ColumnDictionary previouscurrentvalues = new ColumnDictionary();
				for(int i=0; i<m_columns.y(); i+=1)
				{
					IDataRow columninfo = (IDataRow) m_columns.k(i);
					string columnname = columninfo.xd(TableColumnsOperation.InternalNameKey);
					string columntype = columninfo.xd(TableColumnsOperation.InternalTypeKey);
					string columnallaslabel = columninfo.xd("ColumnName");
					columnnames.B(columnallaslabel.ToLower(), columnname + "_" + columntype);
					
					if (JsonHelper.G(columninfo.xd("iskey"), false))
					{
						previouscurrentvalues.B(columnname + "_" + columntype, columnallaslabel);
					}
				}
				
				// Once in Batch mode the method reports the delete as handled, even when the
				// temporary table holds no rows.
				runonconnecthandled = true;

				string temptable = queryinfo.xd("TempSelectTable");
				if(JsonHelper.nP(temptable))
				{
					throw ErrorFactory.j("Delete", "Unable to determine the name of the temporary table used to perform the batch operation.");
				}

				//Get the row(s)
				ObjectList rows = new ObjectList();
				ObjectList keyrows = new ObjectList();
				m_columns.Clear();
				TableSchema tempruntimestruct = new TableSchema(Q);
				IDataRow[] gridcolumnvalues = tempruntimestruct.e(temptable);
				if(gridcolumnvalues.Length > 0)
				{
					// Column names taken from the first row are used for every row.
					string[] allcolumnnames = gridcolumnvalues[0].xi("*");

					for(int i=0; i<gridcolumnvalues.Length; i+=1)
					{
						IDataRow datarow = gridcolumnvalues[i];

						// Each keyrow maps "internalname_type" to that row's value in the display
						// column and is stored at the row's index.
						ColumnDictionary keyrow = new ColumnDictionary();
						ResultIterator keyiterator = previouscurrentvalues.j();
						while(keyiterator.iJ())
						{
							string controlcolumn = (string) keyiterator.iS();
							keyrow.B(controlcolumn, datarow.xd((string) previouscurrentvalues.X(controlcolumn)));
						}
						keyrows.I(keyrow, i);
						
						
						//create json object per row
						TextBuffer json = new TextBuffer();

						for(int j=0; j<allcolumnnames.Length; j+=1)
						{
							string columnname = allcolumnnames[j];

							string valuetype = "S";
							string jsoncolumnname = columnname;
							string columnvalue = datarow.xd(columnname);
							// Empty values are left out of the item entirely.
							if(JsonHelper.nP(columnvalue))
							{
								continue;
							}
							else
							{
								// The split point is the last underscore, so an internal name that
								// contains underscores stays whole. For "user_id_S" (length 9,
								// last underscore at 7), the type position passed is 9-(9-7-1)=8
								// and the name length is 7.
								if(columnnames.ContainsKey(columnname.ToLower()))
								{
									string columnnametovalueandtype = (string)(columnnames.X(columnname.ToLower()));
									valuetype = StringUtil.e(columnnametovalueandtype, columnnametovalueandtype.Length -(columnnametovalueandtype.Length - columnnametovalueandtype.LastIndexOf("_") - 1));
									jsoncolumnname = StringUtil.o(columnnametovalueandtype, 0, columnnametovalueandtype.LastIndexOf("_"));
								}
								else
								{
									// A column without schema info is typed from its value: "N"
									// when nK accepts it, "NS" or "SS" for a bracketed list
									// depending on BaseOperation.u, and "S" otherwise.
									if(JsonHelper.nK(columnvalue))
									{
										valuetype = "N";
									}
									else
									{
										if(columnvalue.StartsWith("[") && columnvalue.EndsWith("]"))
										{
											if(BaseOperation.u(jsoncolumnname, columnvalue))
											{
												valuetype = "NS";
											}
											else
											{
												valuetype = "SS";
											}
										}
										else
										{
											valuetype = "S";
										}
									}
								}
								
								if (json.B() > 0)
								{
									json.xP(",\r\n");
								}
								json.xP("            " + JsonHelper.nA(jsoncolumnname) + ": {\r\n");
								// N and S values pass through JsonHelper.nA like the name. Other
								// types are written raw, so a bracketed list stays a JSON array.
								if(valuetype.Equals("N") || valuetype.Equals("S"))
								{
									json.xP("              " + JsonHelper.nA(valuetype) + ": " + JsonHelper.nA(columnvalue) + "\r\n");
								}
								else
								{
									json.xP("              " + JsonHelper.nA(valuetype) + ": " + columnvalue + "\r\n");
								}
								json.xP("            }");
							}
						}

						rows.Add(json.ToString());
					}
				}

				tempruntimestruct.G("LastResultInfo");
				
				// The table gets three fixed columns plus one VARCHAR(255) column per key, named
				// by display name; two keys give an array of length 5.
				ColumnDef[] LastResultInfoColumns = new ColumnDef[previouscurrentvalues.C() + 3];
				LastResultInfoColumns[0] = new ColumnDef("Status", "VARCHAR", 2000);
				LastResultInfoColumns[1] = new ColumnDef("TableName", "VARCHAR", 255);
				LastResultInfoColumns[2] = new ColumnDef("Operation", "VARCHAR", 30);
				int indx = 3;
				ResultIterator pkiterator = previouscurrentvalues.j();
				while(pkiterator.iJ())
				{
					string pkallcolumnname = (string)pkiterator.iS();
					string pkName = (string)previouscurrentvalues.X(pkallcolumnname);
					LastResultInfoColumns[indx++] = new ColumnDef(pkName, "VARCHAR", 255);
				}
				
				ColumnDef[] types = tempruntimestruct.t(LastResultInfoColumns);

				string[] LastResultInfoResultsList = new string[types.Length];

				string successColumnName = "";
				int indxStatus = -1;
				int indxTableName = -1;
				int indxOperationName = -1;
				int indxSuccessName = -1;
				// Columns are located by name, so positions in types need not follow
				// LastResultInfoColumns, and any index that is never found stays -1. Error columns
				// are skipped. Every other column is matched to a key display name and records
				// that key's "internalname_type". successColumnName ends as the matched key, or as
				// the last key iterated when none matches.
				for(int i=0; i<types.Length; i+=1)
				{
					if(types[i].h().Equals("Status"))
					{
						indxStatus = i;
					}
					else if(types[i].h().Equals("TableName"))
					{
						indxTableName = i;
					}
					else if(types[i].h().Equals("Operation")) 
					{
						indxOperationName = i;
					}
					else if(types[i].h().Equals("Success"))
					{
						indxSuccessName = i;
					}
					else if(types[i].h().Equals("ErrorDescription") || types[i].h().Equals("ErrorMessage") || types[i].h().Equals("ErrorStatusCode"))
					{
						//skip
					}
					else
					{
						ResultIterator columniterator = previouscurrentvalues.j();
						while(columniterator.iJ())
						{
							string pkallcolumnname = (string)columniterator.iS();
							string pkName = (string)previouscurrentvalues.X(pkallcolumnname);

							successColumnName = pkallcolumnname;
							if (types[i].h().Equals(pkName))
							{
								LastResultInfoResultsList[i] = pkallcolumnname;
								break;
							}
						}
					}
				}

				// Retry settings are copied only when the connection defines them.
				if(!JsonHelper.nP(searchobject.xd("retrycount")))
				{
					L.dE("retrycount", searchobject.xd("retrycount"));
				}
				if(!JsonHelper.nP(searchobject.xd("retrydelay")))
				{
					L.dE("retrydelay", searchobject.xd("retrydelay"));
				}
				L.dE("tablename", m_tablename);

				// b is called each time the deleteitem_json count equals 25, and once more after
				// the loop if the count is above zero.
				for(int i=0; i<rows.y(); i+=1)
				{
					string json = (string)rows.t(i);
					L.dE("deleteitem_json#", json);
					if(L.xf("deleteitem_json") == 25)
					{
						b(rocommandstructoperation, tempruntimestruct, m_tablename, keyrows, types, LastResultInfoResultsList, successColumnName, indxStatus, indxTableName, indxOperationName, indxSuccessName);
					}
				}
				if(L.xf("deleteitem_json") > 0)
				{
					b(rocommandstructoperation, tempruntimestruct, m_tablename, keyrows, types, LastResultInfoResultsList, successColumnName, indxStatus, indxTableName, indxOperationName, indxSuccessName);
				}
				
				//Clear the temporary table
				tempruntimestruct.G(temptable);
			}

			return runonconnecthandled;
		}

		public string GetInfoXml()
		{
			TextBuffer inputtable = new TextBuffer();
			inputtable.xP("<rsb:info                     desc='Executes a stored procedure.'>");
			inputtable.xP("<input name='*'               desc='Inputs may vary for various operations.' />");
			inputtable.xP("<output name='tablename'           desc='Displayed table name.' />");
			inputtable.xP("<output name='internaltablename'   desc='Internal table name.' />");
			inputtable.xP("<output name='basetemplate'        desc='Base template for the table.' />");
			inputtable.xP("</rsb:info>");
			string s = inputtable.ToString();
			return s;
		}

		//Result sink function
		public void AddRow(IDataRow a)
		{
			// Every row reported by an operation that is run with this sink lands in m_columns,
			// which is why callers clear the list before each run.
			m_columns.Add(a);
		}

		
		private string m_tablename = "";
		private ObjectList m_columns = new ObjectList();
		/// <summary>
		/// Filled in Execute with "internalname_type" keys mapped to column names.
		/// </summary>
		private ColumnDictionary m_keycolumns = new ColumnDictionary();
	}
}
