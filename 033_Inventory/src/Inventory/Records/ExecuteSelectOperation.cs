/*
 * Runs a select against a list in three nested steps. GetListsQuery resolves the requested table
 * to an internal list name, GetColumnsOperation loads that list's columns, and ListItemsOperation
 * fetches the items, which ProcessPage turns into output columns. Each nested call collects its
 * results into Rows through CollectRow, so Rows is cleared before every call and read right after
 * it. Column metadata goes into two parallel maps keyed by lowercased internal name, one holding
 * output names and one holding data types, and ProcessPage reads both to decode each raw value. A
 * row limit from the query, together with the static rowCount, decides how many rows are emitted
 * and whether a continuation marker is passed on.
 */
using System;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Diagnostics;

namespace Inventory.Records
{
	internal class ExecuteSelectOperation : ListOperationBase, IActivity, IListHost
	{
		/// <summary>
		/// Set when the matched list's base template is Events. ProcessPage then writes no
		/// rows@next marker and instead checks whether a full page came back.
		/// </summary>
		internal bool ExpandRecurrence = false;
		/// <summary>
		/// Row cap taken from the query's limit; -1 means no cap.
		/// </summary>
		int rowLimit = -1;
		/// <summary>
		/// Both maps use the same keys and hold RowCollections of equal length, so index i in one
		/// matches index i in the other. Several output columns can share one internal name.
		/// </summary>
		FieldMap columnNames = new FieldMap();
		FieldMap columnTypes = new FieldMap();
		
		public void Run(ActivityContext context)
		{			
			this.Prepare(context);
			LanguageService language = (LanguageService) context.gg("language.service");
			ParameterBag query = language.WJ("_query");
			ParameterBag connection = language.WJ("_connection");
			Parameters.SR("connectionobject", connection.gR("connectionobject"));
			Parameters.SR("tablename", context.gU("table"));
			this.Rows.Clear();
			((ActivityRunner)context).kg(new GetListsQuery(), this.Parameters, this);
			// Picks the first list whose display name equals the requested table, ignoring case,
			// and points both list and query:table at that list's internal name.
			for ( int index = 0; index < this.Rows.x(); index++) {
				DataRow list = (DataRow) this.Rows.u(index);
				if (list.u("tablename").ToLower().Equals(context.gU("Table").ToLower())) { 
					this.Parameters.SR("list", list.u("internaltablename"));
					this.Parameters.SR("query:table", list.u("internaltablename"));			
					if (list.u("basetemplate").Equals("Events")) {
						Parameters.SR("expandrecurrence","True");
						ExpandRecurrence = true;
					}
					break;
				}
			}
			
			// When no list matched, the table name is used exactly as given.
			if (ListUtil.KX(this.Parameters.gR("list")))
			{
				this.Parameters.SR("list", context.gU("Table"));
				this.Parameters.SR("query:table", context.gU("Table"));
			}

			if (!ListUtil.KX(context.gU("id")))
			{
				this.Parameters.SR("rec:id", context.gU("id"));
			}

			this.Rows.Clear();
			((ActivityRunner)context).kg(new GetColumnsOperation(), this.Parameters, this);
			
			if (query != null)
			{
				if (!ListUtil.KX(query.gR("limit")))
				{
					rowLimit = ListUtil.KL(query.gR("limit"));
				}
			}
			// A rows@next value from an earlier page is forwarded as itemmarker so the fetch
			// continues after it. Without one, this is a first page and the shared counter
			// restarts at zero.
			if (!ListUtil.KX(this.Parameters.gR("rows@next"))) {
				this.Parameters.SR("itemmarker", this.Parameters.gR("rows@next"));
			
			} else {
				rowCount = 0;
			}
			
			// Returns before any fetch once earlier pages have reached the limit. For example,
			// with limit 50 and rowCount 50, no request is made.
			if ((rowLimit > -1) && (rowCount >= rowLimit))
			{
				return;
			}

			string key;
			
			RowCollection names;
			RowCollection types;
			for (int index = 0; index < this.Rows.x(); index++)
			{
				DataRow column = (DataRow) this.Rows.u(index);
				// The key is lowercased for both maps, while ProcessPage looks fields up without
				// lowercasing, so matches depend on the case of the incoming field names.
				key = ListUtil.b(column.u("internalcolumnname"), column.u("columnname"));
                // A repeated key appends to its existing pair of lists rather than replacing them,
                // which keeps names and types aligned by index.
                if (this.columnNames.ContainsKey(key.ToLower()))
                {
                    names = ((RowCollection)columnNames.d(key.ToLower()));
                    types = ((RowCollection)columnTypes.d(key.ToLower()));
                    names.Add(column.u("columnname"));
					types.Add(column.u("DataSourceDataType"));
					
                }
                else
                {
					names = new RowCollection();
					types = new RowCollection();
					names.Add(column.u("columnname"));
					types.Add(column.u("DataSourceDataType"));
					this.columnNames.Sv(key.ToLower(), names);
					this.columnTypes.Sv(key.ToLower(), types);
                }
				// internalname# is written once per column, with the key in its original case.
				this.Parameters.SR("internalname#", key);
			}
			
			this.Parameters.SR("fields", query.gR("SelectColumns"));

			// A CAMLQuery value in the context takes precedence over the one in the query bag.
			if (!ListUtil.KX(context.gU("CAMLQuery")))
			{
				this.Parameters.SR("filter", context.gU("CAMLQuery"));
			}
			else
			{
				this.Parameters.SR("filter", query.gR("CAMLQuery"));
			}
			
			if (!ListUtil.KX(context.gU("QueryOptions")))
			{
				this.Parameters.SR("queryoptions", context.gU("QueryOptions"));
			}
			
			// Page size is reduced so that one page cannot pass the limit. For example, page size
			// 100, limit 250 and rowCount 200 give maxresults 50.
			if (!ListUtil.KX(connection.gR("pagesize"))){
				int maxResults = ListUtil.KL(connection.gR("pagesize"));
				if ((rowLimit > -1) && ((rowCount + maxResults) > rowLimit)) {
					maxResults = rowLimit - rowCount;
				}
				this.Parameters.SR("maxresults", maxResults + "");
			}

			this.Rows.Clear();
			((ActivityRunner)context).kg(new ListItemsOperation(), this.Parameters, this);
			this.ProcessPage();
			
		}

		
		/// <summary>
		/// Walks the collected items in order, writes each mapped column, then emits the row. It
		/// depends on Run having filled columnNames, columnTypes and rowLimit first.
		/// </summary>
		public void ProcessPage()
		{
			LanguageService language = (LanguageService) Context.gg("language.service");
			ParameterBag connection = language.WJ("_connection");
			// The default of 1000 matters only for the truncation check on recurrence-expanded
			// lists.
			int pageSize = 1000;
			bool done = false;
			bool createMultiLookupIds = ListUtil.x(connection.gR("createmultilookupidcolumns"), true);
			bool createIds = ListUtil.x(connection.gR("createidcolumns"), true);
			if (!ListUtil.KX(connection.gR("pagesize"))) {
				pageSize = ListUtil.KL(connection.gR("pagesize"));
			}
			
			for (int index = 0; index < this.Rows.x() && !done; index++)
			{
				DataRow row = (DataRow) this.Rows.u(index);
				RowCollection fields = row.M("");
				for (int field = 0; field < fields.x(); field++)
				{
					string key = (string) fields.b(field);
					key = StringUtil.r(key, 4);
                    if (this.columnNames.ContainsKey(key))
                    {
                        RowCollection names = (RowCollection)columnNames.d(key);						
						
						RowCollection types = (RowCollection)columnTypes.d(key); 
						String rawValue = row.u(key);

						// Each alias registered for this internal name gets its own decoded copy
						// of the same raw value.
						for (int alias = 0; alias < types.x(); alias++) {
							string name = (string) names.u(alias);
							string type = (string) types.u(alias);
							type = type.ToLower();							
							string value = rawValue;
							// Calculated and computed values have type prefixes such as 'float;#'
							// removed. A value that then starts with 'error;#' ends the alias
							// loop, so the remaining aliases of this field get nothing from this
							// row.
							if (type.StartsWith("calculated") || type.StartsWith("computed")) {
								value = value.Replace("datetime;#", "");
								value = value.Replace("boolean;#", "");
								value = value.Replace("float;#", "");
								value = value.Replace("string;#", "");
								if (value.StartsWith("error;#")) {
									break;
								}
							} else if ((createIds && createMultiLookupIds && type.Equals("lookupmulti")) || type.Equals("lookup") || type.Equals("user") || type.Equals("taxonomyfieldtype")) {
								// Lookup, user and taxonomy values, and multi-lookup values when
								// both id flags hold, pass the position just after the first ';#'
								// to StringUtil.r. A separator at position 0, or none at all,
								// leaves the value as is.
								if (value.IndexOf(";#") > 0) {
									value = StringUtil.r(value, (value.IndexOf(";#") + 2));
								}
							} else if (createIds && (type.Equals("user_id") || type.Equals("lookup_id") || type.Equals("taxonomyfieldtype_id") || type.Equals("lookupmulti_id"))) {
								// The matching _id types are handled only when createIds holds;
								// they call StringUtil.L with 0 and the separator position.
								if ((value.IndexOf(";#") > 0)) {
									value = StringUtil.L(value, 0, value.IndexOf(";#"));
								}
							}
							// The same ListUtil.Ks name feeds both the value and
							// AddStandardColumns, so derived columns follow the same naming.
							this.Context.Uc(ListUtil.Ks(name), value);
							this.AddStandardColumns(ListUtil.Ks(name), value);
						}
                        
                    }
				}
				// Once rowCount has reached the limit, this row is the last one processed, and no
				// rows@next marker is written for it.
				if ((rowLimit > -1) && (rowCount >= rowLimit)) {
					done = true;
				}
				if (!done) {
					if (!ExpandRecurrence) {
						this.Context.Uc("rows@next", row.u("itemmarker"));
					} else if (!(rowLimit > 0 && ((index + 1) >= rowLimit)) && (pageSize == (index + 1))) {					
						throw ErrorFactory.t("SharePoint Exception", "There may be additional results to return that were missed by the query. Specify a higher page size to get all results.");						
					}
				}
				// rowCount is static, so the count carries across pages and instances until Run
				// resets it on a first page.
				rowCount++;
				this.Context.WS();
			}
		}
		
		/// <summary>
		/// Adds friendly duplicates for some system columns, matched by lowercased name. editor and
		/// author become modifiedby and createdby through TrimLookupId, and _moderationstatus maps
		/// 0, 1 and 2 to Approved, Rejected and Pending; any other status value adds nothing.
		/// </summary>
		void AddStandardColumns(string name, string value)
		{
			string lowerName = name.ToLower();
			if (lowerName.Equals("editor"))
			{
				this.Context.Uc("modifiedby", TrimLookupId(value));
			}
			else if (lowerName.Equals("author"))
			{
				this.Context.Uc("createdby", TrimLookupId(value));
			}
			else if (lowerName.Equals("_uiversionstring"))
			{
				this.Context.Uc("version", value);
			}
			else if (lowerName.Equals("encodedabsurl"))
			{
				this.Context.Uc("absurl", value);
			}
			else if (lowerName.Equals("_moderationstatus"))
			{
				if (value.Equals("0"))
				{
					this.Context.Uc("moderationstatus", "Approved");
				}
				else if (value.Equals("1"))
				{
					this.Context.Uc("moderationstatus", "Rejected");
				}
				else if (value.Equals("2"))
				{
					this.Context.Uc("moderationstatus", "Pending");
				}
			}
		}
		
		public string DescribeOperation()
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.gA("<rsb:info                     desc='Executes a stored procedure.'>");
			
			builder.gA("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.gA("<output name='id'             desc='Id of the returned entity.' />");
			builder.gA("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.gA("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
		
		/// <summary>
		/// Callback for the nested operations: each item becomes a DataRow appended to Rows, which
		/// Run and ProcessPage read afterwards.
		/// </summary>
		public void CollectRow(ParameterBag item)
		{
			DataRow row = ((IRowFactory) item).a();
			this.Rows.Add(row);
		}	
		
		/// <summary>
		/// Static, so it is shared by every instance; it counts rows emitted across the pages of a
		/// paged select.
		/// </summary>
		static int rowCount;
		
		
	}
}
