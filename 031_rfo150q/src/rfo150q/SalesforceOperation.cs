/*
 * Maps action names to request objects and sends the rows of a query's temporary table to
 * Salesforce in one of two ways. ExecuteWithSoapApi hands the rows to SendTempTableRows, which
 * writes them into Inputs row by row and runs one request per group of up to 200 rows.
 * ExecuteWithBulkApi instead builds XML or CSV payloads, creates a job, submits one batch per
 * payload and records the batch ids in an "Info#TEMP" table. Initialize must run first, because
 * Script and Inputs start as null. The methods read this.Results after each request, so they only
 * see rows if the results sink passed in adds its rows to Results.
 */
using System;
using System.Xml.Schema;
using System.Web;
using System.Management;
using System.Globalization;

namespace rfo150q
{
	/// <summary>
	/// Base class holding the common operations used by the Salesforce actions
	/// </summary>
	internal class SalesforceOperation 
	{
		/// <summary>
		/// Stores the script and a fresh set of inputs for the operation
		/// </summary>
		/// <param name="a">The script the operation runs in</param>
		protected internal void Initialize(FDX a)
		{
			// Every other member dereferences Script and Inputs, so this must run before any of
			// them.
			this.Script=a;
			this.Inputs=a.Wd();
			For.A(a,this.Inputs);
		}

		// Used to determine which class should be instantiated to perform a given operation
		public static Hs CreateRequest(string action)
		{
			// Names are matched exactly, including case; every branch either assigns a request or
			// throws, so the result is never null.
			Hs request = null;
			if(action.Equals("salesforceQuery"))
			{
				request = new FqH();
			}
			else
			if(action.Equals("salesforceQueryMore"))
			{
				request = new FqP();
			}
			else
			if(action.Equals("salesforceUpdateRow"))
			{
				request = new FzF();
			}
			else
			if(action.Equals("salesforceDeleteRow"))
			{
				request = new FqE();
			}
			else
			if(action.Equals("salesforceAddRow"))
			{
				request = new FqG();
			}
			else
			if(action.Equals("salesforceUpsertRow"))
			{
				request = new FzX();
			}
			else
			if(action.Equals("salesforceGetCustomReport"))
			{
				request = new Fqm();
			}
			else
			if(action.Equals("salesforceGetUserInfo"))
			{
				request = new Fqv();
			}
			else
			if(action.Equals("salesforceAuth"))
			{
				request = new FqF();
			}
			else
			if(action.Equals("salesforceAbortJob"))
			{
				request = new FBz();
			}
			else
			if(action.Equals("salesforceCloseJob"))
			{
				request = new FqX();
			}
			else
			if(action.Equals("salesforceCreateBatch"))
			{
				request = new FqY();
			}
			else
			if(action.Equals("salesforceCreateJob"))
			{
				request = new FqA();
			}
			else
			if(action.Equals("salesforceGetBatch"))
			{
				request = new FqC();
			}
			else
			if(action.Equals("salesforceGetBatchResults"))
			{
				request = new FqK();
			}
			else
			if(action.Equals("salesforceGetJob"))
			{
				request = new Fqn();
			}
			else
			if(action.Equals("salesforceGetUserAuthorizationURL"))
			{
				request = new FqI();
			}
			else
			if(action.Equals("salesforceRefreshSession"))
			{
				request = new Fqo();
			}
			else
			if(action.Equals("salesforceadoDownloadAttachment"))
			{
				request = new Foq();
			}
			else
			if(action.Equals("salesforceDescribeObject"))
			{
				request = new FqD();
			}
			else
			{
				throw new FDE("operation", "The operation [" + action + "] has not been mapped.");
			}

			return request;
		}

		public bool ExecuteWithSoapApi(string action, oC dfResults)
		{
			// Returns true only when the query action is not rfcF28 and a TempSelectTable name is
			// set; otherwise nothing is sent and the caller must use another path.
			bool bUsedSoapAPI = false;
			FAo mySvc = (FAo)this.Script.Wj("language.service");
    	    FKE scriptQueryOptions = mySvc.WX("_query");
			qH.NT eScriptQueryAction = qH.N(scriptQueryOptions);

			string tempTableName = scriptQueryOptions.ve("TempSelectTable");
			if (eScriptQueryAction != qH.NT.rfcF28 && !(FvE.Bj(tempTableName)))
			{
				bUsedSoapAPI = true;
				
				if (eScriptQueryAction == qH.NT.W)
				{
					string insertSelect = scriptQueryOptions.ve("InsertSelect");
					// ToLower makes the marker check case-insensitive, so "[ExternalIdColumn]" in
					// the insert-select text also turns the insert into an upsert.
					if (insertSelect.ToLower().Contains("[externalidcolumn]"))
					{
						action = "salesforceUpsertRow";
						// Changing the action value as well makes SendTempTableRows label the rows
						// "upsert" and route the externalidcolumn value into its own input.
						eScriptQueryAction = qH.NT.C;
					}
				}
				this.SendTempTableRows(tempTableName, eScriptQueryAction, action, dfResults);
			}
			
			return bUsedSoapAPI;
		}

		public void SendTempTableRows(string sourceTable, qH.NT eScriptQueryAction, string action, oC dfResults)
		{
			// Stays empty for any other action value; it then appears only in the AllOrNone error
			// text and never triggers the id checks.
			string newAction = "";
			if (eScriptQueryAction == qH.NT.W) {
				newAction = "insert";
			} else if (eScriptQueryAction == qH.NT.I) {
				newAction = "update";
			} else if (eScriptQueryAction == qH.NT.C) {
				newAction = "upsert";
			} else if (eScriptQueryAction == qH.NT.V) {
				newAction = "delete";
			}
			
			FAo mySvc = (FAo)this.Script.Wj("language.service");
    	    FKE scriptQueryOptions = mySvc.WX("_query");
    	    FKE connectionProps = mySvc.WX("_connection");

			// Fetched before the clear on the next line, because GetTableDescription reads its
			// column rows out of Results.
			FJw tableDescr = this.GetTableDescription(scriptQueryOptions.ve("table"), dfResults);
			this.Results.Clear();
			         
			qH tempTable = new qH(this.Script);
			        
			FKE[] sourceRows = tempTable.D((sourceTable));

		    bool allOrNone = false;
		    // AllOrNone defaults to false when the connection property is empty.
		    if(!FvE.Bj(connectionProps.ve("allornone"))) {
		    	allOrNone = FvE.Ry(connectionProps.ve("allornone"), false);
		    }
		    
		    // Update, insert, upsert and delete requests hold at most 200 rows
			int batchsize = 200;

		    // An override is used only within 1..200; for example "500" or "0" leave the size at
		    // 200.
		    if(!FvE.Bj(connectionProps.ve("batchsize")))
		    {
				int configBatchSize = FvE.Bn(connectionProps.ve("batchsize"));
				if(configBatchSize > 0 && configBatchSize <= 200)
				{
		    		batchsize = configBatchSize;
				}
			}
		    
			int iBatches = 0;
			// Sent as lowercase "true" or "false" text.
			this.Inputs.PS("throwsoaperrors", (System.Convert.ToString((allOrNone))).ToLower());
			this.Results.Clear();
			// The limit applies to the total row count, not to the batch size: 250 rows with
			// AllOrNone throws even when batchsize is 100.
			if (allOrNone && sourceRows.Length > 200)
			{
				throw new FvX("The AllOrNone connection property cannot be used when " + newAction + "ing more than 200 records at a time. Please set AllOrNone to false.");
			}

		    //For each row in the temporary table
       		if (sourceRows.Length > 0) {
				for (int sourceRowIndex = 0; sourceRowIndex < sourceRows.Length; sourceRowIndex++)
				{
					FKE sfValues = sourceRows[sourceRowIndex];
					// The column list comes from the same option for every row, so every row has
					// the same columns.
					string[] columnsFromTempTable = FvE.F((scriptQueryOptions.ve("BulkOperationColumns")), false, ",");
					string[] cols = new string[columnsFromTempTable.Length];
					
					for (int index = 0; index < cols.Length; index++) 
					{
						string colname = columnsFromTempTable[index];
						// Only names wrapped in both brackets, such as "[Name]", go through FwG.s
						// with positions 1 and Length - 1; other names are used as written.
						if (colname.StartsWith("[") && colname.EndsWith("]"))
						{
							cols[index] = FwG.s(colname, 1, (colname.Length - 1));
						}
						else
						{
							cols[index] = colname;
						}
					}
					
					//Check to see if this is the first row we are adding to the structure.
					FJE<string> nulls = new FJE<string>();
					// iBatches is 0 at the first row and after each send, so these two calls run
					// once per batch, before any row values are written.
					if (iBatches == 0) {
						this.Inputs.vd("new:*");
						this.Inputs.vd("id#*");
					}
					
					//Go through each col and add it to the input structure.  If there is no value
					//for the column, insert a null marker in for it.
					for (int colIndex = 0; colIndex < cols.Length; colIndex++) {
						
						// Lowercased so that the lookup matches the lowercase keys built by
						// GetTableDescription.
						string column = cols[colIndex].ToLower();
						string rowvalue = (sfValues.ve(column));
						if (!FvE.Bj(rowvalue))
						{
						    FoH def = ((FoH)tableDescr.B(column));
						    if(def != null && def.Y.Equals("datetime"))
						    {
						    	// Datetime values are reformatted with an empty format string;
						    	// date values use "yyyy-MM-dd".
						    	FvG fdselectTime = FvG.o(rowvalue, false, true);
								rowvalue = fdselectTime.es("");
						    } else if(def != null && def.Y.Equals("date"))
						    {
						    	FvG fdselectTime = FvG.o(rowvalue, false, true);
								rowvalue = fdselectTime.es("yyyy-MM-dd");
						    } else if(def != null && def.Y.Equals("double")) {
								// Numbers are parsed in the script's culture, or the current
								// culture if none is set, and re-emitted in the invariant culture;
								// with "de-DE", "1,5" becomes "1.5". Text that is not a number
								// makes double.Parse throw.
								string appUiCulture = this.Script.WO("culture");
								if(!FvE.Bj(appUiCulture))
								{
							    	double dbl = double.Parse((rowvalue), System.Globalization.CultureInfo.GetCultureInfo(appUiCulture));
							    	rowvalue = (dbl.ToString(System.Globalization.CultureInfo.InvariantCulture));
								}
								else
								{
							    	double dbl = double.Parse((rowvalue), System.Globalization.CultureInfo.CurrentCulture);
							    	rowvalue = (dbl.ToString(System.Globalization.CultureInfo.InvariantCulture));									
								}
						    }
						}
							
						// A null value writes nothing here; the column then gets a null marker in
						// the loop below. An empty string is written as a value and also flagged
						// null.
						if (rowvalue != null)
						{
						    // For update and delete, the id goes into its own per-row entry, which
						    // the batch-end check counts against the number of rows.
						    if ((eScriptQueryAction == qH.NT.I || eScriptQueryAction == qH.NT.V) && column.Equals("id"))
						    {
						    	this.Inputs.tZ("id", rowvalue, iBatches);
						    	nulls.Add("id");
						    }
							else if(eScriptQueryAction == qH.NT.C && column.Equals("externalidcolumn"))
							{
								// Set without a row index, unlike the other per-row values.
								this.Inputs.PS("externalidcolumn", rowvalue);
							}
						    else
						    {
						    	this.Inputs.tZ("new:" + column, rowvalue, iBatches);
						    	nulls.Add(column);
						    	if(rowvalue.Equals(""))
						    	{
									this.Inputs.tZ("null:" + column, "true", iBatches);
						    	}
						    }
						}

					}
					
					// Each column not recorded in nulls for this row gets a "null:" marker at the
					// row's index.
					foreach ( string columnName in cols )
					{
						if ( !nulls.Contains(columnName) )
						{
							this.Inputs.tZ("null:" + columnName, "true", iBatches);
						}
					}
					
					//If this is the end of a batch, end it.
					iBatches++;
					// A full batch is sent at once, so with batchsize 200 every 200th row triggers
					// a request.
					if (iBatches == batchsize) {
						//Pass the id of the primary object in if this is an
						//update / delete. 
						this.Inputs.PS("connectionobject", For.E(this.Script));
						
						// The result for "id" must equal the rows in this batch; for example, 200
						// rows with only 199 ids throws.
						if((newAction.Equals("update") || newAction.Equals("delete")) && this.Inputs.vt("id") != iBatches)
						{
							throw new FDE("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
						}		
						
						((FDU)this.Script).tu(CreateRequest((action)), this.Inputs, dfResults);

						// Resetting starts a new batch, so the per-batch step above runs again on
						// the next row.
						iBatches = 0;
					}
			   }
			   
			   // Sends the final partial batch; 450 rows at batchsize 200 are sent as 200, 200,
			   // and then 50 here.
			   if(iBatches > 0) {
			   
						//Pass the id of the primary object in if this is an
						//update / delete. 
						this.Inputs.PS("connectionobject", For.E(this.Script));
						
						if((newAction.Equals("update") || newAction.Equals("delete")) && this.Inputs.vt("id") != iBatches)
						{
							throw new FDE("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
						}		
						
						((FDU)this.Script).tu(CreateRequest((action)), this.Inputs, dfResults);

						iBatches = 0;
			   
			   }
			}

			// Runs after all batches are sent, and also when the table had no rows.
			tempTable.h(sourceTable);
		}	
		
		/// <summary>
		/// Writes one LastResultInfo row per result row, filling only the columns that the table
		/// mapping returned by tempTable.o contains.
		/// </summary>
		public void WriteLastResultInfo(FJA results) {
			FAo mySvc = (FAo)this.Script.Wj("language.service");
    	    FKE connectionProps = mySvc.WX("_connection");
			
			qH tempTable = new qH(this.Script);

			oB[] dataMapping = 
			{
				new oB("Id", "VARCHAR", 30)
			};
			
			// Delete the previous LastResultInfo table used to hold the results information.
			tempTable.h("LastResultInfo");
			
			// Rewrite the LastResultInfo table
			dataMapping = tempTable.o(dataMapping);
			
			// A position left at -1 means the mapping lacks that column, and its value is then
			// skipped for every row.
			int successPos = -1;
			int errorStatusCodePos = -1;
			int errorMessagePos = -1;
			int errorDescriptionPos = -1;
			int idPos = -1;
			
			// Find the positions of the columns we'll be populating to help store values when we process the 
			// result set
			for (int i = 0; i < dataMapping.Length; i++) 
			{
				if (dataMapping[i].V().Equals("Success"))
				{
					successPos = i;
				}
				else if (dataMapping[i].V().Equals("ErrorStatusCode"))
				{
					errorStatusCodePos = i;
				}
				else if (dataMapping[i].V().Equals("ErrorMessage"))
				{
					errorMessagePos = i;
				}
				else if (dataMapping[i].V().Equals("ErrorDescription"))
				{
					errorDescriptionPos = i;
				}
				else if (dataMapping[i].V().Equals("Id"))
				{
					idPos = i;
				}
			}
			
			// Now go through each row in the results set and grab the result (if any) we want...
			for (int i = 0; i < results.J(); i++) 
			{
	           	string[] curResult = new string[dataMapping.Length];
	           	FDn row = ((FDn)results.k(i));
	           	
	           	string errorStatusCode = row.R("errors_statuscode");
	           	string sfId = row.R("id");
	           	// Success counts as false when the flag is missing or cannot be read.
	           	bool success = FvE.Ry(row.R("success"), false);
	           	
	           	// Store the appropriate value in each column if possible
	           	if (successPos > -1) 
	           	{
    	           	curResult[successPos] = success == true ? "True" : "False";
	           	}
	           	
	           	if (errorStatusCodePos > -1) 
	           	{
	           		// The substituted "NULL" is also what the ErrorDescription column receives for
	           		// failed rows, but only when the ErrorStatusCode column exists.
	           		if (FvE.Bj(errorStatusCode))
	           		{
	           			errorStatusCode = "NULL";
	           		}
    	           	curResult[errorStatusCodePos] = errorStatusCode;
	           	}

	           	if (errorMessagePos > -1) 
	           	{
    	           	curResult[errorMessagePos] = row.R("errors_message");
	           	}
	           	
	           	if (errorDescriptionPos > -1) 
	           	{
					if(success)
					{
						// A successful row with no created flag defaults to true and is reported
						// as "CREATED".
						bool created = FvE.Ry(row.R("created"), true);
						if(created)
						{
							curResult[errorDescriptionPos] = "CREATED";
						}
						else
						{
							curResult[errorDescriptionPos] = "UPDATED";
						}
					}
					else 
					{
						curResult[errorDescriptionPos] = errorStatusCode;
					}
	           	}
	           	
	           	if (idPos > -1) 
	           	{
    	           	curResult[idPos] = sfId;
	           	}
	           	
				// And actually insert this row into the LastResultInfo table
				tempTable.U("LastResultInfo", dataMapping, curResult);
	        }
		}

		//Sends the rows of the temporary table to the Bulk API as a job with one or more batches
		protected internal bool ExecuteWithBulkApi(string action, oC dfResults) 
		{
			// Takes the same path condition as the SOAP method; when it holds, this returns true
			// even if the temporary table is empty.
			bool gotResults = false;
			FAo mySvc = (FAo)this.Script.Wj("language.service");
    	    FKE scriptQueryOptions = mySvc.WX("_query");
			string newAction = "";
			string id = "";

			string tempTableName = scriptQueryOptions.ve("TempSelectTable");
			qH.NT eScriptQueryAction = qH.N(scriptQueryOptions); 
			if ((qH.NT.rfcF28 != eScriptQueryAction && !(FvE.Bj(tempTableName))))
			{
				// An insert whose select text names "[externalidcolumn]" is sent as an upsert, as
				// on the SOAP path.
				if(qH.NT.W == eScriptQueryAction)
				{
					newAction = "insert";
					string insertSelect = scriptQueryOptions.ve("InsertSelect");
					if (insertSelect.ToLower().Contains("[externalidcolumn]"))
					{
						action = "salesforceUpsertRow";
						newAction = "upsert";
					}					
				}
				else if(qH.NT.I == eScriptQueryAction)
				{
					newAction = "update";
				}
				else if(qH.NT.V == eScriptQueryAction)
				{
					newAction = "delete";
				}
				else if(qH.NT.C == eScriptQueryAction)
				{
					newAction = "upsert";
				}
				
				FKE connectionProps = mySvc.WX("_connection");
				qH tempTable = new qH(this.Script);

			    // The static BatchSize (5000 by default) is both the default and the ceiling; an
			    // override is used only when it is positive and strictly below it, so "1000"
			    // applies and "6000" is ignored.
			    int batchsize = BatchSize;

			    if(!FvE.Bj(connectionProps.ve("batchsize")))
			    {
					int configBatchSize = FvE.Bn(connectionProps.ve("batchsize"));
					if(configBatchSize > 0 && configBatchSize < BatchSize)
					{
			    		batchsize = configBatchSize;
					}
				}
				
				gotResults = true;				
				string sObject = scriptQueryOptions.ve("table");
				string extIdColumn = "";
				// Upserts default to "id" as the external id; a mapped externalidcolumn column
				// replaces it, and after the loop it holds the last row's value.
				if(newAction.Equals("upsert"))
				{
					extIdColumn = "id";
				}
				
				FwY sbXML = new FwY();
				FJA aResults = new FJA();				
				
				FJw tableDescr = this.GetTableDescription(sObject, dfResults);
				FKE[] sourceRows = tempTable.D((tempTableName));
				string[] colTempTable = FvE.my((scriptQueryOptions.ve("TempTableColumns")));
				string[] colsToMatch = FvE.my((scriptQueryOptions.ve("BulkOperationColumns")));

				// ContentType keeps the full setting, including the ZIP variants, while the
				// payload is always built as plain XML or CSV; an unknown setting keeps XML.
				string outputFormatForINSERTSELECT = "XML";
				string submitFormatFor = "XML";
				if(!FvE.Bj(connectionProps.ve("BulkAPIContentType")))
				{
					if(connectionProps.ve("BulkAPIContentType").ToLower().Equals("xml"))
					{
						outputFormatForINSERTSELECT = "XML";
						submitFormatFor = "XML";
					}
					else if(connectionProps.ve("BulkAPIContentType").ToLower().Equals("zip_xml"))
					{
						outputFormatForINSERTSELECT = "ZIP_XML";
						submitFormatFor = "XML";
					}
					else if(connectionProps.ve("BulkAPIContentType").ToLower().Equals("csv"))
					{
						outputFormatForINSERTSELECT = "CSV";
						submitFormatFor = "CSV";
					}
					else if(connectionProps.ve("BulkAPIContentType").ToLower().Equals("zip_csv"))
					{
						outputFormatForINSERTSELECT = "ZIP_CSV";
						submitFormatFor = "CSV";
					}					
				}
				
				// Temporary-table columns and target columns are paired by position, so both lists
				// must be the same length.
				if(colTempTable.Length != colsToMatch.Length)
				{
					throw new FDE("SalesforceException", "The number of columns used for the batch query does not match the number of columns requested from the temporary table. Please check the batch query.");
				}

				FwY headerLine = new FwY();
				// The CSV header uses the target column names and is repeated at the start of
				// every chunk.
				if(submitFormatFor.Equals("CSV"))
				{
					for(int colIndex=0; colIndex < colsToMatch.Length; colIndex++)
					{
						if (colIndex > 0) {
							headerLine.vf(",");
						}
						headerLine.vf(colsToMatch[colIndex]);
					}
					
					sbXML.vf(headerLine);
					sbXML.vf("\r\n");
				}
				this.Results.Clear();
				
				if (sourceRows.Length > 0)
				{
					int bulkRowCount = 0;
					
					// xml wrapper
					if(submitFormatFor.Equals("XML"))
					{
						// Each XML chunk is wrapped in an element named after the object, with one
						// Row element per source row.
						sbXML.vf("<" + sObject + ">"); // begin xml
					}
				
					//For each row in the temporary table
					for (int sourceRowIndex = 0; sourceRowIndex < sourceRows.Length; sourceRowIndex++) {
						
						bulkRowCount++;
						
						//For each col in the column index
						for(int colIndex=0; colIndex < colTempTable.Length; colIndex++)
						{
							string tempCol = colTempTable[colIndex];
							string targetCol = colsToMatch[colIndex];
							
							if(colIndex == 0 && submitFormatFor.Equals("XML"))
							{
								sbXML.vf("<Row>");
							}
							else if(colIndex > 0 && submitFormatFor.Equals("CSV"))
							{
								sbXML.vf(",");
							}
							
							string rowvalue = (sourceRows[sourceRowIndex].ve(tempCol));
							// Lowercased target names match the keys built by GetTableDescription.
							FoH def = ((FoH)tableDescr.B(targetCol.ToLower()));
							if (!FvE.Bj(rowvalue))
							{
								if(def != null)
								{
								    if(def.Y.Equals("datetime"))
								    {
								    	FvG fdselectTime = FvG.o(rowvalue, false, true);
										rowvalue = fdselectTime.es("");
								    } else if(def.Y.Equals("date"))
								    {
								    	FvG fdselectTime = FvG.o(rowvalue, false, true);
										rowvalue = fdselectTime.es("yyyy-MM-dd");
								    } else if(def.Y.Equals("double")) {
										string appUiCulture = this.Script.WO("culture");
										if(!FvE.Bj(appUiCulture))
										{
									    	double dbl = double.Parse((rowvalue), System.Globalization.CultureInfo.GetCultureInfo(appUiCulture));
									    	rowvalue = (dbl.ToString(System.Globalization.CultureInfo.InvariantCulture));
										}
										else
										{
									    	double dbl = double.Parse((rowvalue), System.Globalization.CultureInfo.CurrentCulture);
									    	rowvalue = (dbl.ToString(System.Globalization.CultureInfo.InvariantCulture));									
										}
								    }
								}
							}	
							
							if(targetCol.ToLower().Equals("externalidcolumn"))
							{
								extIdColumn = rowvalue;
							}
							
							// In XML a null value leaves out the whole element, while CSV writes
							// every column through FBl.D so that positions stay aligned with the
							// header.
							if (rowvalue != null && submitFormatFor.Equals("XML"))
							{
								sbXML.vf(("<" + targetCol + ">" + FvE.BR((rowvalue)) + "</" + targetCol + ">"));
							} else if(submitFormatFor.Equals("CSV")){
								sbXML.vf(FBl.D(rowvalue));
							}
						}
						
						if(submitFormatFor.Equals("XML"))
						{
							sbXML.vf("</Row>");
						}
						else if(submitFormatFor.Equals("CSV"))
						{
							sbXML.vf("\r\n");
						}
						
						// When a chunk reaches the batch size it is stored, and the buffer
						// restarts with a fresh root tag or header.
						if (bulkRowCount == batchsize) {
						
							//Closing xml wrapper
							if(submitFormatFor.Equals("XML"))
							{
								sbXML.vf("</" + sObject + ">");
								aResults.Add((sbXML.ToString()));		
								sbXML.Y(0);
								sbXML.vf("<" + sObject + ">");
							}
							else if(submitFormatFor.Equals("CSV"))
							{
								aResults.Add((sbXML.ToString()));		
								sbXML.Y(0);
								sbXML.vf(headerLine);
								sbXML.vf("\r\n");
							}
							bulkRowCount = 0;
						}
					}
					
					// closing xml wrapper
					if(submitFormatFor.Equals("XML") && !(sbXML.ToString().Equals("<" + sObject + ">")))
					{
						sbXML.vf("</" + sObject + ">");
						aResults.Add((sbXML.ToString()));
					}
					else if (submitFormatFor.Equals("CSV"))
					{
						aResults.Add((sbXML.ToString()));
					}
				}
				
				
				string csvConcurrencyMode = "Parallel";
				// Serial is used only when the setting is "serial" in any case; anything else runs
				// in parallel.
				if(!FvE.Bj(connectionProps.ve("BulkAPIConcurrencyMode")) && "serial".Equals((connectionProps.ve("BulkAPIConcurrencyMode").ToLower())))
				{
					csvConcurrencyMode = "Serial";
				}
				
				this.Inputs.PS("ObjectName", sObject);
				this.Inputs.PS("Action", newAction);
				this.Inputs.PS("ConcurrencyMode", csvConcurrencyMode);
				this.Inputs.PS("ContentType", outputFormatForINSERTSELECT);
				this.Inputs.PS("ExternalIdColumn", extIdColumn);
				
				this.Results.Clear();
				((FDU)this.Script).tu((Hs)new FqA(), this.Inputs, dfResults);
				// Creating the job must produce at least one result row, and the job id is taken
				// from the first one.
				if(this.Results.J() == 0)
				{
					throw new FvX("Unable to create a job for the batch!");
				}
				FDn JobResults = ((FDn)this.Results.Y(0));
				id = JobResults.R("id");
				
				// Batches are submitted only if chunks were built; each submission carries the job
				// id and one chunk, and its returned id is collected.
				if(aResults.J() > 0)
				{
					this.Results.Clear();
					FJA batchIds = new FJA();
					for(int index = 0; (index < aResults.J()); index++)
					{
						this.Inputs.PS("id", (id));
						this.Inputs.PS("aggregate", (string) aResults.Y(index));
						this.Inputs.PS("contenttype", (outputFormatForINSERTSELECT));
						this.Inputs.PS("temporarydirectory", connectionProps.ve("temporarydirectory"));
						((FDU)this.Script).tu((Hs)new FqY(), this.Inputs, dfResults);
						batchIds.Add(((FDn) this.Results.Y(0)).R("id"));
					}
					
					this.Inputs.PS("jobid", (id));
					this.Inputs.PS("batchid", ((FDn) this.Results.Y(0)).R("id"));

					// One Info#TEMP row per batch records the batch id, the job id and the object
					// name.
					string TableName = "Info#TEMP";
					tempTable.h(TableName);
					oB[] dataMapping = {
						new oB("BatchId", "VARCHAR", 30),
						new oB("JobId", "VARCHAR", 30),
						new oB("TableName", "VARCHAR", 255)
					};
					tempTable.A(TableName, dataMapping);
					for(int bid=0; bid < batchIds.J(); bid++)
					{						
						string batchId = (string) batchIds.Y(bid);
						string[] tempRow = {batchId, id, sObject};
						tempTable.U(TableName, dataMapping, tempRow);
					}
				}

				// Runs whether or not any batches were submitted.
				tempTable.h(tempTableName);
			}			

			return gotResults;
		}
		
		/// <summary>
		/// Retrieves the column definitions of a given table, keyed by lower-case column name
		/// </summary>
		protected internal FJw GetTableDescription(string tableName, oC dfResults) 
		{
			// Runs the HH request with system results on and turns every row then in Results into
			// a definition keyed by its lowercase column name. Results is not cleared first, so
			// callers clear it afterwards before collecting their own rows.
			FJw retval = new FJw();
			FAo mySvc = (FAo)this.Script.Wj("language.service");
    	    FKE connectionProps = mySvc.WX("_connection");			
			FKE authProps = this.Script.Wd();
			authProps.PS("query:table", tableName);
			authProps.PS("sysresults", "TRUE");
			authProps.PS("connectionobject", connectionProps.ve("connectionobject"));
			((FDU)this.Script).tu((Hs)new HH(), authProps, dfResults);
			for (int ie = 0; ie < this.Results.J(); ie++) {
		    FDn osDef = ((FDn)this.Results.Y(ie));
		     FoH definition = new FoH();
		     definition.R = osDef.R("columnname");
		     definition.Y = osDef.R("systemdatatype");
		            // The key and read-only flags default to false when a flag is missing or
		            // cannot be read.
		            definition.f = FvE.Ry(osDef.R("iskey"), false);
		            definition.K = FvE.Ry(osDef.R("isreadonly"), false);
		            retval.V((definition.R.ToLower()), definition);
			}
			
			return retval;
		}
		
		/// <summary>
		/// Filled by the results sink and read after each request; the methods clear it before each
		/// new set of rows.
		/// </summary>
		protected internal FJA Results = new FJA();
		protected internal FDX Script = null;
		protected internal FKE Inputs = null;
		
		/// <summary>
		/// Public and static, so changing it alters the bulk default and ceiling for every
		/// operation.
		/// </summary>
		public static int BatchSize = 5000; // The maximum number of rows per batch
		
		/// <summary>
		/// Used by the add operation to format date and datetime inputs outside the temporary-table
		/// paths.
		/// </summary>
		public static string DateFormat = "yyyy-MM-dd";
		public static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
	}
}
