/*
 * Runs the query, insert, update and delete operations for one table. YG checks the inputs,
 * derives the data center from the API key and fills placeholders in the resource path through
 * Resource. It then builds comma-separated field and column lists with BuildColumn and sends one
 * request for the chosen operation. Resource, BuildColumn and the update branch share
 * tableColumns, which is loaded once on first use. Resource records each placeholder value it
 * fills so that YR can copy those values onto every returned row. YG must run first, because it
 * sets the _out that the other methods use.
 */
using System;

using dorvaTor;
namespace dorvaTor {
	internal class UMt : UMo, FS, MV {
		#region INTERFACE FUNCTION IRA

		/// <summary>
		/// Column descriptions, read with Fy on first use and then reused for every later call on
		/// this instance.
		/// </summary>
		private UQQ[] tableColumns;

		/// <summary>
		/// Paging state: offset comes from rows@next, and maxrows comes from the query LIMIT, where
		/// 0 means no limit.
		/// </summary>
		private int offset = 0;
		private int maxrows = 0;
		
		private Ugx _out;
		/// <summary>
		///  Performs the requested query, insert, update or delete operation.
		/// </summary>
		public void YG(Ugx _out) {
			this._out = _out;

            b(_out);
			
			Uni.x(_out.oV(), L, false);
			
			Uxo ls = (Uxo)_out.oi("language.service");
			UQQ query = ls.oo("_query");
			UQQ connection = ls.oo("_connection");
			UQQ updates = ls.oo("_update");
			
			String table = query.GetAttr("table");
			String xPath = L.GetAttr("xpath");
	
			String operation = L.GetAttr("operation");
			String apikey = L.GetAttr("apikey");
			
			if(Uni.MB(table)) {
				throw new UgQ("MailChimpError", "No table specified");
			}
			
			if(Uni.MB(operation)) {
				throw new UgQ("MailChimpError", "No operation specified");
			}
			
			if(Uni.MB(apikey)){
				throw new UgQ("MailChimpError", "No API Key specified. The API Key is required for all requests to MailChimp.");
			}

            // A key without '-' fails here, because the data center is read from the text after
            // the last '-'.
            if (apikey.IndexOf('-') == -1){
				throw new UgQ("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");
			}
			
			L.SetAttr("query:table", table);
			L.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			
			String dataCenter = "";
			
			try {
				// For a key ending in "-us6", LastIndexOf('-') + 1 points at the "u" of "us6".
				dataCenter = UlQ.y(apikey, apikey.LastIndexOf('-') + 1);
			} catch (Exception e) {
				throw new UgQ("MailChimpError", "Failed to get data center from API key: [" + apikey + "].");
			}
			
			L.SetAttr("datacenter", dataCenter);
			L.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			
			String resource = L.GetAttr("resource");
			if(Uni.MB(resource)) {
				throw new UgQ("MailChimp Error", "No resource specified");
			}
			// Resource runs after datacenter and connectionobject are set, because it may send
			// lookup requests of its own for ids that are missing.
			L.SetAttr("resource", Resource(resource, table));
			
			Ull fields = new Ull();
			Ull columns = new Ull();
			Ull columnXPaths = new Ull();
			Ull aggregates = new Ull();
			Ull aggregateXPaths = new Ull();
			
			String[] selectColumns = Uni.xa(query.GetAttr("selectcolumns"), true);
	
			String id = L.GetAttr("id");
			// A query without an id reads a whole list, so BuildColumn prefixes each field path
			// with the list's xpath.
			bool multipleItems = operation.Equals("mailchimpQuery") && Uni.MB(id);
		
			// A select list of "*", or none at all, takes every column.
			if(selectColumns != null && !selectColumns[0].Equals("*")) {
				foreach(String s in selectColumns) {
					BuildColumn(fields, columns, columnXPaths, aggregates, aggregateXPaths, xPath, s, multipleItems);					
				}
			} else {
				BuildColumn(fields, columns, columnXPaths, aggregates, aggregateXPaths, xPath, "*", multipleItems);
			}
			
			L.SetAttr("fields", fields.ToString().ToLower());
			L.SetAttr("columns", columns.ToString());
			L.SetAttr("columnxpaths",  columnXPaths.ToString());
			L.SetAttr("aggregates", aggregates.ToString().ToLower());
			L.SetAttr("aggregatexpaths", aggregateXPaths.ToString());
			
			if(operation.Equals("mailchimpQuery")) {
	
				L.SetAttr("multiitemresponse", multipleItems ? "true" : "false");
	
				int pageSize = 0;
				try {
					pageSize = Uni.u(connection.GetAttr("pagesize"), 1000);
					if(pageSize > 1000) {
						throw new UgQ("MailChimpError", "Page size must be 1000 or less.");						
					}
				} catch (UgQ) {
					throw new UgQ("MailChimpError", "Invalid Pagesize: [" + connection.GetAttr("pagesize") + "]");
				}
				
				this.maxrows = Uni.u(query.GetAttr("limit"), 0);
				// Example: LIMIT 50 with a pagesize of 1000 asks for 50 items per request.
				if(this.maxrows > 0 && this.maxrows < pageSize) {
					pageSize = this.maxrows;
				}
				
				if(Uni.MB(_out.oD("rows@next")) == false) {
					String off = _out.oD("rows@next");
					L.SetAttr("offset", off);
					this.offset = Uni.u(off, 0);
				}
				string mailChimpFilter = query.GetAttr("MailChimpFilter");
				// Once offset has reached a positive maxrows, no request is sent at all.
				if(this.maxrows <= 0 || this.offset < this.maxrows) {
					L.SetAttr("offset", "" + this.offset);
					L.SetAttr("count", "" + pageSize);
					_out.aK(new UkV(), L, this);
				}
			} else if(operation.Equals("mailchimpAdd")) {
				//INSERT
				
				L.SetAttr("multiitemresponse", "false");

                BuildColumn(fields, columns, columnXPaths, aggregates, aggregateXPaths, xPath, "*", false);

				String postData = query.GetAttr("MailChimpInsert");
				if(Uni.MB(postData)){
					throw new UgQ("MailChimp", "Failed to generate post data for INSERT.");
				}
				L.SetAttr("postdata", postData);
				
				_out.VS(new Ukx(), L);
				
			} else if(operation.Equals("mailchimpUpdate")) {
				//UPDATE
				
				L.SetAttr("multiitemresponse", "false");
				
				BuildColumn(fields, columns, columnXPaths, aggregates, aggregateXPaths, xPath, "*", false);

                // get the target id
                UQQ sel2con = _out.oo();
                
				if(tableColumns == null) {
					tableColumns = _out.VQ(new Fy(), L);
				}
                Ull where = new Ull();
                foreach (UQQ col in tableColumns)
                {
                    bool iskey = Uni.l(col.GetAttr("iskey"), false);
                    if (!iskey)
                    {
                        continue;
                    }
                    string columnname = col.GetAttr("columnname");
                    string columnvalue = L.GetAttr(columnname);
                    if (where.j() > 0)
                    {
                        where.SU("AND ");
                    }
                    where.SU("[" + columnname + "]='" + (columnvalue ?? "").Replace("'", "''") + "' ");
                }
                // Each key column adds [name]='value', and the parts are joined by AND. Single
                // quotes are doubled, so an id of O'Neil gives WHERE [id]='O''Neil'.
                sel2con.SetAttr("query", "SELECT * FROM [" + table + "] WHERE " + where.ToString());
				sel2con.SetAttr("connection", L.GetAttr("connectionobject"));

				
				// The stored record is read first so that columns without a new value can be sent
				// with their current values.
				UQQ[] target = _out.VQ(new FM(), sel2con);
                if (target == null || target.Length == 0)
                {
					throw new UgQ("MailChimp", String.Format("No record found with id '{0}' on the table '{1}'.", id, table));
				}

                // build the post data
                UPi pd = new UPi();

				String []ignoreNulls = Uni.xa(query.GetAttr("NullUpdates"), true);
				UBW cols = new UBW();

				// Names in NullUpdates are lower-cased; they force an empty value for that column.
				foreach(String s in ignoreNulls) {
					cols.Add(s.ToLower());
				}

                foreach (UQQ col in tableColumns)
                {
                    bool iskey = Uni.l(col.GetAttr("iskey"), false);
                    if (iskey)
                    {
                        continue;
                    }

                    string colname = col.GetAttr("columnname");
                    string targetValue = target[0].GetAttr(colname);
                    string newValue = updates.GetAttr(colname);

                    bool required = Uni.l(col.GetAttr("required"), false);
                    // A required column fails only when both its stored value and its new value
                    // are empty.
                    if (required && Uni.MB(targetValue) && Uni.MB(newValue))
                    {
                        throw new UgQ("MailChimp", String.Format("A value for the column [{0}] is required to update {1}.", colname, table));
                    }

                    // Columns that are absent from the stored record are left out of the post
                    // data.
                    if (target[0].GetAttr(colname) == null)
                    {
                        continue;
                    }

                    String val;
                    // Choice order: empty for NullUpdates columns, then the new value, then the
                    // stored value.
                    if(targetValue == null || cols.Contains(colname)) {
                        val = "";
                    } else if(newValue != null) {
                        val = newValue;
                    } else if(targetValue != null) {
                        val = targetValue;
                    } else {
                        continue;
                    }
                    
                    string dataType = (string)col.GetAttr("systemdatatype");
                    int odType = UPB.y;
                    // Booleans get UPB.l and a lower-cased value; int types, double and long get
                    // UPB.P; all other types keep UPB.y.
                    if(dataType.ToLower().StartsWith("bool")) {
                        odType = UPB.l;
                        val = val.ToLower();
                    } else if(dataType.ToLower().StartsWith("int") 
                        || dataType.ToLower().Equals("double") 
                        || dataType.ToLower().Equals("long")) {
                        odType = UPB.P;
                    }

                    // Example: jsonpath "merge_fields/FNAME" writes to "/json/merge_fields/FNAME".
                    pd.p("/json/" + col.GetAttr("other:jsonpath"), val, odType);
                }
				
				L.SetAttr("postdata", pd.ToString());
				
				_out.VS(new UkB(), L);
				
			} else if(operation.Equals("mailchimpDelete")) {
				//DELETE
				
				if(Uni.MB(id)) {
					throw new UgQ("MailChimp", "The id must be specified to perform a DELETE");
					
				}
				
				_out.VS(new Uke(), L);
			
			} else {
				throw new UgQ("MailChimp", "Invalid operation [" + operation + "]");
			}

		}
		
		/// <summary>
		/// Builds the column and column xpath lists
		/// </summary>
		/// <param name="fields">Built up comma delimited list of fields</param>
		/// <param name="columns">Built up comma delimited list of column names</param>
		/// <param name="columnXPaths">Built up comma delimited list of column xpaths</param>
		/// <param name="aggregates">Built up comma delimited list of aggregate column names</param>
		/// <param name="aggregateXPaths">Built up comma delimited list of aggregate column xpaths</param>
		/// <param name="mainXPath">xpath of the items in the response</param>
		/// <param name="col">Current column name, or * for all columns</param>
		/// <param name="multipleItems">whether this operation has more than one item</param>
		private void BuildColumn(Ull fields, Ull columns, Ull columnXPaths, Ull aggregates, Ull aggregateXPaths, String mainXPath, String col, bool multipleItems) {

			if(tableColumns == null) {
				tableColumns = _out.VQ(new Fy(), L);
			}
			
			foreach(UQQ c in tableColumns) {
				
				// Columns with an empty other:internalname are never listed.
				if(c.GetAttr("other:internalname").Equals("")) {
					continue;
				}
				
				if(col.Equals("*") || col.ToLower().Equals(c.GetAttr("columnname").ToLower())) {
					
					// Aggregate columns go to the aggregate lists and all other columns to the
					// column lists; fields receives both.
					if(Uni.l(c.GetAttr("other:aggregate"), false)) {
						if(fields.j() > 0) { fields.SU(","); }
						if(aggregates.j() > 0) { aggregates.SU(","); }
						if(aggregateXPaths.j() > 0) { aggregateXPaths.SU(","); }
						
						// Example: main xpath "lists", jsonpath "stats/member_count" and several
						// items give the field "lists.stats.member_count", while the xpath list
						// keeps "stats/member_count".
						fields.SU((multipleItems ? (mainXPath + ".") : "") + c.GetAttr("other:jsonpath").Replace('/', '.'));
						aggregates.SU(c.GetAttr("columnname"));
						aggregateXPaths.SU(c.GetAttr("other:jsonpath"));
					} else {
						if(fields.j() > 0) { fields.SU(","); }
						if(columns.j() > 0) { columns.SU(","); }
						if(columnXPaths.j() > 0) { columnXPaths.SU(","); }
						
						fields.SU((multipleItems ? (mainXPath + ".") : "") + c.GetAttr("other:jsonpath").Replace('/', '.'));
						columns.SU(c.GetAttr("columnname"));
						columnXPaths.SU(c.GetAttr("other:jsonpath"));
					}
				}
			}
		}
		
		/// <summary>
		/// Generates a resource based on a resource string and a specific table.  For instance building:
		/// lists for the id of the mailChimp list or campaigns for the id of a campaign.
		/// </summary>
		/// <param name="resource">the resource uri</param>
		/// <param name="table"></param>
		/// <returns></returns>
		public String Resource(string resource, string table) {
			string res = resource;
			
			// Each pass replaces the first {tag}, matched case-insensitively against a column's
			// other:jsonpath; a tag with no matching column throws.
			while(res.IndexOf("{") > 0) {
			
				if(tableColumns == null) {
					tableColumns = _out.VQ(new Fy(), L);
				}
				
				String tag = UlQ.I(res, res.IndexOf("{") + 1, res.IndexOf("}", res.IndexOf("{")));
				String columnName = "";
				String xpath = "";
				
				foreach(UQQ col in tableColumns) {
					xpath = col.GetAttr("other:jsonpath");
					if(xpath.ToLower().Equals(tag.ToLower())) {
						columnName = col.GetAttr("columnname");
						break;
					}
				}
				
				if(columnName.Equals("")) {
					throw new UgQ("MailChimp Error", "Failed to build resource from inputs");
				}
				
				string columnValue = "";
				
				// A value given in the inputs is used first. Otherwise a new UMA fetches the first
				// matching id, which is stored in L for later tags and requests.
				if(L.GetAttr(columnName) != null) {
					columnValue = L.GetAttr(columnName);
				} else {
					dorvaTor.UMA cache = new dorvaTor.UMA();
					columnValue = cache.Resolve(_out, L, columnName, xpath, table);
					L.SetAttr(columnName, columnValue);
				}
				// Example: "lists/{list_id}/members" with list_id "a1" becomes "lists/a1/members".
				res = res.Replace("{" + tag + "}", columnValue);
				// Recorded so that YR can add this value to each returned row.
				resolvedValues.d(columnName, columnValue);
			}
			return res;
		}
		
		/// <summary>
		/// Returns an info block that describes the inputs and outputs.
		/// </summary>
		public String Ra() {
			Ull sb = new Ull();
			sb.SU("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>");
			sb.SU("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.SU("<output name='id'             desc='Id of the returned entity.' />");
			sb.SU("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.SU("</rsb:info>");
			string mstrRet = sb.ToString();
			return mstrRet;
		}
	    #endregion
	    #region Method YR
		public void YR(UQQ row) {
			// Every resolved placeholder value is written onto the row before _out.oS() is called.
			UBl ci = resolvedValues.r();
			while (ci.oT()) {
				string colKey = (string)ci.oB();
				row.SetAttr(colKey, "" + resolvedValues.s(colKey));
			}
			_out.oS();
		}
		#endregion
		/// <summary>
		/// Maps column name to the value placed in the resource path; Resource writes it and YR
		/// reads it.
		/// </summary>
		private UBn resolvedValues = new UBn();
	}
}
