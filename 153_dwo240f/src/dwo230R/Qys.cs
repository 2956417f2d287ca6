/*
 * Works out the column schema of one JSON table by scanning sample rows and then pushing one
 * schema item per column. Exec reads the inputs and configures either a Ge reader (JSONROWS) or a
 * Qye reader, including repeat elements and exclude paths, and then parses the "uri" input. Rows
 * pushed during parsing arrive at jt or jZ, which both call scanRow. scanRow fixes columnNames and
 * columnIndexes from a row's key index and feeds each value to typeDetector. jd records
 * column-name spellings in keyNames. After parsing, emitSchema turns the detected columns into
 * schema items with type, key, reference and xPath attributes, and Exec may add generated key
 * columns before them.
 */
namespace dwo230R {
	using MelmeTro;

	/*
	   JSONStreamTableColumns - Parses the columns of a table from a JSON stream.
	*/
	internal class Qys: Qya, MelmeTro.RSBOperation, Qv, QZ {

		private yK typeDetector; // column type detector

		public string Info(){
			string info = "";
			return info;
		}

		/// <summary>
		/// The type detector is rebuilt on each Exec, so detected types never carry over from an
		/// earlier call.
		/// </summary>
		public void Exec(MelmeTro.RSBContext context){
			cN connection = (cN) context.GetObject("connection");
            yh options = yh.o();
            options.M = true;
            options.G = KK.Rk(connection.OP("EnablePlatformDateTimeParsing"), true);
            typeDetector = new yK(options);
			
			// When scanRowTypes is false, scanRow still runs detection but then sets every column
			// back to string.
			string scheme = KK.Rx(context.GetInput("TypeDetectionScheme"), "rowscan");
			scanRowTypes = KK.Rd(scheme, "rowscan");
			string model = KK.Rx(context.GetInput("DataModel"), "DOCUMENT").ToUpper();
			if (model.Equals("DOCUMENT")) {
				dataModel = 0;
			} else if (model.Equals("FLATTENEDDOCUMENTS")) {
				dataModel = 1;
			} else if (model.Equals("RELATIONAL")) {
				dataModel = 2;
			} else {
				throw new MelmeTro.RSBException("JSONStreamTableColumnsParser", "Invalid DataModel specified: " + model);
			}

			// Format 1 (JSONROWS) is read by Ge using column and row paths; formats 0 and 2 use
			// Qye, and format 2 also sets the LDJSON format on it.
			string format = KK.Rx(context.GetInput("JSONFormat"), "JSON").ToUpper();
			if (format.Equals("JSON")) {
				jsonFormat = 0;
			} else if (format.Equals("JSONROWS")) {
				jsonFormat = 1;
			} else if (format.Equals("LDJSON")) {
				jsonFormat = 2;
			} else {
				throw new MelmeTro.RSBException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + format);
			}

			// We'll pass down any resultcode/resultsuccesscode/errormsgxpath values as Query Parameters
			jNy parameters = new jNy();
			if (!KK.aG(context.GetInput("resultcodexpath"))) {
				parameters.W(context.GetInput("resultcodexpath"), "resultcodexpath");
			}
			if (!KK.aG(context.GetInput("resultsuccesscode"))) {
				parameters.W(context.GetInput("resultsuccesscode"), "resultsuccesscode");
			}
			if (!KK.aG(context.GetInput("errormsgxpath"))) {
				parameters.W(context.GetInput("errormsgxpath"), "errormsgxpath");
			}

			rowScanDepth = KK.Rs(context.GetInput("RowScanDepth"), 100);
			// Only the first character of the input is kept as the delimiter; "->" would give '-'.
			pathDelimiter = KK.Rx(context.GetInput("pathdelimiter"), ".")[0];

			this.parentTableName = context.GetInput("parenttablename");
			this.keyColumnName = KK.Rx(context.GetInput("keycolumnname"), "_id");
			this.columnPrefixDelimiter = KK.Rx(context.GetInput("columnprefixdelimiter"), ":");

			bool hasRepeats = false;

			if (jsonFormat == 1) {
				base.C = new Ge(context);
				base.C.M(this);
				base.C.W(parameters);
				base.C.C(context.GetInput("columnspath"));
				base.C.J(context.GetInput("columnnamepath"));
				base.C.Q(context.GetInput("rowvaluepath"));
				base.C.b(context.GetInput("rowspath"));
				base.C.R(KK.Rx(context.GetInput("qualifycolumns"), "none"));
				base.C.F(KK.Rs(context.GetInput("dropprefixcount"), 0));
				base.C.S(KK.Rs(context.GetInput("flattenrowlimit"), 0));
				base.C.R();
			}else {
				g = new Qye(context);
				g.E(this);
				g.J(false); // Always suppress extra columns for Table Columns
				g.C(pathDelimiter);
				g.o(KK.Rx(context.GetInput("qualifycolumns"), "none"));
				g.S(KK.Rs(context.GetInput("dropprefixcount"), 0));
				g.g(KK.Rs(context.GetInput("flattenrowlimit"), 0));
				g.dM(KK.Rk(context.GetInput("pushrowsfornullrepeat"), true));
				((Qye)g).X(false);
				((Qye)g).N(model);
				((Qye)g).W(KK.Rk(context.GetInput("pushkeycolumn"), true));
				((Qye)g).g(keyColumnName);
				((Qye)g).C(KK.Rx(context.GetInput("prefixcolumns"), "NONE"));
				((Qye)g).o(columnPrefixDelimiter);
				((Qye)g).p(parentTableName);
				((Qye)g).I(KK.Rx(context.GetInput("parenttablepath"), ""));
				((Qye)g).g(KK.Rs(context.GetInput("FlattenArrays"), 0));
				((Qye)g).L(KK.Rk(context.GetInput("FlattenObjects"), true));

				((Qye)g).M(KK.Rx(context.GetInput("tableidentificationoptions"), ""));

				((Qye)g).v(KK.Rx(context.GetInput("roottablename"), "json"));
				((Qye)g).X(KK.Rx(context.GetInput("acceptcontenttype"), ""));

				if (jsonFormat == 2) {
					g.k("LDJSON");
				}

				BmU<string> repeats = new BmU<string>();
				for (int i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++) {
					hasRepeats = true;
					repeats.Add(context.GetInput("repeatelement", i));
					// When pushrepeatelementname is set and a repeat path ends with Gh.ajv, the
					// path is split on '/' and its second-to-last segment is stored as that path's
					// name in repeatElementNames.
					if (KK.Rk(context.GetInput("pushrepeatelementname"), false) && KK.Rx(context.GetInput("repeatelement", i), "").EndsWith(Gh.ajv)) {
						string repeatPath = Gh.Y(context.GetInput("repeatelement", i));
						string[] segments = KK.ay(repeatPath, '/');
						repeatElementNames.W(repeatPath, segments[segments.Length - 2]);
					}
				}
				for (int i = 0; i < context.GetInputItem().GetAttrCount("subrepeatelement"); i++) {
					repeats.Add(context.GetInput("subrepeatelement", i));
				}
				// The name map is handed to the reader only when it has at least one entry.
				if (repeatElementNames.W() > 0) {
					g.X(repeatElementNames);
				}

				BmU<string> prefixes = new BmU<string>();
				this.excludeColumnPaths = new BmU<string>();
				for (int i = 0; i < context.GetInputItem().GetAttrCount("excludecolumnpaths"); i++) {
					string excludePath = Gh.Y(context.GetInput("excludecolumnpaths", i));
					string relativePath = excludePath;

					// The prefix list is built only once, on the first exclude path: repeat
					// elements first, then "/" when there are none, then subrepeat elements.
					if (prefixes.hK() ==0) {
						for (int r = 0; r < context.GetInputItem().GetAttrCount("repeatelement"); r++)
							prefixes.Add(Gh.Y(context.GetInput("repeatelement", r)));
						if (prefixes.hK() == 0)
							prefixes.Add(Gh.Y("/"));
						for (int r = 0; r < context.GetInputItem().GetAttrCount("subrepeatelement"); r++)
							prefixes.Add(Gh.Y(context.GetInput("subrepeatelement", r)));
					}

					jNh<string> prefixEnum = prefixes.M();
					try {
						while (prefixEnum.MoveNext()) {
							string prefix = prefixEnum.get_Current();

							// The first matching prefix wins. An exclude path equal to the prefix
							// becomes null and is dropped. Otherwise the prefix and the one
							// separator after it are cut, so with prefix "/json/items" the path
							// "/json/items/price" becomes "price".
							if (excludePath.StartsWith(prefix)) {
								if (excludePath.Length == prefix.Length) {
									relativePath = null;
								} else {
									relativePath = jNR.C(excludePath, prefix.Length + 1);
								}
								break;
							}
						}
					} finally {
						if (prefixEnum != null) {
							((System.IDisposable)prefixEnum).Dispose();
						}
					}
					// support for xpath excludes
					if (!KK.aG(relativePath)) {
						string dynamicPath = Gx.v(relativePath, pathDelimiter); // convert the input xpath into a dynamic path 
						if (dynamicPath.EndsWith(Gh.ajv))
							dynamicPath += ".";// denotes an attribute
						dynamicPath = KK.Bo(dynamicPath, "*", "%"); // convert a potential wildcard into a wildcard
						this.excludeColumnPaths.Add(dynamicPath);
					}
				}
				// The repeat list is set last, after all other reader settings and before parsing
				// starts below.
				g.yy(repeats);
			}

			// Parsing drives the jt, jZ and jd callbacks, which fill columnNames, typeDetector and
			// keyNames.
			this.F(context, context.GetInput("uri", 0));

			if (base.E != null){
				throw base.E;
			}

			// With JSONROWS and no scanned data rows, the columns come from the names gathered by
			// jd, in keyNames order, and each is marked as a string.
			if (jsonFormat == 1 && columnNames == null && this.keyNames.J() > 0) {
				columnNames = new string[this.keyNames.J()];
				int index = 0;
				jNQ keyEnum = this.keyNames.E();
				while (keyEnum.sh()) {
					string name = this.keyNames.b((string) keyEnum.sq());
					columnNames[index] = name;
					typeDetector.F(name, "string");
					index++;
				}
			}

			bool pushKey = KK.Rk(context.GetInput("pushkeycolumn"), true);
			// These generated key columns are pushed only when no data columns were detected, in
			// the relational model, with pushkeycolumn enabled.
			if (jsonFormat != 1 && dataModel == 2 && columnNames == null && pushKey) {
				if (hasRepeats) {
					context.SetOutput("@isschema", "true");
					context.SetOutput("TableName", context.GetInput("TableName"));
					context.SetOutput("Required", "false");
					context.SetOutput("IsReadOnly", "false");
					context.SetOutput("Description", "This is a generated column, no description is available.");
					context.SetOutput("IsKey", "true");
					context.SetOutput("ColumnName", keyColumnName);
					context.SetOutput("DataTypeName", "string");
					context.PushItem();
				}

				// The parent key column joins the two names; "orders" and "_id" give "orders_id".
				if (!KK.aG(parentTableName)) {
					context.SetOutput("@isschema", "true");
					context.SetOutput("TableName", context.GetInput("TableName"));
					context.SetOutput("Required", "false");
					context.SetOutput("IsReadOnly", "false");
					context.SetOutput("Description", "This is a generated column, no description is available.");
					context.SetOutput("IsKey", "true");
					context.SetOutput("ColumnName", parentTableName + keyColumnName);
					context.SetOutput("DataTypeName", "string");
					context.PushItem();
				}
			}

			this.emitSchema(context);
		}

		public void jt(MelmeTro.RSBContext context){
			this.scanRow(context);
		}

		/// <summary>
		/// Names are stored under their lower-case form, so a lookup by "userid" returns the
		/// original spelling "UserId".
		/// </summary>
		public void jd(MelmeTro.RSBContext context){
			string columnName = context.GetOutputItem().GetAttr(Ge.amd);
			if (!KK.aG(columnName)) {
				this.keyNames.rB(columnName.ToLower(), columnName);
			}
		}

		public void jZ(MelmeTro.RSBContext context){
			this.scanRow(context);
		}

		/// <summary>
		/// jt and jZ share this path and the rowCount counter, so the scan depth limits both kinds
		/// of row together.
		/// </summary>
		private void scanRow(MelmeTro.RSBContext context) {
			rowCount++;
			if (rowScanDepth > 0 && rowCount > rowScanDepth) {
				this.p();
			} else {
				MelmeTro.RSBItem item = context.GetOutputItem();
				// The column list is rebuilt on the first row, and again only when a row's key
				// index has more entries than there are columns; narrower rows reuse the current
				// arrays.
				if (columnNames == null || columnNames.Length < ((jNy) item.GetKeyIndex()).W()) {
					if (this.excludeColumnPaths.hK() > 0) {
						BmU<string> included = new BmU<string>();
						jNQ keys = KK.BJ((jNy) item.GetKeyIndex());
						while (keys.sh()) {
							string key = (string) keys.sq();

							// The key column is never excluded, because the loop stops before any
							// exclude path is compared with it.
							bool isKeyColumn = jNR.J(key, this.parentTableName + this.keyColumnName);
							jNh<string> excludeEnum = this.excludeColumnPaths.M();
							try {
								while (excludeEnum.MoveNext()) {
									string exclude = excludeEnum.get_Current();

									if (isKeyColumn) {
										break;
									}
									if (KK.Rd(exclude, key)) {
										key = null;
										break;
									}

									string excludePrefix = exclude.EndsWith(".") ? exclude : exclude + ".";
									if (KK.CZ(excludePrefix, key)) {
										key = null;
										break;
									}
								}
							} finally {
								if (excludeEnum != null) {
									((System.IDisposable)excludeEnum).Dispose();
								}
							}

							if (key != null) { // if the string validate, it should be added to the resulting array.
								included.Add(key);
							}
						}
						// With excludes, columns follow the order of the kept keys and
						// columnIndexes maps each one to its slot in the key index. Without
						// excludes, each column sits at its own index.
						columnNames = new string[included.hK()];
						columnIndexes = new int[included.hK()];
						for (int j = 0; j < included.hK(); j++) {
							columnNames[j] = this.keyNames.ContainsKey(included.iu(j)) ? this.keyNames.b(included.iu(j)) : included.iu(j);
							columnIndexes[j] = (int) ((jNy) item.GetKeyIndex()).S(included.iu(j));
						}
					} else {
						columnNames = new string[((jNy) item.GetKeyIndex()).W()];
						columnIndexes = new int[((jNy) item.GetKeyIndex()).W()];
						jNQ keys = KK.BJ((jNy) item.GetKeyIndex());
						while (keys.sh()) {
							string key = (string) keys.sq();
							int index = (int) ((jNy) item.GetKeyIndex()).S(key);
							columnNames[index] = this.keyNames.ContainsKey(key) ? this.keyNames.b(key) : key;
							columnIndexes[index] = index;
						}
					}
				}
				for (int j = 0; j < columnNames.Length; j++) {
					// A column that holds more than one value in a row is forced to string, and
					// its first ordinal is kept in duplicateColumns.
					if (item.GetAttrCount(columnIndexes[j]) > 1) {
						if (!duplicateColumns.ContainsKey(columnNames[j]))
							duplicateColumns.rB(columnNames[j], j);
						typeDetector.W(columnNames[j], "string"); // column must be a string if there are duplicates!
					}
					string value = item.GetAttr(columnIndexes[j], 0);
					bool quoted = false;
					// For a column not yet typed as string, surrounding quotes are stripped:
					// "\"42\"" becomes "42" with quoted set. A lone '"' is kept, because length
					// must exceed 1.
					if (!KK.aG(value) && !typeDetector.E(columnNames[j]).Equals("string")) {
						int length = value.Length;
						if (length > 1 && value[0] == '"' && value[length - 1] == '"') {
							value = jNR.L(value, 1, length - 1);
							quoted = true;
						}
					}
					string type = typeDetector.F(columnNames[j], value);

					bool numericLike =  type.Equals("integer") ||
						type.Equals("long") ||
						type.Equals("double") ||
						type.Equals("boolean") ||
						type.Equals("decimal");

					// discard type scanning if scanning is off, or if a quoted value was detected as a non-string type
					if (!this.scanRowTypes || (quoted && numericLike)) {
						typeDetector.W(columnNames[j], "string");
					}
				}
			}
		}

		/// <summary>
		/// Without any detected columns, no schema item is pushed.
		/// </summary>
		private void emitSchema(MelmeTro.RSBContext context) {
			if (columnNames == null)
				return;

			// Sorting is on by default and orders columns by name unless ordinal sorting is
			// requested.
			if (KK.Rk(context.GetInput("sorttablecolumns"), true)) {
				// sort by column name or ordinal
				bool byOrdinal = KK.Rk(context.GetInput("sorttablecolumnsordinal"), false);
				columnNames = KK.Cw(columnNames, byOrdinal);
			}

			bool hasPrefixMap = g != null && ((Qye)g).o().J() > 0;
			bool hasKeyMap = g != null && ((Qye)g).A().J() > 0;

			context.GetOutputItem().GetKeyIndex().Clear();
			context.GetOutputItem().GetValues().Clear();

			BmU<string> usedNames = new BmU<string>();
			Nmy<string, string> parentPaths = new Nmy<string, string>();

			// This first pass records every ancestor path of each column's xPath. "/a/b/c" adds
			// "", "/a" and "/a/b", and a column whose xPath is one of these is typed as string
			// below. Top-level paths such as "/x" are skipped.
			if (g != null) {
				jNx builder = new jNx();
				for (int r = 0; r < columnNames.Length; r++) {
					string xPath;
					// The 13 characters cut from the end are the "[nameElement]" suffix, removed
					// before the path is converted.
					if (repeatElementNames.W() > 0 && KK.Rx(g.jO().b(columnNames[r]), "").EndsWith("[nameElement]")) {
						string path = g.jO().b(columnNames[r]);
						xPath = toBracketPath(jNR.L(path, 0, path.Length - 13));
					}else{
						xPath = toBracketPath(g.jO().b(columnNames[r]));
					}
					builder.C(0);
					int lastSlash = xPath.LastIndexOf('/');
					if (lastSlash == 0)
						continue;

					for (int c = 0; c <= lastSlash; c++) {
						char ch = xPath[c];

						if (ch == '/') {
							parentPaths.rB(builder.ToString(), ""); // ensures the parent element is present and valid for building the tree
						}
						builder.Kw(ch);
					}
				}
			}

			for (int r = 0; r < columnNames.Length; r++) {
				context.GetOutputItem().UseVectorItem(true);
				context.GetOutputItem().ClearAttrs("*");

				// Spaces become underscores, and "*" is turned back into the path delimiter.
				string columnName = KK.Bo(columnNames[r], " ", "_");

				// convert back to valid XPATH (from the proper delimiter). Replace '*'
				columnName = KK.Bo(columnName, "*", System.Convert.ToString($"{pathDelimiter}"));

				context.SetOutput("@isschema", "true");
				context.SetOutput("TableName", context.GetInput("TableName"));
				context.SetOutput("Required", "false");
				context.SetOutput("IsReadOnly", "false");
				context.SetOutput("Description", "This is a generated column, no description is available.");

				bool isKey = false;

				string xPath = null;
				if (g != null) {
					if (hasPrefixMap) {
						// The prefix runs up to and including the last delimiter: "a:b:name" with
						// ":" gives "a:b:", which is swapped for its mapped value. Without a
						// delimiter the prefix is "".
						int prefixEnd = columnName.LastIndexOf(columnPrefixDelimiter) + 1;
						string prefix = jNR.L(columnName, 0, prefixEnd);
						if (((Qye)g).o().ContainsKey(prefix)) {
							prefix = ((Qye)g).o().b(prefix);
							columnName = prefix + jNR.C(columnName, prefixEnd);
						}
					}

					if (repeatElementNames.W() > 0 && KK.Rx(g.jO().b(columnNames[r]), "").EndsWith("[nameElement]")) {
						string path = g.jO().b(columnNames[r]);
						xPath = toBracketPath(jNR.L(path, 0, path.Length - 13));
						context.SetOutput("other:pushElementName", "true"); // special attribute - this is how we know if pushElementName is true.
					} else {
						xPath = toBracketPath(g.jO().b(columnNames[r]));
					}

					// Key columns come from the reader's key list, or from its rename map, which
					// also changes the output name. Columns in Y() get a References value and are
					// then treated as keys.
					if (((Qye)g).D().Contains(columnNames[r])) {
						context.SetOutput("IsKey", "true");
						isKey = true;
					} else if (hasKeyMap && ((Qye)g).A().ContainsKey(columnNames[r])) {
						columnName = ((Qye)g).A().b(columnNames[r]);
						context.SetOutput("IsKey", "true");
						isKey = true;
					} else {
						context.SetOutput("IsKey", "false");
					}

					if (((Qye)g).Y().Contains(columnNames[r])) {
						if (!KK.aG(parentTableName)) {
							context.SetOutput("References", this.formatReference(parentTableName, keyColumnName));
						} else {
							// Without a parent table name, the referenced table is the column name
							// minus the key suffix: "orders_id" with "_id" refers to
							// "[orders].[_id]".
							context.SetOutput("References", this.formatReference(columnNames[r].Substring(0, columnNames[r].Length - keyColumnName.Length), keyColumnName));
						}
						isKey = true;
					}
				} else {
					// For JSONROWS the xPath is simply the column name.
					if (base.C != null) {
						xPath = columnNames[r];
					}
				}

				// parentPaths is filled only when a Qye reader exists, so JSONROWS columns are
				// never treated as parents.
				bool isParent = g != null && parentPaths.ContainsKey(xPath);
				context.SetOutput("other:xPath", xPath);

				if (g != null) {
					// When the reader's C() flag is set, the escape tokens "~bs~" and "~fs~" in
					// output names become the path delimiter.
					if (((Qye)g).C()) {
						if (columnName.IndexOf("~bs~") >= 0) {
							columnName = KK.Bo(columnName, "~bs~", System.Convert.ToString($"{pathDelimiter}"));
						}
						if (columnName.IndexOf("~fs~") >= 0) {
							columnName = KK.Bo(columnName, "~fs~", System.Convert.ToString($"{pathDelimiter}"));
						}
					}
				}
				columnName = KK.U(usedNames, columnName, true);
				context.SetOutput("ColumnName", columnName);

				// Currency is reported as decimal. Strings get ColumnSize, while decimal, boolean,
				// date and datetime get no size attribute. Other types get NumericPrecision, taken
				// from typeDetector.Q.
				string dataType = isKey || isParent ? "string" : typeDetector.E(columnNames[r]); // if we have a key or FK, we must make sure the underlying column is string!  
				string sizeAttr = "NumericPrecision";
				if (dataType.Equals("currency")) {
					dataType = "decimal";
				}
				if (dataType.Equals("decimal")) {
					sizeAttr = null;
				}
				context.SetOutput("DataTypeName", dataType);
				if (dataType.Equals("string")) {
					sizeAttr = "ColumnSize";
				} else if (dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime")) {
					sizeAttr = null;
				}// ignore precision for these types

				if (sizeAttr != null) {
					context.SetOutput(sizeAttr, System.Convert.ToString($"{typeDetector.Q(columnNames[r])}"));
				}

				context.PushItem();
			}

			// The optional resource column is named by P and is the only one marked read-only.
			if (KK.Rk(context.GetInput("includeresourcecolumns"), false)) {
				context.GetOutputItem().UseVectorItem(true);
				context.GetOutputItem().ClearAttrs("*"); // remove any output values using wildcard
				context.SetOutput("@isschema", "true");
				context.SetOutput("ColumnName", P); // denotes URI of the json resource
				context.SetOutput("TableName", context.GetInput("TableName"));
				context.SetOutput("Required", "false");
				context.SetOutput("IsReadOnly", "true");
				context.SetOutput("Description", "The URI of the XML Resource.");
				context.PushItem();
			}

		}

		/// <summary>
		/// The table "orders" and the column "_id" give "[orders].[_id]".
		/// </summary>
		private string formatReference(string table, string column) {
			string reference = "[" + table + "].[" + column + "]";
			return reference;
		}

		// Converts a query string path into a bracket based path
		private string toBracketPath(string path) {
			// The path is returned as it is only when it has no '.' and a reader exists with C()
			// false. Otherwise each '/' segment is rebuilt, and any segment containing '.' or an
			// escape token is wrapped, so "b.c" becomes "[b.c]".
			if (path.IndexOf('.') < 0 && !(g == null || ((Qye)g).C())) {
				return path;
			}
			jNx builder = new jNx();
			string[] parts = KK.mV(path, true, "/");

			for (int z = 0; z < parts.Length; z++) {
				builder.Kw("/");
				bool bracket = false;

				if (g != null && ((Qye)g).C()) {
					if (parts[z].IndexOf("~bs~") >= 0) {
						parts[z] = KK.Bo(parts[z], "~bs~", "\\");
						bracket = true;
					}
					if (parts[z].IndexOf("~fs~") >= 0) {
						parts[z] = KK.Bo(parts[z], "~fs~", "/");
						bracket = true;
					}
				}
				if (parts[z].IndexOf('.') >= 0) {
					bracket = true;
				}
				if (bracket) {
					builder.Kw("[").Kw(parts[z]).Kw("]");
				} else {
					builder.Kw(parts[z]);
				}
			}
			return builder.ToString();
		}
		internal bool scanRowTypes = true;
		internal char pathDelimiter = '.';
		internal int rowScanDepth = 0;
		internal BmU<string> excludeColumnPaths = new BmU<string>();
		internal int dataModel = 0;
		internal int jsonFormat = 0;
		internal string parentTableName = "";
		internal string keyColumnName = "";
		internal string columnPrefixDelimiter = ":";
		internal jNy repeatElementNames = new jNy(); // repeat element paths mapped to their element names
		/// <summary>
		/// This stays null until scanRow handles its first row within the scan depth.
		/// </summary>
		internal string[] columnNames = null;
		internal int[] columnIndexes = null;
		/// <summary>
		/// This maps each duplicated column name to the first ordinal where more than one value was
		/// seen.
		/// </summary>
		internal Nmy<string, int> duplicateColumns = new Nmy<string, int>();
		internal int rowCount = 0;
		internal Nmy<string, string> keyNames = new Nmy<string, string>(); // store old and new key values

		/// <summary>
		/// This is the column name used for the optional resource URI column.
		/// </summary>
		public static string P = "_ResourceURI";
	}
}
