using System;
using System.Text;

namespace cx160H {
    // This class corresponds to the 'Update' 
    // operation, including bulk updates that are sent as a batch request.
    internal class woV : wol, ar, EQ
    {

		// This function processes 'update'
        // operations, acting on an operation context, which contains inputs
        // in the form of a service, operation, request and response
        // elements.

		public void VB(wya c) {
			K(c);
			
			UpdateExecute(c);
		}
		// This function processes 'update'
        public void UpdateExecute(wya c) {
			whG LanguageService = (whG)c.fP("language.service");
			wfo ConnectionElement = LanguageService.BO("_connection");
			wfo StatementElement = LanguageService.BO("_query");


			bool FetchEtags = wml.j(ConnectionElement.fA("useetags"), true);
                
			oU.wD UpdateType = oU.g(StatementElement);

			if ((UpdateType != oU.wD.BULK))
			{
				this.l.SS("query:table",StatementElement.fA("table"));
				this.l.SS("connectionobject",ConnectionElement.fA("connectionobject"));
				

				// Get a list of columns in the table so we can perform some dynamic    
				cji.Clear();
				c.lM((ar)new af(), this.l, (EQ)this);		

				for (int i = 0; i < cji.i(); i++)
				{
					wrh ColumnRow = (wrh)cji.fU(i);

					// Expecting only a single entity and schema... just use the first row	
					if (i == 0 && !wml.IK(ColumnRow.p("entityname")) && !wml.IK(ColumnRow.p("schemanamespace")))
					{
						this.l.SS("entityname", ColumnRow.p("entityname"));
						this.l.SS("schemanamespace", ColumnRow.p("schemanamespace"));
					}

					// Get the remote data type.  If the remote data
					// type is not set then use the one mapped to SQLite
					string DataType = ColumnRow.p("other:datasourcedatatype");
					if (wml.IK(DataType))
					{
						DataType = wol.u(ColumnRow.p("systemdatatype"));
					}
					
					// customization for passing additional dynamic columns to the provider
					string columnName =ColumnRow.p("other:int_columnname");

	                bool isCollection =false;

		            if (!wml.IK(ColumnRow.p("other:iscollection")))
					{
						isCollection =  wml.j(ColumnRow.p("other:iscollection"),false);
					}

					if (isCollection)
					{
						DataType = "#Collection("+ DataType +")";
					}
					
					string propertyName = ColumnRow.p("columnname");
					
	
					if (wml.IK(columnName) || (!columnName.StartsWith("MelmeTro.")))
					{
						if (wml.IK(columnName))
						{
							columnName = propertyName;
                     
							if (columnName.ToLower().Equals("id") && this.cjn)
							   continue;

							if (columnName.ToLower().Equals("etag") && FetchEtags)
							   continue;
   
						}
						if ((cjk.Bq(propertyName) == null))
						   continue;

		
						// we just have regular columns
						if (wml.j(ColumnRow.p("other:isnavigation"), false))
						{
							oU StatementParser = new oU(cjk);
							

							string idValue= cjk.Bq(propertyName);

							wfo[] IdWhereConditions = new wfo[1];
							// if there is a "#temp" in the value, then parse out the id
							if ( idValue.ToLower().IndexOf("#temp")>0   || idValue.IndexOf('<')==0 || idValue.IndexOf('[')==0 || idValue.IndexOf('{')==0)
							{
								IdWhereConditions = StatementParser.I(idValue, propertyName, columnName, true, true);
								StatementParser.i(idValue);
                        	
							} else {
								if (this.cjn)
								{
									wfo IdColumnParameter =  cjk.Bf();
                                   
									IdWhereConditions[0] = IdColumnParameter;

									// check if we are passing a url or if we need to fetch
									if (! (idValue.ToLower().IndexOf("http://") == 0 || idValue.ToLower().IndexOf("https://") == 0))
									{
										this.N(this.f, propertyName, ColumnRow.p("other:navigationentityset"), ConnectionElement);

										wfo SchemaRow = this.f.w(propertyName);

										idValue = this.q(SchemaRow.fA("other:datasourcedatatype"), idValue, this.c(ConnectionElement), ColumnRow.p("other:navigationentityset"));

									}
										
									IdColumnParameter.SS("id", idValue);

								}
								
								else {
									throw new wGo("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
								}
                                
							}

							// this indicates whether it is a collection of links
							bool isLink = wml.j(ColumnRow.p("naviscollection"), false);
							
							string otaEndpoint = this.r(ConnectionElement, this.c(ConnectionElement));
                      
							
							string linkString = this.b(ColumnRow.p("other:navigationentityset"), c, IdWhereConditions, columnName, isLink, otaEndpoint, "  ");

							// if we're setting a link, set it in a variable for efficiency
							if (!wml.IK(linkString))
							{ 
								this.l.SS("link#",linkString);
							}
						
						}
						else {
							// handle these manually instead of using dynamic parameter because of 
							// schema type that cannot be converted to string automatically
							

							this.l.SS("propertyname#",columnName);
							this.l.SS("propertyvalue#",cjk.Bq(ColumnRow.p("columnname")));
							this.l.SS("propertytype#",DataType);  

						} 

					}

				}

				this.l.SS("entityset",StatementElement.fA("table"));
				this.l.SS("id",this.Q(false, this.l));
            
				this.N(this.l);
				
				cji.Clear();		
				c.lM((ar)new wTQ(), this.l, (EQ)this);		
				
				if (this.cjn && cji.i() > 0 )
				{
					wrh ValueRow = (wrh)cji.fU(0);
				 	if (wml.IK(ValueRow.p("id")))
					 {
					 	cjk.xO("id", cjk.Bq("id"));
					 }
					
				}

				this.w();
			}
			else
			{
				 // Prepare the batch
                  
				System.Guid GuidValue = System.Guid.NewGuid();
				string BatchId = GuidValue.ToString();

				
				wUZ BulkResults= new wUZ();
			
				BulkResults.fJ("--batch_" + BatchId + "\r\n");


				GuidValue = System.Guid.NewGuid();
				string Boundary = GuidValue.ToString();
				BulkResults.fJ("Content-Type: multipart/mixed; boundary=changeset_" + Boundary + "\r\n\r\n");

                        string TemporarySelectTable = StatementElement.fA("TempSelectTable");
                        string TableName = StatementElement.fA("Table");

						if (TemporarySelectTable.Equals(""))
						{
							// Could not find the temp select operation
							throw wTT.p("Update","Unable to determine the name of the temporary table used to perform the bulk operation.");
						}

						this.l.SS("tablename", TableName);
						this.l.SS("connectionobject",wIZ.r(c));

						// Get a list of tables so that we
						// can validate the requested table name
    		
						cji.Clear();
						c.lM((ar)new aS(), this.l, (EQ)this);		

						if (cji.i() == 0)
						{
							// Could not find a table with the given name
							throw wTT.p("Update","Unable to find a table that matches {0}.", c.Bq("tablename"));
						}

						TableName = ((wrh)cji.fU(0)).p("tablename");

						string RemoteUrl = ((wrh)cji.fU(0)).p("tablehref");

						string serverName;
						{
							// Get the host portion of the remote url
							serverName = RemoteUrl.Substring(RemoteUrl.IndexOf("://")+3);
							if (serverName.IndexOf("/")>-1)
							{
								serverName = serverName.Substring(0, serverName.IndexOf("/"));
							}
						}
						

							string Schema ="";
							string EntityName="";
							wUp Columns = new wUp();
							wUp AliasedColumns = new wUp();


							Schema = ((wrh)cji.fU(0)).p("schemanamespace");

							EntityName= ((wrh)cji.fU(0)).p("entityname");

							double Version = this.c(ConnectionElement);

							
							string EncodingFormat = this.r(ConnectionElement, Version);

							wow Properties = new wow();
						
							this.L(TableName, c, Columns, AliasedColumns, Properties);

						
                        // Get the temp select rows
                        
						oU StatementParser = new oU(cjk);
						wfo[] TempRows = StatementParser.Y(TemporarySelectTable);

    					// Loop through all the affected rows listed in the temporary select table
    					// for each row, generate the appropriate request


						wSI RequestList = new wSI();

						if (TempRows.Length > 0)
						{
							// Get a list of the columns that changed. Use the first row,
							// it should be the same for each column in this case. We should only
							// update what we see, which may exclude columns that were not selected
							// on the original query, such as calculated or default values that can
							// be generated by updating entities.

							string[] UpdateColumns = TempRows[0].fO("*");

							

							// Loop through all entries to be updated 
							for (int i = 0; i < TempRows.Length; i ++)
							{

								wfo TempRow = TempRows[i];

								// get the etag value (should exist for all tables with the
								// batch update)
								string etag = TempRow.fA("etag");

								// Get the specific entity endpoint 
								string getEntityUrl = this.K(Columns, TempRow, RemoteUrl, Version);
							
								// Fire the batch operation
								BulkResults.fJ("--changeset_" + Boundary + "\r\n");

								BulkResults.fJ("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");

								BulkResults.fJ("PATCH " + getEntityUrl + " HTTP/1.1\r\nHost: " + serverName+  "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + EncodingFormat + "\r\nContent-ID: " + (i+1) + "\r\n");

								// Write the content encoding based on the value			                  
								if (EncodingFormat.Equals("application/atom+xml"))
								{
									BulkResults.fJ("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
								}
								else {
									BulkResults.fJ("accept: application/json\r\n");
								}
							

								if (FetchEtags)
								{
									BulkResults.fJ(wml.IK(etag) ? "If-Match: *\r\n" : "If-Match: " +etag + "\r\n");
								}

								
								BulkResults.fJ("\r\n");
                        					
								// change Id URL after executing an update
								if (this.cjn)
								{
							
									// Build the list for the callback translation
									wUp SelectGetResult = new wUp();
                                    
									SelectGetResult.a("Id", getEntityUrl);
									RequestList.Add(SelectGetResult);
								}
								else {
									wUp SelectGetResult = new wUp();

									// get the other columns to return
									wSZ KeysEnum = AliasedColumns.s();
									while (KeysEnum.BJ())
									{
										string eachkey= (string)KeysEnum.BM();
										string columnName = (string)AliasedColumns.v(eachkey);

										// the column name may not change, so handle specially
										SelectGetResult.a(columnName, TempRow.fA(columnName));
									}
	
									RequestList.Add(SelectGetResult);

								}
								
								// pass UpdateColumns so we only write out the columns that changed,
								//  + key column
								string xmlResult = this.I(TempRows[i], EncodingFormat, Version, Properties, Columns, AliasedColumns, UpdateColumns, "");

								// Add the xml start tag
								if (!wml.IK(xmlResult) &&  EncodingFormat.Contains("xml")) 
							        xmlResult = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + xmlResult;

								BulkResults.fJ(xmlResult + "\r\n\r\n");

							}


						}

					 	// Include the terminating boundary string after the last request
					

						BulkResults.fJ("--changeset_" + Boundary + "--\r\n\r\n");

						
						// Terminate Batch
						BulkResults.fJ("--batch_" + BatchId + "--\r\n");


						// write the batch request
						this.l.SS("batchid", BatchId);
						this.l.SS("postdata", BulkResults.ToString());
						this.l.SS("continueonerror", ConnectionElement.fA("continueonerror"));

						this.N(this.l);
					
                           
						// Fire the batch request 
                       
						cji.Clear();

						c.lM((ar)new wTX(), this.l, (EQ)this);
		
						

						// complete the batch processing
                        
						StatementParser.c("LastResultInfo");

						// Get the columns to add to the results table

						TB[] LastResultInfoSchema= null;
                       
						if (this.cjn)
						{
							LastResultInfoSchema = new TB[1];
    						LastResultInfoSchema[0] = new TB("Id","VARCHAR",2000);
						}
						else {
							LastResultInfoSchema = new TB[AliasedColumns.L()];
							wSZ KeysEnum = AliasedColumns.s();
							int counter=0;
							while (KeysEnum.BJ())
							{
								string eachkey= (string)KeysEnum.BM();
								string columnName = (string)AliasedColumns.v(eachkey);

								LastResultInfoSchema[counter++] = new TB(columnName,"VARCHAR", 255);
							}

						}
    					
    					TB[] CurrentLastResultSchema = StatementParser.t(LastResultInfoSchema);

						// Get any columns where we need to insert our own values
						string[] LastResultRowData = new string[CurrentLastResultSchema.Length];
						int iSuccessColumn = -1;
						int iErrorColumn = -1;
						for (int i = 0; i < CurrentLastResultSchema.Length; i++) 
						{
							if (CurrentLastResultSchema[i].K().Equals("Success"))
							{
								LastResultRowData[i] = "";
								iSuccessColumn= i;
							}
							else if (CurrentLastResultSchema[i].K().Equals("ErrorStatusCode"))
							{
								LastResultRowData[i] = "";
								
							}
							else if (CurrentLastResultSchema[i].K().Equals("ErrorMessage"))
							{
								LastResultRowData[i] = "";
								iErrorColumn = i;
							}
							else if (CurrentLastResultSchema[i].K().Equals("ErrorDescription"))
							{
								LastResultRowData[i] = "";
							}
							else if (this.cjn && CurrentLastResultSchema[i].K().Equals("Id"))
							{
								LastResultRowData[i] = "Id";
							}
							else if ( AliasedColumns.ContainsValue(CurrentLastResultSchema[i].K()))
							{
								wSZ KeysEnum = AliasedColumns.s();
								while (KeysEnum.BJ())
								{
									string eachkey= (string)KeysEnum.BM();
									string columnName = (string)AliasedColumns.v(eachkey);
											
									if (columnName.Equals(CurrentLastResultSchema[i].K()))
									{
										// we'll map the column based on the key (which is the real column name)
										LastResultRowData[i] = columnName;
										break;
									}

								}
							}
        			
						}


						// Iterate through the results and update the appropriate column where the ErrorOnFail is set to true
						int iMinIterations = cji.i() > RequestList.i() ? RequestList.i() : cji.i();
						for (int i = 0; i < iMinIterations; i++) 
						{
							wUp ListColumns = (wUp)RequestList.fU(i);
							wrh ListRow =  (wrh)cji.fW(i);
 
							// get the list of column values
							string[] CurrentData = new string[CurrentLastResultSchema.Length];
							for (int j = 0; j < LastResultRowData.Length; j++)
							{
								if (!wml.IK( LastResultRowData[j]))
								{
									CurrentData[j] = (string)ListColumns.v(LastResultRowData[j]);
									
								}
							}

							// Now, retrieve the error message
							string errorMessage = ListRow.p("error_message");

							// replace the ones we handle with values
							if ( iSuccessColumn > -1 ) 
							{
				
								CurrentData[iSuccessColumn] = wml.IK(errorMessage) ? "True" : "False";
							}
							if ( iErrorColumn > -1 )
							{
								CurrentData[iErrorColumn] = errorMessage;
							}
							
							// Insert the record into the table results
							StatementParser.v("LastResultInfo", CurrentLastResultSchema, CurrentData); 

							
						}

						// Remove the temp table
						StatementParser.c(TemporarySelectTable);

			}
		}
 
		// Define the Name so the .service_info property can use this
        public string SP() {
				wUZ Result = new wUZ();

				Result.fJ("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
				Result.fJ("<input name='*'               desc='Inputs may vary for various operations.' />");
				Result.fJ("<output name='id'             desc='Id of the returned entity.' />");
				Result.fJ("<output name='*'              desc='Entities may be returned with many values.' />");
				Result.fJ("</rsb:info>");

              
                string Schema = Result.ToString();
                return Schema;
        }

		// Utility function to create a temporary list
		public void VA(wfo e) {
			
			  wrh resultElem = ((wfQ)e).L();   
        		
			 
				cji.Add(resultElem);
			  
			}

		internal wUh<string, wfo> f = new wUh<string, wfo>();
	
	}
    
    // This class returns the columns of a table.
    internal class woS : wol, ar, EQ
    {

		// This function processes schema
        // operations, acting on an operation context, which contains inputs
        // in the form of a service, operation, request and response
        // elements.

		public void VB(wya c) {
			K(c);
			
			SchemaExecute(c);
		}

		// This function processes schema
        // operations, acting on an operation context, which contains inputs
        // in the form of a service, operation, request and response
        // elements.

		public void SchemaExecute(wya c) {
		
			whG LanguageService = (whG)cjk.fP("language.service");
			wfo StatementElement = LanguageService.BO("_query");

			bool LoadAllTables = wml.IK(this.l.fA("tablename"));
			if (!LoadAllTables)
			{
				this.l.SS("entityset",this.l.fA("tablename"));
			
			}
			else {
				this.l.SS("entityset",StatementElement.fA("table"));
           
			}
                    
			cji.Clear();
			c.lM((ar)new wTK(), this.l, (EQ)this);
			
			
			F();


	
		}
 
		// Define the Name so the .service_info property can use this
        public string SP() {
				wUZ Result = new wUZ();

				Result.fJ("<rsb:info                     desc='Returns the columns for a specified table.'>");
				Result.fJ("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
				Result.fJ("<input name='*'               desc='Various connection string properties, which may change.' />");
				Result.fJ("<output name='EntityName'                 desc='The underlying entity name.' />");
				Result.fJ("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
				Result.fJ("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
				Result.fJ("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
				Result.fJ("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
				Result.fJ("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
				Result.fJ("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
				Result.fJ("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
				Result.fJ("<output name='Description'                desc='The description of the column.' />");
				Result.fJ("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
				Result.fJ("</rsb:info>");

              
                string Schema = Result.ToString();
                return Schema;
        }

 	// Utility function to create a temporary list
		public void VA(wfo e) {
			
			  wrh resultElem = ((wfQ)e).L();   
        		
			 
				cji.Add(resultElem);
			  
			}
	}
    
    // This class corresponds to the OAuth access token 
    // operation.
    internal class woU : wol, ar
    {


		public void VB(wya c) {
			K(c);
			
			AuthorizeExecute(c);
		}

		public void AuthorizeExecute(wya c) {
				// See if a GrantType was specified.  If so, then
				// use that.
				string grantType = (this.l.fA("GrantType")!= null) ? this.l.fA("GrantType") : "";

				// Version must be specified for OAuth 1.0
				if (!wml.IK(this.l.fA("version")))
				{
					if (this.l.fA("version").Equals("1.0") && wml.IK(this.l.fA("OAuthRequestTokenUrl")))
						
					{
						throw wTT.p("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.");
					}
				}
				
				// OAuth Access Token URL must *always* be specified
				if (wml.IK(this.l.fA("OAuthAccessTokenUrl")))
				{
					throw wTT.p("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.");

				}

				// some OAuth apps require distinct OAuth endpoints for Code vs Password grant
				// types.  Check if we're doing a refresh token grant, and if so, use OAuthRefreshTokenUrl
				// if it's set
				if (grantType.Equals("Refresh") &&  !wml.IK(this.cjl.fA("OAuthRefreshTokenURL")))
				{
					this.l.SS("OAuthAccessTokenUrl", this.cjl.fA("OAuthRefreshTokenURL"));
				}
                
				if ((!wUo.Y(grantType, "PASSWORD")) && (wml.IK(this.l.fA("OAuthClientId")) || wml.IK(this.l.fA("OAuthClientSecret"))) )
				{
					throw wTT.p("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.");            								

				}

				// authmode is either Web or App.  
				// Web will force users into browser mode.  App will force
				// users into the code challenge/response approach.
				if (!wml.IK(this.l.fA("authmode")))
				{
					string authmode = this.l.fA("authmode");
					if (authmode.ToLower().Equals("web"))
					{
						this.l.SS("authmode", "Web");
					}
					else {
						this.l.SS("authmode", "App");
					}
				}

	  
				// If AuthToken, AuthSecret, or CallbackUrl were provided,
				// then pass them on.
				if (!wml.IK(cjk.Bq("AuthToken")))
				{
						this.l.SS("AuthToken",cjk.Bq("AuthToken"));							

				}
			
				if (!wml.IK(cjk.Bq("AuthSecret")))
				{
						this.l.SS("AuthSecret",cjk.Bq("AuthSecret"));
				}
			
				if (!wml.IK(cjk.Bq("CallbackUrl")))
				{
						this.l.SS("CallbackUrl",cjk.Bq("CallbackUrl"));
				}
			
				 // Pass the operation context onto the access token operation
                
				cji.Clear();    
				
				c.xR((ar)new wTZ(), this.l);
		}
 
		// Define the Name so the .service_info property can use this
        public string SP() {
				wUZ Result = new wUZ();

				Result.fJ("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
				Result.fJ("<input name='*'               desc='Inputs may vary for various operations.' />");
				Result.fJ("<output name='id'             desc='Id of the returned entity.' />");
				Result.fJ("<output name='*'              desc='Entities may be returned with many values.' />");
				Result.fJ("</rsb:info>");

              
                string Schema = Result.ToString();
                return Schema;
        }
	}
    
    // This class lists the entity sets and singletons 
    // exposed by the service.
    internal class woB : wol, ar, EQ
    {

		protected internal bool cjs = false;
		

		protected internal wSI l = new wSI();

		public void VB(wya c) {
			K(c);
			
			EntitiesExecute(c);
		}

		// This function processes the entity listing
        // operation, acting on an operation context, which contains inputs
        // in the form of a service, operation, request and response
        // elements.
		public void EntitiesExecute(wya c) {
			ar TableScan;

			if (cjs)
			{
				TableScan = (ar)(new wTK());
			}
			else {
				TableScan = (ar)(new wTE());

			}

            
			c.lM(TableScan, base.l, (EQ)this);
			
			string url = base.l.fA("url");
			if (!url.EndsWith("/"))
			{
				url = url + "/";
			}

			for (int i = 0; i < this.l.i(); i++)
			{
				wfo crow = (wfo)this.l.fU(i);
				string kind = cjs ? crow.fA("entitykind") : crow.fA("kind");

				if (!wml.IK(kind) && (kind.Equals("EntitySet") || kind.Equals("Singleton")))
				{
					if (cjs)
					{
						AddRow(crow.fA("entityset"), url + crow.fA("entityset"), kind);
					}
					else {
						AddRow(crow.fA("name"), crow.fA("href"), kind);
					}
				
				}
               
			}
		}
 
		// Define the Name so the .service_info property can use this
        public string SP() {
				wUZ Result = new wUZ();

				Result.fJ("<rsb:info                     desc='Lists the entities in OData.'>");
				Result.fJ("<input name='*'               desc='There may be several inputs.' />");
				Result.fJ("<output name='name'     desc='The name of the item.' />");
				Result.fJ("<output name='href'     desc='The URL to the item.' />");
				Result.fJ("<output name='kind'     desc='The kind of item.' />");
				Result.fJ("</rsb:info>");

              
                string Schema = Result.ToString();
                return Schema;
        }
		private void AddRow(string name, string href, string kind)
		{
			cjk.xO("name", name);
			cjk.xO("href", href);
			cjk.xO("kind", kind);
			cjk.BA();
		}
		
		// Utility function to create a temporary list
		public void VA(wfo e) {
			
				this.l.Add(e);
			  
			}
	}

    // Defines some functions for global query and connection settings.
   	internal class woG : Ip
	{
        public override wUV<string> SH() {
            return k.SH();
        }

        public override string Pf(string a, EU b) {
            return k.Pf(a, b);
        }

        private wom k = new wom();

	}
        
    // This class copies the connection properties 
    // into the settings used by the OAuth and request operations.
    internal class woK
    {
		private woK() {}

		public static void r(wya a, wfo b, wfo c) {

			wml.oE(c, b);
        
			
			if (!wml.IK(b.fA("Version")))
			{
				c.SS("Version", b.fA("Version"));
			}
			
			if (!wml.IK(b.fA("AuthScheme")))
			{
				string option = b.fA("").ToUpper();
				if (option.Equals("KERBEROSDELEGATION"))
				{
					option= "PROPRIETARY";
				}
				c.SS("", option);
			
			}

			if (!wml.IK(b.fA("OAuthAccessToken")))
			{
				c.SS("AccessToken",b.fA("OAuthAccessToken"));
			}
			
			if (!wml.IK(c.fA("OAuthCallbackURL")))
			{
				// There's a situation where the value comes in set, but the client sets it 
				// to "" -- thus, check c and then b
				
				c.SS("callback_url", c.fA("OAuthCallbackURL"));

			} else if (!wml.IK(b.fA("OAuthCallbackURL")))
			{
				c.SS("callback_url",b.fA("OAuthCallbackURL"));
			}
			else {
				c.SS("callback_url", "http://localhost:33333");
			}
			
			if (!wml.IK(b.fA("OAuthClientId")))
			{
				c.SS("client_id",b.fA("OAuthClientId"));
			}
			
			if (!wml.IK(b.fA("OAuthClientSecret")))
			{
				c.SS("client_secret",b.fA("OAuthClientSecret"));

			}

			if (!wml.IK(b.fA("OAuthAccessTokenURL")))
			{
				c.SS("access_token_url",b.fA("OAuthAccessTokenURL"));
			}
			else {
				// Use Microsoft by default
				c.SS("access_token_url","https://login.microsoftonline.com/common/oauth2/token");
			}

			if (!wml.IK(b.fA("OAuthAuthorizationURL")))
			{
				c.SS("authorize_url",b.fA("OAuthAuthorizationURL"));
			}
			// Use Microsoft by default
			else {
				c.SS("authorize_url","https://login.microsoftonline.com/common/oauth2/authorize");
			}
			if (!wml.IK(b.fA("Url")))
			{
				c.SS("Url",b.fA("Url"));
			}
			else {
				c.SS("Url","https://graph.microsoft.com/beta/");
			}
			if (!wml.IK(b.fA("OAuthVersion")))
			{
				c.SS("version",b.fA("OAuthVersion"));
			}
            else {
                c.SS("version","2.0");
            }
		}
	}
        
    // Base class with shared helpers for operations that 
    // send requests to the service.
    internal class woX
    {
		protected internal static void c(wya b, wfo d) {
			// Set defaults
			// If url is not set, use default
			if (wml.IK(d.fA("url")))
			{
				d.SS("url","https://graph.microsoft.com/beta/");
			}

        	// Set OData Version
			if (wml.IK(d.fA("odataversion")))
			{
				d.SS("odataversion","4.0");
			}
			if (wml.IK(d.fA("version")))
			{
				d.SS("version","2.0");
			}

			if (wml.IK(d.fA("OAuthAuthorizationUrl")))
			{
				d.SS("OAuthAuthorizationUrl", "https://login.microsoftonline.com/common/oauth2/authorize");
			}

			if (wml.IK(d.fA("OAuthAccessTokenUrl")))
			{
				d.SS("OAuthAccessTokenUrl", "https://login.microsoftonline.com/common/oauth2/token");
			}

			if (wml.IK(d.fA("format")))
			{
				d.SS("format","JSON");
			}
		}

		protected internal void L(wya b) {
			Q = b;
			whG LanguageService = (whG)b.fP("language.service");

			G = LanguageService.BO("_connection");
			cka = LanguageService.BO("_query");


			if (x == null)
				x = b.Bf();

			// Copy the connection properties which correspond directly
			wml.F(b.BS(), x, false);

			// Copy the connection properties to the connection string
			woK.r(b, G, x);
			
			
		}

		protected internal wfo[] X(string b) {
			x.SS("query:table",b);
			x.SS("sysresults","TRUE");
			
			x.SS("connectionobject", G.fA("connectionobject"));
			

			// Get the columns from the system table
			wfo[] wta_execres= Q.xk((ar)new aV(), x);
			
			return wta_execres;
		}

		protected internal string g(string b) {

			// Get the columns from the system table.  
			wfo[] results = this.X(b);
			
			// Iterate through the results, get the proper format and match 
			// it up to the values that got passed in
			wJS OutputResults = new wJS();
			OutputResults.c(false);

			for (int i = 0; i < results.Length; i++)
			{
				
				// make sure the value was included with the given query
				string value = Q.Bq(results[i].fA("columnname"));
				  
				if (!wml.j(results[i].fA("isreadonly"),false) && !wml.IK(value))
				{
					
					string parameterName = results[i].fA("columnname");
					string parameterDataType =  results[i].fA("datatype");

					
     
					// dig into the aggregation type if we have a data structure
					if (!wml.IK(results[i].fA("other:aggregate")))
					{
						parameterDataType = "aggregate";
					}
					
					// see if there's an xpath
					if (!wml.IK(results[i].fA("other:xpath")))
					{
						parameterName = results[i].fA("other:xpath");
					}
					


					int odType = this.i(parameterDataType);

			        // output the value in a digestable format
					value = s(value,parameterDataType);
					
					// files can't be uploaded using the parent reference as the id
					if (wml.Z(b, "files") && wml.Z(parameterName, "/parentreference/id"))
						continue;

					// the Name column of Files is sent in lower case
					if (wml.Z(parameterName, "Name") && wml.Z(b, "Files"))
					{
						parameterName = parameterName.ToLower();
					}

					OutputResults.r("/json/"+parameterName, value, odType, false);

			    } 

			} // End loop to get all rows
		
				
		
			return OutputResults.ToString();  
		}


				protected internal string a() {
					wUZ Results = new wUZ();
					string v = Q.Bq("content");
					string pA = Q.Bq("newparticipants");
					string pB = Q.Bq("topic");

					if (wml.IK(pB))
					{
						throw wQU.r("500", "Column {0} is required", "Topic");
					}

					
					Results.fJ("{\n\"topic\": \"" + EscapeJsonString(pB) +"\"");

					if (! (wml.IK(v) && wml.IK(pA)))
					{
						Results.fJ(",\n\"threads\": [{\n \"posts\": [{");
						if (!wml.IK(v))
						{
							Results.fJ("\n \"body\": {\n  \"content\": \"" + EscapeJsonString(v) +"\"\n  }"
									  + (wml.IK(pA) ? "" : ","));
						}

						if (!wml.IK(pA))
						{
							Results.fJ("\n \"newParticipants\": [");


							string[] pC = wml.oy(pA,";");

							bool pF = false;
							foreach (string pD in pC)
							{
								if (pF)
									Results.fJ(",");
								pF = true;
								string[] pE = wml.oy(pD,",");
								Results.fJ("{\n  \"emailAddress\": {\n\t\"name\": \"" + EscapeJsonString(pE[0]) + "\", \n"
										  + "\t \"address\": \""  + EscapeJsonString(pE[1]) + "\"\n\t}\n  }");
							}

							Results.fJ("]");
						}

						Results.fJ("\n  }]\n }]");
					}

					Results.fJ("\n}");

					return Results.ToString();
				}

		// Escapes a value for use inside a JSON string literal
		private static string EscapeJsonString(string value) {
			if (value == null)
				return "";
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char ch in value)
			{
				switch (ch)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (ch < 0x20)
							sb.Append("\\u").Append(((int)ch).ToString("x4"));
						else
							sb.Append(ch);
						break;
				}
			}
			return sb.ToString();
		}

		// Convert a string value for a query into a give OData data type
		protected internal string s(string b, string d) {
			if (d.Equals("aggregate"))
			{
				// Just output the value as is
			}
			else if (d.Equals("boolean"))
			{
				b = wml.j(b,false) ? "true" : "false";
			}
			else if (d.Equals("decimal") || d.Equals("double")|| d.Equals("integer")|| d.Equals("long"))
			{
				// Just output the number as is
			}
			else if (d.Equals("datetime") || d.Equals("date"))
			{
			}
            

			return b;
		}


		protected internal int i(string b) {
			int d = wJf.t;

			if (b.Equals("aggregate"))
				d = wJf.n;
			else if (b.Equals("boolean"))
				d = wJf.coh;
			else if (b.Equals("decimal") || b.Equals("double")|| b.Equals("integer")|| b.Equals("long"))
				d = wJf.C;
			else if (b.Equals("datetime") || b.Equals("date"))
				d = wJf.t;
				
			return d;
		}
		
		protected internal wfo x = null;
		
		protected internal wfo G = null;

        	protected internal wfo cka = null;

		protected internal wya Q = null;
	}

	
	// This class corresponds to the 'Delete' 
    // operation.  Delete operations include all operations that are labeled
    // as deleteable in the metadata operations.  
    internal class woC : woX, ar
    {
		public void VB(wya c) {
			L(c);
					
			whG LanguageService = (whG)c.fP("language.service");
			wfo StatementElement = LanguageService.BO("_query");
			
          
			string TableName = StatementElement.fA("table");

			wfo whereElem = c.BS();
					
			string idValue = whereElem.fA("id");


			string graph = "";
            string url = x.fA("Url");
			string resource;
            
            resource = string.Format("{0}me/{1}/{2}",url,TableName,idValue);


					
			if (wml.Z(TableName,"files"))
			{
                    graph = "drive/items";

                    resource = string.Format("{0}me/{1}/{2}", url, graph, idValue);
			}  
			else if (wml.Z(TableName,"conversations"))
			{
					string groupId = c.Bq("groupid");
					
					resource = string.Format("{0}groups/{1}/{2}/{3}", url, groupId, TableName, idValue);
			}

			
			x.SS("url",resource);
			x.SS("requesttype","DELETE");
			Q.xR((ar)new wQy(), x);
		}

		// Define the Name so the .service_info property can use this
        public string SP() {
				wUZ Result = new wUZ();

				Result.fJ("<rsb:info                     desc='Executes a request against Hubspot.'>");
				Result.fJ("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
				Result.fJ("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
				Result.fJ("</rsb:info>");

              
                string Schema = Result.ToString();
                return Schema;
        }
	}
    
    // This class corresponds to the 'Select' 
    // operation.  Select operations include all operations that are labeled
    // as queryable in the metadata operations.  
    internal class woE : wof, ar
    {

		protected internal wfo K = null;

		public void VB(wya c) {
			K(c);
			
			woX.c(c, this.l);


            whG LanguageService = (whG)c.fP("language.service");
			K = LanguageService.BO("_query");

            K.fA("OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");
			cjn= false;

			string filterValue = K.fA("ODataFilter");
			if (!filterValue.Contains("startswith"))
			{
				K.fA("OFFICE365_SELECT");
			}

			this.X(c);

		}

	}

}
