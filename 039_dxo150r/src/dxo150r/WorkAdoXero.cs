/*
 * Runs read, insert, update and delete requests against a Xero-backed table and builds Xero filter
 * text from SQL-style conditions. WAU.uE reads the inputs and loads column metadata. It sorts the
 * columns and picks an id column, then prepares response paths for Get or request paths for Post,
 * Merge and Delete. It hands WcK, the inputs and itself to context.wD. WAU.ur then takes returned
 * rows one at a time, keeping paging and line-item counters in fields across calls. WAN turns a
 * condition tree into a 'Where' expression and a 'ModifiedAfter' value; WAW forwards to a WAN, and
 * WAX creates a new WAW on each rV call.
 */
using System;

namespace dxo150r
{
	internal class WAU: jG, cm
	{
		/// <summary>
		/// Builds the descriptor text line by line: any input name is accepted, and the outputs are
		/// AccountId plus any entity values.
		/// </summary>
		public string rw()
		{
			WvZ builder = new WvZ();
			builder.nV("<rsb:info                     desc='Performs the desired procedure, after first setting up the connection.'>");
			builder.nV("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.nV("<output name='AccountId'      desc='Id of the returned entity.' />");
			builder.nV("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.nV("</rsb:info>");

			string info = builder.ToString();

			return info;
		}

		/// <summary>
		/// Set by uE before any other work; ur, BuildRequest and k all read it afterwards.
		/// </summary>
		protected internal WmT context;
		protected internal string idColumn = "";
		protected internal string resourceId = "";
		protected internal string resourceName = "";
		/// <summary>
		/// Line-item number taken from an id of the form "n|parentId", the form ur writes into Id;
		/// empty means no single item was chosen.
		/// </summary>
		protected internal string itemIndex = "";
		/// <summary>
		/// Position of the current row among consecutive rows that share parentId; 1 for the first
		/// row of each parent.
		/// </summary>
		protected internal int itemNumber = 1;
		protected internal string parentId = "";
		/// <summary>
		/// Lower-cased names of list columns whose path is outside subRepeatElement; their values
		/// are comma-joined by k and comma-split by BuildRequest.
		/// </summary>
		protected internal WvR<string> listColumns = new WvR<string>();
		/// <summary>
		/// Lower-cased list columns under subRepeatElement; BuildRequest addresses these with "#n"
		/// suffixes, one per line item.
		/// </summary>
		protected internal WvR<string> subItemColumns = new WvR<string>();
		/// <summary>
		/// Kept in their original case; Post requests are checked against them after lowering.
		/// </summary>
		protected internal WvR<string> requiredColumns = new WvR<string>();
		protected internal string receiveHandler;
		protected internal string action;
		protected internal jG receiver;
		/// <summary>
		/// -1 means no limit; ur only applies the cap when this is 0 or more.
		/// </summary>
		protected internal int maxOutputItems = -1;
		protected internal int outputOffset = 0;
		/// <summary>
		/// Counts rows that had an id value; seeded from the 'rows@next' token so a resumed read
		/// keeps counting from where the previous page stopped.
		/// </summary>
		protected internal int rowCount = 0;
		protected internal string repeatElement;
		protected internal string subRepeatElement;
		protected internal WBW[] columns;
		
		public void uE(WmT operationContext)
		{
			this.context = operationContext;
			WBW inputs;
			inputs = context.ii();
			inputs.nx(context.iq());
			// Resumes paging: ur writes 'rows@next' as "count|nextPage". For "25|3", rowCount
			// becomes 25 and 3 replaces 'page', or 'offset' when the 'page' test fails.
			if (!WdW.UJ(inputs.nr("rows@next")))
			{
				string[] next = WdW.cr(inputs.nr("rows@next"), "|");
				if (!WdW.UJ(inputs.nr("page")))
				{
					this.rowCount = WdW.d(next[0], 0);
					inputs.rw("page", next[1]);
				} else
				{
					if (!WdW.UJ(inputs.nr("offset")))
					{
						this.rowCount = WdW.d(next[0], 0);
						inputs.rw("offset", next[1]);
					}
				}
			}
			WcA.rx(this.context, inputs);
			this.action = inputs.nr("Action");
			this.repeatElement = WdW.cc(inputs.nr("RepeatElement"), "");
			this.subRepeatElement = WdW.cc(inputs.nr("SubRepeatElement"), "");
			WBW columnQuery;
			WXq languageService;
			columnQuery = context.ii();
			languageService = (WXq) context.il("language.service");
			WBW queryInfo, updateInfo;
			queryInfo = languageService.ii("_query");
			updateInfo = languageService.ii("_update");
			// Table comes from the '_query' info, so column metadata matches the table being
			// queried.
			columnQuery.rw("query:table", WdW.cc(queryInfo.nr("Table"), ""));
			columnQuery.rw("connectionobject", WdW.cc(inputs.nr("connectionobject"), ""));
			this.columns = context.qt(new jf(), columnQuery);
			// Must follow the reads of RepeatElement and SubRepeatElement above, because
			// classification prefixes relative paths with repeatElement and tests them against
			// subRepeatElement.
			this.ClassifyColumns();
			this.idColumn = this.FindIdColumn();
			// The explicit 'Id' input wins; the value under the id column's own name is only a
			// fallback.
			this.resourceId = WdW.cc(inputs.nr("Id"), "");
			if (WdW.UJ(this.resourceId))
			{
				this.resourceId = WdW.cc(inputs.nr(this.idColumn), "");
			}
			this.resourceName = WdW.cc(inputs.nr("resource"), "");
			// For line-item tables an id like "2|ABC" is split: the text before the first '|'
			// becomes itemIndex ("2") and the rest ("ABC") becomes the resource id.
			if (!(WdW.UJ(this.subRepeatElement) || WdW.UJ(this.resourceId)))
			{
				if (this.resourceId.Contains("|"))
				{
					int separator = this.resourceId.IndexOf("|");
					this.itemIndex = WvA.b(this.resourceId, 0, separator);
					this.resourceId = WvA.I(this.resourceId, separator + 1);
				}
			}
			if (this.action.Equals("Get"))
			{
				if (WdW.UJ(this.resourceId))
				{
					// Order, ModifiedAfter, Where and Limit are only passed on for list reads; a
					// read by id ignores them.
					WcZ.R(queryInfo, inputs, new string[]{"Order", "ModifiedAfter", "Where", "Limit"});
				}
				if (!WdW.UJ(inputs.nr("OutputOffset")))
				{
					// A value that cannot be parsed gives -1, which ur's checks then treat as an
					// offset of -1.
					this.outputOffset = WdW.d(inputs.nr("OutputOffset"), -1);
				}
				if (!WdW.UJ(inputs.nr("MaxOutputItems")))
				{
					this.maxOutputItems = WdW.d(inputs.nr("MaxOutputItems"), -1);
				}
				this.AddResponsePaths(inputs);
				if (!WdW.UJ(this.resourceId))
				{
					inputs.rw("ResourceId", this.resourceId);
				}
				this.receiveHandler = "xeroReceiveData";
				this.receiver = new WcK();
			} else
			{
				if (this.action.Equals("Post"))
				{
					// BuildRequest runs while action is still "Post", so it uses the resource-name
					// base path, drops null values and checks required columns. Only after that
					// can an id value turn the request into an UPDATE with action "Merge".
					this.BuildRequest(updateInfo, inputs);
					if (!WdW.UJ(inputs.nr(this.idColumn)))
					{
						inputs.rw("ResourceId", inputs.nr(this.idColumn));
						inputs.rw("Operation", "UPDATE");
						this.action = "Merge";
					} else
					{
						inputs.rw("Operation", "INSERT");
					}
					WBW[] results = context.qt(new Wcc(), inputs);
					// The response of the Wcc operation is handed on so that the response paths
					// added next can be applied to it.
					if (!WdW.UJ(results[0].nr("responseXML")))
					{
						inputs.rw("responseXML", results[0].nr("responseXML"));
					}
					this.AddResponsePaths(inputs);
					this.receiveHandler = "xeroReceiveData";
					this.receiver = new WcK();
				} else
				{
					if (this.action.Equals("Merge"))
					{
						// ResourceId is set before BuildRequest here; BuildRequest itself reads
						// the resourceId field, not this input.
						if (!WdW.UJ(inputs.nr(this.idColumn)))
						{
							inputs.rw("ResourceId", inputs.nr(this.idColumn));
						}
						this.BuildRequest(updateInfo, inputs);
						inputs.rw("Operation", "UPDATE");
						WBW[] results = context.qt(new Wcc(), inputs);
						if (!WdW.UJ(results[0].nr("responseXML")))
						{
							inputs.rw("responseXML", results[0].nr("responseXML"));
						}
						this.AddResponsePaths(inputs);
						this.receiveHandler = "xeroReceiveData";
						this.receiver = new WcK();
					} else
					{
						if (this.action.Equals("Delete"))
						{
							// Only Payments may be deleted; every other resource throws. Operation
							// is set before the request paths are built.
							if (inputs.nr("resource").Equals("Payments"))
							{
								if (!WdW.UJ(inputs.nr(this.idColumn)))
								{
									inputs.rw("ResourceId", inputs.nr(this.idColumn));
								}
								inputs.rw("Operation", "DELETE");
								this.BuildRequest(updateInfo, inputs);
								WBW[] results = context.qt(new Wcc(), inputs);
								if (!WdW.UJ(results[0].nr("responseXML")))
								{
									inputs.rw("responseXML", results[0].nr("responseXML"));
								}
								this.AddResponsePaths(inputs);
								this.receiveHandler = "xeroReceiveData";
								this.receiver = new WcK();
							} else
							{
								throw new WEW("AdoXero", "Delete is not currently supported");
							}
						} else
						{
							// Action names are compared with string.Equals, so case must match
							// exactly.
							throw new WRT("Only get, post, merge, and delete are valid actions.");
						}
					}
				}
			}
			// Every branch that does not throw sets receiver and receiveHandler before this call;
			// this instance is passed so returned rows can reach ur.
			context.wD(this.receiver, inputs, this);
		}

		public void ur(WBW row)
		{
			// Rows without an id value are dropped before counting, so they neither use up the
			// limit nor advance paging.
			if (WdW.UJ(row.nr(this.idColumn))) return;
			// Stops once maxOutputItems rows past the offset have been counted; with max 10 and
			// offset 5, counting stops at 15.
			if (this.maxOutputItems >= 0 && this.rowCount >= this.maxOutputItems + this.outputOffset) return;
			this.rowCount = this.rowCount + 1;
			// No further page is offered when the response has no nextPage, when the limit has
			// been reached, or when a single resource was requested.
			bool lastPage = WdW.UJ(row.nr("nextPage")) || this.rowCount >= this.maxOutputItems + this.outputOffset && this.maxOutputItems >= 0 || !WdW.UJ(this.resourceId);
			if (!lastPage)
			{
				// Token in the "count|nextPage" form that uE splits on the next call.
				row.rw("rows@next", this.rowCount + "|" + row.nr("nextPage"));
			}
			// Rows must arrive grouped by parent: ids A, A, B give Ids "1|A", "2|A", "1|B", and a
			// parent that reappears later restarts at 1. The counters persist in fields across
			// calls.
			if (!WdW.UJ(this.subRepeatElement))
			{
				string rowId = WdW.cc(row.nr(this.idColumn), "");
				if (rowId.Equals(this.parentId))
				{
					this.itemNumber = this.itemNumber + 1;
				} else
				{
					this.itemNumber = 1;
					this.parentId = rowId;
				}
				row.rw("Id", this.itemNumber + "|" + this.parentId);
				bool wanted = WdW.UJ(this.itemIndex) || this.itemIndex.Equals(WdW.Ux(this.itemNumber));
				if (!wanted) return;
			}
			// For Get with a chosen item index (parsed with default 1), only the row whose
			// itemNumber matches passes; other actions let every row through.
			bool matches = !WvA.m(this.action, "Get") || WdW.UJ(this.itemIndex) || WdW.d(this.itemIndex, 1) == this.itemNumber;
			if (!matches) return;
			this.k(row);
			// Rows up to the offset are still counted and have their lists joined, but only later
			// rows reach context.@in(). With offset 5, rows 6 onward pass.
			if (this.rowCount > this.outputOffset)
			{
				this.context.@in();
			}
		}

		/// <summary>
		/// Needs columns and repeatElement to be set. Columns without an xPath are skipped. A
		/// relative xPath such as "Contact/Name" is prefixed with repeatElement plus "/".
		/// </summary>
		private void AddResponsePaths(WBW inputs)
		{
			WBW[] columnList = this.columns;
			int index = 0;
			for (;;)
			{
				if (!(index < columnList.Length)) break;
				WBW column = columnList[index];
				string name = WdW.cc(column.nr("columnName"), "");
				string path = WdW.cc(column.nr("other:xPath"), "");
				if (!WdW.UJ(path))
				{
					if (!path.StartsWith("/"))
					{
						path = this.repeatElement + "/" + path;
					}
					// List columns go under the array keys so that each of their repeated values
					// is kept; k later joins them.
					if (!this.listColumns.Contains(name.ToLower()))
					{
						inputs.rw("xmlResponsePath#", path);
						inputs.rw("xmlResponseAttrName#", name);
					} else
					{
						inputs.rw("xmlArrayResponsePath#", path);
						inputs.rw("xmlArrayResponseAttrName#", name);
					}
				}
				index = index + 1;
			}
		}

		/// <summary>
		/// Takes the first column flagged other:xeroId, then the first key column, and otherwise
		/// returns ""; the flag takes priority over key order.
		/// </summary>
		private string FindIdColumn()
		{
			WBW column = null;
			WBW[] columnList = this.columns;
			int index = 0;
			for (;;)
			{
				if (!(index < columnList.Length)) break;
				column = columnList[index];
				if (WdW.H(column.nr("other:xeroId"), false))
				{
					return column.nr("columnName");
				}
				index = index + 1;
			}
			columnList = this.columns;
			index = 0;
			for (;;)
			{
				if (!(index < columnList.Length)) break;
				column = columnList[index];
				if (WdW.H(column.nr("isKey"), false))
				{
					return column.nr("columnName");
				}
				index = index + 1;
			}
			return "";
		}

		/// <summary>
		/// Builds '#' request path/value pairs: existing field values first, then the update values
		/// over them, then the id path, then one pair per field.
		/// </summary>
		private void BuildRequest(WBW updateInfo, WBW inputs)
		{
			string basePath = "/Response";
			string subItemPrefix = "";
			// For Post, paths are made relative to "/Response/<resource>"; for other actions,
			// relative to "/Response".
			if (this.action.Equals("Post"))
			{
				basePath = basePath + "/" + this.resourceName;
			}
			// Maps each lower-cased column name to its position, so later lookups ignore case.
			WvO<string, int> columnIndexes = new WvO<string, int>();
			int columnIndex = 0;
			for (;;)
			{
				if (!(columnIndex < this.columns.Length)) break;
				columnIndexes.N(this.columns[columnIndex].nr("columnName").ToLower(), columnIndex);
				columnIndex = columnIndex + 1;
			}
			WvR<string> names = new WvR<string>();
			WvR<string> values = new WvR<string>();
			// With a resource id, the stored row is read first so that unchanged fields are sent
			// again alongside the updated ones.
			if (!WdW.UJ(this.resourceId))
			{
				subItemPrefix = WdW.UJ(this.subRepeatElement) ? "" : WvA.I(this.subRepeatElement, basePath.Length);
				WBW query = this.context.ii();
				// Any ']' in the resource name and any single quote in the id are doubled, for
				// example O'Neil becomes 'O''Neil'.
				query.rw("query", "SELECT * FROM [" + WdW.Z(this.resourceName, "]", "]]") + "] WHERE " + this.idColumn + "='" + WdW.Z(this.resourceId, "'", "''") + "'");
				query.rw("connection", inputs.nr("connectionobject"));
				WBW[] existingRows = this.context.qt(new jc(), query);
				string lastItemNumber = "1";
				int rowIndex = 0;
				for (;;)
				{
					if (!(rowIndex < existingRows.Length)) break;
					WBW existingRow = existingRows[rowIndex];
					string[] rowNames = existingRow.iO();
					string rowId = WdW.cc(existingRow.nr("Id"), "");
					// The last row's "n|parent" id decides lastItemNumber; for rows "1|X", "2|X",
					// "3|X" it is "3".
					if (rowId.Contains("|"))
					{
						int separator = rowId.IndexOf("|");
						lastItemNumber = WvA.b(rowId, 0, separator);
					}
					int nameIndex = 0;
					for (;;)
					{
						if (!(nameIndex < rowNames.Length)) break;
						string name = rowNames[nameIndex];
						if (columnIndexes.ContainsKey(name.ToLower()))
						{
							int index = columnIndexes.I(name.ToLower());
							string path = this.GetColumnPath(index, basePath);
							// Sub-item fields read from the stored row are keyed by that last line
							// number, "name#3" in the example above.
							if (this.subItemColumns.Contains(name.ToLower()) && path.StartsWith(subItemPrefix))
							{
								names.Add(name.ToLower() + "#" + lastItemNumber);
							} else
							{
								names.Add(name.ToLower());
							}
							values.Add(existingRow.nr(name));
						}
						nameIndex = nameIndex + 1;
					}
					rowIndex = rowIndex + 1;
				}
				// A Post without a chosen item appends a new line: a last number of "3" makes
				// itemIndex "4".
				if (WvA.m(this.action, "Post") && WdW.UJ(this.itemIndex))
				{
					this.itemIndex = WdW.Ux(WdW.d(lastItemNumber, 1) + 1);
				}
			}
			string[] inputNames = updateInfo.iO();
			int inputIndex = 0;
			for (;;)
			{
				if (!(inputIndex < inputNames.Length)) break;
				string inputName = inputNames[inputIndex];
				// Inputs whose names start with "null:" are not sent as fields.
				if (!inputName.StartsWith("null:"))
				{
					string key = inputName;
					// A plain name with several values is ambiguous across line items, so only
					// "#n" names may carry per-line values.
					if (updateInfo.nu(inputName) > 1)
					{
						throw new WEW("XeroADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
					}
					if (columnIndexes.ContainsKey(key.ToLower()))
					{
						int index = columnIndexes.I(key.ToLower());
						string path = this.GetColumnPath(index, basePath);
						if (this.subItemColumns.Contains(key.ToLower()) && path.StartsWith(subItemPrefix))
						{
							key = key + "#" + WdW.cc(this.itemIndex, "1");
						}
					}
					string value = updateInfo.nr(inputName);
					// Post leaves out null values. Merge sends "" for a null string column and
					// leaves out a null non-string column, since no empty value fits it.
					bool include = !(value == null && this.action.Equals("Post"));
					if (include && value == null && this.action.Equals("Merge"))
					{
						bool isString = true;
						int index = 0;
						for (;;)
						{
							if (!(index < this.columns.Length)) break;
							WBW column = this.columns[index];
							if (column.nr("columnname").ToLower().Equals(inputName.ToLower()))
							{
								string systemType = column.nr("systemdatatype");
								if (systemType.ToLower().Equals("string"))
								{
									value = "";
								} else
								{
									isString = false;
								}
							}
							index = index + 1;
						}
						include = isString;
					}
					if (include)
					{
						// An input value replaces a value taken from the stored row under the same
						// name; new names are appended.
						int position = names.IndexOf(key.ToLower());
						if (position >= 0)
						{
							values.v(position, value);
						} else
						{
							names.Add(key.ToLower());
							values.Add(value);
						}
					}
				}
				inputIndex = inputIndex + 1;
			}
			if (WvA.m(this.action, "Post"))
			{
				using (WvG<string> required = this.requiredColumns.ig ())
				{
					for (;;)
					{
						if (!required.MoveNext()) break;
						string requiredColumn = required.Current;
						// A required column counts as present either plainly or as its first line
						// item, "name#1".
						if (!(names.Contains(requiredColumn.ToLower()) || names.Contains(requiredColumn.ToLower() + "#" + 1)))
						{
							throw new WEW("XeroADO", "Missing required column: " + requiredColumn);
						}
					}
				}
			}
			// The id path comes before the field paths, so the request names the record being
			// changed.
			if (!WdW.UJ(this.resourceId) && columnIndexes.ContainsKey(this.idColumn.ToLower()))
			{
				int idIndex = columnIndexes.I(this.idColumn.ToLower());
				string idPath = this.GetColumnPath(idIndex, basePath);
				inputs.rw("xmlRequestPath#", idPath);
				inputs.rw("xmlRequestPathValue#", this.resourceId);
			}
			using (WvG<string> nameEnumerator = names.ig ())
			{
				for (;;)
				{
					if (!nameEnumerator.MoveNext()) break;
					string name = nameEnumerator.Current;
					string columnName = name;
					string value = values.m(names.IndexOf(name)) == null ? "" : values.m(names.IndexOf(name));
					int lineNumber = 0;
					// "description#2" splits into the column "description" and line number 2;
					// names without '#' have line number 0.
					int hashIndex = columnName.IndexOf("#");
					if (hashIndex >= 0)
					{
						lineNumber = WdW.d(WvA.I(columnName, hashIndex + 1), 0);
						columnName = WvA.b(columnName, 0, hashIndex);
					}
					// Names that match no column, such as unknown inputs, and read-only columns
					// are left out of the request.
					if (!columnIndexes.ContainsKey(columnName.ToLower())) continue;
					int index = columnIndexes.I(columnName.ToLower());
					string dataType = this.columns[index].nr("datatype");
					string readOnly = this.columns[index].nr("isreadonly");
					if (WdW.H(readOnly, false)) continue;
					string path = this.GetColumnPath(index, basePath);
					string category = WdW.cc(this.columns[index].nr("other:Category"), "");
					// A category such as "K=V", split at its last '=', adds element K next to the
					// field's path with the value V.
					if (!WdW.UJ(category))
					{
						string categoryPath = WvA.b(path, 0, path.LastIndexOf("/"));
						int equalsIndex = category.LastIndexOf("=");
						string categoryValue = WvA.I(category, equalsIndex + 1);
						category = WvA.b(category, 0, equalsIndex);
						categoryPath = categoryPath + "/" + category;
						inputs.rw("xmlRequestPath#", categoryPath);
						inputs.rw("xmlRequestPathValue#", categoryValue);
					}
					if (lineNumber > 0)
					{
						string subItemPath = WvA.I(this.subRepeatElement, basePath.Length);
						if (path.StartsWith(subItemPath))
						{
							string relativePath = WvA.I(path, subItemPath.Length + 1);
							string itemPath = subItemPath + "[" + (lineNumber - 1) + "]/" + relativePath;
							inputs.rw("xmlRequestPath#", itemPath);
							// Booleans are sent in lower case. A datetime that is not empty is
							// reformatted as "yyyy-MM-dd'T'HH:mm:ss"; an empty one is sent as "".
							if (WvA.m(dataType, "boolean"))
							{
								inputs.rw("xmlRequestPathValue#", value.ToLower());
							} else
							{
								if (WvA.m(dataType, "datetime") && !value.Equals(""))
								{
									string formatted = WRA.wl(value, false, true).xt("yyyy-MM-dd'T'HH:mm:ss");
									inputs.rw("xmlRequestPathValue#", formatted);
								} else
								{
									inputs.rw("xmlRequestPathValue#", value);
								}
							}
						}
					} else
					{
						// A list value "a,b" on path "X/Y" becomes "X[0]/Y"="a" and "X[1]/Y"="b",
						// reversing what k does to list values on read.
						if (this.listColumns.Contains(name.ToLower()))
						{
							int slash = path.LastIndexOf("/");
							string parentPath = WvA.b(path, 0, slash);
							string leafName = WvA.I(path, slash + 1);
							string[] parts = WdW.m(value, true, ",");
							int part = 0;
							for (;;)
							{
								if (!(part < parts.Length)) break;
								string itemPath = parentPath + "[" + part + "]/" + leafName;
								inputs.rw("xmlRequestPath#", itemPath);
								inputs.rw("xmlRequestPathValue#", parts[part]);
								part = part + 1;
							}
						} else
						{
							inputs.rw("xmlRequestPath#", path);
							if (WvA.m(dataType, "boolean"))
							{
								inputs.rw("xmlRequestPathValue#", value.ToLower());
							} else
							{
								if (WvA.m(dataType, "datetime") && !value.Equals(""))
								{
									string formatted = WRA.wl(value, false, true).xt("yyyy-MM-dd'T'HH:mm:ss");
									inputs.rw("xmlRequestPathValue#", formatted);
								} else
								{
									inputs.rw("xmlRequestPathValue#", value);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// With no xPath, the path is repeatElement plus the column name. An absolute xPath is used
		/// directly, and a relative one is appended to repeatElement. In each case the first
		/// basePath.Length characters are cut off.
		/// </summary>
		private string GetColumnPath(int index, string basePath)
		{
			string path = WdW.cc(this.columns[index].nr("other:xPath"), "");
			string name = WdW.cc(this.columns[index].nr("columnName"), "");
			if (WdW.UJ(path))
			{
				path = WvA.I(this.repeatElement, basePath.Length) + "/" + name;
			} else
			{
				if (path.StartsWith("/"))
				{
					path = WvA.I(path, basePath.Length);
				} else
				{
					path = WvA.I(this.repeatElement, basePath.Length) + "/" + path;
				}
			}
			return path;
		}

		/// <summary>
		/// List columns without an xPath land in neither list, so they are neither joined nor
		/// split.
		/// </summary>
		private void ClassifyColumns()
		{
			WBW[] columnList = this.columns;
			int index = 0;
			for (;;)
			{
				if (!(index < columnList.Length)) break;
				WBW column = columnList[index];
				bool isList = WdW.H(column.nr("IsList"), false);
				bool isRequired = WdW.H(column.nr("Required"), false);
				string name = column.nr("ColumnName");
				if (isRequired)
				{
					this.requiredColumns.Add(name);
				}
				if (isList)
				{
					if (!WdW.UJ(column.nr("other:xPath")))
					{
						string path = WdW.cc(column.nr("other:xPath"), "");
						if (!path.StartsWith("/"))
						{
							path = this.repeatElement + "/" + path;
						}
						bool isSubItem = false;
						// With no subRepeatElement, every list column with a path counts as a
						// plain list column.
						if (!(WdW.UJ(path) || WdW.UJ(this.subRepeatElement)))
						{
							isSubItem = path.StartsWith(this.subRepeatElement);
						}
						if (isSubItem)
						{
							this.subItemColumns.Add(name.ToLower());
						} else
						{
							this.listColumns.Add(name.ToLower());
						}
					}
				}
				index = index + 1;
			}
		}

		/// <summary>
		/// Called from ur for each row it accepts. Several values of one list column are joined
		/// with commas, so "a", "b" become "a,b".
		/// </summary>
		public void k(WBW row)
		{
			using (WvG<string> listColumnEnumerator = this.listColumns.ig ())
			{
				for (;;)
				{
					if (!listColumnEnumerator.MoveNext()) break;
					string column = listColumnEnumerator.Current;
					string joined = "";
					int valueIndex = 0;
					for (;;)
					{
						if (!(valueIndex < row.nu(column))) break;
						if (joined.Length > 0)
						{
							joined = joined + ",";
						}
						joined = joined + row.rh(column, valueIndex);
						valueIndex = valueIndex + 1;
					}
					// Leaves the row unchanged for a column that has no values.
					if (!WdW.UJ(joined))
					{
						row.rw(column, joined);
					}
				}
			}
		}
		 
		public WAU()
		{
		}
	}

	/// <summary>
	/// Holds its own WAN and forwards both members to it unchanged.
	/// </summary>
	internal class WAW : Av
	{
		private WAN queryItem = new WAN();

		public override WvR<string> rB()
		{
			return this.queryItem.rB();
		}

		public override string Er(string name, Kf queryData)
		{
			return this.queryItem.Er(name, queryData);
		}
	}

	/// <summary>
	/// Adds the 'Where' and 'ModifiedAfter' inputs to the base names and works out their values
	/// from the request's condition tree.
	/// </summary>
	internal class WAN : Ay
	{
		private static string WhereInput = "Where";
		private static string ModifiedAfterInput = "ModifiedAfter";

		public override WvR<string> rB()
		{
			WvR<string> names = base.rB();
			names.Add(WhereInput);
			names.Add(ModifiedAfterInput);
			return names;
		}

		/// <summary>
		/// A null or empty value from BuildInputValue falls back to the base class, so names other
		/// than Where and ModifiedAfter are handled there.
		/// </summary>
		public override string Er(string name, Kf queryData)
		{
			string value = this.BuildInputValue(name, queryData);
			bool found = value != null && value.Length > 0;
			if (!found)
			{
				value = base.Er(name, queryData);
			}
			return value;
		}

		private string BuildInputValue(string name, Kf queryData)
		{
			WvR<WBW> columns = queryData.s;
			// 'Where' renders the conditions left after the UpdatedDateUTC comparisons are taken
			// out, wrapped in parentheses. An empty result returns "", which Er then replaces with
			// the base value.
			if (WvA.m(name, WAN.WhereInput))
			{
				WvZ filter = new WvZ();
				if (queryData.l != null && queryData.l.U() != null && queryData.l.U().beo != null)
				{
					Tm criteria = this.ExtractModifiedAfter(queryData.l.U().beo, null, queryData.Y);
					this.AppendFilter(criteria, filter, queryData.Y, columns, queryData.aym);
				}
				string text = filter.ToString();
				if (!WdW.UJ(text))
				{
					return "(" + text + ")";
				}
			} else if (WvA.m(name, WAN.ModifiedAfterInput))
			{
				WvZ modifiedAfter = new WvZ();
				if (queryData.l != null && queryData.l.U() != null && queryData.l.U().beo != null)
				{
					this.ExtractModifiedAfter(queryData.l.U().beo, modifiedAfter, queryData.Y);
				}
				return modifiedAfter.ToString();
			}
			return "";
		}

		/// <summary>
		/// A junction writes "(", its left side, its operator only if the left side added text, its
		/// right side, then ")". ExtractModifiedAfter first removes junction sides that become
		/// empty.
		/// </summary>
		private void AppendFilter(Tm node, WvZ output, WvR<Kj> parameters, WvR<WBW> columns, WvB options)
		{
			if (node == null) return;
			if (node is TE)
			{
				TE junction = (TE)node;
				output.nV("(");
				int length = output.iJ();
				this.AppendFilter(junction.U, output, parameters, columns, options);
				bool unchanged = length == output.iJ();
				if (!unchanged)
				{
					switch (junction.i)
					{
						case Tq.AND:
							output.nV(" AND ");
							break;
						case Tq.OR:
							output.nV(" OR ");
							break;
					}
				}
				this.AppendFilter(junction.W, output, parameters, columns, options);
				output.nV(")");
			} else
			{
				TB comparison = (TB)node;
				string columnName = comparison.w.l;
				string path = "";
				string dataType = "string";
				bool required = false;
				using (WvG<WBW> columnEnumerator = columns.ig ())
				{
					for (;;)
					{
						if (!columnEnumerator.MoveNext()) break;
						WBW column = columnEnumerator.Current;
						string name = column.nr("ColumnName");
						// A column name not found among the columns leaves an empty path with type
						// "string" and required false.
						if (WvA.m(name, columnName))
						{
							path = WdW.cc(column.nr("other:xPath"), "");
							if (WdW.UJ(path))
							{
								path = name;
							} else
							{
								// Line-item and journal-line paths cannot be filtered, so such
								// conditions stop the whole query.
								if (path.Contains("LineItems/") || path.Contains("JournalLines/"))
								{
									throw new WEW("XeroQueryItemImpl", "The Xero API does not support filtering results on line items or journal line items.");
								}
							}
							dataType = column.nr("DataType").ToLower();
							required = WdW.H(column.nr("Required"), false);
							break;
						}
					}
				}
				// Both '_' and '/' become '.', so a column Contact_Name without an xPath is
				// filtered as Contact.Name.
				path = WdW.Z(path, "_", ".");
				path = WdW.Z(path, "/", ".");
				WvZ expression = new WvZ();
				string op = comparison.bfd;
				// A non-required Contact_Name = 'Bob' is rendered as ((Contact.Name!=null) AND
				// (Contact.Name=="Bob")), so empty fields are skipped before the comparison.
				if (!required)
				{
					expression.nV("(" + path + "!=null) AND (");
				}
				expression.nV(path);
				if (dataType.Equals("string"))
				{
					if (WvA.m(op, "="))
					{
						expression.nV("==");
					} else if (WvA.m(op, "!=") || WvA.m(op, "<>"))
					{
						expression.nV("!=");
					} else if (!WvA.m(op, "LIKE"))
					{
						throw new WEW("XeroQueryItemImpl", "Invalid operator (" + op + ") for type String: " + columnName);
					}
					expression.nV(WAN.FormatStringValue(comparison, parameters));
				} else if (dataType.Equals("datetime"))
				{
					if (WvA.m(op, "="))
					{
						expression.nV("==");
					} else if (WvA.m(op, "!=") || WvA.m(op, "<>"))
					{
						expression.nV("!=");
					} else if (WvA.m(op, ">"))
					{
						expression.nV(">");
					} else if (WvA.m(op, "<"))
					{
						expression.nV("<");
					} else if (WvA.m(op, ">="))
					{
						expression.nV(">=");
					} else if (WvA.m(op, "<="))
					{
						expression.nV("<=");
					} else
					{
						throw new WEW("XeroQueryItemImpl", "Invalid operator (" + op + ") for type Datetime: " + columnName);
					}
					expression.nV(WAN.FormatDateTimeValue(comparison, parameters));
				} else
				{
					if (WvA.m(op, "="))
					{
						expression.nV("==");
					} else if (WvA.m(op, "!=") || WvA.m(op, "<>"))
					{
						expression.nV("!=");
					} else if (WvA.m(op, ">"))
					{
						expression.nV(">");
					} else if (WvA.m(op, "<"))
					{
						expression.nV("<");
					} else if (WvA.m(op, ">="))
					{
						expression.nV(">=");
					} else if (WvA.m(op, "<="))
					{
						expression.nV("<=");
					} else
					{
						throw new WEW("XeroQueryItemImpl", "Invalid operator (" + op + ") for type " + dataType + ": " + columnName);
					}
					expression.nV(WAN.GetLiteralValue(comparison, parameters));
				}
				if (!required)
				{
					expression.nV(")");
				}
				output.nV("(" + expression + ")");
			}
		}

		/// <summary>
		/// A parameter marker is replaced by its bound value when one is found. Then one pair of
		/// matching outer single or double quotes is removed: 'abc' becomes abc.
		/// </summary>
		private static string GetLiteralValue(TB comparison, WvR<Kj> parameters)
		{
			TZ literal = comparison.l;
			if (comparison.l.v() && parameters != null)
			{
				Kj parameter = Kq.I(parameters, comparison.l.l);
				if (parameter != null && parameter.i != null)
				{
					iE kind = iE.String;
					literal = new TZ(parameter.i.ToString(), kind);
				}
			}
			string text = literal.l;
			if ((text.StartsWith("'") && text.EndsWith("'")) || (text.StartsWith("\"") && text.EndsWith("\"")))
			{
				text = WvA.b(text, 1, text.Length - 1);
			}
			string result = text;
			return result;
		}

		private static string FormatStringValue(TB comparison, WvR<Kj> parameters)
		{
			string text = WAN.GetLiteralValue(comparison, parameters);
			string op = comparison.bfd;
			if (WvA.m(op, "LIKE"))
			{
				// Every '%' is removed after its position is noted, and double quotes are doubled.
				// '%abc' becomes .endsWith("abc"); with no '%' the result is =="abc".
				bool leadingWildcard = text.StartsWith("%");
				bool trailingWildcard = text.EndsWith("%");
				text = WdW.Z(text, "%", "");
				text = WdW.Z(text, "\"", "\"\"");
				// x LIKE '_%'			startsWith(_)
				// x LIKE '%_'			endsWith(_)
				// x LIKE '%_%'			contains(_)
				if (leadingWildcard && trailingWildcard)
				{
					text = ".contains(\"" + text + "\")";
				} else if (leadingWildcard)
				{
					text = ".endsWith(\"" + text + "\")";
				} else if (trailingWildcard)
				{
					text = ".startsWith(\"" + text + "\")";
				} else
				{
					text = "==\"" + text + "\"";
				}
			} else
			{
				text = "\"" + WdW.Z(text, "\"", "\"\"") + "\"";
			}
			return text;
		}

		/// <summary>
		/// Turns the literal into DateTime(yyyy, MM, dd, HH, mm, ss) with the fields
		/// comma-separated. A value that cannot be parsed is reported with the text that was given.
		/// </summary>
		private static string FormatDateTimeValue(TB comparison, WvR<Kj> parameters)
		{
			string text = WAN.GetLiteralValue(comparison, parameters);
			WRA date = null;
			try
			{
				date = WRA.nl(text);
			} catch (WEW)
			{
				throw new WEW("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + text + ")");
			}
			string result = "DateTime(" + date.xt ("yyyy, MM, dd, HH, mm, ss") + ")";
			return result;
		}

		private static string FormatModifiedAfterValue(TB comparison, WvR<Kj> parameters)
		{
			string text = WAN.GetLiteralValue(comparison, parameters);
			WRA date = null;
			try
			{
				date = WRA.nl(text);
			} catch (WEW)
			{
				throw new WEW("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + text + ")");
			}
			return date.ToString();
		}

		/// <summary>
		/// Returns the tree without any UpdatedDateUTC comparison: when one side of an AND or OR
		/// drops out, the other side is returned alone, and null means nothing is left. Other
		/// junction kinds are returned through rg() without being searched.
		/// </summary>
		private Tm ExtractModifiedAfter(Tm node, WvZ modifiedAfter, WvR<Kj> parameters)
		{
			if (node == null)
			{
				return null;
			}
			if (node is TE)
			{
				TE junction = (TE)node;
				if (junction.i == Tq.AND || junction.i == Tq.OR)
				{
					Tm left = this.ExtractModifiedAfter(junction.U, modifiedAfter, parameters);
					Tm right = this.ExtractModifiedAfter(junction.W, modifiedAfter, parameters);
					if (left == null)
					{
						return right;
					}
					if (right == null)
					{
						return left;
					}
					return new TE(junction.i, left, right);
				} else
				{
					return node.rg();
				}
			}
			TB comparison = (TB)node;
			string columnName = comparison.w.l;
			if (WvA.m(columnName, "UpdatedDateUTC"))
			{
				string op = comparison.bfd;
				// Only > and >= are accepted, because this column can only express "changed
				// since".
				if (!op.Equals(">=") && !op.Equals(">"))
				{
					throw new WEW("XeroQueryItemImpl", "UpdatedDateUTC only allows searching for files that have been modified since the specified date.");
				}
				// With a null modifiedAfter, the comparison is checked and removed but not
				// recorded, as the Where path requires; several such comparisons are appended one
				// after another.
				if (modifiedAfter != null)
				{
					modifiedAfter.nV(FormatModifiedAfterValue(comparison, parameters));
				}
				return null;
			}
			return comparison.rg();
		}
	}
	/// <summary>
	/// Produces a new WAW on every rV call, so each caller gets its own WAN.
	/// </summary>
	internal sealed class WAX : Sm
	{
		public override Av rV()
		{
			return new WAW();
		}
	}
}
