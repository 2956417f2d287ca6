/*
 * Updates OData entities in one of two ways. Without UPDATESELECT, Execute reads the table schema,
 * sends each column that has an input value as a name, value and type triple along with a key
 * filter, and runs one EntityWriteCommand. With UPDATESELECT, it resolves the table named by the
 * temporary table in that statement and runs the statement to get one row per entity. It then
 * builds a multipart batch with one MERGE or PATCH part per row, sends it with BatchCommand, and
 * records each row's outcome in LastResultInfo#TEMP. Both paths share Query and Entries with the
 * base builder and clear Entries before each query.
 */
using System;

namespace ODataConnector
{
	internal class UpdateCommand : ODataQueryBuilder, ICommand, IResultSink
	{
		public UpdateCommand()
		{
		}

		/// <summary>
		/// Processes the given context.
		/// </summary>
		/// <param name="context">Context to process.</param>
		public void Execute(ReaderContext context)
		{
			Initialize(context);
			ServiceHost ls = (ServiceHost)context.GetObject("language.service");
			EntityRecord con = ls.Lookup("_connection");
			EntityRecord qry = ls.Lookup("_query");

			// Both flags default to true. With Id URLs on, the id column is not sent as a
			// property; with ETags on, the etag column is skipped and batch parts get If-Match
			// headers.
			bool useIDURL = DelimitedListParser.ToBoolean(con.Get("useidurl"), true);
			bool useEtags = DelimitedListParser.ToBoolean(con.Get("useetags"), true);

			string company = Query.Get("company");
			string updateSelect = qry.Get("UPDATESELECT");

			//without an UPDATESELECT a single entity is updated
			if(DelimitedListParser.IsNullOrEmpty(updateSelect)){
				Query.Add("query:table", qry.Get("table"));
				Query.Add("connectionobject", con.Get("connectionobject"));
				Entries.Clear();
				context.RunQuery(new EntitySchemaQuery(),Query,this);

				for(int i=0; i < Entries.Size(); i++)
				{
					DataRow result = (DataRow)Entries.Get(i);
					// Entity name and namespace are taken from the first schema row only, and only
					// when both are present.
					if(i == 0 && !(DelimitedListParser.IsNullOrEmpty(result.Get("entityname"))) && !DelimitedListParser.IsNullOrEmpty(result.Get("schemanamespace")))
					{
						Query.Add("entityname",result.Get("entityname"));
						Query.Add("schemanamespace",result.Get("schemanamespace"));
					}

					string sysDataType = result.Get("other:datasourcedatatype");
					if(DelimitedListParser.IsNullOrEmpty(sysDataType)){
						sysDataType = ODataQueryBuilder.ToEdmType(result.Get("systemdatatype"));
					}
					string isMapped = result.Get("other:int_columnname");
					bool isCollection = false;
					if(!DelimitedListParser.IsNullOrEmpty(result.Get("other:iscollection"))){
						isCollection = DelimitedListParser.ToBoolean(result.Get("other:iscollection"),false);
					}
					// Collection columns get their type wrapped, e.g. Edm.String becomes
					// #Collection(Edm.String).
					if(isCollection) {
						sysDataType = "#Collection(" + sysDataType + ")";
					}
					// Columns whose internal name starts with MelmeTro. are skipped.
					if(!DelimitedListParser.IsNullOrEmpty(isMapped) && isMapped.StartsWith("MelmeTro.")){
						//if this is an omitted pseudocolumn, we just move on
						continue;
					}
					if(DelimitedListParser.IsNullOrEmpty(isMapped)){
						isMapped = result.Get("columnname");
						if(isMapped.ToLower().Equals("id") && useIDURL){
							continue;
						} 
						if(isMapped.ToLower().Equals("etag") && useEtags){
							continue;
						}
					}
					//make sure the column is part of the current values
					if(Host.GetInput(result.Get("columnname")) == null) {
						continue;
					}
					// The three # entries are added together for each column, so name, value and
					// type stay aligned.
					Query.Add("propertyname#", isMapped);
					Query.Add("propertyvalue#",Host.GetInput(result.Get("columnname")));
					Query.Add("propertytype#", sysDataType);
				}
				Query.Add("entityset", qry.Get("table"));
				// BuildKeyFilter reads the settings collected above, so it must run after the
				// column loop.
				Query.Add("id", BuildKeyFilter(false,Query));

				DetectODataVersion(Query);
				Entries.Clear();
				context.RunQuery(new EntityWriteCommand(), Query, this);

				// When the write result has no id, the input id is echoed back as the output id.
				if(useIDURL && Entries.Size() > 0){
					DataRow firstResult = (DataRow)Entries.Get(0);
					if(DelimitedListParser.IsNullOrEmpty(firstResult.Get("id"))) {
						Host.SetOutput("id",Host.GetInput("id"));
					}
				}
				ProcessAllEntries();
			} else {
				//perform a bulk update
				Guid batchGuid = Guid.NewGuid();

				// Two GUIDs give distinct batch and changeset boundaries; each part below is
				// framed by these boundary strings with CRLF line ends.
				string batchId = batchGuid.ToString();
				TextBuilder buildingBatch = new TextBuilder();
				buildingBatch.Append("--batch_" + batchId + "\r\n");
				batchGuid = Guid.NewGuid();
				string changesetId = batchGuid.ToString();
				buildingBatch.Append ("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
				string tempUpdate = "";
				// The temporary table follows FROM. For SELECT ... FROM [Orders#TEMP], tempUpdate
				// is [Orders#TEMP]; dropping its first and last characters gives Orders#TEMP, and
				// cutting at # gives Orders.
				if(updateSelect.IndexOf(" FROM ") > 0){
					tempUpdate = StringHelper.Substring(updateSelect, updateSelect.IndexOf(" FROM ") + 6);
				}
				if(tempUpdate.Equals("")) {
					throw ErrorFactory.CreateException("Update","Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
				}
				string tableName = "";
				tableName = StringHelper.Substring(tempUpdate, 1, tempUpdate.Length - 1);
				tableName = StringHelper.Substring(tableName, 0, tableName.IndexOf("#"));

				Query.Add("tablename",tableName);
				Query.Add("connectionobject",ConnectionSettings.GetConnectionObject(context));
				Entries.Clear();
				context.RunQuery(new TableListQuery(), Query, this);
				if(Entries.Size() == 0){
					throw ErrorFactory.CreateException("Update","Unable to find a table that matches {0}.", new object[] { context.GetInput("tablename") });
				}
				tableName = ((DataRow)Entries.Get(0)).Get("tablename");
				string tableHref = ((DataRow)Entries.Get(0)).Get("tablehref");
				string odataUrl = StringHelper.Substring(tableHref, tableHref.IndexOf("://") + 3);
				if(odataUrl.IndexOf("/") > -1){
					odataUrl = StringHelper.Substring(odataUrl, 0, odataUrl.IndexOf("/"));
				}

				string entityName = "";
				string entityNamespace = "";
				NameValueList orderedColumns = new NameValueList();
				NameValueList inlineKeyRelationships = new NameValueList();

				//now we load the columns that apply to this table
				Query.Add("query:table",tableName);
				Query.Add("connectionobject",ConnectionSettings.GetConnectionObject(context));
				Entries.Clear();
				context.RunQuery(new EntitySchemaQuery(), Query, this);

				entityNamespace = ((DataRow)Entries.Get(0)).Get("schemanamespace") ;
				entityName = ((DataRow)Entries.Get(0)).Get("entityname");

				// The version starts at 3, may be set by the connection's odataversion, and is
				// then replaced by the first schema row's detected_odata_version, which defaults
				// to 4.
				double version = 3.0;
				if(!DelimitedListParser.IsNullOrEmpty(con.Get("odataversion")) && DelimitedListParser.IsNumber(con.Get("odataversion"))){
					version = DelimitedListParser.ToDouble(con.Get("odataversion"), 3);
				}

				if(!DelimitedListParser.IsNullOrEmpty(company)){
					Query.Add("customurlparams","company=" + company.Replace(" ","%20"));
				}

				for(int i=0; i < Entries.Size(); i++)
				{
					DataRow result = (DataRow)Entries.Get(i);
					// SessionSettings serves as a column record: Name is the visible name,
					// Description the internal name, Path the system type, Url the source type,
					// Token the namespace, IsVisible the collection flag and IsEnabled the key
					// flag.
					SessionSettings column = new SessionSettings();
					column.Name = result.Get("columnname");
					column.Description = result.Get("other:int_ColumnName");
					if(DelimitedListParser.IsNullOrEmpty(column.Description)) {
						column.Description = column.Name;
					}

					if(column.Description.StartsWith("MelmeTro."))
					{
						//if this is an omitted pseudocolumn, we just move on
						continue;
					}
					column.Path = result.Get("SystemDataType");
					column.Url = result.Get("other:DataSourceDataType");
					column.Token = result.Get("SchemaNamespace");
					bool isKey = DelimitedListParser.ToBoolean(result.Get("iskey"), false);
					if(!DelimitedListParser.IsNullOrEmpty(result.Get("other:iscollection"))) {
						column.IsVisible = DelimitedListParser.ToBoolean(result.Get("other:iscollection"), false);
					}
					column.IsEnabled = isKey;
					
					if(isKey){
						// Keys map internal name to visible name; the visible name is later used
						// to read key values from each row and to name the LastResultInfo columns.
						inlineKeyRelationships.Put(column.Description, column.Name);
					}
					// Columns are keyed by lowercased visible name and handed to BuildEntityKey
					// and ApplyEntryValues.
					orderedColumns.Put(column.Name.ToLower(), column);
					if ( i==0 )
					{
						version = DelimitedListParser.ToDouble(result.Get("detected_odata_version"), 4);
					}
				}

				string odataType = "application/atom+xml";
				// JSON is used only when the connection asks for it and the version is at least 4;
				// otherwise the body is Atom XML.
				if(!DelimitedListParser.IsNullOrEmpty(con.Get("dataformat")) && con.Get("dataformat").ToUpper().Equals("JSON") && version >= 4){
					odataType = "application/json";
				}
				ObjectList keyValues = new ObjectList();
				// Runs UPDATESELECT with this command as the sink. Each row is one entity with its
				// new values, and the first row's column names list which columns were set.
				ExecuteQuery(updateSelect,true, this, true);
				if(Entries.Size() > 0){
					//load the columns that were set on the SELECT
					ObjectList setQueryCols = ((DataRow)Entries.GetAt(0)).Find("*");
					for(int i=0; i < Entries.Size(); i++){
						//each separate ID along with its new column values is a separate
						//update request in the batch.
						DataRow row = (DataRow)Entries.Get(i);
						string preRowETag = row.Get("etag");
						// idValue is the entity URL from BuildEntityKey; it is both the request
						// target and the id in the body.
						string idValue = this.BuildEntityKey(orderedColumns, row, tableHref, version);

						buildingBatch.Append ("--changeset_" + changesetId + "\r\n");
						buildingBatch.Append("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");

						buildingBatch.Append ("MERGE " + idValue + " HTTP/1.1\r\n" +
							"Host: " + odataUrl + "\r\n" +
							"Accept-Encoding: gzip, deflate\r\n" + 
							"Content-Type: " + odataType + "\r\n" +
							"Content-ID: " + (i+1) + "\r\n");
						if(odataType.Equals("application/atom+xml")){
							buildingBatch.Append("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
						} else {
							buildingBatch.Append("accept: application/json\r\n");
						}
						// With ETags on, a row without an etag gets If-Match: *, so its update
						// does not depend on a stored version.
						if(useEtags){
							if(!DelimitedListParser.IsNullOrEmpty(preRowETag)){
								buildingBatch.Append("If-Match: " + preRowETag + "\r\n");
							} else {
								buildingBatch.Append("If-Match: *\r\n");
							}
						}
						// x-http-method is PATCH for version 4 and up, and MERGE below that.
						if(version >= 4){
							buildingBatch.Append("x-http-method: PATCH\r\n\r\n");
						} else {
							buildingBatch.Append("x-http-method: MERGE\r\n\r\n"); 
						}

						// keyValues keeps, for each row and in batch order, either the Id URL or
						// the key column values, so results can be matched by position later.
						NameValueList idColumnValue;
						if(useIDURL){
							idColumnValue = new NameValueList();
							idColumnValue.Put("Id",idValue);
							keyValues.Add(idColumnValue);
						} else {
							idColumnValue = new NameValueList();
							KeyEnumerator iter = inlineKeyRelationships.Keys();
							while(iter.MoveNext()){
								string keyName = (string)iter.Current();
								string colName = (string)inlineKeyRelationships.GetValue(keyName);
								idColumnValue.Put(colName, row.Get(colName));
							}
							keyValues.Add(idColumnValue);
						}

						ObjectList atomXmlHierarchy = new ObjectList();
						NameValueList nonKeyColumns = new NameValueList();

						// ApplyEntryValues fills the hierarchy and non-key column lists from the
						// row's set columns, and the chosen body builder then serializes them.
						ApplyEntryValues(atomXmlHierarchy, nonKeyColumns, row, setQueryCols, orderedColumns);

						string atomMsg = "";
						if(odataType.Equals("application/atom+xml")){
							atomMsg = BuildXmlEntityWithId(atomXmlHierarchy, nonKeyColumns, version, entityNamespace, entityName, idValue);
						} else {
							atomMsg = this.BuildJsonEntityWithId(atomXmlHierarchy, nonKeyColumns, version, entityNamespace, entityName, idValue);
						}
						buildingBatch.Append(atomMsg + "\r\n\r\n");
					}
				}
				buildingBatch.Append ("--changeset_" + changesetId + "--\r\n\r\n");
				buildingBatch.Append ("--batch_" + batchId + "--\r\n");
				Query.Add("batchid",batchId);
				Query.Add("postdata",buildingBatch.ToString());
				Query.Add("continueonerror",con.Get("continueonerror"));
				DetectODataVersion(Query);
				Entries.Clear();
				context.RunQuery(new BatchCommand(), Query, this);

				//build a table of the returned results
				ExecuteQuery("DROP TABLE LastResultInfo#TEMP",false,null,false);

				string createTempTable ="";
				// With Id URLs the table has an Id column; otherwise it has one VARCHAR(255)
				// column per key, named after the visible key names.
				if(useIDURL){
					createTempTable = "CREATE TABLE LastResultInfo#TEMP (Id VARCHAR(2000), Success Boolean, ErrorStatusCode Integer, ErrorMessage VARCHAR(2000))";
				} else {
					KeyEnumerator iter = inlineKeyRelationships.Keys();
					string keyCols = "";
					while(iter.MoveNext()){
						if(keyCols.Length > 0){
							keyCols += ", ";
						}
						string keyName = (string)iter.Current();
						string colName = (string)inlineKeyRelationships.GetValue(keyName);
						keyCols = keyCols + colName + " VARCHAR(255)";
					}
					keyCols += ", Success Boolean, ErrorStatusCode Integer, ErrorMessage VARCHAR(2000)";
					createTempTable = "CREATE TABLE LastResultInfo#TEMP (" + keyCols + ")";
				}
				ExecuteQuery(createTempTable,false,null,false);

				// Batch results and sent rows are paired by index up to the smaller count, so
				// extra entries on either side are left out.
				int minRows = (Entries.Size() > keyValues.Size()) ? keyValues.Size() : Entries.Size();
				for(int i=0; i<minRows; i++){
					createTempTable = "";
					NameValueList idColumnValue = (NameValueList)keyValues.Get(i);
					DataRow linedUpresult = (DataRow)Entries.GetAt(i);
					if(useIDURL)
					{
						string cleanedId = EscapeQuotes((string)idColumnValue.GetValue("Id"));
						string cleanedErrorMessage = EscapeQuotes(linedUpresult.Get("error_message"));
						// Success is true when the result has no error_message; the bool is
						// written as its C# text, True or False.
						bool isSuccess = DelimitedListParser.IsNullOrEmpty(cleanedErrorMessage);
						createTempTable = "INSERT INTO LastResultInfo#TEMP (Id, Success, ErrorMessage) VALUES ('" + cleanedId + "', '" + isSuccess + "', '" + cleanedErrorMessage + "')";
					}
					else		//non-id-url will have more columns and no notation of which row this is in the output
					{
						TextBuilder columnValues = new TextBuilder();
						TextBuilder columnNames = new TextBuilder();
						columnNames.Append ("Success, ErrorMessage");
						columnValues.Append ("'" + DelimitedListParser.IsNullOrEmpty(linedUpresult.Get("error_message")) + "', '" +  EscapeQuotes(linedUpresult.Get("error_message")) + "'");

						KeyEnumerator iter = inlineKeyRelationships.Keys();
						while(iter.MoveNext()){
							columnValues.Append(", ");
							columnNames.Append(", ");
							string keyName = (string)iter.Current();
							string colName = (string)inlineKeyRelationships.GetValue(keyName);
							columnValues.Append("'" + EscapeQuotes((string)idColumnValue.GetValue(colName)) + "'");
							columnNames.Append(colName);
						}
						createTempTable = "INSERT INTO LastResultInfo#TEMP (" + columnNames.ToString() + ") VALUES (" + columnValues.ToString() + ")";
					}
					ExecuteQuery(createTempTable,true,null,false);
				}

				//this is a local temp table, clean it up
				ExecuteQuery("DROP TABLE " + tempUpdate,false,this, false);
			}
		}

		public string GetUpdateInfo()
		{
			TextBuilder helpDesc = new TextBuilder();
			helpDesc.Append("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			helpDesc.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			helpDesc.Append("<output name='id'             desc='Id of the returned entity.' />");
			helpDesc.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			helpDesc.Append("</rsb:info>");

			return helpDesc.ToString();
		}

		/// <summary>
		/// Sink for every query run with this command. Each record becomes a DataRow in the shared
		/// Entries list, which holds schema rows, select rows and batch results in turn.
		/// </summary>
		public void ReceiveRow(EntityRecord record)
		{
			DataRow row = ((EntityRecordAccessor)record).ToDataRow();
			Entries.Add(row);
		}
	}
}
