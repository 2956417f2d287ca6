/*
 * Runs one MailChimp operation named by R's operation attribute. It validates the table, operation
 * and API key, takes the data center from the key, expands the resource template, and writes to R
 * the field and column lists that the request reads. A query pages through results using limit,
 * page size and the rows@next offset, and gets rows back through QP. Add posts the MailChimpInsert
 * text, update rebuilds a JSON body from the stored record merged with the new values, and delete
 * requires an id. Column metadata from script.iJ(new Lp(), R) is loaded once and cached in columns
 * for AppendColumns, j and the update branch.
 */
namespace cmo160K {
	internal class ExecuteOperation : QOW, LB, Oa {
		/// <summary>
		/// Column metadata rows, loaded on first use and reused for the rest of this instance's
		/// life; the attributes read from them include columnname, iskey, required, systemdatatype
		/// and the other: attributes.
		/// </summary>
		private Qtt[] columns;

		private QkD script;
		public void Qs(QkD context) {
			this.script = context;
			j(context);
			QVi.ct(context.ni(), R, false);
			// _query supplies the table, select columns, limit and formatter outputs; _connection
			// supplies the connection object and page size; _update supplies the new column values
			// for an update.
			QDW languageService = (QDW)context.nT("language.service");
			Qtt query = languageService.nn("_query");
			Qtt connection = languageService.nn("_connection");
			Qtt update = languageService.nn("_update");
			string table = query.GetAttr("table");
			string xpath = R.GetAttr("xpath");
			string operation = R.GetAttr("operation");
			string apiKey = R.GetAttr("apikey");
			bool condition = !QVi.yo(table);
			if (!condition)
			{
				throw new Qkt("MailChimpError", "No table specified");
			}
			condition = !QVi.yo(operation);
			if (!condition)
			{
				throw new Qkt("MailChimpError", "No operation specified");
			}
			condition = !QVi.yo(apiKey);
			if (!condition)
			{
				throw new Qkt("MailChimpError", "No API Key specified. The API Key is required for all requests to MailChimp.");
			}
			// The data center is the text after the last '-', so a key without any '-' is rejected
			// before extraction is tried.
			condition = !(apiKey.IndexOf('-') == -1);
			if (!condition)
			{
				throw new Qkt("MailChimpError", "Failed to get data center from API key: [" + apiKey + "].");
			}
			R.SetAttr("query:table", table);
			R.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			string dataCenter = "";
			try
			{
				dataCenter = Qxt.Pn(apiKey, apiKey.LastIndexOf('-') + 1);
			} catch (System.Exception) {
				throw new Qkt("MailChimpError", "Failed to get data center from API key: [" + apiKey + "].");
			}
			R.SetAttr("datacenter", dataCenter);
			R.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			string resource = R.GetAttr("resource");
			condition = !QVi.yo(resource);
			if (!condition)
			{
				throw new Qkt("MailChimp Error", "No resource specified");
			}
			// This must run before fields and columns are written below, because resolving a
			// placeholder through ResourceIdResolver overwrites and then clears several R
			// attributes.
			R.SetAttr("resource", j(resource, table));
			Qxx fields = new Qxx();
			Qxx columnNames = new Qxx();
			Qxx columnXPaths = new Qxx();
			Qxx aggregates = new Qxx();
			Qxx aggregateXPaths = new Qxx();
			string[] selectColumns = QVi.xG(query.GetAttr("selectcolumns"), true);
			string id = R.GetAttr("id");
			// Only a query without an id expects a list response, and only then are field paths
			// prefixed with xpath.
			bool multiItem = operation.Equals("mailchimpQuery") && QVi.yo(id);
			// A null list or a first entry of '*' selects every column; otherwise each named
			// column is appended in the order listed.
			condition = selectColumns != null && !selectColumns[0].Equals("*");
			if (!condition)
			{
				AppendColumns(fields, columnNames, columnXPaths, aggregates, aggregateXPaths, xpath, "*", multiItem);
			}
			else
			{
				foreach (string selectColumn in selectColumns)
				{
					AppendColumns(fields, columnNames, columnXPaths, aggregates, aggregateXPaths, xpath, selectColumn, multiItem);
				}
			}
			// Field paths are lowercased; column names keep their case.
			R.SetAttr("fields", fields.ToString().ToLower());
			R.SetAttr("columns", columnNames.ToString());
			R.SetAttr("columnxpaths", columnXPaths.ToString());
			R.SetAttr("aggregates", aggregates.ToString().ToLower());
			R.SetAttr("aggregatexpaths", aggregateXPaths.ToString());
			condition = !operation.Equals("mailchimpQuery");
			if (!condition)
			{
				R.SetAttr("multiitemresponse", multiItem ? "true" : "false");
				int pageSize = 0;
				try
				{
					// The Qkt thrown for a page size above 1000 is caught by the handler below, so
					// the caller sees the Invalid Pagesize message carrying the configured value.
					pageSize = QVi.I(connection.GetAttr("pagesize"), 1000);
					condition = pageSize <= 1000;
					if (!condition)
					{
						throw new Qkt("MailChimpError", "Page size must be 1000 or less.");
					}
				} catch (Qkt) {
					throw new Qkt("MailChimpError", "Invalid Pagesize: [" + connection.GetAttr("pagesize") + "]");
				}
				this.limit = QVi.I(query.GetAttr("limit"), 0);
				// A positive limit below the page size shrinks the page: with page size 1000 and
				// limit 50, count becomes 50, while a limit of 2000 leaves count at 1000.
				condition = this.limit <= 0 || !(this.limit < pageSize);
				if (!condition)
				{
					pageSize = this.limit;
				}
				// A rows@next value from the context makes the request continue from that offset.
				condition = QVi.yo(context.nl("rows@next"));
				if (!condition)
				{
					string next = context.nl("rows@next");
					R.SetAttr("offset", next);
					this.offset = QVi.I(next, 0);
				}
				// Once the offset reaches a positive limit, no request is sent.
				condition = this.limit <= 0 || this.offset < this.limit;
				if (condition)
				{
					R.SetAttr("offset", this.offset.ToString());
					R.SetAttr("count", pageSize.ToString());
					// This instance is passed with R so that returned rows come through QP, which
					// stamps the resolved resource inputs on each one.
					context.DG(new QHF(), R, this);
				}
				return;
			}
			condition = !operation.Equals("mailchimpAdd");
			if (!condition)
			{
				R.SetAttr("multiitemresponse", "false");
				AppendColumns(fields, columnNames, columnXPaths, aggregates, aggregateXPaths, xpath, "*", false);
				// The body is read under the name MailChimpInsert, which MailChimpFormatter.PU
				// adds to the formatter names.
				string insertData = query.GetAttr("MailChimpInsert");
				condition = !QVi.yo(insertData);
				if (!condition)
				{
					throw new Qkt("MailChimp", "Failed to generate post data for INSERT.");
				}
				R.SetAttr("postdata", insertData);
				context.@if(new QHD(), R);
				return;
			}
			condition = !operation.Equals("mailchimpUpdate");
			if (!condition)
			{
				R.SetAttr("multiitemresponse", "false");
				AppendColumns(fields, columnNames, columnXPaths, aggregates, aggregateXPaths, xpath, "*", false);
				// The update reads the stored record by its keys and then sends every non-key
				// column, so unchanged columns are resent with their stored values.
				Qtt lookup = context.nn();
				condition = !(this.columns == null);
				if (!condition)
				{
					this.columns = this.script.iJ(new Lp(), R);
				}
				Qxx where = new Qxx();
				Qtt[] infos = this.columns;
				for (int i = 0; i < infos.Length; i++) {
					Qtt info = infos[i];
					// Key columns form the WHERE clause with values from R; ']' in names and a
					// single quote in values are doubled, so key id with value O'Neil gives
					// [id]='O''Neil', and each further key adds AND before its term.
					condition = QVi.z(info.GetAttr("iskey"), false);
					if (!condition)
					{
					}
					else
					{
						string keyName = info.GetAttr("columnname");
						string keyValue = R.GetAttr(keyName);
						condition = where.nO() <= 0;
						if (!condition)
						{
							where.fA("AND ");
						}
						where.fA("[" + (keyName ?? "").Replace("]", "]]") + "]='" + (keyValue ?? "").Replace("'", "''") + "' ");
					}
				}
				lookup.SetAttr("query", "SELECT * FROM [" + table.Replace("]", "]]") + "] WHERE " + where.ToString());
				lookup.SetAttr("connection", R.GetAttr("connectionobject"));
				// Only the first matching row is used.
				Qtt[] rows = context.iJ(new LJ(), lookup);
				condition = rows != null && rows.Length != 0;
				if (!condition)
				{
					throw new Qkt("MailChimp", string.Format("No record found with id '{0}' on the table '{1}'.", id, table));
				}
				Qtt record = rows[0];
				QJi json = new QJi();
				// Names listed in NullUpdates are matched case-insensitively and sent as empty
				// strings.
				string[] nullUpdates = QVi.xG(query.GetAttr("NullUpdates"), true);
				Qas nullColumns = new Qas();
				foreach (string nullUpdate in nullUpdates)
				{
					nullColumns.Add(nullUpdate.ToLower());
				}
				infos = this.columns;
				for (int i = 0; i < infos.Length; i++) {
					Qtt info = infos[i];
					// Only non-key columns go into the body.
					condition = !QVi.z(info.GetAttr("iskey"), false);
					if (!condition)
					{
					}
					else
					{
						string name = info.GetAttr("columnname");
						string currentValue = record.GetAttr(name);
						string newValue = update.GetAttr(name);
						// A required column fails only when QVi.yo holds for both its stored and
						// its new value.
						condition = !QVi.z(info.GetAttr("required"), false) || !QVi.yo(currentValue) || !QVi.yo(newValue);
						if (!condition)
						{
							throw new Qkt("MailChimp", string.Format("A value for the column [{0}] is required to update {1}.", name, table));
						}
						// Columns absent from the stored record are left out of the body.
						condition = record.GetAttr(name) == null;
						if (!condition)
						{
							string value = "";
							// currentValue is non-null here, so this picks the empty string for
							// NullUpdates columns, else the new value when one was given, else the
							// stored value.
							condition = currentValue == null || !nullColumns.Contains((name ?? "").ToLower());
							if (!condition)
							{
								value = "";
							}
							else
							{
								condition = newValue == null;
								if (!condition)
								{
									value = newValue;
								}
								else
								{
									condition = currentValue == null;
									if (!condition)
									{
										value = currentValue;
									}
									else
									{
										continue;
									}
								}
							}
							// Types starting with bool are sent as QJa.k with a lowercased value,
							// types starting with int and double and long as QJa.P, and all others
							// as QJa.Q.
							string dataType = info.GetAttr("systemdatatype");
							int valueType = QJa.Q;
							condition = !dataType.ToLower().StartsWith("bool");
							if (!condition)
							{
								valueType = QJa.k;
								value = value.ToLower();
							}
							else
							{
								condition = !dataType.ToLower().StartsWith("int") && !dataType.ToLower().Equals("double") && !dataType.ToLower().Equals("long");
								if (!condition)
								{
									valueType = QJa.P;
								}
							}
							// Each value is placed under /json/ followed by the column's jsonpath.
							json.K("/json/" + info.GetAttr("other:jsonpath"), value, valueType);
						}
					}
				}
				R.SetAttr("postdata", json.ToString());
				context.@if(new QHa(), R);
				return;
			}
			condition = !operation.Equals("mailchimpDelete");
			if (!condition)
			{
				condition = !QVi.yo(id);
				if (!condition)
				{
					throw new Qkt("MailChimp", "The id must be specified to perform a DELETE");
				}
				context.@if(new QHG(), R);
			}
			else
			{
				// Operation names are compared case-sensitively; any name other than the four
				// handled above is rejected.
				throw new Qkt("MailChimp", "Invalid operation [" + operation + "]");
			}
		}
		/// <summary>
		/// offset and limit persist across calls on this instance; offset is replaced only when
		/// rows@next is present.
		/// </summary>
		private int offset = 0;
		private int limit = 0;
		/// <summary>
		/// Maps each column name resolved from a resource placeholder to its value, for QP to copy
		/// onto result rows.
		/// </summary>
		private QaV resolvedInputs = new QaV();
		/// <summary>
		/// Appends each selected column's dotted JSON path to fields, and its name and jsonpath to
		/// either the aggregate lists or the plain column lists, each list comma separated on its
		/// own. Columns whose other:internalname is empty are skipped, '*' matches every column,
		/// and other names match columnname case-insensitively. Example: with qualify true, xpath
		/// members and jsonpath merge_fields/FNAME, fields gains members.merge_fields.FNAME.
		/// </summary>
		private void AppendColumns(Qxx fields, Qxx columnNames, Qxx columnXPaths, Qxx aggregates, Qxx aggregateXPaths, string xpath, string selected, bool qualify) {
			bool condition = !(this.columns == null);
			if (!condition)
			{
				this.columns = this.script.iJ(new Lp(), R);
			}
			Qtt[] infos = this.columns;
			for (int i = 0; i < infos.Length; i++) {
				Qtt column = infos[i];
				condition = !column.GetAttr("other:internalname").Equals("");
				if (!condition)
				{
					continue;
				}
				condition = !selected.Equals("*") && !selected.ToLower().Equals(column.GetAttr("columnname").ToLower());
				if (!condition)
				{
					condition = !QVi.z(column.GetAttr("other:aggregate"), false);
					if (!condition)
					{
						condition = fields.nO() <= 0;
						if (!condition)
						{
							fields.fA(",");
						}
						condition = aggregates.nO() <= 0;
						if (!condition)
						{
							aggregates.fA(",");
						}
						condition = aggregateXPaths.nO() <= 0;
						if (!condition)
						{
							aggregateXPaths.fA(",");
						}
						fields.fA((qualify ? xpath + "." : "") + column.GetAttr("other:jsonpath").Replace('/', '.'));
						aggregates.fA(column.GetAttr("columnname"));
						aggregateXPaths.fA(column.GetAttr("other:jsonpath"));
					}
					else
					{
						condition = fields.nO() <= 0;
						if (!condition)
						{
							fields.fA(",");
						}
						condition = columnNames.nO() <= 0;
						if (!condition)
						{
							columnNames.fA(",");
						}
						condition = columnXPaths.nO() <= 0;
						if (!condition)
						{
							columnXPaths.fA(",");
						}
						fields.fA((qualify ? xpath + "." : "") + column.GetAttr("other:jsonpath").Replace('/', '.'));
						columnNames.fA(column.GetAttr("columnname"));
						columnXPaths.fA(column.GetAttr("other:jsonpath"));
					}
				}
			}
		}
		/// <summary>
		/// Replaces each {key} in the resource with the value of the column whose other:jsonpath
		/// equals key case-insensitively, taking it from R or, when R lacks it, resolving it
		/// through ResourceIdResolver and storing it back in R. The loop runs only while a '{'
		/// occurs past index 0, so a placeholder at the very start stays as is. Example:
		/// lists/{list_id}/members, with a column listid whose jsonpath is list_id and R listid
		/// abc, becomes lists/abc/members.
		/// </summary>
		public string j(string resource, string table) {
			string result = resource;
			while (result.IndexOf("{") > 0)
			{
				bool condition = !(this.columns == null);
				if (!condition)
				{
					this.columns = this.script.iJ(new Lp(), R);
				}
				int start = result.IndexOf("{");
				string key = Qxt.Dc(result, start + 1, result.IndexOf("}", start));
				string columnName = "";
				string jsonPath = "";
				Qtt[] infos = this.columns;
				for (int index = 0; index < infos.Length; index++) {
					Qtt column = infos[index];
					jsonPath = column.GetAttr("other:jsonpath");
					condition = !jsonPath.ToLower().Equals(key.ToLower());
					if (!condition)
					{
						columnName = column.GetAttr("columnname");
						break;
					}
				}
				// A placeholder with no column of matching jsonpath raises an error rather than
				// being left in the resource.
				condition = !columnName.Equals("");
				if (!condition)
				{
					throw new Qkt("MailChimp Error", "Failed to build resource from inputs");
				}
				string value = "";
				condition = R.GetAttr(columnName) == null;
				if (!condition)
				{
					value = R.GetAttr(columnName);
				}
				else
				{
					ResourceIdResolver resolver = new ResourceIdResolver();
					value = resolver.m(this.script, R, columnName, jsonPath, table);
					R.SetAttr(columnName, value);
				}
				// Replace removes every copy of the same placeholder at once.
				result = result.Replace("{" + key + "}", value);
				this.resolvedInputs.u(columnName, value);
			}
			string returned = result;
			return returned;
		}
		public string PD() {
			Qxx b = new Qxx();
			b.fA("<rsb:info                     desc='Lists the tables available in Sugar CRM.'>");
			b.fA("<input name='*'               desc='Inputs may vary for various operations.' />");
			b.fA("<output name='id'             desc='Id of the returned entity.' />");
			b.fA("<output name='*'              desc='Entities may be returned with many values.' />");
			b.fA("</rsb:info>");
			string d = b.ToString();
			return d;
		}
		/// <summary>
		/// Stamps every resolved placeholder input onto the row as a string before calling
		/// script.nf.
		/// </summary>
		public void QP(Qtt row) {
			Qax keys = this.resolvedInputs.M();
			while (keys.nv())
			{
				string key = (string)keys.nx();
				row.SetAttr(key, this.resolvedInputs.w(key) + "");
			}
			this.script.nf();
		}
		public ExecuteOperation() {
			}
	}
}
