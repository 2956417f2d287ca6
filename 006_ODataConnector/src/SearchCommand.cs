/*
 * Runs an OData read for the current query's table and emits one output row per returned entity.
 * Execute first fills the shared Query settings from the query, the connection and the inputs: an
 * id, a direct URL or a paged rows@next link. It then makes several passes through
 * context.RunQuery, each clearing and refilling Entries: schema lookups for navigation properties,
 * an optional related-table relationship, key columns, a table lookup for the entity href, and
 * finally the EntityQuery itself. processResponseData then expands inline navigation data with
 * further EntityQuery runs and writes each row through emitRow. The order matters because later
 * passes read the urltype, url and key settings that earlier ones leave in Query.
 */
using System;

namespace ODataConnector
{
	internal class SearchCommand : ODataQueryBuilder, ICommand, IResultSink
	{
		/// <summary>
		/// Connection record from the language service, set in Execute and read again by emitRow
		/// for useidurl, so emitRow relies on Execute having run first.
		/// </summary>
		private EntityRecord _connection;
		private string _entitySet = "";
		private string _company = "";
		/// <summary>
		/// Maps each navigation property name to its target entity name; filled by findEntityNames
		/// from the schema's navtables and navtargets lists.
		/// </summary>
		private KeyedRegistry<string, string> _navigationTargets = new KeyedRegistry<string, string>();
		/// <summary>
		/// Maps each navigation property name to its collection flag as text; properties with no
		/// flag in the schema list default to true.
		/// </summary>
		private KeyedRegistry<string, string> _navigationCollections = new KeyedRegistry<string, string>();
		/// <summary>
		/// Serves both as the key of the company input and as the one table name that never gets a
		/// Company('...') segment.
		/// </summary>
		private static string _companyName = "Company";

		public SearchCommand() : base()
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
			this._connection = ls.Lookup("_connection");
			EntityRecord qry = ls.Lookup("_query");

			this._entitySet = qry.Get("table");
			this._company = Query.Get(_companyName);

			Query.Add("entityset", this._entitySet);
			// useidurl defaults to true when the connection leaves it unset; when it is false, the
			// key columns are looked up below and sent as keynames and keytypes instead.
			bool useIDURL = DelimitedListParser.ToBoolean(this._connection.Get("useidurl"), true);

			int currentRow = 0;
			int rowLimit = 0;
			// urltype starts as search. The id, directurl and rows@next blocks below overwrite it
			// in that order, so a rows@next link beats a direct URL, which in turn beats an id.
			Query.Add("urltype", "search");

			if(!DelimitedListParser.IsNullOrEmpty(context.GetInput("id")) && useIDURL) {
				Query.Add("url", context.GetInput("id"));
				Query.Add("urltype", "id");
			}
			if(!DelimitedListParser.IsNullOrEmpty(context.GetInput("inlinedata"))) {
				Query.Add("data", context.GetInput("inlinedata"));
			}
			if(!DelimitedListParser.IsNullOrEmpty(context.GetInput("directurl"))){
				Query.Add("directurl", context.GetInput("directurl"));
				Query.Add("url", context.GetInput("directurl"));
				Query.Add("urltype", "direct");
				if(!DelimitedListParser.IsNullOrEmpty(context.GetInput("urltype"))){
					Query.Add("urltype", context.GetInput("urltype"));
				}
			}
			// A rows@next value has the form offset|link, or is just a link. For 25|L, paging
			// restarts with currentRow 25 and url L, so the emitted offsets continue from 26.
			if(!(DelimitedListParser.IsNullOrEmpty(context.GetInput("rows@next")))){
				string nextPage = context.GetInput("rows@next");
				currentRow = 0;
				if(!DelimitedListParser.IsNullOrEmpty(qry.Get("limit"))){
					rowLimit = DelimitedListParser.ToInt(qry.Get("limit"));
					// With a limit, UseRowOffsets makes rows@next carry the offset prefix, so the
					// next call can keep counting against rowLimit.
					this.UseRowOffsets = true;
				}
				if(nextPage.IndexOf("|") > -1) {
					currentRow = DelimitedListParser.ToInt(StringHelper.Substring(nextPage, 0, nextPage.IndexOf("|")));
					nextPage = StringHelper.Substring(nextPage, nextPage.IndexOf("|")+1);
				}
				Query.Add("url", nextPage);
				Query.Add("directurl", nextPage);
				Query.Add("urltype", "direct");
			}
			Query.Add("query:table", qry.Get("table"));
			Query.Add("connectionobject", this._connection.Get("connectionobject"));

			Entries.Clear();
			context.RunQuery(new EntitySchemaQuery(), Query, this);
			// The first schema row carries the entity-level navigation lists that findEntityNames
			// reads.
			DataRow schemaEntry = (DataRow)Entries.Get(0);

			this.findEntityNames(schemaEntry);

			string navigateFromUrl = "";
			string relatedTable = "";
			// NavigateFromUrl is applied only to plain searches, not to id, direct or paged
			// requests.
			if(Query.Get("urltype").Equals("search") && !DelimitedListParser.IsNullOrEmpty(this._connection.Get("navigatefromurl"))){
				navigateFromUrl = this._connection.Get("navigatefromurl");
				// Trims one trailing slash. For Orders(1)/ this gives Orders(1); lastSlash is then
				// 0 and openParen is 6, so relatedTable is Orders.
				if(navigateFromUrl.LastIndexOf("/") + 1 == navigateFromUrl.Length){
					navigateFromUrl = StringHelper.Substring(navigateFromUrl, 0, navigateFromUrl.Length - 1);
				}
				int lastSlash = navigateFromUrl.LastIndexOf("/") + 1;
				int openParen = navigateFromUrl.LastIndexOf("(");
				// The entity set name must sit between the last slash and the last '('; any other
				// layout is rejected as an invalid Id.
				if(lastSlash == -1 || openParen == -1 || lastSlash > openParen){
					throw ErrorFactory.CreateException("Search","The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", new object[0]);
				}
				relatedTable = StringHelper.Substring(navigateFromUrl, lastSlash, openParen);
				Query.Add("query:table", relatedTable);
				Query.Add("connectionobject", this._connection.Get("connectionobject"));
				Entries.Clear();
				context.RunQuery(new EntitySchemaQuery(), Query, this);
				bool foundRelationship = false;
				// Searches the related table's columns for an Inline navigation column whose
				// target is the queried table. For a column InlineLines, the URL becomes
				// Orders(1)/Lines.
				for(int ix = 0; ix<Entries.Size(); ix++){
					DataRow relatedEntity = (DataRow)Entries.Get(ix);
					string relatedEntityName = relatedEntity.Get("other:int_columnname");
					if(DelimitedListParser.IsNullOrEmpty(relatedEntityName)){
						relatedEntityName = relatedEntity.Get("columnname");
					}
					string propertyName = relatedEntity.Get("columnname");
					if(relatedEntityName.ToLower().Equals(qry.Get("table").ToLower()) && propertyName.StartsWith("Inline")){
						navigateFromUrl = navigateFromUrl + "/" + StringHelper.Substring(propertyName, 6); //remove Inline
						foundRelationship = true;
						break;
					}
				}
				if(!foundRelationship){
					throw ErrorFactory.CreateException("Search","Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", new object[] { qry.Get("table") });
				}
			}

			ObjectList keyColumns = new ObjectList();
			// Without Id URLs the entity is addressed by its keys, so the key column names and
			// types are gathered as comma lists, e.g. OrderId,LineNo.
			if(!useIDURL){
				Query.Add("query:table", qry.Get("table"));
				Query.Add("connectionobject", this._connection.Get("connectionobject"));
				Entries.Clear();
				context.RunQuery(new EntitySchemaQuery(), Query, this);
				string keyNames = "";
				string keyTypes = "";
				for(int ix = 0; ix<Entries.Size(); ix++){
					DataRow column = (DataRow)Entries.Get(ix);
					bool isKey = DelimitedListParser.ToBoolean(column.Get("iskey"), false);
					string columnName = column.Get("other:int_columnname");
					if(DelimitedListParser.IsNullOrEmpty(columnName)){
						columnName = column.Get("columnname");
					}
					string columnType = column.Get("other:DataSourceDataType");
					// When no source data type is recorded, the type is derived from the system
					// type with ToEdmType.
					if(DelimitedListParser.IsNullOrEmpty(columnType)){
						columnType = ODataQueryBuilder.ToEdmType(column.Get("systemdatatype"));
					}
					// The "MelmeTro.Id" pseudocolumn is flagged as a key but is not a real entity
					// key, so it is skipped.
					if(isKey && !columnName.Equals("MelmeTro.Id")){
						if(keyNames.Length == 0){
							keyNames += columnName;
							keyTypes += columnType;
						} else {
							keyNames = keyNames + "," + columnName;
							keyTypes = keyTypes + "," + columnType;
						}
						keyColumns.Add(columnName);
					}
				}
				Query.Add("keynames", keyNames);
				Query.Add("keytypes", keyTypes);
			}

			string select = qry.Get("ODataSelect");
			// top, skip, select and orderby are set only when there is no direct URL; for a direct
			// or rows@next link they are left unset.
			if(DelimitedListParser.IsNullOrEmpty(Query.Get("directurl"))){
				if(!DelimitedListParser.IsNullOrEmpty(qry.Get("limit"))){
					Query.Add("top", qry.Get("limit"));
					rowLimit = DelimitedListParser.ToInt(qry.Get("limit"));
					this.UseRowOffsets = true;
				}
				Query.Add("skip", qry.Get("offset"));
				if(!DelimitedListParser.IsNullOrEmpty(select)){
					// Key columns are appended to a non-empty select. A key is skipped when its
					// name appears anywhere in the select text. For select Name and key OrderId,
					// the result is Name,OrderId.
					for(int ix = 0; ix<keyColumns.Size(); ix++){
						string keyName = (string)keyColumns.Get(ix);
						if(select.IndexOf(keyName) == -1){
							select = select + "," + keyName;
						}
					}
				}
				Query.Add("select", select);
				Query.Add("orderby", qry.Get("ODataOrderBy"));
			}
			Query.Add("filter", qry.Get("ODataFilter"));
			// The Filter input replaces the query filter only when the connection's pseudocolumns
			// setting is exactly *=*.
			if(!DelimitedListParser.IsNullOrEmpty(this._connection.Get("pseudocolumns"))){
				if(this._connection.Get("pseudocolumns").Equals("*=*")){
					if(!DelimitedListParser.IsNullOrEmpty(context.GetInput("Filter"))){
						Query.Add("filter", context.GetInput("Filter"));
					}
				}
			}
			if(!DelimitedListParser.IsNullOrEmpty(context.GetInput("QueryOptions"))){
				Query.Add("customqueryoptions", Query.Get("QueryOptions"));
			}
			// With a NavigateFromUrl, the table lookup targets the related table, and its href
			// becomes the base for the relative navigation URL.
			if(DelimitedListParser.IsNullOrEmpty(relatedTable)){
				Query.Add("tablename", qry.Get("table"));
			} else {
				Query.Add("tablename", relatedTable);
			}
			Query.Add("connectionobject", this._connection.Get("connectionobject"));
			Entries.Clear();
			context.RunQuery(new TableListQuery(), Query, this);

			if(Entries.Size() > 0){
				DataRow tableEntry = (DataRow)Entries.GetAt(0);
				string tableHref = tableEntry.Get("tablehref");
				Query.Add("kind", tableEntry.Get("tablekind"));
				// Without an href, the URL is built from BaseUrl and the table name. A
				// Company('...') segment is added, with spaces turned into %20, unless no company
				// is set or the table is Company itself.
				if(DelimitedListParser.IsNullOrEmpty(tableHref)){
					if(DelimitedListParser.IsNullOrEmpty(this._company) || StringHelper.AreEqual(_companyName, tableEntry.Get("TableName"))) {
						tableHref = this.BaseUrl + tableEntry.Get("TableName");
					} else {
						tableHref = this.BaseUrl + "Company('" + this._company.Replace(" ","%20") + "')/" + tableEntry.Get("TableName");
					}
				} else {
					// An existing href gets the company segment inserted before its last path
					// part: h/svc/Items with company My Co becomes h/svc/Company('My%20Co')/Items.
					if(!DelimitedListParser.IsNullOrEmpty(this._company)){
						string first = StringHelper.Substring(tableHref, 0, tableHref.LastIndexOf("/"));
						string company = StringHelper.AreEqual(_companyName, tableEntry.Get("TableName"))?"":"/Company('" + this._company.Replace(" ", "%20") + "')";
						string last = StringHelper.Substring(tableHref, tableHref.LastIndexOf("/"), tableHref.Length);
						tableHref = first + company + last;
					}
				}
				//for the navigateFromUrl, we want the href that doesn't have the Id, because
				//this href has to be used when inserting, deleting, or updating
				if(Query.Get("urltype").Equals("search")){
					Query.Add("url", tableHref);
					Query.Add("urltype", "entityhref");
					Query.Add("tablename",tableEntry.Get("TableName"));
					if(!DelimitedListParser.IsNullOrEmpty(navigateFromUrl)){
						// A relative navigation URL is resolved against the parent of the table
						// href: for href h/svc/Lines and Orders(1)/Lines, the url becomes
						// h/svc/Orders(1)/Lines.
						if(!(navigateFromUrl.ToLower().StartsWith("http://") || navigateFromUrl.ToLower().StartsWith("https://"))){
							int lastSlash = tableHref.LastIndexOf("/");
							if(lastSlash == tableHref.Length - 1){
								tableHref = StringHelper.Substring(tableHref, 0, tableHref.Length - 1);
								lastSlash = tableHref.LastIndexOf("/");
							}
							navigateFromUrl = StringHelper.Substring(tableHref, 0, lastSlash) + "/" + navigateFromUrl;
						}
						Query.Add("url", navigateFromUrl);
					}
				}
				Query.Add("tablehref",tableHref);
			}

			// Runs after all URL settings are in Query and before the entity query.
			DetectODataVersion(Query);

			Entries.Clear();
			context.RunQuery(new EntityQuery(), Query, this);

			// The rows are copied because processResponseData clears and refills Entries for the
			// inline queries while it walks this list.
			ObjectList responseRows = this.CopyList(Entries);
			this.processResponseData(responseRows, currentRow, rowLimit);
		}

		public string GetSearchInfo()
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
		/// rowOffset is the number of rows already returned and rowLimit is the page size, where 0
		/// means no limit.
		/// </summary>
		private void processResponseData(ObjectList responseList, int rowOffset, int rowLimit)
		{
			string singleNavTable = "";
			// singleNavTable is the first navigation property, in registry key order, whose
			// collection flag is false; inline data for it is queried as an entity href rather
			// than by id.
			KeyEnumerator navKeys = this._navigationCollections.Keys();
			while(navKeys.MoveNext()){
				string navTable = (string)navKeys.Current();
				if(!DelimitedListParser.ToBoolean(this._navigationCollections.Get(navTable), true)){
					singleNavTable = navTable;
					break;
				}
			}

			string nextLink = "";
			if(responseList.Size() > 0){
				// The next-page link is taken from the last row and written out with each emitted
				// row.
				nextLink = ((DataRow)responseList.GetAt(responseList.Size()-1)).Get("meta:nextpage");
			}

			for(int ix=0; ix < responseList.Size(); ix++){
				DataRow currentResult = (DataRow)responseList.GetAt(ix);

				ObjectList inlineColumns = currentResult.Find("odata:inline*");
				if(inlineColumns.Size() > 0){
					for(int i=0; i < inlineColumns.Size(); i++){
						string inlineProperty = (string)inlineColumns.Get(i);
						// Starting at index 12 drops the odata:inline prefix. The remaining name
						// is then mapped back to the lowercased navigation property whose target
						// matches it.
						string strippedName = StringHelper.Substring(inlineProperty, 12);
						string inlineEntityName = strippedName;
						navKeys = this._navigationTargets.Keys();
						while(navKeys.MoveNext()){
							string navTable = (string)navKeys.Current();
							string navTarget = this._navigationTargets.Get(navTable);
							if(navTarget.ToLower().Equals(strippedName)){
								inlineEntityName = navTable.ToLower();
								break;
							}
						}
						if(!DelimitedListParser.IsNullOrEmpty(singleNavTable) && singleNavTable.ToLower().Equals(inlineEntityName)){
							Query.Add("urltype","entityhref");
						} else {
							Query.Add("urltype","id");
						}
						Query.Add("data",currentResult.Get(inlineProperty));
						Entries.Clear();
						// Rows from this nested query land in Entries, which is why the caller
						// passes a copy of the rows.
						Host.RunQuery(new EntityQuery(), Query, this);
					}
				}

				rowOffset++;
				// The offset is counted before the limit check. With rowLimit 2 and a starting
				// offset of 0, the third row gets offset 3 and is skipped, although its inline
				// data has already been queried.
				if(rowOffset > rowLimit && rowLimit > 0) continue;
				this.emitRow("",currentResult,rowOffset);
				// rows@next is offset|link when offsets are in use, e.g. 2|L after the second row,
				// so the next call resumes counting at 2.
				Host.SetOutput("rows@next", this.UseRowOffsets && !DelimitedListParser.IsNullOrEmpty(nextLink) ? rowOffset + "|" + nextLink : nextLink);
				Host.Emit();
				UsedColumnNames.Clear();
			}
		}

		/// <summary>
		/// Writes the row's columns with their source prefixes removed: entry:id only when Id URLs
		/// are on, entry:inline* columns, entry:entry_etag as etag, and every properties:, odata:
		/// and oauth: value.
		/// </summary>
		private void emitRow(string prefix, DataRow row, int rowOffset)
		{
			ObjectList names = row.Find("entry:*");
			for(int ix=0; ix < names.Size(); ix++){
				string name = (string)names.Get(ix);
				if(name.StartsWith("entry:")){
					if((DelimitedListParser.ToBoolean(this._connection.Get("useidurl"), true) && name.Equals("entry:id")) || name.StartsWith("entry:inline")){
						string colName = DelimitedListParser.ReplaceAll(name, "entry:", "");
						WritePrefixedColumn(prefix, colName, row.GetValue(name, 1));
					} else if(name.Equals("entry:entry_etag")){
						string colName = DelimitedListParser.ReplaceAll(name, "entry:entry_", "");
						WritePrefixedColumn(prefix, colName, row.GetValue(name, 1));
					}
				}
			}
			names = row.Find("properties:*");
			for(int ix=0; ix < names.Size(); ix++){
				string name = (string)names.Get(ix);
				if(name.StartsWith("properties:")){
					string colName = DelimitedListParser.ReplaceAll(name, "properties:", "");
					WritePrefixedColumn(prefix, colName, row.GetValue(name, 1));
				}
			}
			names = row.Find("odata:*");
			for(int ix=0; ix < names.Size(); ix++){
				string name = (string)names.Get(ix);
				string colName = DelimitedListParser.ReplaceAll(name, "odata:", "");
				WritePrefixedColumn(prefix, colName, row.GetValue(name, 1));
			}
			ObjectList oauthNames = row.Find("oauth:*");
			for(int ix=0; ix < oauthNames.Size(); ix++){
				string name = (string)oauthNames.Get(ix);
				string colName = DelimitedListParser.ReplaceAll(name, "oauth:", "");
				WritePrefixedColumn(prefix, colName, row.GetValue(name, 1));
			}
			if(!DelimitedListParser.IsNullOrEmpty(row.GetValue("meta:nextpage", 1))){
				// Also writes rows@next when the row itself carries meta:nextpage, in the same
				// offset|link form.
				WriteColumn("rows@next", this.UseRowOffsets ? rowOffset + "|" + row.GetValue("meta:nextpage", 1) : row.GetValue("meta:nextpage", 1));
			}
		}

		/// <summary>
		/// Splits the comma lists and pairs them by position, but only when the table and target
		/// counts match; missing collection flags default to true. For A,B with X,Y and false, A is
		/// marked as a non-collection and B as a collection.
		/// </summary>
		private void findEntityNames(DataRow schemaEntry)
		{
			string[] navTables = new string[0];
			string[] navTargets = new string[0];
			string[] navIsCollection = new string[0];
			if(!DelimitedListParser.IsNullOrEmpty(schemaEntry.Get("navtables"))){
				navTables = DelimitedListParser.Split(schemaEntry.Get("navtables"), ",");
			}
			if(!DelimitedListParser.IsNullOrEmpty(schemaEntry.Get("navtargets"))){
				navTargets = DelimitedListParser.Split(schemaEntry.Get("navtargets"), ",");
			}
			if(!DelimitedListParser.IsNullOrEmpty(schemaEntry.Get("naviscollection"))){
				navIsCollection = DelimitedListParser.Split(schemaEntry.Get("naviscollection"), ",");
			}
			if(navTables.Length == navTargets.Length){
				for(int ix=0; ix < navTables.Length; ix++){
					this._navigationTargets.Put(navTables[ix], navTargets[ix]);
					if(navIsCollection.Length > ix){
						this._navigationCollections.Put(navTables[ix], navIsCollection[ix]);
					} else {
						this._navigationCollections.Put(navTables[ix], "true");
					}
				}
			}
		}

		/// <summary>
		/// Sink for every RunQuery issued with this command, so the results of each pass land in
		/// the shared Entries list.
		/// </summary>
		public void ReceiveRow(EntityRecord record)
		{
			DataRow row = ((EntityRecordAccessor)record).ToDataRow();
			Entries.Add(row);
		}
	}
}
