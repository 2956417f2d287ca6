/*
 * Builds the column list of one table from a JSON describe of its resource. BuildSchema loads the
 * TableDef for the requested table and describes either the resource itself or its parent
 * resource. The view then calls ProcessRow, which turns ancestor primary-key finders into key
 * columns, collects finder attributes as FinderParameter entries and adds a column for each
 * attribute of the table's own level. Finder parameters that no attribute matched are added
 * afterwards as pseudo columns, and ColumnWriter writes everything in columns. tableDef, hasParent
 * and finderParameters are set in earlier steps and read by later ones.
 */
using System;

namespace EvdeFen.OracleERP {
	internal class JsonBaseSchemaBuilder : BaseJSONSchemaBuilder, IJsonSchemaHandler {
		private Database database;
		protected internal TableDef tableDef;
		private bool hasParent;

		public virtual void BuildSchema(Database db, Table table, SchemaRequest request) {
			SchemaContext context = request.GetContext();
			database = db;
			string name = context.GetString("TableName");
			tableDef = TableDefs.Get(db, db.GetCatalog(), Util.Coalesce(context.GetString("SchemaName"), db.GetSchema()), name, true, true);
			name = tableDef.GetProperty(JsonSchema.RESOURCE);
			string parentResource = Util.Coalesce(tableDef.GetProperty(JsonSchema.PARENT_RESOURCE), "");
			hasParent = !Util.IsEmpty(tableDef.GetProperty(JsonSchema.PARENT_RESOURCE));
			Initialize();
			useSimpleNames = db.GetBoolean("usesimplenames", false);

			// A table that has a parent metadata path is described through that path and through
			// its parent resource.
			string metadataPath = Util.IsEmpty(tableDef.GetProperty(JsonSchema.PARENT_METADATA_PATH)) ? tableDef.GetProperty(JsonSchema.METADATA_PATH) : tableDef.GetProperty(JsonSchema.PARENT_METADATA_PATH);
			JsonView v = JsonSchema.CreateView(context, this, metadataPath, true);
			if (Util.IsEmpty(parentResource)) {
				JsonSchema.Execute(db, v, name + "/" + JsonSchema.DESCRIBE, true);
			} else {
				JsonSchema.Execute(db, v, parentResource + "/" + JsonSchema.DESCRIBE, true);
			}
			v.Process();

			// Any finder parameter still present matched no attribute in ProcessRow. When finder
			// attributes exist, each one becomes a filterable pseudo column whose only operator is
			// '='.
			if (finderParameters.Size() > 0 && hasFinderAttributes) {
				string[] keys = Util.GetKeys(finderParameters);
				for (int k = 0; k < keys.Length; k++) {
					string key = keys[k];
					FinderParameter param = (FinderParameter)finderParameters.Get(key);
					AddColumn(param.Name, false, param.DataType, key, key, key, true, "=", false, true, true, false, param.Info.ToString());
				}
			}
			context.GetData().SetFilter("*");
			context.GetData().SetValues(new JHashtable());
			ColumnWriter.Write(columns, context);
		}

		public virtual void Initialize() {
		}

		public void ProcessRow(SchemaContext context) {
			JsonData data = context.GetData();
			// Prefixes list the ancestor levels first and the table's own level last.
			string[] prefixes = Util.Split(GetResourcePrefixes(tableDef.GetProperty("other:metadataxpath")), ";");
			bool finderAdded = false;
			for (int i = 0; i < prefixes.Length; i++) {
				string prefix = prefixes[i];
				if (!Util.AreEqual(prefix, "")) prefix += ".";
				string[] finders = data.FindPaths(prefix + "collection.finders.*.name");
				for (int o = 0; o < finders.Length; o++) {
					// Attribute-level finder paths are skipped, except at the last prefix or, for
					// tables with a parent, at the first prefix.
					if (!Util.Contains(finders[o], "attribute", false) || i == prefixes.Length - 1 || (hasParent && i == 0)) {
						// A PrimaryKey finder on an ancestor level adds that ancestor's key
						// attributes as key columns, each named with the parent name in front.
						if (!Util.Contains(finders[o], "attribute", false) && Util.AreEqual(data.GetValue(finders[o]), "PrimaryKey") && i != prefixes.Length - 1) {
							string[] finderParts = Util.Split(finders[o], ".");
							string finderPath = prefix + "collection.finders." + finderParts[finderParts.Length - 2] + ".";
							string[] keyAttributes = data.FindPaths(finderPath + "attributes.*.name");
							for (int v = 0; v < keyAttributes.Length; v++) {
								string description = Util.Coalesce(data.GetValue(finderPath + "attributes." + v + ".annotations.description"), "");
								string[] prefixParts = Util.Split(prefix, ".");
								string parentName = Util.AreEqual(prefix, "") ? tableDef.GetProperty(JsonSchema.PARENT_RESOURCE) : prefixParts[prefixParts.Length - 2];
								string attributeName = data.GetValue(finderPath + "attributes." + v + ".name");
								AddColumn(parentName + attributeName, true, GetDataType(data, v, finderPath), attributeName, GetXPath(attributeName, true, prefixParts), description, true, "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN", true, false);
							}
						}
						// Finder parameters come only from the first prefix. A single Finder entry
						// is added once per row.
						if (i == 0) {
							if (!finderAdded) {
								FinderParameter finder = new FinderParameter();
								finder.DataType = "String";
								finder.Name = "Finder";
								finderParameters.Put("finder", finder);
								finderAdded = true;
							}
							if (Util.Contains(finders[o], "attribute", false)) {
								hasFinderAttributes = true;
								string key = Util.ToLower(data.GetValue(finders[o]));
								FinderParameter param;
								if (finderParameters.ContainsKey(key)) {
									param = (FinderParameter)finderParameters.Get(key);
								} else {
									param = new FinderParameter();
									param.DataType = Util.Coalesce(data.GetValue(Util.Replace(finders[o], "name", "format")), data.GetValue(Util.Replace(finders[o], "name", "type")));
									param.Name = Util.ToColumnName(data.GetValue(finders[o]));
								}
								// The finder name is read next to the attribute list, e.g.
								// collection.finders.2.attributes.0.name reads
								// collection.finders.2.name. Several finders sharing an attribute
								// are joined with ';'.
								param.AppendInfo((param.Info.Length() == 0 ? "" : ";") + data.GetValue(finders[o].Substring(0, finders[o].IndexOf(".attributes")) + ".name") + "=" + data.GetValue(finders[o]));
								finderParameters.Put(key, param);
							}
						}
					}
				}
			}

			string lastPrefix = prefixes[prefixes.Length - 1];
			if (!Util.AreEqual(lastPrefix, "")) lastPrefix += ".";
			// Defaults to one empty name, so no named attribute counts as a key when the own level
			// has no PrimaryKey finder.
			string[] keyNames = new string[] { "" };
			string[] lastFinders = data.FindPaths(lastPrefix + "collection.finders.*.name");
			for (int f = 0; f < lastFinders.Length; f++) {
				string finderName = lastFinders[f];
				if (Util.AreEqual(data.GetValue(finderName), "PrimaryKey")) {
					string[] finderParts = Util.Split(finderName, ".");
					string[] keyPaths = data.FindPaths(lastPrefix + "collection.finders." + finderParts[finderParts.Length - 2] + ".attributes.*.name");
					keyNames = new string[keyPaths.Length];
					for (int k = 0; k < keyPaths.Length; k++) {
						keyNames[k] = data.GetValue(keyPaths[k]);
					}
				}
			}

			string[] attributeNames = Util.Sort(data.FindPaths(lastPrefix + "attributes.*.name"));
			JDictionary<string, int> nameCounts = new JDictionary<string, int>();
			// Counts how often each lowercased attribute name appears on ancestor levels, for
			// QualifyName. Nothing is counted when the last prefix is empty.
			for (int p = 0; p < prefixes.Length; p++) {
				string otherPrefix = prefixes[p];
				if (!(Util.AreEqual(otherPrefix + ".", lastPrefix) || Util.IsEmpty(lastPrefix))) {
					string[] namePaths = data.FindPaths((Util.IsEmpty(otherPrefix) ? otherPrefix : otherPrefix + ".") + "attributes.*.name");
					for (int n = 0; n < namePaths.Length; n++) {
						string countKey = Util.ToLower(data.GetValue(namePaths[n]));
						if (nameCounts.ContainsKey(countKey)) {
							nameCounts.Put(countKey, nameCounts.Get(countKey) + 1);
						} else {
							nameCounts.Put(countKey, 1);
						}
					}
				}
			}

			// Reads attributes by index o. The sorted list only fixes how many there are.
			for (int o = 0; o < attributeNames.Length; o++) {
				string attributePath = lastPrefix + "attributes." + o + ".";
				string description = Util.Coalesce(data.GetValue(attributePath + "annotations.description"), "");
				bool queryable = Util.ToBoolean(data.GetValue(attributePath + "queryable"), false);
				string name = data.GetValue(attributePath + "name");
				if (!Util.IsEmpty(name)) {
					string key = Util.ToLower(name);
					// An attribute that is also a finder parameter becomes a finder-parameter
					// column carrying its info. It is removed from finderParameters so BuildSchema
					// does not add it again.
					if (finderParameters.ContainsKey(key)) {
						string finderInfo = ((FinderParameter)finderParameters.Get(key)).Info.ToString();
						finderParameters.Remove(key);
						AddColumn(name, Util.ArrayContains(keyNames, name, true), GetDataType(data, o, lastPrefix), QualifyName(nameCounts, name, lastPrefix), GetXPath(name, false, null), description, queryable, queryable ? "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN" : "", false, false, true, false, finderInfo);
					} else {
						AddColumn(name, Util.ArrayContains(keyNames, name, true), GetDataType(data, o, lastPrefix), QualifyName(nameCounts, name, lastPrefix), GetXPath(name, false, null), description, queryable, queryable ? "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN" : "", false, false);
					}
				}
			}

			string[] childPathParts = Util.Split(Util.Coalesce(tableDef.GetProperty(JsonSchema.CHILD_PATH), ""), ".");
			// A three-part child path adds each CHILD_KEYS entry as a plain String column.
			if (childPathParts.Length == 3) {
				string[] childKeys = Util.Split(tableDef.GetProperty(JsonSchema.CHILD_KEYS), ",");
				for (int k = 0; k < childKeys.Length; k++) {
					string childKey = childKeys[k];
					AddColumn(childKey, false, "String", childKey, childKey, childKey, false, "", false, false);
				}
			}
		}

		/// <summary>
		/// For a name seen count times on ancestor levels, prepends count segments, each followed
		/// by a dot. They are taken backward from the second-to-last '/'-part of the last repeat
		/// element. Names that were not seen, or an empty prefix, return the name as is.
		/// </summary>
		private string QualifyName(JDictionary<string, int> nameCounts, string name, string prefix) {
			string key = Util.ToLower(name);
			string result;
			if (nameCounts.Size() != 0 && nameCounts.ContainsKey(key) && !Util.IsEmpty(prefix)) {
				int count = nameCounts.Get(key);
				JStringBuilder sb = new JStringBuilder();
				string[] repeatElements = Util.Split(tableDef.GetProperty(JsonSchema.REPEAT_ELEMENT), ";");
				string[] parts = Util.Split(repeatElements[repeatElements.Length - 1], "/");
				for (int q = parts.Length - 2; count > 0; count--, q--) {
					sb.Insert(0, parts[q] + ".");
				}
				result = sb.ToString() + name;
			} else {
				result = name;
			}
			return result;
		}

		/// <summary>
		/// Finder keys at the top level use the bare name. Deeper ones take one child-path segment
		/// for each pair of prefix parts, then the name. Other columns are prefixed with the child
		/// path only when the table has a parent.
		/// </summary>
		private string GetXPath(string name, bool isFinderKey, string[] prefixParts) {
			string childPath = Util.Coalesce(tableDef.GetProperty(JsonSchema.CHILD_PATH), "");
			string result;
			if (isFinderKey) {
				if (prefixParts[0].Equals("")) {
					result = name;
				} else {
					JStringBuilder sb = new JStringBuilder();
					string[] childParts = Util.Split(childPath, ".");
					for (int n = 1, o = 0; n < prefixParts.Length; n += 2, o++) {
						sb.Append(childParts[o]).Append(".");
					}
					sb.Append(name);
					result = sb.ToString();
				}
			} else {
				result = hasParent ? childPath + "." + name : name;
			}
			return result;
		}

		/// <summary>
		/// Same as the full overload with isFinderParameter false.
		/// </summary>
		private void AddColumn(string name, bool isKey, string dataType, string qualifiedName, string xpath, string description, bool searchable, string operators, bool isFinderKey, bool isPseudoColumn) {
			AddColumn(name, isKey, dataType, qualifiedName, xpath, description, searchable, operators, isFinderKey, isPseudoColumn, false);
		}

		/// <summary>
		/// Same as the full overload with readOnly false and no finder info.
		/// </summary>
		private void AddColumn(string name, bool isKey, string dataType, string qualifiedName, string xpath, string description, bool searchable, string operators, bool isFinderKey, bool isPseudoColumn, bool isFinderParameter) {
			AddColumn(name, isKey, dataType, qualifiedName, xpath, description, searchable, operators, isFinderKey, isPseudoColumn, isFinderParameter, false, null);
		}

		/// <summary>
		/// Builds one ColumnDef and appends it to columns.
		/// </summary>
		protected internal virtual void AddColumn(string name, bool isKey, string dataType, string qualifiedName, string xpath, string description, bool searchable, string operators, bool isFinderKey, bool isPseudoColumn, bool isFinderParameter, bool readOnly, string finderInfo) {
			ColumnDef.Builder builder = new ColumnDef.Builder();
			builder.SetCatalog(database.GetCatalog());
			builder.SetSchema(tableDef.GetSchemaName());
			builder.SetTable(tableDef.GetTableName());
			string columnName = Util.ToUpper(StringUtil.Substring(name, 0, 1)) + StringUtil.Substring(name, 1);
			if (useSimpleNames) {
				columnName = Util.ToSimpleName(columnName);
			}
			builder.SetName(columnName);
			// keyColumns, keyed by lowercased table name, can mark a column as key even when the
			// caller did not.
			if (!isKey && keyColumns.ContainsKey(Util.ToLower(tableDef.GetTableName())) && Util.ArrayContains((string[])keyColumns.Get(Util.ToLower(tableDef.GetTableName())), name, true)) {
				builder.SetKey(true);
			} else {
				builder.SetKey(isKey);
			}
			if (Util.AreEqual(description, "")) {
				builder.SetDescription(Util.ToUpper(StringUtil.Substring(name, 0, 1)) + StringUtil.Substring(name, 1));
			} else {
				builder.SetDescription(description);
			}
			builder.SetDataType(dataType);
			builder.SetQualifiedName(qualifiedName);
			if (!Util.ArrayContains(nonFilterableTables, tableDef.GetTableName(), true) && (searchable || isFinderParameter)) {
				builder.SetProperty(JsonSchema.FILTERABLE, "true");
			}
			string key = Util.ToLower(name);
			// Operators are skipped only when none are given and the name is not a pending finder
			// parameter. Finder, pseudo columns and non-searchable finder parameters get just '='.
			if (!(Util.IsEmpty(operators) && !finderParameters.ContainsKey(key))) {
				if (!Util.AreEqual(name, "Finder") && !isPseudoColumn && (!isFinderParameter || searchable)) {
					builder.SetProperty(JsonSchema.OPERATORS, operators);
				} else {
					builder.SetProperty(JsonSchema.OPERATORS, "=");
				}
			}
			builder.SetProperty(JsonSchema.READ_ONLY, readOnly.ToString());
			builder.SetProperty(JsonSchema.FINDER_KEY, isFinderKey.ToString());
			builder.SetProperty(JsonSchema.PSEUDO_COLUMN, isPseudoColumn.ToString());
			builder.SetProperty(JsonSchema.XPATH, xpath);
			builder.SetProperty(JsonSchema.FINDER_PARAMETER, isFinderParameter.ToString());
			// True only while the parameter is still in finderParameters, which holds for the
			// pseudo columns BuildSchema adds. ProcessRow removes matched parameters before its
			// call.
			builder.SetProperty(JsonSchema.FINDER_ONLY, (isFinderParameter && finderParameters.ContainsKey(key)).ToString());
			if (!Util.IsEmpty(finderInfo)) {
				builder.SetProperty(JsonSchema.FINDER_INFO, finderInfo);
			}
			this.columns.Add(builder.Build());
		}

		/// <summary>
		/// BigInt → long, BigDecimal → double, and number without a format → double. Any other case
		/// returns the raw type.
		/// </summary>
		private string GetDataType(JsonData data, int index, string prefix) {
			string type = data.GetValue(prefix + "attributes." + index + ".type");
			string format = data.GetValue(prefix + "attributes." + index + ".format");
			if (!Util.IsEmpty(format)) {
				if (Util.AreEqual(format, "BigInt")) return "long";
				if (Util.AreEqual(format, "BigDecimal")) return "double";
			} else {
				if (Util.AreEqual(type, "number")) return "double";
			}
			return type;
		}

		/// <summary>
		/// Example: with segments a/children/b/x from index 4 on, this gives a;a.children.b. The
		/// last segment is dropped and the result is lowercased.
		/// </summary>
		private string GetResourcePrefixes(string path) {
			string[] parts = Util.Split(path, "/");
			JStringBuilder sb = new JStringBuilder();
			for (int h = 4; h < parts.Length; h++) {
				if (Util.AreEqual(parts[h], "children")) {
					for (int i = 4; i < h; i++) {
						sb.Append(parts[i]);
						if (i != h - 1) sb.Append(".");
					}
					sb.Append(";");
				}
			}
			for (int h = 4; h < parts.Length - 1; h++) {
				sb.Append(parts[h]);
				if (h != parts.Length - 1) sb.Append(".");
			}
			if (sb.Length() > 0) {
				sb.SetLength(sb.Length() - 1);
			}
			return Util.ToLower(sb.ToString());
		}

		/// <summary>
		/// Accumulated by AddColumn and written at the end of BuildSchema.
		/// </summary>
		protected internal JList<ColumnDef> columns = new JList<ColumnDef>();
		private bool useSimpleNames = false;
		/// <summary>
		/// Lowercased attribute name → FinderParameter, plus the finder entry from the first
		/// prefix.
		/// </summary>
		private JHashtable finderParameters = new JHashtable();
		/// <summary>
		/// Lowercased table name → string[] of extra key column names.
		/// </summary>
		protected internal JHashtable keyColumns = new JHashtable();
		private bool hasFinderAttributes = false;
		/// <summary>
		/// Tables whose columns are never marked filterable.
		/// </summary>
		protected internal string[] nonFilterableTables = new string[0];

		public JsonBaseSchemaBuilder() {
		}
	} // class JsonBaseSchemaBuilder

	internal class JsonBaseSchemaResult : JsonBaseSchemaBuilder {
		public JsonBaseSchemaResult() {
		}
	} // class JsonBaseSchemaResult
} // namespace EvdeFen.OracleERP
