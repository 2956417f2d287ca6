/*
 * Lists the tables the XML data source exposes, one output row per table. Run either reports a
 * single table in backwards compatibility mode, or resolves the data source and enumerates tables.
 * Tables come from the configured XPath or from repeat elements discovered by
 * JsonStreamTablesParser. Depending on XMLFormat and DataModel, EnumerateTables emits one XMLTABLE
 * row or one document row. For the relational model it emits one row per repeat path, with unique
 * names, exclude paths for child tables and parent links.
 */
using System;

namespace XmlDataProvider {
	internal class SysTablesOperation : XmlProviderOps, ICommand {
		internal bool PushErrorsInResultSet = false;
		internal string CatalogName;
		internal string SchemaName;
		public string GetBody() {
			string body = "";
			return body;
		}
		public void Run(IExecutionContext context) {
			Initialize(context);
			CatalogName = Connection.GetCatalog();
			SchemaName = Connection.GetSchemaName();
			if (StringHelper.ToBool(Schema.Get("BackwardsCompatibilityMode"), false)) {
				// Only the first listed file is reported, and a null list passes null as the URI.
				string[] files = DataSourceHelper.ListFiles(Schema.GetAt("URI", 0), Context, Schema, true);
				WriteTableInfo(context, files != null ? files[0] : null);
			} else {
				// The result of resolving the data source decides whether rows are flagged to push
				// errors into the result set.
				PushErrorsInResultSet = DataSourceHelper.ResolveDataSource(Context, Schema, Delimiter, WildCard);
				EnumerateTables(context);
			}
		}
		/// <summary>
		/// A configured TableName wins. Otherwise a uri plus an xpath yields the fixed name
		/// XMLData, and with neither no row is pushed.
		/// </summary>
		public void WriteTableInfo(IExecutionContext context, string uri) {
			if (!StringHelper.IsEmpty(Connection.GetProperty("TableName"))) {
				Context.SetOutput("tablename", Connection.GetProperty("TableName"));
				Context.SetOutput("other:uri", uri);
				WriteBaseInfo();
				Context.PushRow();
			} else if (!StringHelper.IsEmpty(Schema.Get("uri")) && !StringHelper.IsEmpty(Schema.Get("xpath"))) {
				Context.SetOutput("tablename", "XMLData");
				Context.SetOutput("other:uri", uri);
				WriteBaseInfo();
				Context.PushRow();
			}
		}
		public void EnumerateTables(IExecutionContext context) {
			// A metadata discovery URI replaces the uri, and with no uri nothing is listed.
			if (!StringHelper.IsEmpty(Schema.Get("metadatadiscoveryuri"))) {
				Schema.Set("uri", Schema.Get("metadatadiscoveryuri"));
			}
			if (StringHelper.IsEmpty(Schema.GetAt("uri", 0))) {
				return;
			}
			string uri = Schema.GetAt("uri", 0);
			string defaultName = XmlProviderOps.ResolveTableName(Schema, null);
			// The XMLTABLE format gives exactly one row, and its xpath entries are routed by
			// prefix. name: goes to columnnamepath, value: to columnvaluepath, and row: or no
			// prefix to rowspath; a later entry of the same kind overwrites an earlier one. The
			// slice lengths 5, 6 and 4 drop exactly those prefixes.
			if (StringHelper.Coalesce(Connection.GetProperty("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE")) {
				if (StringHelper.IsEmpty(Schema.Get("XPath"))) {
					throw new ProviderException("XMLSysTables", "An XPath value must be specified when using the " + Connection.GetProperty("XMLFormat").ToUpper() + " XMLFormat.");
				}
				Context.SetOutput("BaseCatalogName", CatalogName);
				Context.SetOutput("BaseSchemaName", SchemaName);
				ItemList2<string> tablePaths = ParseXPaths(Schema.Get("xpath"));
				using (SequenceCursor<string> cursor = tablePaths.GetCursor()) {
					while (cursor.MoveNext()) {
						string path = cursor.Current;
						if (path.StartsWith("name:")) {
							Context.SetOutput("columnnamepath", PathComparer.Slice(path, 5));
						} else if (path.StartsWith("value:")) {
							Context.SetOutput("columnvaluepath", PathComparer.Slice(path, 6));
						} else if (path.StartsWith("row:")) {
							Context.SetOutput("rowspath", PathComparer.Slice(path, 4));
						} else {
							Context.SetOutput("rowspath", path);
						}
					}
				}
				Context.SetOutput("xmlformat", Connection.GetProperty("XMLFormat").ToUpper());
				Context.SetOutput("tablename", defaultName);
				Context.SetOutput("TableType", "TABLE");
				if (PushErrorsInResultSet) {
					Context.SetOutput("other:pusherrorsinresultset", "TRUE");
				}
				Context.PushRow();
				return;
			}
			bool relational = StringHelper.Coalesce(Connection.GetProperty("DataModel"), XmlProviderOps.DocumentMode).ToUpper().Equals(XmlProviderOps.RelationalMode);
			string separator = StringHelper.Coalesce(Connection.GetProperty("PathSeparator"), "_");
			ValueJoiner joinedPaths = new ValueJoiner();
			ItemList2<string> repeatPaths;
			// Without an XPath connection property, repeat paths come from the repeatelement
			// column of each discovered row.
			if (StringHelper.IsEmpty(Connection.GetProperty("XPath"))) {
				IRequestParameters[] rows = Context.InvokeCollect(new JsonStreamTablesParser(), Schema, null);
				repeatPaths = new ItemList2<string>();
				for (int i = 0; i < rows.Length; i++) {
					repeatPaths.Add(rows[i].Get("repeatelement"));
				}
			} else {
				repeatPaths = ParseXPaths(Schema.Get("xpath"));
			}
			// Joins all repeat paths with PathSeparator for the other:xpath output.
			foreach (string path in StringHelper.ToStringArray(repeatPaths.ToArray(typeof(string)))) {
				if (joinedPaths.Length() > 0) {
					joinedPaths.Append(XmlProviderOps.PathSeparator);
				}
				joinedPaths.Append(path);
			}
			XmlProviderOps.ValidateList(repeatPaths, Connection.GetProperty("DataModel"));
			string configuredName = Connection.GetProperty("TableName");
			// A document-model source with a TableName yields one row carrying every repeat path.
			if (!relational && !StringHelper.IsEmpty(configuredName)) {
				Context.SetOutput("tablename", configuredName);
				Context.SetOutput("other:metadatadiscoveryuri", uri);
				if (joinedPaths.Length() > 0) {
					Context.SetOutput("other:xpath", joinedPaths.ToString());
				}
				WriteBaseInfo();
				Context.PushRow();
			} else if (relational) {
				CountingMap<string, string> usedNames = new CountingMap<string, string>();
				CountingMap<string, string> tables = new CountingMap<string, string>();
				for (int i = 0; i < repeatPaths.Count(); i++) {
					string path = repeatPaths.Get(i);
					string[] segments = StringHelper.Split(path, true, "/");
					int position = 0;
					string name = defaultName;
					if (segments.Length > 0) {
						position = segments.Length - 1;
						name = segments[position];
					}
					if (name.Equals(PathHelper.WildcardSegment) && position > 0) {
						position--;
						name = segments[position];
					} else if (name.Equals(PathHelper.WildcardSegment)) {
						name = defaultName;
					}
					while (usedNames.ContainsKey(name) && position > 0) {
						usedNames.Put(name, "");
						if (tables.ContainsKey(name)) {
							string existingPath = tables.Get(name);
							if (existingPath.Equals(path)) {
								break;
							}
							string[] existingSegments = StringHelper.Split(existingPath, true, "/");
							int existingPosition = existingSegments.Length - 1;
							string existingName = name;
							if (existingPosition > 0 && existingSegments[existingPosition].Equals(PathHelper.WildcardSegment)) {
								existingPosition--;
								existingName = existingSegments[existingPosition];
							}
							// The existing table's name grows one parent segment at a time until
							// it is longer than the clashing name or runs out of segments.
							while (existingName.Length <= name.Length && existingPosition > 0) {
								existingPosition--;
								existingName = existingSegments[existingPosition] + separator + existingName;
							}
							tables.Remove(name);
							tables.Put(existingName, existingPath);
							usedNames.Put(existingName, "");
						}
						position--;
						name = segments[position] + separator + name;
					}
					if (position == 0 && tables.ContainsKey(name)) {
						int suffix = 2;
						while (tables.ContainsKey(name + suffix)) {
							suffix++;
						}
						name = name + suffix;
					}
					usedNames.Put(name, "");
					tables.Put(name, path);
				}
				usedNames.Clear();
				// Reverse lookup from path to table name, used to name each table's parent.
				CountingMap<string, string> namesByPath = new CountingMap<string, string>();
				KeyEnumerator keys = tables.Keys();
				while (keys.HasNext()) {
					string name = (string)keys.Next();
					namesByPath.Put(tables.Get(name), name);
				}
				keys = tables.Keys();
				while (keys.HasNext()) {
					string name = (string)keys.Next();
					string path = tables.Get(name);
					Context.SetOutput("tablename", name);
					Context.SetOutput("other:metadatadiscoveryuri", uri);
					Context.SetOutput("other:xpath", path);
					ValueJoiner excludePaths = new ValueJoiner();
					string parentPath = "";
					// Other repeat paths that extend this one become its exclude paths, and one
					// ending in / plus the wildcard segment loses its last two characters. The
					// longest path that is a prefix of this one followed by / becomes the parent:
					// for /a with /a/b and /a/c, the excludes are /a/b and /a/c, and /a is the
					// parent of /a/b.
					using (SequenceCursor<string> cursor = repeatPaths.GetCursor()) {
						while (cursor.MoveNext()) {
							string other = cursor.Current;
							if (other.Equals(path)) {
								continue;
							}
							if (other.StartsWith(path)) {
								if (excludePaths.Length() > 0) {
									excludePaths.Append(XmlProviderOps.PathSeparator);
								}
								if (other.EndsWith("/" + PathHelper.WildcardSegment)) {
									excludePaths.Append(PathComparer.Slice(other, 0, other.Length - 2));
								} else {
									excludePaths.Append(other);
								}
							} else if (path.StartsWith(other + "/") && other.Length > parentPath.Length) {
								parentPath = other;
							}
						}
					}
					Context.SetOutput("other:excludepaths", excludePaths.ToString());
					// The parent table name is written only when the parent path is itself a table
					// path, while the parent path is written even when empty.
					if (namesByPath.ContainsKey(parentPath)) {
						Context.SetOutput("other:parenttablename", namesByPath.Get(parentPath));
					}
					Context.SetOutput("other:parenttablepath", parentPath);
					WriteBaseInfo();
					Context.PushRow();
				}
			} else {
				// Otherwise one row is produced, named after the root path: the first path,
				// replaced by any later path that is a prefix of it. For /orders/order, the name
				// is order. A trailing wildcard segment is dropped and the segment before it is
				// used, and a root of / or an empty last segment falls back to the default name.
				string rootPath = "";
				using (SequenceCursor<string> cursor = repeatPaths.GetCursor()) {
					while (cursor.MoveNext()) {
						string path = cursor.Current;
						if (rootPath.Length == 0) {
							rootPath = path;
						} else if (rootPath.StartsWith(path)) {
							rootPath = path;
						}
					}
				}
				string name = defaultName;
				if (!StringHelper.IsEmpty(rootPath)) {
					int slash = rootPath.LastIndexOf('/');
					name = PathComparer.Slice(rootPath, slash + 1);
					if (StringHelper.IsEmpty(name)) {
						name = defaultName;
					} else if (name.Equals(PathHelper.WildcardSegment)) {
						rootPath = PathComparer.Slice(rootPath, 0, slash);
						slash = rootPath.LastIndexOf('/');
						if (slash > 0 || rootPath.Length > 1) {
							name = PathComparer.Slice(rootPath, slash + 1);
						} else {
							name = defaultName;
						}
					}
				}
				Context.SetOutput("tablename", name);
				Context.SetOutput("other:metadatadiscoveryuri", uri);
				if (PushErrorsInResultSet) {
					Context.SetOutput("other:pusherrorsinresultset", "TRUE");
				}
				if (joinedPaths.Length() > 0) {
					Context.SetOutput("other:xpath", joinedPaths.ToString());
				}
				WriteBaseInfo();
				Context.PushRow();
			}
		}
		/// <summary>
		/// Splits on PathSeparator, normalizes each path and drops duplicates, keeping first-seen
		/// order. In XMLTABLE format, a prefix before :/ is kept as is and only the path after it
		/// is normalized, so row:/a/b keeps row: and normalizes /a/b.
		/// </summary>
		private ItemList2<string> ParseXPaths(string xpath) {
			ItemList2<string> result = new ItemList2<string>();
			foreach (string path in StringHelper.Split(xpath, true, XmlProviderOps.PathSeparator)) {
				string normalized;
				if (StringHelper.Coalesce(Connection.GetProperty("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE")) {
					int prefixEnd = path.IndexOf(":/");
					if (prefixEnd > 0) {
						normalized = PathComparer.Slice(path, 0, prefixEnd + 1) + PathHelper.Normalize(PathComparer.Slice(path, prefixEnd + 1), true);
					} else {
						normalized = PathHelper.Normalize(path, true);
					}
				} else {
					normalized = PathHelper.Normalize(path, true);
				}
				if (!result.Contains(normalized)) {
					result.Add(normalized);
				}
			}
			return result;
		}
		/// <summary>
		/// Shared columns for every table row except the XMLTABLE one, which sets them itself.
		/// </summary>
		private void WriteBaseInfo() {
			Context.SetOutput("BaseCatalogName", CatalogName);
			Context.SetOutput("BaseSchemaName", SchemaName);
			Context.SetOutput("TableType", "TABLE");
		}
	}
}
