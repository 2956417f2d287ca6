/*
 * Builds the table list for a schema from a JSON describe service. BuildSchema first runs a
 * describe over /json/Resources/ while listingResources is set, so each ProcessRow call only
 * records which resource names and hrefs to keep. It then either describes each kept resource on
 * its own, letting ProcessRow commit a table for the resource and one for each discriminated
 * child, or emits tables straight from the dotted paths in resourceMap. Every row goes through the
 * shared SchemaContext. Fields such as currentResource, isChild, children and the child key
 * buffers carry state between these calls and are reset after each batch.
 */
using System;

namespace EvdeFen.OracleERP {
	internal class JsonResourceSchemaBuilder : BaseJSONSchemaBuilder, IJsonSchemaHandler {
		protected internal JHashtable resourceMap;
		private SchemaContext context;
		private Database database;
		private string schemaName;
		private string currentResource;
		private string canonicalHref;

		/// <summary>
		/// Does nothing unless TableDefs.CanBuild accepts the request context. InitializeSchema and
		/// InitializeResources run before resourceMap and resources are read.
		/// </summary>
		public virtual void BuildSchema(Database db, Table table, SchemaRequest request) {
			if (TableDefs.CanBuild(request.GetContext())) {
				this.context = request.GetContext();
				schemaName = this.context.GetString("SchemaName");
				InitializeSchema(schemaName);
				InitializeResources();
				database = db;
				useSimpleNames = db.GetBoolean("usesimplenames", false);
				includeCustomObjects = db.GetBoolean("includeCustomObjects", false);
				JsonView v = JsonSchema.CreateView(this.context, this, "/json/Resources/", false);
				// First pass: listingResources is still true from its initializer, so ProcessRow
				// only fills resources.
				JsonSchema.Execute(db, v, JsonSchema.DESCRIBE + "?metadataMode=" + metadataMode + "&include=all", true);
				v.Process();
				// From here on ProcessRow works in table mode for the per-resource describes
				// below.
				listingResources = false;
				includeCustomObjects = db.GetBoolean("includeCustomObjects", false);
				bool includeCustomChildObjects = db.GetBoolean("includeCustomChildObjects", false);
				string[] names = Util.Sort(Util.GetKeys(resources));
				for (int r = 0; r < names.Length; r++) {
					string name = names[r];
					// A resource is described on its own when custom child objects are wanted, or
					// when it ends in _c and custom objects are included. Otherwise its
					// resourceMap entry decides its tables.
					if (includeCustomChildObjects || (Util.EndsWith(name, "_c", false) && includeCustomObjects)) {
						currentResource = name;
						JHashtable values = new JHashtable();
						// Exposes the resource's description annotation to ProcessRow under the
						// value name tabledescription.
						values.Put("/json/Resources/" + currentResource + "/annotations/description", "tabledescription");
						v = JsonSchema.CreateView(this.context, this, "/json/Resources/" + currentResource + "/item/links/;/json/Resources/" + currentResource + "/children/", false, values);
						JsonSchema.Execute(db, v, currentResource + "/" + JsonSchema.DESCRIBE, true);
						v.Process();
					} else {
						// The resourceMap value is a comma-separated list of dotted paths. The
						// first is the parent table and later ones become children, e.g. "a,a.b"
						// gives table A, then child Ab.
						string[] paths = Util.Split((string)this.resourceMap.Get(name), ",");
						for (int z = 0; z < paths.Length; z++) {
							if (z != 0) {
								isChild = true;
							}
							AddPredefinedTable(paths[z]);
							isChild = false;
						}
					}
				}
			}
		}

		public virtual void InitializeSchema(string schemaName) {
		}

		public virtual void InitializeResources() {
		}

		public void ProcessRow(SchemaContext rowContext) {
			JsonData data = rowContext.GetData();
			if (listingResources) {
				// The first dotted segment of each href path is the resource name, e.g. x.href
				// gives x.
				string[] hrefs = Util.Sort(data.FindPaths("*.href"));
				for (int h = 0; h < hrefs.Length; h++) {
					string href = hrefs[h];
					string name = Util.Split(href, ".")[0];
					if ((Util.EndsWith(name, "_c", false) && includeCustomObjects) || this.resourceMap.ContainsKey(name)) {
						resources.Put(name, data.GetValue(href));
					}
				}
			} else {
				string[] discriminators = Util.Sort(this.FindPaths(data, "discrColumnType"));
				if (discriminators.Length > 0) {
					this.AddChildren(data);
				} else if (Util.AreEqual(data.GetValue("rel"), "canonical")) {
					this.canonicalHref = data.GetValue("href");
					string description = Util.IsEmpty(data.GetValue("tabledescription")) ? currentResource : data.GetValue("tabledescription");
					this.AddTable(currentResource, this.canonicalHref, "/json/Resources/" + currentResource, description);
				}
			}
			// Resets the shared context data to match everything with no values before the child
			// rows below are committed.
			this.context.GetData().SetFilter("*");
			this.context.GetData().SetValues(new JHashtable());
			// Each children entry holds href;metadata suffix;description from AddChildren and
			// becomes a child table under currentResource. The map is emptied afterwards so the
			// next row starts fresh.
			JIterator iterator = children.Keys();
			while (iterator.HasNext()) {
				isChild = true;
				string childName = (string)iterator.Next();
				string[] childInfo = Util.Split(children.Get(childName), ";");
				this.AddTable(childName, childInfo[0], "/json/Resources/" + currentResource + "/children/" + childInfo[1], childInfo[2]);
			}
			isChild = false;
			children.Clear();
		}

		/// <summary>
		/// For a discriminator path a.b.c.d.e.discrColumnType, the child is e. Its description
		/// comes from a.b.c.d.e.annotations.description, defaulting to currentResource plus the
		/// suffix. Its metadata suffix is a/b/c/d/e/attributes. A child is recorded only for
		/// canonical rels whose path contains the child name, and only when the suffix is
		/// non-empty.
		/// </summary>
		private void AddChildren(JsonData data) {
			string[] discriminators = Util.Sort(this.FindPaths(data, "discrColumnType"));
			string[] rels = Util.Sort(data.FindPaths("*.item.links.*.rel"));
			for (int d = 0; d < discriminators.Length; d++) {
				string discriminator = discriminators[d];
				string[] parts = Util.Split(discriminator, ".");
				string childName = parts[parts.Length - 2];
				parts[parts.Length - 1] = "annotations/description";
				string descriptionPath = Util.Replace(JoinPath(parts), "/", ".");
				string suffix = GetChildSuffix(discriminator, parts, discriminators);
				string description = Util.IsEmpty(data.GetValue(descriptionPath)) ? currentResource + suffix : data.GetValue(descriptionPath);
				parts[parts.Length - 1] = "attributes";
				for (int r = 0; r < rels.Length; r++) {
					string rel = rels[r];
					if (Util.AreEqual(data.GetValue(rel), "canonical") && Util.Contains(rel, childName, false)) {
						if (!Util.IsEmpty(suffix)) {
							children.Put(currentResource + suffix, data.GetValue(ToHrefPath(rel)) + ";" + JoinPath(parts) + ";" + description);
							// Keys and column paths gathered by GetChildSuffix move into childKeys
							// and childColumns under the lowercased child table name. The buffers
							// are then cleared so the next child does not inherit them.
							if (childKeyList.Size() > 0) {
								string keys = Util.Join(childKeyList);
								childKeys.Put(Util.ToLower(currentResource + suffix), keys);
								childKeyList.Clear();
								this.childColumns.Put(Util.ToLower(currentResource + suffix), childColumnPaths.ToString());
								childColumnPaths.SetLength(0);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Commits one table row. The name gets an uppercase first letter (lines → Lines). Child
		/// rows also carry the parent resource, child info, child path and any keys or columns
		/// stored by AddChildren.
		/// </summary>
		private void AddTable(string name, string href, string metadataPath, string description) {
			string tableName = Util.ToUpper(StringUtil.Substring(name, 0, 1)) + StringUtil.Substring(name, 1);
			if (useSimpleNames) {
				tableName = Util.ToSimpleName(tableName);
			}
			this.context.SetString("TableName", tableName);
			this.context.SetString("BaseCatalogName", database.GetCatalog());
			this.context.SetString("BaseSchemaName", schemaName);
			this.context.SetString("TableType", "VIEW");
			this.context.SetString(JsonSchema.URI, children.Size() > 0 ? this.GetParentUrl(this.canonicalHref) : this.GetParentUrl(href));
			this.context.SetString(JsonSchema.REPEAT_ELEMENT, "/json/items/;" + this.GetRepeatElements(metadataPath));
			this.context.SetString(JsonSchema.METADATA_PATH, metadataPath);
			this.context.SetString("Description", description);
			this.context.SetString(JsonSchema.RESOURCE, name);
			if (isChild) {
				this.context.SetString(JsonSchema.PARENT_RESOURCE, currentResource);
				this.context.SetString(JsonSchema.CHILD_INFO, children.Get(name));
				this.context.SetString(JsonSchema.PARENT_METADATA_PATH, "/json/Resources/" + currentResource);
				this.context.SetString(JsonSchema.CHILD_PATH, GetChildPath(metadataPath));
				if (childKeys.ContainsKey(Util.ToLower(tableName))) {
					this.context.SetString(JsonSchema.CHILD_KEYS, (string)childKeys.Get(Util.ToLower(tableName)));
				}
				if (this.childColumns.ContainsKey(Util.ToLower(tableName))) {
					this.context.SetString(JsonSchema.CHILD_COLUMNS, (string)this.childColumns.Get(Util.ToLower(tableName)));
				}
			}
			this.context.CommitRow();
		}

		/// <summary>
		/// Emits a table from a dotted path without a describe call. For a.b this gives metadata
		/// path /json/Resources/a/children/b/, name Ab made unique against tableNames, URI a and,
		/// as a child, parent a.
		/// </summary>
		private void AddPredefinedTable(string path) {
			string[] parts = Util.Split(path, ".");
			string metadataPath = BuildMetadataPath(path);
			string tableName = Util.ToUpper(StringUtil.Substring(path, 0, 1)) + Util.Replace(StringUtil.Substring(path, 1), ".", "");
			tableName = Util.MakeUnique(tableNames, tableName, true);
			tableNames.Add(tableName);
			if (useSimpleNames) {
				tableName = Util.ToSimpleName(tableName);
			}
			this.context.SetString("TableName", tableName);
			this.context.SetString("BaseCatalogName", database.GetCatalog());
			this.context.SetString("BaseSchemaName", schemaName);
			this.context.SetString("TableType", "VIEW");
			this.context.SetString(JsonSchema.URI, parts[0]);
			this.context.SetString(JsonSchema.REPEAT_ELEMENT, "/json/items/;" + this.GetRepeatElements(metadataPath));
			this.context.SetString(JsonSchema.METADATA_PATH, metadataPath);
			this.context.SetString(JsonSchema.RESOURCE, path);
			this.context.SetString("Description", Util.ToUpper(StringUtil.Substring(path, 0, 1)) + Util.Replace(StringUtil.Substring(path, 1), ".", ""));
			if (isChild) {
				this.context.SetString(JsonSchema.PARENT_RESOURCE, parts[0]);
				this.context.SetString(JsonSchema.PARENT_METADATA_PATH, "/json/Resources/" + parts[0]);
				this.context.SetString(JsonSchema.CHILD_PATH, GetChildPath(metadataPath));
				if (this.childColumns.ContainsKey(Util.ToLower(tableName))) {
					this.context.SetString(JsonSchema.CHILD_COLUMNS, (string)this.childColumns.Get(Util.ToLower(tableName)));
					// Child keys are taken from the stored column paths through CollectChildKeys,
					// and the list is cleared after use.
					CollectChildKeys(Util.ToLower(tableName));
					this.context.SetString(JsonSchema.CHILD_KEYS, Util.Join(childKeyList));
					childKeyList.Clear();
				}
			}
			this.context.CommitRow();
		}

		/// <summary>
		/// Takes the last segment of each column path, e.g. a.c.e.g,a.c.e.h gives keys g and h.
		/// </summary>
		private void CollectChildKeys(string tableKey) {
			if (this.childColumns.ContainsKey(tableKey)) {
				string[] columnPaths = Util.Split((string)this.childColumns.Get(tableKey), ",");
				for (int q = 0; q < columnPaths.Length; q++) {
					string[] parts = Util.Split(columnPaths[q], ".");
					childKeyList.Add(parts[parts.Length - 1]);
				}
			}
		}

		/// <summary>
		/// Example: a.b.c gives /json/Resources/a/children/b/children/c/.
		/// </summary>
		private string BuildMetadataPath(string path) {
			string[] parts = Util.Split(path, ".");
			JStringBuilder sb = new JStringBuilder();
			sb.Append("/json/Resources/");
			for (int i = 0; i < parts.Length; i++) {
				if (i != 0) {
					sb.Append("/children/");
				}
				sb.Append(parts[i]);
			}
			sb.Append("/");
			return sb.ToString();
		}

		/// <summary>
		/// Builds one repeat element per children level, each listing every child name up to that
		/// level. /json/Resources/a/children/b/children/c/ gives
		/// /json/items/b/items/;/json/items/b/items/c/items/, with the trailing ';' trimmed. With
		/// no children segment the result is empty.
		/// </summary>
		private string GetRepeatElements(string metadataPath) {
			JStringBuilder sb = new JStringBuilder();
			string[] parts = Util.Split(metadataPath, "/");
			for (int i = 0; i < parts.Length; i++) {
				if (Util.AreEqual(parts[i], "children")) {
					sb.Append("/json/items/");
					for (int m = 0; m <= i; m++) {
						if (Util.AreEqual(parts[m], "children")) {
							sb.Append(parts[m + 1]);
							sb.Append("/items/");
						}
					}
					sb.Append(";");
				}
			}
			if (sb.Length() > 0) {
				sb.SetLength(sb.Length() - 1);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Drops the last '/'-separated segment, e.g. a/b/c → a/b. A single segment gives an empty
		/// string.
		/// </summary>
		private string GetParentUrl(string href) {
			string[] parts = Util.Split(href, "/");
			JStringBuilder sb = new JStringBuilder();
			for (int i = 0; i < parts.Length - 1; i++) {
				sb.Append(parts[i]);
				if (i != parts.Length - 2) {
					sb.Append("/");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Replaces the final segment with href, e.g. x.item.links.0.rel → x.item.links.0.href.
		/// </summary>
		private string ToHrefPath(string relPath) {
			string[] parts = Util.Split(relPath, ".");
			parts[parts.Length - 1] = "href";
			JStringBuilder sb = new JStringBuilder();
			for (int i = 0; i < parts.Length; i++) {
				sb.Append(parts[i]);
				if (i != parts.Length - 1) {
					sb.Append(".");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns every data path that contains text, in the order data.GetPaths gives them.
		/// </summary>
		private string[] FindPaths(JsonData data, string text) {
			string[] paths = data.GetPaths();
			JList<string> found = new JList<string>();
			for (int m = 0; m < paths.Length; m++) {
				if (Util.Contains(paths[m], text, false)) {
					found.Add(paths[m]);
				}
			}
			return Util.ToArray(found);
		}

		private string JoinPath(string[] parts) {
			JStringBuilder sb = new JStringBuilder();
			for (int h = 0; h < parts.Length; h++) {
				if (h != 0) {
					sb.Append("/");
				}
				sb.Append(parts[h]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Joins the even-indexed segments, so a.b.c.d.e.discrColumnType gives ace and also gathers
		/// its nested columns. Paths with more than six parts return empty, which makes AddChildren
		/// skip them.
		/// </summary>
		private string GetChildSuffix(string discriminator, string[] parts, string[] discriminators) {
			JStringBuilder sb = new JStringBuilder();
			for (int m = 0; m < parts.Length; m++) {
				if (m % 2 == 0) {
					sb.Append(parts[m]);
				}
			}
			if (parts.Length == 6) {
				CollectChildColumns(discriminator, discriminators);
			}
			return parts.Length > 6 ? "" : sb.ToString();
		}

		/// <summary>
		/// Picks up discriminators nested under this one (same prefix, eight parts). For example,
		/// a.b.c.d.e.f.g.discrColumnType adds column path a.c.e.g and key g. Paths are comma-joined
		/// and keys are kept unique.
		/// </summary>
		private void CollectChildColumns(string discriminator, string[] discriminators) {
			discriminator = Util.Replace(discriminator, "discrColumnType", "");
			for (int q = 0; q < discriminators.Length; q++) {
				string path = discriminators[q];
				if (Util.Contains(path, discriminator, true)) {
					string[] parts = Util.Split(path, ".");
					if (parts.Length == 8) {
						if (childColumnPaths.Length() > 0) {
							childColumnPaths.Append(",");
						}
						for (int m = 0; m < parts.Length; m++) {
							if (m % 2 == 0) {
								childColumnPaths.Append(parts[m]).Append(".");
							}
						}
						if (!childKeyList.Contains(parts[6])) {
							childKeyList.Add(parts[6]);
						}
						childColumnPaths.SetLength(childColumnPaths.Length() - 1);
					}
				}
			}
		}

		/// <summary>
		/// Joins the names after each children segment with dots, e.g.
		/// /json/Resources/a/children/b/children/c/ → b.c.
		/// </summary>
		private string GetChildPath(string metadataPath) {
			string[] parts = Util.Split(metadataPath, "/");
			JStringBuilder sb = new JStringBuilder();
			for (int i = 0; i < parts.Length; i++) {
				if (Util.AreEqual(parts[i], "children")) {
					sb.Append(parts[i + 1]);
					sb.Append(".");
				}
			}
			sb.SetLength(sb.Length() - 1);
			return sb.ToString();
		}

		/// <summary>
		/// Lowercased table name → comma-separated column paths, read when child tables are
		/// emitted.
		/// </summary>
		protected internal JHashtable childColumns = new JHashtable();
		/// <summary>
		/// Names already taken by predefined tables, passed to MakeUnique.
		/// </summary>
		protected internal JList<string> tableNames = new JList<string>();
		/// <summary>
		/// Resource name → href, filled during the listing pass.
		/// </summary>
		private JHashtable resources = new JHashtable();
		/// <summary>
		/// True only during the first describe in BuildSchema.
		/// </summary>
		private bool listingResources = true;
		private bool useSimpleNames = false;
		/// <summary>
		/// Set while child tables are committed, so that the table methods add parent fields.
		/// </summary>
		private bool isChild = false;
		private bool includeCustomObjects = false;
		/// <summary>
		/// Child table name → href;metadata suffix;description, emptied at the end of each
		/// ProcessRow.
		/// </summary>
		private JDictionary<string, string> children = new JDictionary<string, string>();
		private JList<string> childKeyList = new JList<string>();
		private JHashtable childKeys = new JHashtable();
		/// <summary>
		/// Filled by CollectChildColumns for the discriminator being handled.
		/// </summary>
		private JStringBuilder childColumnPaths = new JStringBuilder();
		/// <summary>
		/// Sent as metadataMode in the listing describe query.
		/// </summary>
		protected internal string metadataMode = "list";

		public JsonResourceSchemaBuilder() {
		}
	} // class JsonResourceSchemaBuilder
} // namespace EvdeFen.OracleERP
