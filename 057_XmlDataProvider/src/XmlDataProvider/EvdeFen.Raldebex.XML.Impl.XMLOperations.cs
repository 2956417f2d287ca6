/*
 * Produces the column listing for one XML table. Run stores the base catalog and schema names,
 * then takes one of two paths. The older path hands a schema built from the xpath and rowscandepth
 * settings to SchemaColumnsOperation. The default path works out the table's repeat element,
 * parent path and metadata URI from stored table definitions and the table name, then runs
 * XmlStreamTableParser. Both parsers get this object as the column map, and each EmitBaseNames
 * callback adds the base catalog and schema to the output and pushes a row.
 */
using System;

namespace XmlDataProvider {
	internal class SysTableColumnsOperation : XmlProviderOps, ICommand, ColumnMap {
		internal string CatalogName;
		internal string SchemaName;
		public string GetBody() {
			string body = "";
			return body;
		}
		public void Run(IExecutionContext context) {
			Initialize(context);
			if (ConnectionHelper.CanProceed(Context)) {
				CatalogName = Connection.GetCatalog();
				SchemaName = Connection.GetSchemaName();
				// BackwardsCompatibilityMode defaults to false and selects the older request-style
				// path.
				if (StringHelper.ToBool(Schema.Get("BackwardsCompatibilityMode"), false)) {
					ConfigureRequest(context);
				} else {
					ConfigureTableMetadata(context);
				}
			}
		}
		public void ConfigureRequest(IExecutionContext context) {
			// Copies rowscandepth from the connection only when the schema has none.
			if (StringHelper.IsEmpty(Schema.Get("rowscandepth")) && !StringHelper.IsEmpty(Connection.GetProperty("rowscandepth"))) {
				Schema.Set("rowscandepth", Connection.GetProperty("rowscandepth"));
			}
			Schema.Set("getallrepeatelementtags", "TRUE");
			if (!StringHelper.IsEmpty(Schema.Get("xpath"))) {
				int index = 0;
				// Each ;-separated xpath becomes an indexed repeatelement, so /a/b;/a/c gives
				// repeatelement 0 = /a/b and 1 = /a/c.
				foreach (string path in StringHelper.Split(Schema.Get("xpath"), true, ";")) {
					Schema.SetAt("repeatelement", path, index);
					index++;
				}
			}
			// The URI is resolved against XML and TXT sources for the requested table name, and
			// replaces URI only when resolution returns a value.
			if (DataSourceHelper.NeedsResolution(Schema.Get("uri"))) {
				string uri = DataSourceHelper.ResolveUri(Context, Schema, "XML,TXT", Context.GetInput("tablename"));
				if (!StringHelper.IsEmpty(uri)) {
					Schema.Set("URI", uri);
				}
			}
			Context.Invoke(new SchemaColumnsOperation(), Schema, this);
		}
		public void ConfigureTableMetadata(IExecutionContext context) {
			string metadataUri = Schema.Get("metadatadiscoveryuri");
			bool relational = StringHelper.Coalesce(Connection.GetProperty("DataModel"), XmlProviderOps.DocumentMode).ToUpper().Equals(XmlProviderOps.RelationalMode);
			string tableName = StringHelper.Coalesce(Schema.Get("tablename"), "");
			string xpath = null;
			ColumnPathSpec definition;
			// The XMLTABLE format needs an XPath. A table definition that is missing or fails to
			// load is tolerated and passed as null to ApplyColumnPaths.
			if (StringHelper.Coalesce(Schema.Get("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE")) {
				if (StringHelper.IsEmpty(Schema.Get("XPath"))) {
					throw new ProviderException("XMLSysTableColumns", "An XPath value must be specified when using the " + Schema.Get("XMLFormat").ToUpper() + " XMLFormat.");
				}
				definition = null;
				try {
					definition = ConnectionHelper.LoadTableDefinition(context, tableName, false);
				} catch (Exception) {
				}
				XmlProviderOps.ApplyColumnPaths(Schema, definition);
				Schema.Set("xmlformat", "XMLTABLE");
				Context.Invoke(new XmlStreamTableParser(), Schema, this);
				return;
			}
			if (relational) {
				string excludePaths = null;
				string parentTablePath = null;
				string rootName = "";
				string leafName = "";
				string childPath = "";
				string middlePath = "";
				// For the relational model, a dotted table name is split. For orders.items.detail,
				// the leaf is detail, the root orders, the child path items.detail and the middle
				// path items. A name with no dot, or whose only dot is at index 0, is not split.
				int lastDot = tableName.LastIndexOf('.');
				if (lastDot > 0) {
					leafName = PathComparer.Slice(tableName, lastDot + 1);
					int firstDot = tableName.IndexOf('.');
					rootName = PathComparer.Slice(tableName, 0, firstDot);
					childPath = PathComparer.Slice(tableName, firstDot + 1);
					if (firstDot < lastDot) {
						middlePath = PathComparer.Slice(tableName, firstDot + 1, lastDot);
					}
				}
				// defined is set only when every step of applying the leaf definition succeeds. An
				// exception leaves the schema partly set and defined false.
				bool defined = false;
				try {
					definition = ConnectionHelper.LoadTableDefinition(context, !StringHelper.IsEmpty(leafName) ? leafName : tableName, false);
					metadataUri = definition.GetAttribute("metadatadiscoveryuri");
					xpath = definition.GetAttribute("xpath");
					excludePaths = definition.GetAttribute("excludepaths");
					parentTablePath = definition.GetAttribute("parenttablepath");
					Schema.Set("repeatelement", xpath);
					if (!StringHelper.IsEmpty(excludePaths)) {
						string[] paths = StringHelper.SplitOn(excludePaths, XmlProviderOps.PathSeparator);
						for (int i = 0; i < paths.Length; i++) {
							Schema.SetAt("excludecolumnpaths", paths[i], i);
						}
					}
					Schema.Set("parenttablepath", parentTablePath);
					defined = true;
				} catch (Exception) {
				}
				// When the leaf definition gives no xpath, a dotted name is flattened using the
				// root table's definition, falling back to the schema's xpath. The parent path is
				// the repeat path, followed by the middle path when there is one.
				if (StringHelper.IsEmpty(xpath) && !StringHelper.IsEmpty(rootName)) {
					try {
						definition = ConnectionHelper.LoadTableDefinition(context, rootName, false);
						metadataUri = definition.GetAttribute("metadatadiscoveryuri");
						xpath = definition.GetAttribute("xpath");
					} catch (Exception) {
					}
					if (StringHelper.IsEmpty(xpath)) {
						xpath = Schema.Get("xpath");
					}
					if (StringHelper.IsEmpty(xpath)) {
						throw new ProviderException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XMLPath must be specified to vertically flatten this table.");
					}
					string repeatPath = XmlProviderOps.ApplyRepeatPath(Schema, xpath, rootName, childPath, StringHelper.Coalesce(Connection.GetProperty("DataModel"), XmlProviderOps.DocumentMode));
					Schema.Set("parenttablepath", StringHelper.IsEmpty(middlePath) ? repeatPath : repeatPath + "." + middlePath);
				} else if (!defined) {
					return;
				}
			} else {
				string rootName = "";
				string childPath = "";
				// Document mode splits only at the first dot, so a.b.c gives root a and child path
				// b.c.
				int dot = tableName.IndexOf('.');
				if (dot > 0) {
					rootName = PathComparer.Slice(tableName, 0, dot);
					childPath = PathComparer.Slice(tableName, dot + 1);
				}
				try {
					definition = ConnectionHelper.LoadTableDefinition(context, !StringHelper.IsEmpty(rootName) ? rootName : tableName, false);
					metadataUri = definition.GetAttribute("metadatadiscoveryuri");
					xpath = definition.GetAttribute("xpath");
				} catch (Exception) {
				}
				if (StringHelper.IsEmpty(xpath)) {
					xpath = Schema.Get("xpath");
				}
				XmlProviderOps.ApplyRepeatPath(Schema, xpath, rootName, childPath, StringHelper.Coalesce(Connection.GetProperty("DataModel"), XmlProviderOps.DocumentMode));
			}
			// At least one repeatelement must be set by now, or the table cannot be identified.
			if (Schema.Count("repeatelement") == 0) {
				throw new ProviderException("XMLGet", "Unable to identify table.  Ensure that the table name and XPath are set correctly.");
			}
			// Without a metadata discovery URI, the first URI of the resolved data source is used.
			if (StringHelper.IsEmpty(metadataUri)) {
				DataSourceHelper.ResolveDataSource(Context, Schema, Delimiter, WildCard);
				metadataUri = Schema.GetAt("uri", 0);
			}
			Schema.Set("uri", metadataUri);
			Schema.Set("getallrepeatelementtags", "TRUE");
			Context.Invoke(new XmlStreamTableParser(), Schema, this);
		}
		/// <summary>
		/// Callback from the parsers for each column row.
		/// </summary>
		public void EmitBaseNames(IRequestParameters row) {
			Context.SetOutput("BaseCatalogName", CatalogName);
			Context.SetOutput("BaseSchemaName", SchemaName);
			Context.PushRow();
		}
	}
}
