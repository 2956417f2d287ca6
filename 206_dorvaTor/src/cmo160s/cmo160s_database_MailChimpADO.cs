/*
 * Adapts operations against the MailChimp REST API to a table-style interface. yDB checks the
 * inputs, derives the data center from the API key, expands placeholders in the resource path and
 * builds the field and column lists from column metadata. It then runs a paged query, an insert,
 * an update or a delete. Placeholders with no value in the parameters are resolved by yDy, which
 * runs a one-item GET and reads back the first id, resolving parent ids first where a path needs
 * them. yDJ, reached through yDp and yDM, adds the MailChimpFilter, MailChimpOrder and
 * MailChimpInsert functions, and yDN's static constructor maps three operation names to yDc, yDA
 * and yDB.
 */
using System;
using System.Data.SqlTypes;

using cmoAD2;
using cmoAD;
using cmokg;
using cmocom;
using cmoad = cmoAD2.ADGenLib;

namespace cmo160s {
	#pragma warning disable 1591

	/// <summary>
	/// Executes one table operation per US call; the instance keeps its column metadata and
	/// resolved placeholder values across US, AddColumns, T and Ux.
	/// </summary>
	internal class yDB : yGZ, Ve, Gr { 
		/// <summary>
		/// Starting row for the next page, taken from rows@next when present and 0 otherwise.
		/// </summary>
		private int offset = 0;
		/// <summary>
		/// Row cap parsed from the query's limit attribute; every use checks limit &gt; 0 first, so
		/// 0 or below leaves paging uncapped.
		/// </summary>
		private int limit = 0;
		/// <summary>
		/// Column metadata fetched with context.Lt and Vl the first time any method needs it, then
		/// reused by the others.
		/// </summary>
		private yNK[] columnInfo;

		/// <summary>
		/// Stored at the start of US; AddColumns, T and Ux read it, so none of them may run before
		/// US.
		/// </summary>
		private ypc context;

		/// <summary>
		/// Validates the inputs and rewrites p with the data center, the expanded resource and the
		/// column lists, then branches on operation; an unknown operation name fails only after all
		/// of that setup.
		/// </summary>
		public void US(ypc a) { 
			context = a;
			k(a);
			yih.EU(a.qL(), p, false);
			yMZ languageService = (yMZ)a.qK("language.service");
			yNK query = languageService.qq("_query");
			yNK connection = languageService.qq("_connection");
			yNK update = languageService.qq("_update");
			String table = query.GetAttr("table");
			String xpath = p.GetAttr("xpath");
			string operation = p.GetAttr("operation");

			const string errorSource = "MailChimp";

			//Ensure required inputs
			if (yih.ub(table))
				throw new ypK(errorSource + "Error", "No table specified");

			if (yih.ub(operation))
				throw new ypK(errorSource + "Error", "No operation specified");
			
			if (yih.ub(p.GetAttr("apikey"))) {
				throw new ypK(errorSource + "Error", "No API Key specified. The API Key is required for all requests to MailChimp.");
            }

			// Only keys with at least one hyphen pass; for a key ending in "-us1" the index just
			// past the last hyphen is where "us1" starts, and that index is what goes to yKK.l
			// below.
			if (p.GetAttr("apikey").IndexOf('-') == -1) {
				throw new ypK(errorSource + "Error", "Failed to get data center from API key: [" + p.GetAttr("apikey") + "].");
			}

			//Sets table in context and gets the connection to MailChimp.
			p.SetAttr("query:table", table);
			p.SetAttr("connectionobject", connection.GetAttr("connectionobject"));

			//Figure Data Center
			string dataCenter = "";
			try {
				// Any exception from yKK.l is reported as the same data-center error as the
				// missing-hyphen check.
				dataCenter = yKK.l(p.GetAttr("apikey"), p.GetAttr("apikey").LastIndexOf('-')+1);
			} catch (Exception) {
				throw new ypK(errorSource + "Error", "Failed to get data center from API key: [" + p.GetAttr("apikey") + "].");
			}
			p.SetAttr("datacenter", dataCenter);

			//Sets parameters in context for execution.
			p.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			
			String resource = p.GetAttr("resource");

			if (yih.ub(resource))
				throw new ypK("MailChimp Error", "No resource specified");

			// Placeholder expansion must come before fields, columns, aggregates and count are
			// written, because yDy.O, which T may call, overwrites those attributes of p during
			// its lookups.
			p.SetAttr("resource", T(resource, table));

			//Configures fields, aggregates, and xpaths for execution.
			yKi fields = new yKi();
			yKi columns = new yKi();
			yKi columnXPaths = new yKi();
			yKi aggregates = new yKi();
			yKi aggregateXPaths = new yKi();
			string[] selectColumns = yih.OY(query.GetAttr("selectcolumns"), true);
			string id = p.GetAttr("id");
			// A query without an id asks for a list; a query with an id, and every other
			// operation, expects a single item.
			bool multiItem = operation.Equals("mailchimpQuery") && yih.ub(id);

			// A missing selectcolumns value or a leading "*" selects every mapped column;
			// otherwise each named column is added in the order given.
			if (selectColumns == null || selectColumns[0].Equals("*")) {
				AddColumns(fields, columns, columnXPaths, aggregates, aggregateXPaths, xpath, "*", multiItem);
			} else {
				foreach (string current in selectColumns) {
					AddColumns(fields, columns, columnXPaths, aggregates, aggregateXPaths, xpath, current, multiItem);
				}
			}

			// fields and aggregates are lowercased while columns and the xpath lists keep their
			// case.
			p.SetAttr("fields", fields.ToString().ToLower());
			p.SetAttr("columns", columns.ToString());
			p.SetAttr("columnxpaths", columnXPaths.ToString());
			p.SetAttr("aggregates", aggregates.ToString().ToLower());
			p.SetAttr("aggregatexpaths", aggregateXPaths.ToString());

			//Performs Query or Update based on operation specified
			
			if (operation.Equals("mailchimpQuery")) {
				p.SetAttr("multiitemresponse", (multiItem ? "true" : "false"));

				//Ensure Page size is set and properly formatted
				int count = 0;
				// The over-1000 ypK thrown inside this try is caught by the handler below, so a
				// value above 1000 also surfaces as the Invalid Pagesize message.
				try {
					count = yih.C(connection.GetAttr("pagesize"), 1000);
					if (count > 1000)
						throw new ypK(errorSource + "Error", "Page size must be 1000 or less.");
				} catch (ypK) {
					throw new ypK(errorSource + "Error", "Invalid Pagesize: " + "[" + connection.GetAttr("pagesize") + "]");
				}

				//Ensure LIMIT is set and is properly formatted
				limit = yih.C(query.GetAttr("limit"), 0);
				// A smaller positive limit shrinks the page: with pagesize 1000 and limit 50,
				// count becomes 50.
				if (limit > 0 && limit < count)
					count = limit;

				//Continues from the offset of the previous page.
				if (!yih.ub(a.qW("rows@next"))) {
					// rows@next carries the offset of a follow-up page; it is copied into p and
					// parsed into offset for the limit check below.
					string rowsOffset = a.qW("rows@next");
					p.SetAttr("offset", rowsOffset);
					offset = yih.C(rowsOffset, 0);
				}

				query.GetAttr("MailChimpFilter");

				//Ensures next request does not exceed LIMIT
				if (limit > 0 && offset >= limit) {
					//do nothing, this will gracefully prevent the execution of the looping query.
				} else {
					//Executes the query
					p.SetAttr("offset", ""+offset);
					p.SetAttr("count", "" + count);
					// This instance is passed along with p, so Ux adds the resolved inputs to each
					// item. The branch is skipped once offset reaches the limit, for example limit
					// 50 with rows@next 50, so no further page is requested.
					a.Db(new yxr(), p, this);
				}
			} else if (operation.Equals("mailchimpAdd")) {
				p.SetAttr("multiitemresponse", "false");
				AddColumns(fields, columns, columnXPaths, aggregates, aggregateXPaths, xpath, "*", false);
				string insertData = query.GetAttr("MailChimpInsert");

				// An empty MailChimpInsert result stops the insert before anything is posted.
				if (yih.ub(insertData)) {
					throw new ypK(errorSource, "Failed to generate post data for INSERT.");
				}

				p.SetAttr("postdata", insertData);
				a.Lj(new yxc(), p);
			} else if (operation.Equals("mailchimpUpdate")) {
				p.SetAttr("multiitemresponse", "false");
				AddColumns(fields, columns, columnXPaths, aggregates, aggregateXPaths, xpath, "*", false);

				//Retrieving all columns as some values may not be modified but may be required.
				yNK lookupParams = a.qq();

				if (columnInfo == null)
					columnInfo = context.Lt(new Vl(), p);

				yKi whereClause = new yKi();
				// The WHERE text uses only key columns, with values from p and apostrophes
				// doubled; keys id and listid with values a'b and x give [id]='a''b' AND
				// [listid]='x' .
				foreach (yNK column in columnInfo) {
					if (!yih.h(column.GetAttr("iskey"))) {
						continue;
					}

					string idname = column.GetAttr("columnname");
					string keyValue = p.GetAttr(idname);

					if (whereClause.i() > 0)
						whereClause.ja("AND ");

					whereClause.ja("["+idname+"]='" + (keyValue ?? "").Replace("'", "''")+"' ");
				}
				lookupParams.SetAttr("query", "SELECT * FROM [" + table + "] WHERE " + whereClause.ToString());
				lookupParams.SetAttr("connection", p.GetAttr("connectionobject"));
				// The first record returned supplies the current values for columns the update
				// does not set.
				yNK[] records = a.Lt(new VT(), lookupParams);

				if (records == null || records.Length == 0) {
					throw new ypK(errorSource, string.Format("No record found with id '{0}' on the table '{1}'.", id, table));
				}

				yNK record = records[0];

				yDh json = new yDh();
				// Names listed in NullUpdates are lowercased so that membership is tested without
				// regard to case.
				string[] nullUpdates = yih.OY(query.GetAttr("NullUpdates"), true);
				yQQ nullUpdateSet = new yQQ();

				foreach (string name in nullUpdates) {
					nullUpdateSet.Add(name.ToLower());
				}

				string value = "";
				// Key columns are left out of the JSON body; they appear only in the WHERE text.
				foreach (yNK column in columnInfo) {
					if (yih.h(column.GetAttr("iskey"))) {
						continue;
					}

					string columnName = column.GetAttr("columnname");
					string oldValue = record.GetAttr(columnName);
					string newValue = update.GetAttr(columnName);

					// A required column fails only when both the stored value and the new value
					// fail the yih.ub check.
					if (yih.h(column.GetAttr("required")) && (yih.ub(oldValue) && yih.ub(newValue))) {
						throw new ypK(errorSource, string.Format("A value for the column [{0}] is required to update {1}.", columnName, table));
					}

					// Only send columns that were actually in response or which
					// have values to prevent accidental nulls.
					if (record.GetAttr(columnName) != null) {
						value = "";

						// Value choice: a column named in NullUpdates that has a stored value is
						// sent as an empty string; otherwise the new value wins over the stored
						// one. With stored "Ann" and new "Bob" the body gets "Bob"; with no new
						// value it resends "Ann".
						if (oldValue != null && nullUpdateSet.Contains((columnName ?? "").ToLower())) {
							value = "";
						} else if (newValue != null) {
							value = newValue;
						} else if (oldValue != null) {
							value = oldValue;
						} else {
							continue;
						}

						string dataType = column.GetAttr("systemdatatype");
						// The JSON type starts as yDs.c; a systemdatatype starting with bool
						// switches it to yDs.H and lowercases the value, while one starting with
						// int, or equal to double or long, switches it to yDs.cik.
						int jsonType = yDs.c;

						if (dataType.ToLower().StartsWith("bool")) {
							jsonType = yDs.H;
							value = value.ToLower();
						} else if (dataType.ToLower().StartsWith("int") || dataType.ToLower().Equals("double") || dataType.ToLower().Equals("long")) {
							jsonType = yDs.cik;
						}
						// Paths are rooted under /json/, so an other:jsonpath of
						// merge_fields/FNAME is written at /json/merge_fields/FNAME.
						json.s("/json/" + column.GetAttr("other:jsonpath"), value, jsonType);
					}
				}
				p.SetAttr("postdata", json.ToString());

				a.Lj(new yxs(), p);
			} else if (operation.Equals("mailchimpDelete")) {
				// Delete is the only branch that requires id; it hands p to Lj with yxN without
				// building a body.
				if (yih.ub(id)) {
					throw new ypK(errorSource, "The id must be specified to perform a DELETE");
				}
				a.Lj(new yxN(), p);
			} else {
				throw new ypK(errorSource, "Invalid operation [" + operation + "]");
			}
		}

		/// <summary>
		/// Maps each column name to the value T resolved for its placeholder; Ux reads it.
		/// </summary>
		private yQf inputs = new yQf();

		/// <summary>
		/// Appends each column whose other:internalname is non-empty and whose name matches column,
		/// ignoring case, or every such column for "*". Columns flagged other:aggregate go to
		/// aggregates and aggregateXPaths and the rest to columns and columnXPaths, while fields
		/// gets both kinds.
		/// </summary>
		private void AddColumns(yKi fields, yKi columns, yKi columnXPaths, yKi aggregates, yKi aggregateXPaths, 
			string xpath, string column, bool multiItem) {
			if (columnInfo == null)
				columnInfo = context.Lt(new Vl(), p);

			foreach (yNK compositeValue in columnInfo) {
				if (compositeValue.GetAttr("other:internalname").Equals("")) {
					continue;
				}

				if (column.Equals("*") || column.ToLower().Equals(compositeValue.GetAttr("columnname").ToLower())) {
					if (yih.h(compositeValue.GetAttr("other:aggregate"))) {
						if (fields.i() > 0)
							fields.ja(",");

						if (aggregates.i() > 0)
							aggregates.ja(",");

						if (aggregateXPaths.i() > 0)
							aggregateXPaths.ja(",");

						// fields uses dotted paths: an other:jsonpath of stats/open_rate becomes
						// stats.open_rate, or lists.stats.open_rate when multiItem is true and
						// xpath is lists.
						fields.ja((multiItem?xpath+".":"")+compositeValue.GetAttr("other:jsonpath").Replace('/','.'));

						aggregates.ja(compositeValue.GetAttr("columnname"));
						aggregateXPaths.ja(compositeValue.GetAttr("other:jsonpath"));

					} else {
						if (fields.i() > 0)
							fields.ja(",");

						if (columns.i() > 0)
							columns.ja(",");

						if (columnXPaths.i() > 0)
							columnXPaths.ja(",");

						fields.ja((multiItem?xpath+".":"")+compositeValue.GetAttr("other:jsonpath").Replace('/','.'));

						columns.ja(compositeValue.GetAttr("columnname"));
						columnXPaths.ja(compositeValue.GetAttr("other:jsonpath"));
					}
				}
			}
		}

		/// <summary>
		/// Replaces each {name} in resource with a value, where name must equal some column's
		/// other:jsonpath, ignoring case. With resource lists/{list_id}/members and a ListId column
		/// mapped to list_id whose value in p is abc, the result is lists/abc/members.
		/// </summary>
		public string T(string resource, string table) {
			string result = resource;
			// The loop runs only while a brace appears after the first character, so a resource
			// that begins with { is returned unchanged.
			while (result.IndexOf("{") > 0) {
				int start = result.IndexOf("{");
				if (columnInfo == null)
					columnInfo = context.Lt(new Vl(), p);
				string input = null, columnName = null, jsonPath;

				// Grab the inputs parameter
				input = yKK.w(result, start + 1, result.IndexOf("}", start));

				// convert inputs parameter to colname
				columnName = "";
				jsonPath = "";
				// After the break, jsonPath still holds the matched column's path, and it is
				// passed on to yDy.O.
				foreach (yNK compositeValue in columnInfo) {
					jsonPath = compositeValue.GetAttr("other:jsonpath");
					if (jsonPath.ToLower().Equals(input.ToLower())) {
						columnName = compositeValue.GetAttr("columnname");
						break;
					}
				}

				// A placeholder with no matching column aborts the build.
				if (columnName.Equals("")) {
					throw new ypK("MailChimp Error", "Failed to build resource from inputs");
				}

				// Use the input value if it is already present,
				// otherwise look it up
				string inputValue = "";
				// A value already in p is used directly; a looked-up value is stored back into p
				// under the column name. The Replace below substitutes every occurrence of the
				// placeholder at once.
				if (p.GetAttr(columnName) != null) {
					inputValue = p.GetAttr(columnName);
				} else {
					yDy lookup = new yDy();
					inputValue = lookup.O(context, p, columnName, jsonPath, table);
					p.SetAttr(columnName, inputValue);
				}

				// Replace inputs parameter with value deferenced
				result = result.Replace("{" + input + "}", inputValue);

				// Track resolved inputs
				this.inputs.m(columnName, inputValue);
			}

			string ph = result;
			return ph;
		}

		public string xD() { 
			string info = new yKi()
				.ja("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>")
				.ja("<input name='*'               desc='Inputs may vary for various operations.' />")
				.ja("<output name='id'             desc='Id of the returned entity.' />")
				.ja("<output name='*'              desc='Entities may be returned with many values.' />")
				.ja("</rsb:info>")
				.ToString();
			return info;
		}

		/// <summary>
		/// Copies every resolved placeholder into each returned item, so rows carry the ids used to
		/// build the resource, then calls qj on the stored context.
		/// </summary>
		public void Ux(yNK dump) {
			yQi keys = this.inputs.Y();
			
			while(keys.qy()) { 
				string name = (string)keys.qM();
				dump.SetAttr(name, ""+this.inputs.v(name));
			}
			
			context.qj();
		}
	}


	/// <summary>
	/// Resolves an id by querying its collection for a single item and receives the rows through
	/// Ux.
	/// </summary>
	internal class yDy : Gr { 
		/// <summary>
		/// Rows collected by Ux during one O call; they are cleared before O returns.
		/// </summary>
		private yQQ results = new yQQ();
		
	public yDy() {
		}
		
		/// <summary>
		/// Maps inputName, compared in lowercase, to a collection path and its JSON array name,
		/// runs a one-item GET on parameters with this instance as receiver, and returns the id of
		/// the first row. The paths for emailid, categoryid and memberid need a parent id, which is
		/// taken from parameters or first resolved by a nested yDy and stored back into parameters.
		/// </summary>
		public string O(ypc context, yNK parameters, string inputName, string jsonPath, string table) {
			string id = "";
			inputName = inputName.ToLower();
			
			string path = "";
			string colname = "";

			string xpath = parameters.GetAttr("xpath");
			
			// Hierachical columns
			if (inputName.Equals("listid")) {
				path = "lists";
				colname = "lists";
			} else if (inputName.Equals("emailid")) {
				string workflowId = "";
				if (parameters.GetAttr("workflowid") == null) {
					yDy lookup = new yDy();
					workflowId = lookup.O(context, parameters, "workflowid", "workflow_id", table);
					parameters.SetAttr("workflowid", workflowId);
				}else
					workflowId = parameters.GetAttr("workflowid");

				colname = "emails";
				// A workflow id of abc gives automations/abc/emails.
				path = "automations/{workflow_id}/emails".Replace("{workflow_id}", workflowId);
			} else if (inputName.Equals("campaignid")) {
				colname = "campaigns";
				path = "campaigns";
			} else if (inputName.Equals("workflowid")) {
				colname = "automations";
				path = "automations";
			} else if (inputName.Equals("conversationid")) {
				colname = "conversations";
				path = "conversations";
			} else if (inputName.Equals("folderid")) {
				colname = "folders";
				path = "file-manager/folders";
			} else if (inputName.Equals("categoryid")) {
				string listId = "";
				if (parameters.GetAttr("listid") == null) {
					yDy lookup = new yDy();
					listId = lookup.O(context, parameters, "listid", "list_id", table);
					parameters.SetAttr("listid", listId);
				}else
					listId = parameters.GetAttr("listid");
				colname = "categories";
				// Unlike the other paths, this one starts with a slash.
				path = "/lists/{list_id}/interest-categories".Replace("{list_id}", listId);
			} else if (inputName.Equals("urlid")) {
				// urlid queries the same folders collection as folderid.
				colname = "folders";
				path = "file-manager/folders";
			} else if (inputName.Equals("memberid")) {
				string listId = "";
				if (parameters.GetAttr("listid") == null) {
					yDy lookup = new yDy();
					listId = lookup.O(context, parameters, "listid", "list_id", table);
					parameters.SetAttr("listid", listId);
				}else
					listId = parameters.GetAttr("listid");
				colname = "members";
				path = "lists/{list_id}/members".Replace("{list_id}", listId);
			} else {
				throw new ypK("MailChimp Error", "The " + inputName + " input must be set to retrieve data from [" + table + "].");
			}

			// get copy of table query strings from the parameters
			string resource = parameters.GetAttr("resource");
			string method = parameters.GetAttr("method");

			// set this columns query string attributes
			parameters.SetAttr("resource", path);
			// The request is cut down to one row holding only id, read in list form from the array
			// named colname.
			parameters.SetAttr("method", "GET");
			parameters.SetAttr("fields", colname + ".id");
			parameters.SetAttr("count", "1");
			parameters.SetAttr("columns", "id");
			parameters.SetAttr("columnxpaths", "id");
			parameters.SetAttr("aggregates", "");
			parameters.SetAttr("aggregatexpaths", "");
			parameters.SetAttr("xpath", colname);
			parameters.SetAttr("multiitemresponse", "true");

			// dispatch query
			context.Db(new yxr(), parameters, this);

			// restore copy of query inputs from before dispatch
			parameters.SetAttr("xpath", xpath);
			// Only xpath, resource and method are restored, and columns and columnxpaths are
			// blanked; fields, count, aggregates and multiitemresponse keep the lookup values, so
			// callers must set those again afterwards, as yDB.US does.
			parameters.SetAttr("resource", resource);
			parameters.SetAttr("method", method);
			parameters.SetAttr("columns", "");
			parameters.SetAttr("columnxpaths", "");
			
			// An empty collection is an error rather than an empty id.
			if (results.T() > 0) {
				id = ((yNK)results.l(0)).GetAttr("id");
			} else {
				throw new ypK("MailChimp Error", "No records found for path: [" + path + " ]" +".  The "+ inputName + " input must be set to retrieve data from [" + table + "].");
			}

			// Clearing lets the same instance serve another O call.
			results.Clear();

			string result = id;
			return result;
		}

		public void Ux(yNK a) {
			results.Add((object)a);
		}
	}

	/// <summary>
	/// Function provider that forwards both the name list and evaluation to a private yDJ.
	/// </summary>
	internal class yDM : Df { 
		public override yQD<string> xN() {
			yQD<string> names = this.functions.xN();
			return names;
		}

		public override string SS(string a, lT context) {
			string value = this.functions.SS(a, context);
			return value;
		}

		private yDJ functions = new yDJ();
	}
	
	
	/// <summary>
	/// Extends the base function set with three names and evaluates them against the query held in
	/// lT.
	/// </summary>
	internal class yDJ : De { 
		
		/// <summary>
		/// Culture read from the query settings on each Evaluate call; FormatValue uses it to parse
		/// doubles, so Evaluate must set it first.
		/// </summary>
		private string culture;
		
		public override yQD<string> xN() {			
			// Add support for new functions.
			yQD<string> functions = base.xN();
			functions.Add("MailChimpFilter");
			functions.Add("MailChimpOrder");
			functions.Add("MailChimpInsert");
			
			yQD<string> result = functions;
			return result;
		}

		/// <summary>
		/// A null or empty result from Evaluate, which covers every unknown name and
		/// MailChimpFilter, falls back to the base implementation.
		/// </summary>
		public override string SS(string a, lT b) {
			string value = Evaluate(a, b);
			
			if (value == null || value.Length <= 0) {
				value = base.SS(a, b);
			}
			
			string result = value;
			return result;
		}

		// implements all of the single value scalar functions
		private string Evaluate(string name, lT b) { 
			yQD<yNK> columns = b.C;
			culture = b.J.B("culture");
			
			// MailChimpFilter builds nothing: it walks the WHERE expression only to throw on
			// unsupported filters, and it always returns an empty string.
			if (yKK.X(name, "MailChimpFilter")) {
				yKi filter = new yKi();
				
				if (b.E != null && b.E.e() != null && b.E.e().bci != null) {
					CheckFilter(b.E.e().bci, b.N, filter, columns);
				}
				
				return "";
			}
			
			if (yKK.X(name, "MailChimpInsert")) {
				yKi body = new yKi();
				
				// The body is wrapped in braces with CRLF line breaks even when there are no
				// assignments, which gives braces around an empty line.
				if (b.E != null && b.E.G() != null && b.E.G().bcf != null) {
					BuildInsert(body, b.N, columns, b.E.G().bcf);
				}
				
				return "{\r\n" + body.ToString() + "\r\n}";
			}
			
			if (yKK.X(name, "MailChimpOrder")) {
				// ORDER BY text is split on commas, and more than one term is refused. For "name
				// desc" the space split gives name and desc, returned as a sort_field of name and
				// a sort_dir of DESC.
				string[] orderBy = yih.w(base.SS("orderby", b), true, ",");

				if (orderBy.Length < 1)
					return "";
				if (orderBy.Length > 1)
					throw new ypK("MailChimpException", "MailChimp only supports ORDER BY with one column at a time.");

				string[] ORDER = yih.w(orderBy[0], true, " ");
				
				return "  \"sort_field\": \"" + yih.OQ(ORDER[0],false) + "\",\r\n  \"sort_dir\": \"" + ORDER[1].Trim().ToUpper() + "\"";
			}
			//unknown function
			return "";
		}

		/// <summary>
		/// Walks the filter tree: both sides of a Ti node are searched, and any other node is
		/// treated as a TU comparison whose column is checked.
		/// </summary>
		private void CheckFilter(Ts expression, yQD<lW> values, yKi output, yQD<yNK> columns) {
			if (expression == null) {
				return;
			}
			
			if (expression is Ti) {
				Ti ti = (Ti)expression;
				CheckFilter(ti.bcu, values, output, columns);
				CheckFilter(ti.n, values, output, columns);
				return;
			}
			
			TU tu = (TU)expression;
			string op = tu.S.ToUpper();
			string columnName = tu.bcv.d.ToLower();

			foreach (yNK column in columns) {
				// A comparison is refused only when its column matches, by lowercased name, a
				// column whose ISKEY is not true; key columns and names with no matching column
				// pass.
				if (column.GetAttr("ColumnName") != null && column.GetAttr("ColumnName").ToLower().Equals(columnName) && !column.GetAttr("ISKEY").ToLower().Equals("true")) {
					throw new ypK("MailChimp Exception", "Filtering is not supported by the MailChimp 3.0 API at this time.");
				}
			}
		}

		/// <summary>
		/// Builds the inner text of a JSON object from the INSERT assignments, with values from
		/// bound parameters or literals and keys from each column's other:jsonpath. A path
		/// containing a slash is grouped into a nested object under its first segment and keyed by
		/// its second. Columns email_address and merge_fields/FNAME give
		/// "email_address":"a@b","merge_fields":{"fname":"Ann"}, apart from what yih.OQ does to
		/// each key and value.
		/// </summary>
		private void BuildInsert(yKi output, yQD<lW> values, yQD<yNK> columns, yQD<TA> assignments) {

			yQf nested = new yQf();
			foreach (object obj in assignments) {
				TA assignment = (TA)obj;
				// Tl assignments are skipped entirely.
				if (!(assignment is Tl)) {
					string columnName = assignment.G;
					string jsonPath = "";
					string value = "";
					string dataType = "";
					bool isNested = false;
					// When assignment.w.w() holds and values exist, the value and its type come
					// from the named parameter; otherwise assignment.w.d is used as the literal
					// value.
					if (assignment.w.w() && values != null) {
						lW parameter = lo.e(values, assignment.w.d);
						if (parameter != null && parameter.E != null) {
							value = parameter.E.ToString();
							dataType = parameter.S.ToLower();
						}
					} else {
						value = assignment.w.d;
					}
					foreach (yNK column in columns) {
						if (ysM.m(column.GetAttr("ColumnName"), columnName)) {
							jsonPath = column.GetAttr("other:jsonpath");
							// An empty jsonpath returns from the whole method, so later
							// assignments are left out of the body.
							if (yih.ub(jsonPath)) {
								return;
							}
							if (jsonPath.Contains("/")) {
								isNested = true;
							}
							// A column's own datatype overrides the parameter type, and a matched
							// column without one is treated as string.
							if (!yih.ub(column.GetAttr("datatype"))) {
								dataType = column.GetAttr("datatype").ToLower();
								break;
							}
							dataType = "string";
							break;
						}
					}
					// Empty values are omitted, and only string values are quoted, so numbers,
					// booleans and dates are written bare.
					if (!yih.ub(value)) {
						string quote = dataType.Equals("string") ? "\"" : "";
						if (isNested) {
							string[] parts = yih.w(jsonPath, true, "/");
							yKi child;
							if (nested.ContainsKey(parts[0])) {
								child = (yKi)nested.v(parts[0]);
							} else {
								child = new yKi();
							}
							if (child.i() > 0) {
								child.ja(",");
							}
							child.ja("\"" + yih.OQ(parts[1].ToLower(), false) + "\":" + quote + yih.OQ(FormatValue(value, dataType), false) + quote);
							nested.m(parts[0], child);
						} else {
							if (output.i() > 0) {
								output.ja(",");
							}
							output.ja("\"" + yih.OQ(jsonPath.ToLower(), false) + "\":" + quote + yih.OQ(FormatValue(value, dataType), false) + quote);
						}
					}
				}
			}
			// Nested groups are appended after all flat keys, each as an object under its
			// lowercased first path segment.
			yQi keys = nested.Y();
			while (keys.qy()) {
				string key = (string)keys.qM();
				if (output.i() > 0) {
					output.ja(",");
				}
				output.ja("\"" + yih.OQ(key.ToLower(), false) + "\":" + "{" + ((yKi)nested.v(key)).ToString() + "}");
			}
		}

		/// <summary>
		/// Normalises a value by data type: dates are reparsed through yiA, doubles are rewritten
		/// in the invariant culture, booleans become true or false, and other types pass through
		/// unchanged.
		/// </summary>
		private string FormatValue(string value, string b) {
			string t = value;
			if (b.StartsWith("date")) {
				try {
					yiA date = yiA.Q(t, false, true);
					t = date.k("", false);
				} catch (Exception) {
					throw new ypK("Error", "Failed parsing date value [" + value + "]");
				}
			} else if (b.Equals("double")) {
				if (!yih.ub(culture)) {
					// With culture de-DE, 1,5 parses as 1.5 and is written as 1.5; with no culture
					// set, the current culture is used for parsing.
					t = Double.Parse(t, System.Globalization.CultureInfo.GetCultureInfo(culture)).ToString(System.Globalization.CultureInfo.InvariantCulture);
				} else {
					t = Double.Parse(t, System.Globalization.CultureInfo.CurrentCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
			} else if (b.StartsWith("bool")) {
				try {
					bool flag = yih.h(value);
					t = (flag ? "true" : "false");
				} catch (Exception) {
					throw new ypK("Error", "Failed parsing boolean value [" + value + "]");
				}
			}

			return t;
		}
	}
	
	/// <summary>
	/// Supplies yDM as the function set; yDN registers an instance with xi.v.
	/// </summary>
	internal sealed class yDp : xr { 
		public override Df xa() {
			Df functions = new yDM();
			return functions;
		}
	}


	/// <summary>
	/// Static registration holder whose static constructor runs the registration once.
	/// </summary>
	internal class yDN { 
		public static bool R;
		public static bool D;
        public static string[] p;
        public static string[] O;
		public static yQe<string, System.Type> L;
		public static yQe<string, System.Type> S;
		public static GZ N;
		
		static yDN() { 
			R = false;
			D = false;
            p = new string[0];
            O = new string[0];
			L = new yQe<string, System.Type>();
			S = null;
			N = new GZ();
			N.J("UseOAuth=*");
			xi.v(new yDp());
			// Maps the three operation names to the handler types yDc, yDA and yDB.
			L.A("MELMETRO.MAILCHIMPADOOPS.OAUTH", typeof(yDc));
			L.A("MELMETRO.MAILCHIMPADOOPS.TESTCONNECTION", typeof(yDA));
			L.A("MELMETRO.MAILCHIMPADOOPS.EXECUTEOPERATION", typeof(yDB));
		}
	}


	/// <summary>
	/// Connection test: checks the API key, its hyphen and the OAuth token, then issues a one-item
	/// lists request.
	/// </summary>
	internal class yDA : yGZ, Ve { 

		public void US(ypc inst) {
			yNK parameters = inst.qq();
			this.p = parameters;
			yGW.s(inst, parameters);			
			string apiKey = p.GetAttr("apikey");

			if (yih.ub(apiKey)) {
				throw new ypK("MailChimpError", "No API Key specified. The API Key is required for all requests to MailChimp.");
			}

			if (apiKey.IndexOf('-') == -1) {
				throw new ypK("MailChimpError", "Failed to get data center from API key: [" + apiKey + "].");
			}

			if (yih.ub(p.GetAttr("oauthaccesstoken"))) {
				throw new ypK("TestConnectionException", "The OAuth Token is required to retrieve data from MailChimp.");
			}

			//Figure Data Center
			string dataCenter = "";
			try {
				dataCenter = yKK.l(apiKey, apiKey.LastIndexOf('-')+1);
			} catch (Exception) {
				throw new ypK("MailChimpError", "Failed to get data center from API key: [" + apiKey + "].");
			}

			p.SetAttr("datacenter", dataCenter);

			//Sets parameters in context for execution.
			p.SetAttr("resource", "lists");
			// A fixed request for one id from lists; any reply that raises no ypK counts as
			// success.
			p.SetAttr("xpath", "lists");
			p.SetAttr("fields", "lists.id");
			p.SetAttr("columns", "id");
			p.SetAttr("columnxpaths", "id");
			p.SetAttr("aggregates", "");
			p.SetAttr("aggregatexpaths", "");
			p.SetAttr("count", "1");

			try {
				inst.Lj(new yxr(), p);

				inst.LU("success", "true");
				inst.qj();
			} catch (ypK ex) {
				// A ypK from the request is rethrown as TestConnectionException with the same
				// message, and other exceptions pass unchanged.
				throw new ypK("TestConnectionException", ex.Message);
			}
		}

		public string xD() { 
			string info = new yKi()
				.ja("<rsb:info                     desc='Test the connection to MailChimp.'>")
				.ja("<output name='success'        desc='Whether the test was successful or not.' />")
				.ja("</rsb:info>")
				.ToString();
			return info;
		}
	}


	/// <summary>
	/// Dispatches the two OAuth operations and renames the token fields of each returned item.
	/// </summary>
	internal class yDc : Ve, Gr { 
		/// <summary>
		/// Context saved by US so that Ux can call qj on it.
		/// </summary>
		protected internal ypc n;
		/// <summary>
		/// Operation name read in US; only two values are accepted.
		/// </summary>
		protected internal string D;

		public string xD() { 
			string info = new yKi()
				.ja("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>")
				.ja("<input name='*'               desc='Inputs may vary for various operations.' />")
				.ja("<output name='id'             desc='Id of the returned entity.' />")
				.ja("<output name='*'              desc='Entities may be returned with many values.' />")
				.ja("</rsb:info>")
				.ToString();
			return info;
		}

		/// <summary>
		/// Copies the incoming attributes into fresh parameters, picks yxQ or yxK by Operation, and
		/// passes this instance as receiver so that Ux sees the results.
		/// </summary>
		public void US(ypc a) { 
			D = "";
			n = a;
			yNK parameters = a.qq();
			parameters.CopyFrom(a.qL());

			D = a.qW("Operation");
			Ve handler;

			if (D.Equals("mailchimpGetOAuthAccessToken")) {
				handler = new yxQ();
			}else if (D.Equals("mailchimpGetUserAuthorizationURL")) {
				handler = new yxK();
			} else {
				throw new ypK("OAuthException", "Invalid operation name: [" + D + "]");
			}

			yGW.s(a, parameters);

			a.Db(handler, parameters, this);
		}

		/// <summary>
		/// oauthtoken and refresh_token are copied to OAuthAccessToken and OAuthRefreshToken, and
		/// ExpiresIn is always set to -1.
		/// </summary>
		public void Ux(yNK a) {
			a.SetAttr("OAuthAccessToken", a.GetAttr("oauthtoken"));
			a.SetAttr("OAuthRefreshToken", a.GetAttr("refresh_token"));
			a.SetAttr("ExpiresIn", "-1");
			n.qj();
		}
	}
	#pragma warning restore 1591
}
