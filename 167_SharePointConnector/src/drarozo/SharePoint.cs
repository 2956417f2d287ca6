/*
 * Builds SharePoint REST schema metadata. BKy loads column definitions for internal tables and
 * lists, and can rename, drop or flag columns using the field metadata that BuA fetches. BKZ turns
 * the site's lists into TABLE rows, and BuT registers a fixed set of VIEW rows with REST URL
 * templates. Each provider's Xv calls its base D, then BuG.D to configure authentication on the
 * shared request options dzc, and then points "url" at the site base dzd plus "_api". Bus
 * configures the "rest" ruleset, whose translator Buc installs Bux to shape select lists, expands
 * and item limits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using drarozo;
namespace drarozo {
	//---------------------------------------------------------ISchemaProvider------------------------------------------------------

	class BKy : BpK, yB {

		/// <summary>
		/// Settings are read through dzj.td with defaults UseDisplayNames true,
		/// ShowPredefinedColumns true and the other two false, the same defaults Bus.br applies.
		/// fieldInfo is assigned only after the table's TableHref is known, and this.L(x) runs
		/// last.
		/// </summary>
		public void Xv(AyI x) {
			base.D(x);
			((BMy)this).C = false;
			ebo = false;
			O = false;

			// BuG.D throws unless dzc already carries a "url" value, so this call must come before
			// "url" is redirected to the REST endpoint on the next line.
			BuG.D((rE)dzj, x, dzc);
			this.useSimpleNames = dzj.td("UseSimpleNames", false);
			this.useDisplayNames = dzj.td("UseDisplayNames", true);
			this.showHiddenColumns = dzj.td("ShowHiddenColumns", false);
			this.showPredefinedColumns = dzj.td("ShowPredefinedColumns", true);

			dzc.YY("url", dzd + "_api");

			string[] tmp = lT.ss(dzj.WX("url"), lT.DK(dzj.WX("url"), true));
			if (tmp.Length > 1 && !(lT.ks(tmp[tmp.Length - 1]) || lT.DW(tmp[tmp.Length - 1], "/"))) {
				// The only reader is AddSpecialColumns, which adds ServerRelativeUrl to the Lists
				// table when this is set.
				this.hasSubPath = true;
			}

			string tableName = x.kj("tablename");

			// Maps lower-case internal table keys to the .rsd resource from which
			// LoadInternalColumns reads column definitions.
			BBv vv = this.GetInternalTables();

			string tableHref = null;

			try {
				// Without a specific table, every internal table is loaded, then every row from
				// dzj.tY and dzj.tb. Each row is registered through AddTable so X can later
				// resolve request hrefs by entity name.
				if (lT.ks(tableName)) {
					BBf keys = vv.s();
					while (keys.vW()) {
						string itemKey = (string)keys.vH();
						string tableBQ = (string)vv.x(itemKey);

						this.LoadInternalColumns(itemKey, tableBQ);
					}

					AGA[] cat = dzj.tY(null, null, null);
					foreach (AGA obj in cat) {
						this.AddTable(obj);
					}

					AGA[] gen = dzj.tb(null, null, null);
					foreach (AGA obj in gen) {
						this.AddTable(obj);
					}
				} else {
					// Get Documents Table
					if (vv.ContainsKey(lT.tw(tableName))) {
						// The dictionary lookup and fetch both use the lT.tw form of the name,
						// while LoadInternalColumns receives the name unchanged as its table name.
						this.LoadInternalColumns(tableName, (string)vv.x(lT.tw(tableName)));
					}

					// Get Lists
					AGA list = NB.m(x, tableName, true);
					// The resolved row decides whether field metadata is fetched: only rows
					// flagged other:islist, as BKZ.AddTable writes them, keep tableName and supply
					// TableHref. Other rows null tableName so the block after the try does not
					// build BuA.
					this.AddTable(list);

					if (lT.Ds(list.br("other:islist"), false)) {
						tableHref = list.br("other:TableHref");
					} else {
						tableName = null;
					}
				}
			} catch (System.Exception e) {
				// Every failure while loading is wrapped in hf, so callers see one exception type
				// from this step.
				throw new hf(e);
			}

			// Build the ListItems for table Request Schema
			if (!lT.ks(tableName)) {
				// BKZ builds TableHref as the list link plus "/Items", and the field request URL
				// is derived from it with the "/Items" and "/Fields" strings.
				string povUrl = lT.DT(tableHref, "/Items", "/Fields");
				this.fieldInfo = new BuA(x, dzc, povUrl);
			}

			this.L(x);
		}

		/// <summary>
		/// Indexes a table row twice: in entityTables under its short entity name, which X uses,
		/// and in ebk under fullentityname with list.L() as the value. Each index is skipped when
		/// its key fails the lT.ks guard.
		/// </summary>
		private void AddTable(AGA list) {
			// Add the endpoint to the list.
			string entity = list.br("entity");
			if (!lT.ks(entity)) {
				this.entityTables.x(entity, list);
			}

			// Add the friendlyname to the list
			string fullEntity = list.br("fullentityname");
			if (!lT.ks(fullEntity)) {
				this.ebk.x(fullEntity, list.L());
			}
		}

		// This is a list of Document Tables / Attachments Tables
		private BBv GetInternalTables() {
			// Keys are lower-case; the single-table path passes the requested name through lT.tw
			// before matching them.
			BBv dict = new BBv();
			dict.T("attachments", "AttachmentsInternal.rsd");
			dict.T("subsites", "SubSitesInternal.rsd");
			dict.T("roleassignments", "RoleAssignmentsInternal.rsd");
			dict.T("roleassignmentmember", "RoleAssignmentMemberInternal.rsd");
			dict.T("roledefinitionbindings", "RoleDefinitionBindingsInternal.rsd");
			dict.T("files", "FilesInternal.rsd");

			return dict;
		}

		// Name Mangling
		protected internal override string uv(string name) {
			// Applied before the base mangling. uO calls base.uv directly for display names, so
			// this ByT.B pass and the lT.DB call with a space and an empty string are skipped
			// there.
			name = ByT.B(name);
			name = lT.DB(name, " ", "");

			string ret = base.uv(name);

			return ret;
		}

		protected internal override void uO(BIT x) {
			// Test if we have need to perform manipulations for UseDisplayNames
			if (this.useDisplayNames || !this.showHiddenColumns || !this.showPredefinedColumns) {
				// fieldInfo is keyed by entity property name, which is the column's p (its XML
				// path in AddColumn). Columns not found there keep their name and visibility and
				// go on to the capability rules.
				if (this.fieldInfo != null && this.fieldInfo.D().ContainsKey(x.p)) {
					BuB sprop = (BuB)this.fieldInfo.D().x(x.p);

					// Returning here skips the renaming, the capability flags and base.uO; the
					// column's lower-cased name is first removed from ebi.
					if (!this.showHiddenColumns && sprop.L()) {
						this.ebi.Remove(x.i.ToLower());
						return;
					}

					if (!this.showPredefinedColumns && sprop.B()) {
						this.ebi.Remove(x.i.ToLower());
						return;
					}

					if (this.useDisplayNames) {
						// A base-type field titled Title whose property is not Title is dropped,
						// so only the real Title property keeps that display name.
						if (sprop.B() && lT.DW(sprop.D(), "Title") && !lT.DW(x.p, "Title")) {
							this.ebi.Remove(x.i.ToLower());
							return;
						}

						// When the name already matches the title, only x.i is replaced. Otherwise
						// the old entry in ebi is swapped for the base-mangled title, which keeps
						// ebi in step with x.i.
						if (lT.DW(x.i, sprop.D())) {
							x.i = sprop.D();
						} else {
							this.ebi.Remove(x.i.ToLower());
							x.i = base.uv(sprop.D());
							ebi.Add(x.i.ToLower());
						}

						x.efi = sprop.s();
					}
				}
			}

			// Marking some tables / columns as unsupported for certain OData operations.
			if (lT.DW("Files", x.efk) && !x.efn) {
				((BMy)this).O.IC("other:supportsorderby", "false");
				if (!lT.DW(x.i, "id")) {
					((BMy)this).O.IC("other:supportsfilter", "false");
				}
			} else if (lT.DW("Documents", x.efk) && lT.DW(x.i, "LinkFilename")) {
				((BMy)this).O.IC("other:supportsfilter", "false");
			} else if (lT.DW(x.i, "LastModified")) {
				((BMy)this).O.IC("other:supportsfilter", "false");
			}

			// Columns of these five internal tables keep their loaded names. All others go through
			// lT.kg under UseSimpleNames or lT.ke otherwise, the same choice BKZ.qu applies to
			// list titles.
			if (!lT.z(new string[] { "Attachments", "Subsites", "RoleAssignments", "RoleAssignmentMember", "RoleDefinitionBindings" }, x.efk, true)) {
				if (this.useSimpleNames) {
					x.i = lT.kg(x.i);
				} else {
					x.i = lT.ke(x.i);
				}
			}

			base.uO(x);
		}

		// Special wrappers for probing site users and groups
		protected internal override void X(BqK dmu, AyI q, string h, Bqv p, BIl o, BqM k, string d) {
			// Every parameter named Id gets s true, and every other Edm.Boolean parameter gets s
			// false, before the table is resolved.
			foreach (BIr param in p.eed) {
				if (lT.DW(param.r, "Id")) {
					param.s = true;
				} else if (lT.DW(param.D, "Edm.Boolean")) {
					param.s = false;
				}
			}

			// h is tried first, then p.edy. List rows go through n so special columns are added,
			// other rows go to base.X with the row's L() value, and nothing happens when neither
			// key is in entityTables.
			if (this.entityTables.ContainsKey(h)) {
				base.X(dmu, q, this.entityTables.T(h).L(), p, o, k, d);
			} else if (this.entityTables.ContainsKey(p.edy)) {
				if (lT.Ds(this.entityTables.T(p.edy).br("other:islist"), false)) {
					this.n(dmu, this.entityTables.T(p.edy).L(), p, o, k, d);
				} else {
					base.X(dmu, q, this.entityTables.T(p.edy).L(), p, o, k, d);
				}
			}
		}

		protected internal override void n(BqK dmu, string h, Bqv p, BIl o, BqM k, string d) {
			// Hardcoded columns are added before the base handles the table, so they pass through
			// uO like the rest.
			this.AddSpecialColumns(h, d);
			base.n(dmu, h, p, o, k, d);
		}

		// Special Probing for SP Users and Site users
		private void AddSpecialColumns(string table, string schema) {
			// Users get Id as key and GroupId flagged fromBase. Groups get Id. Lists get
			// ServerRelativeUrl from a nested path, but only when the connection URL has a sub
			// path. Every other table gets nothing.
			if (lT.DW("Users", table)) {
				this.AddColumn(table, schema, "Id", "Id", "Edm.Int", "The User Id", true, false);
				this.AddColumn(table, schema, "LoginName", "Edm.String", "The login name of the user.");
				this.AddColumn(table, schema, "Title", "Edm.String", "The Title of the user.");
				this.AddColumn(table, schema, "IsHiddenInUI", "Edm.Boolean", "A boolean indicating if the user is hidden in UI.");
				this.AddColumn(table, schema, "GroupId", "GroupId", "Edm.Int", "The group id the user is added to.", false, true);
			} else if (lT.DW("Groups", table)) {
				this.AddColumn(table, schema, "Id", "Edm.Int", "The Group Id");
			} else if (lT.DW("Lists", table) && this.hasSubPath) {
				this.AddColumn(table, schema, "ServerRelativeUrl", "link/inline/entry/content/properties/serverrelativeurl", "Edm.String", "The Server Relative Url", false, false);
			}
		}

		/// <summary>
		/// Short form for columns whose XML path equals the name and that are neither key nor from
		/// the base type.
		/// </summary>
		private void AddColumn(string p, string e, string name, string type, string description) {
			this.AddColumn(p, e, name, name, type, description, false, false);
		}

		/// <summary>
		/// Builds a column row and runs it through this.uO, so added columns get the same renaming,
		/// hiding and capability rules as loaded ones. The lower-cased name goes into ebi first so
		/// uO can remove or replace it.
		/// </summary>
		private void AddColumn(string table, string schema, string name, string xml, string type, string description, bool paskey, bool fromBase) {
			BIT op = new BIT();
			op.efk = table;
			op.o = table;
			op.efj = schema;

			op.i = name;
			op.p = xml;
			op.C = description;
			op.a = BpZ.p(description);
			op.efi = type;
			op.efn = paskey;
			op.efv = fromBase;

			this.ebi.Add(name.ToLower());
			this.uO(op);
		}

		public string qf() {
			string ret = "";

			return ret;
		}

		/// <summary>
		/// Reads the .rsd resource through Zv and writes one schema row for each item whose
		/// info:type BBN.B matches to "data" or "input". Any exception ends the loop silently, so a
		/// table may keep only the rows written before the failure.
		/// </summary>
		private void LoadInternalColumns(string itemKey, string BQ) {
			try {
				Zv s2 = new Zv(dzj, null);

				Gpf<BGA> items = s2.h(s2.x(BQ));

				foreach (BGA item in items) {
					string type = item.jW("info:type");

					if (type != null && (BBN.B(type, "data") || BBN.B(type, "input"))) {
						this.W(((BMy)this).O, itemKey, item.jW("info:name"), item.jW("info:datatype"), item.jW("info:iskey"), item.jW("other:internalcolumnname"), item.jW("info:description"), item.jW("other:reflectvalue"), item.jW("other:isnavigation"), item.jW("other:navproperty"), item.jW("other:supportsselect"), item.jW("other:nestedproperty"), item.jW("other:supportsfilter"), item.jW("other:IsPseudoColumn"));
					}
				}
			} catch (System.Exception) {
				// Intentionally Empty
			}
		}

		/// <summary>
		/// Copies one column definition into schemaTable as string attributes and commits it with
		/// ub. DataTypeName is derived from the raw type through BpZ.p and BMy.Q, and the catalog
		/// and schema names come from the connection.
		/// </summary>
		protected internal void W(AyI schemaTable, string tableName, string columnName, string dt, string isKey, string innerColumnName, string description, string reflectValue, string isNavigation, string navProperty, string supportsSelect, string nestedProperty, string supportsFilter, string isPseduoColumn) {
			schemaTable.IC("ColumnName", columnName);
			schemaTable.IC("other:datasourcedatatype", dt);

			schemaTable.IC("IsKey", isKey);
			schemaTable.IC("other:reflectvalue", reflectValue);
			schemaTable.IC("other:internalcolumnname", innerColumnName);
			schemaTable.IC("other:isnavigation", isNavigation);
			schemaTable.IC("other:navproperty", navProperty);
			schemaTable.IC("other:supportsselect", supportsSelect);
			schemaTable.IC("other:nestedproperty", nestedProperty);
			schemaTable.IC("other:supportsfilter", supportsFilter);
			schemaTable.IC("IsPseudoColumn", isPseduoColumn);

			schemaTable.IC("TableName", tableName);

			schemaTable.IC("DataTypeName", BMy.Q(BpZ.p(dt)));
			schemaTable.IC("BaseCatalogName", this.dzj.WM());
			schemaTable.IC("BaseSchemaName", this.dzj.Wf());
			schemaTable.IC("Description", description);
			schemaTable.ub();
		}

		/// <summary>
		/// Entity name to table row; AddTable fills it and X reads it.
		/// </summary>
		private Aps<string, AGA> entityTables = new Aps<string, AGA>();
		private bool useSimpleNames = false;
		private bool useDisplayNames;
		private bool showHiddenColumns;
		private bool showPredefinedColumns;

		private bool hasSubPath = false;

		/// <summary>
		/// Stays null when a whole catalog is loaded or the requested table is not a list, in which
		/// case uO skips all display-name and visibility handling.
		/// </summary>
		private BuA fieldInfo;
	}

	class BKZ : BpO, yB {

		public void Xv(AyI x) {
			// Lists are loaded only when NB.DD accepts the request row.
			if (NB.DD(x)) {
				this.LoadLists(x);
			}
		}

		/// <summary>
		/// lists is created before O.Wf is called with this, and qu appends each feed entry to it.
		/// Once the call returns, every collected list becomes one TABLE row.
		/// </summary>
		private void LoadLists(AyI sti) {
			base.D(sti);
			dzf = false;

			BuG.D((rE)dzj, sti, dzc);

			dzc.YY("url", this.dzd + "_api");
			// UseEntityTypeName switches the table name from the list's title to its entity type
			// name.
			bool y = dzj.td("UseEntityTypeName", false);
			this.useSimpleNames = dzj.td("usesimplenames", false);

			lists = new Gpf<BGA>();

			dzc.YY("url", this.dzd + "_api/lists");
			dzc.YY("repeatElementXPath", "/feed/entry/");
			O.Wf(new Buu(), dzc, this);

			foreach (BGA list in lists) {
				string name = y ? list.jW("content_properties_entitytypename") : list.jW("content_properties_title");

				string entity = list.jW("content_properties_ListItemEntityTypeFullName");
				// entity is derived from the full type name using the "SP.Data." prefix. The
				// unmodified full name is kept as fullentityname, which BKy indexes in ebk.
				if (lT.x(entity, "SP.Data.", true)) {
					entity = lT.DT(entity, "SP.Data.", "");
				}

				// TableHref is the list's link plus "/Items"; BKy derives the field metadata URL
				// from this value.
				string tableUrl = dzd + "_api/" + list.jW("link@href") + "/Items";
				AddTable(sti, name, tableUrl, "EntitySet", entity, list.jW("content_properties_ListItemEntityTypeFullName"), list.jW("content_properties_EntityTypeName"), list.jW("content_properties_ItemCount"));
			}
		}

		public override void qu(BGA item) {
			// Each title is rewritten with the simple-name choice before it is stored, so table
			// names follow the same naming mode as columns.
			string title = this.useSimpleNames ? lT.kg(item.jW("content_properties_title")) : lT.ke(item.jW("content_properties_title"));
			item.YY("content_properties_title", title);
			lists.Add(item);
		}

		// Added entity and fullentityname to the schema
		private void AddTable(AyI x, string dv, string href, string type, string name, string fullname, string eit, string itemCount) {
			x.IC("BaseCatalogName", this.dzj.WM());
			x.IC("BaseSchemaName", this.dzj.Wf());
			x.IC("TableName", dv);
			x.IC("TableType", "TABLE");
			x.IC("other:TableRealName", dv);
			x.IC("other:TableHref", href);
			x.IC("other:TableKind", type);
			x.IC("entity", name);
			x.IC("fullentityname", fullname);
			x.IC("other:entitytypename", eit);
			x.IC("other:itemcount", itemCount);
			x.IC("other:islist", "true");
			x.ub();
		}

		public string qf() {
			string ret = "";
			return ret;
		}

		private bool useSimpleNames = false;
		private Gpf<BGA> lists;
	}
	//----------------------------ISchemaProvider ---------------------------------

	class BuT : Bpy, yB {
		public void Xv(AyI ti) {
			// Views are added only when NB.Ds accepts the row. An href may hold several
			// alternatives separated by ";" and placeholders in braces such as {List}, {ItemID} or
			// {PrincipalId}. Some hrefs start with dzd and others with a relative "_api/". Lists
			// carries the Rootfolder expand that Bux adds when a ServerRelativeUrl column exists.
			if (NB.Ds(ti)) {
				base.D(ti);

				BuG.D((rE)dzj, ti, dzc);

				// Now populate the table based upon the contents.
				dzc.YY("url", this.dzd + "_api");

				this.AddView(ti, "Groups", this.dzd + "_api/web/SiteGroups", "EntitySet", "Groups1");
				this.AddView(ti, "Users", "_api/web/SiteUsers;_api/web/SiteGroups/GetById({GroupId})/Users", "EntitySet", "Users1");
				this.AddView(ti, "Roles", this.dzd + "_api/web/RoleDefinitions", "EntitySet", "RoleDefinitions");

				this.AddView(ti, "Files", this.dzd + "_api/web/Lists/GetByTitle('{List}')/Items", "EntitySet", "");
				this.AddView(ti, "Lists", this.dzd + "_api/web/Lists", "EntitySet", "Lists", "Rootfolder");

				this.AddView(ti, "Attachments", this.dzd + "_api/web/lists/getbytitle('{List}')/items({ItemID})/AttachmentFiles", "EntitySet", "AttachmentFiles");
				this.AddView(ti, "SubSites", this.dzd + "_api/web/webs", "EntitySet", "Webs");
				this.AddView(ti, "RoleAssignments", "_api/web/RoleAssignments?$expand=Member,RoleDefinitionBindings;_api/web/lists/getbytitle('{List}')/RoleAssignments?$expand=Member,RoleDefinitionBindings;_api/web/lists/getbytitle('{List}')/items('{ItemId}')/RoleAssignments?$expand=Member,RoleDefinitionBindings", "EntitySet", "RoleAssignments");
				this.AddView(ti, "RoleAssignmentMember", "_api/Web/RoleAssignments/GetByPrincipalId('{PrincipalId}')/Member?$expand=Member,RoleDefinitionBindings;_api/Web/lists/getbytitle('{List}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/Member?$expand=Member,RoleDefinitionBindings;_api/Web/lists/getbytitle('{List}')/items('{ItemId}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/Member?$expand=Member,RoleDefinitionBindings", "EntitySet", "Member");
				this.AddView(ti, "RoleDefinitionBindings", "_api/Web/RoleAssignments/GetByPrincipalId('{PrincipalId}')/RoleDefinitionBindings?$expand=Member,RoleDefinitionBindings;_api/Web/Lists/getbytitle('{List}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/RoleDefinitionBindings?$expand=Member,RoleDefinitionBindings;_api/Web/Lists/getbytitle('{List}')/items('{ItemId}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/RoleDefinitionBindings?$expand=Member,RoleDefinitionBindings", "EntitySet", "RoleDefinitionBindings");
			}
		}

		private void AddView(AyI x, string name, string href, string type, string entity) {
			// Views with no expand value.
			this.AddView(x, name, href, type, entity, null);
		}

		/// <summary>
		/// Writes one VIEW row. Of the callers, only the Lists view supplies an expand value.
		/// </summary>
		private void AddView(AyI ti, string name, string href, string type, string entity, string expand) {
			ti.IC("BaseCatalogName", this.dzj.WM());
			ti.IC("BaseSchemaName", this.dzj.Wf());
			ti.IC("TableName", name);
			ti.IC("TableType", "VIEW");
			ti.IC("other:TableRealName", name);
			ti.IC("other:TableHref", href);
			ti.IC("other:TableKind", type);
			ti.IC("entity", entity);
			if (!lT.ks(expand)) {
				ti.IC("other:expand", expand);
			}
			ti.ub();
		}

		public string qf() {
			string ret = null;

			return ret;
		}
	}

	//------------------------------------Auth-------------------------------------
	class BuG : BrA {
		/// <summary>
		/// Selects the final scope rule in p: "AuthURL" (the default) and "AccessToken" get
		/// offline_access appended, and "AdminAuthURL" does not.
		/// </summary>
		protected internal string v = "AuthURL";

		public BuG() {
		}
		public BuG(string authurl) {
			this.v = authurl;
		}

		public override BGA ur(AyI ti) {
			// Extends the base OAuth settings. client_secret, code and refresh_token are marked
			// sensitive in URLs and post data, access_token and refresh_token in responses, and
			// endpoint version 2.0 is set before p builds the scope.
			BGA ret = base.ur(ti);

			ret.YY("useEvdeFenCallback", "true");

			this.D(ret, "client_secret,code,refresh_token");
			this.m(ret, "access_token,refresh_token");
			ret.YY("oauthendpointversion", "2.0");
			this.p(ret, ti);

			return ret;
		}

		public void p(BGA p, AyI o) {
			rE e = (rE)o.kd("connection");
			// gran is derived from the connection URL and prefixes each space-separated requested
			// scope. For example, scope "A B" with v "AuthURL" ends as "gran/A gran/B
			// offline_access". Without a requested scope the default is gran/AllSites.Manage.
			string gran = lT.DK(e.WX("URL"), true);
			BBZ sb = new BBZ();
			if (!lT.ks(p.jW("scope"))) {
				string[] ss = lT.DV(p.jW("scope"), true, ' ');
				for (int i = 0; i < ss.Length; ++i) {
					sb.jE(gran + "/" + ss[i]);
					if (i != ss.Length - 1) {
						sb.jE(" ");
					}
				}
			} else {
				p.YY("scope", gran + "/AllSites.Manage");
			}

			// Every other Grant needs offline_access to give us a refresh_token that doesn't expire.
			if (lT.DW(this.v, "AuthURL") || lT.DW(this.v, "AccessToken")) {
				p.YY("scope", sb + " offline_access");
			} else if (lT.DW(this.v, "AdminAuthURL")) {
				p.YY("scope", sb.ToString());
			}
		}

		/// <summary>
		/// Marks the listed response attributes as sensitive and enables encoding for them.
		/// </summary>
		public void m(BGA r, string eu) {
			r.YY("encodingsensitiveattributes", "true");
			r.YY("sensitiveresponseattributes", eu);
		}

		public void D(BGA r, string b) {
			// Appends b to the comma-separated sensitiveurlparams, adding a comma only when the
			// list already has entries; for example "a" plus "b,c" gives "a,b,c".
			string eu = r.jW("sensitiveurlparams");
			r.YY("encodingsensitivepostdata", "true");
			eu += eu.Length == 0 ? b : ("," + b);
			r.YY("sensitiveurlparams", eu);
		}

		public override string Ol() {
			string eu = "RLJzWz5h4fzIq2ATkhrlAwofjmcHtSH2MxsSQbO3aJGqMRfVsG9X5tunq0uPofjU";
			return eu;
		}

		public override string OW() {
			string r = "WPI5sFBhxExULv5WPfUG5/QRPJRRRR4GCnPteeAQdDH0dk03Is+nfZn0ooL/FTAb";
			return r;
		}

		public static void D(rE r, AyI t, BGA y) {
			// Throws code 500 unless y has a url. The sharepointedition setting with spaces
			// removed is stored as edition, which BuJ reads back. "SharepointOnPremise" goes to
			// BEK.D with UseSPOnlineAuth set; every other value goes to ConfigureOnlineAuth.
			if (lT.ks(y.jW("url"))) {
				throw BOp.o("500", "The URL is required");
			}

			string eu = r.WX("sharepointedition").Replace(" ", "");
			y.YY("edition", eu);
			if (lT.DW(eu, "SharepointOnPremise")) {
				y.YY("UseSPOnlineAuth", "true");
				BEK.D(t, y, (Kw)r);
			} else {
				ConfigureOnlineAuth(r, t, y);
			}
		}

		private static void ConfigureOnlineAuth(rE r, AyI t, BGA eu) {
			// When BEK.s accepts the connection, SSO is used. A cached _ssoCookie is sent as the
			// Cookie header. Otherwise BKc.T runs with the SSO settings, its B value becomes the
			// header, and that value is cached on the connection through tO so later calls reuse
			// it. A failure to cache raises Jy 500.
			if (BEK.s(r)) {
				eu.YY("UseSPOnlineAuth", "true");
				eu.YY("UseSSO", "true");
				//Created special SSOCredentials object for SP Online
				if (!lT.ks(r.WX("_ssoCookie"))) {
					eu.YY("header:name", "Cookie");
					eu.YY("header:value", r.WX("_ssoCookie"));
				} else {
					if (!lT.ks(r.WX("SSODomain"))) {
						eu.YY("SSODomain", r.WX("SSODomain"));
					}
					eu.YY("siteurl", eu.jW("url"));
					eu.YY("SSOLoginUrl", r.WX("SSOLoginUrl"));
					eu.YY("SSOProperties", r.WX("SSOProperties"));
					BKc obj = new BKc();
					obj.T(t, eu);
					eu.YY("header:name", "Cookie");
					eu.YY("header:value", obj.B);
					try {
						r.tO("_ssoCookie", obj.B);
					} catch (System.Exception w) {
						throw new Jy("500", lT.XH(w));
					}
				}
			} else {
				string pp = eu.jW("");
				// auth covers the JWT and certificate values, which also receive the OAuthJWT
				// timing settings, and usersv covers the service-principal value. Any pp outside
				// these and the five listed values raises Jy 300.
				bool auth = lT.DW(pp, "OAuthJWT") || lT.DW(pp, "AzureServicePrincipalCert");
				bool usersv = lT.DW(pp, "AzureServicePrincipal");
				if (!(lT.DV(new string[] { "OAuth", "AzureAD", "AzurePassword", "AzureMSI", "SharePointOAuth" }, pp) || auth || usersv)) {
					throw new Jy("300", "Please specify a valid AuthScheme when connecting to Sharepoint Online using the REST schema.");
				}

				string sp = r.WX("oauthgranttype");
				string bvg = r.WX("scope");

				// Scope is filled only when the options have none. The connection scope is used
				// unless lT.ks or "NONE" applies to it. In that case the service-principal values
				// and the CLIENT grant type get ".default", and everything else gets
				// "AllSites.Manage".
				if (lT.ks(eu.jW("scope"))) {
					if (lT.ks(bvg) || lT.DW(bvg, "NONE") || !lT.ks(eu.jW("scope"))) {
						if (auth || usersv || lT.DW(sp, "CLIENT")) {
							// Client Credentials Grant - scope determined by AAD
							eu.YY("scope", ".default");
						} else {
							eu.YY("scope", "AllSites.Manage");
						}
					} else {
						eu.YY("scope", r.WX("scope"));
					}
				}

				eu.YY("state", lT.Du(eu.jW("state"), r.WX("state")));
				eu.YY(BEM.F, lT.Du(r.WX(BEM.F), r.WX(BEM.B)));
				eu.YY("authscheme", "NONE");
				eu.YY("version", "2.0");
				if (auth) {
					eu.YY("OAuthJWTIssuedAt", r.WX("OAuthJWTIssuedAt"));
					eu.YY("OAuthJWTExpiration", r.WX("OAuthJWTExpiration"));
					eu.YY("OAuthJWTNotBeforeTime", r.WX("OAuthJWTNotBeforeTime"));
				}
			}
		}

		/// <summary>
		/// Each call returns a new dictionary whose errormessagepath entry is the one shared static
		/// array of JSON paths.
		/// </summary>
		public static Aps<string, string[]> i() {
			Aps<string, string[]> doh = new Aps<string, string[]>();
			doh.x("errormessagepath", errorMessagePaths);
			return doh;
		}

		private static string[] errorMessagePaths = { "/json/error_description", "/json/error/message/value" };
	}

	class BuA : GGf {
		/// <summary>
		/// Keyed by entity property name, including derived keys, for BKy.uO's lookups.
		/// </summary>
		private readonly BBv fields = new BBv();

		public BuA(AyI q, BGA t, string y) {
			this.LoadFields(q, t, y);
		}

		public BBv D() {
			// Returns the internal dictionary itself, not a copy.
			BBv ret = this.fields;

			return ret;
		}

		private void LoadFields(AyI ti, BGA t, string y) {
			// A fresh option set from ti.uY receives the request options through lT.Dz, is pointed
			// at the fields URL with entries repeated at /feed/entry/content/properties, and is
			// run with this as the target; qu fills fields.
			BGA ops = ti.uY();
			lT.Dz(t, ops, false);
			ops.YY("url", y);
			ops.YY("urltype", "fields");
			ops.YY("repeatpath", "/feed/entry/content/properties");
			ti.Wf(new BrO(), ops, this);
		}

		public void qu(BGA t) {
			// The title of the field
			string name = t.jW("Title");

			// The Entity Property Name, the name of the column we will use to query items
			string entityName = t.jW("EntityPropertyName");

			// Lookup fields are keyed with an "Id" suffix; for example, property Category with a
			// LookupList is stored as CategoryId.
			if (!lT.ks(t.jW("LookupList"))) {
				// This is used to create a copy of the LookupColumn
				entityName = entityName + "Id";
			}

			// Description is chosen by lT.Du between the field's Description and its title.
			string description = lT.Du(t.jW("Description"), name);

			bool hidden = lT.DD(t.jW("Hidden"), false);

			// Gets columns added via the base template
			bool fromBase = lT.DD(t.jW("FromBaseType"), false);

			// Type, this should tell us if we want to alter the column name in some way
			string type = t.jW("TypeAsString");

			BuB rco = new BuB(name, description, hidden, fromBase);

			// URL fields produce two entries and none under the plain name. For example, property
			// Link titled Website gives Link.Url named Website_Url and Link.Description named
			// Website_Description.
			if (!lT.DW(type, "URL")) {
				this.fields.T(entityName, rco);
			} else {
				// URL columns return multiple items, Url, for link, and Description, for text
				// this generates those columns
				entityName = t.jW("EntityPropertyName") + ".Url";
				name = t.jW("Title") + "_Url";
				description = lT.Du(t.jW("Description"), name);
				rco = new BuB(name, description, hidden, fromBase);
				this.fields.T(entityName, rco);
				entityName = t.jW("EntityPropertyName") + ".Description";
				name = t.jW("Title") + "_Description";
				description = lT.Du(t.jW("Description"), name);
				rco = new BuB(name, description, hidden, fromBase);
				this.fields.T(entityName, rco);
			}
			// Any field that is User type returns an extra field with "Id" off of it. Creating it here.
			if (lT.DW(type, "User")) {
				entityName = t.jW("EntityPropertyName") + "StringId";
				name = t.jW("Title") + "StringId";
				description = lT.Du(t.jW("Description"), name);
				rco = new BuB(name, description, hidden, fromBase);
				fields.T(entityName, rco);
			}
		}
	}

	/// <summary>
	/// Immutable field metadata. uO reads D as the display title, s as the description, L as the
	/// hidden flag and B as the from-base-type flag.
	/// </summary>
	class BuB {
		private readonly string name;
		private readonly string description;
		private readonly bool hidden;
		private readonly bool fromBase;

		public BuB(string n, string d, bool h, bool f) {
			this.name = n;
			this.description = d;
			this.hidden = h;
			this.fromBase = f;
		}

		public string D() {
			string n = this.name;

			return n;
		}

		public string s() {
			string q = this.description;

			return q;
		}

		public bool L() {
			bool j = this.hidden;

			return j;
		}

		public bool B() {
			bool bE = this.fromBase;

			return bE;
		}
	}

	// Master Schema Table Builder
	class Bus : Gdc {
		public override void br() {
			ATA ruleset = new ATA();
			BEE.D(ruleset);

			// This condition matches the one in BKy.uO, with the same defaults. When it holds,
			// "Columns" is left out of the ATB.ecv list.
			if (lT.DD(this.bE().WX("UseDisplayNames"), true) || !lT.DD(this.bE().WX("ShowHiddenColumns"), false) || !lT.DD(this.bE().WX("ShowPredefinedColumns"), true)) {
				ruleset.B(ATB.ecv, new string[] { "Tables", "Views", "Procedures", "SPParameters" });
			} else {
				ruleset.B(ATB.ecv, new string[] { "Tables", "Views", "Columns", "Procedures", "SPParameters" });
			}

			// Query translation uses Buc. SUBSTRINGOF is listed under both ATB.p and ATB.t.
			ruleset.B(ATB.eph, typeof(Buc));
			ruleset.B(ATB.Af, "*");
			ruleset.B(ATB.B, true);
			ruleset.B(ATB.p, new string[] { "SUBSTRINGOF" });
			ruleset.B(ATB.t, new string[] { "SUBSTRINGOF" });
			ruleset.B(ATB.G, "WithoutPrecedence");
			this.D("rest", ruleset);
		}

		protected internal override string bd() {
			string ret = lT.tw(this.bE().WX("schema"));
			return ret;
		}
	}

	// Custom schema writer analytics
	class Bux : Brs {
		/// <summary>
		/// table is set by o, ignoreItemLimit by x(bool), maxSelectLength by e, and
		/// hasServerRelativeUrl by x().
		/// </summary>
		private AGA table;
		private string maxSelectLength;
		private bool ignoreItemLimit = false;
		private bool hasServerRelativeUrl = false;

		public Bux() {
			edc = true;
		}

		public override void uE(GKu bnm) {
			// If we have too many items, or we haven't circumvented the limit of too many items, bail on the expand
			if (lT.z(table.br("other:itemcount"), 0) >= 4950 && !ignoreItemLimit) {
				return;
			}

			// Determine if we need to do an expand
			if (lT.Ds(table.br("other:islist"), false) || lT.DW("Lists", table.L())) {
				// List tables and the Lists view request ExpandAll. Lists also queues its
				// other:expand value with two empty builders, but only when x() found a
				// ServerRelativeUrl column, so x() must run before uE.
				this.eck = "ExpandAll";

				if (lT.DW(table.L(), "Lists") && this.hasServerRelativeUrl) {
					this.H.B.Add(table.br("other:expand"));
					this.H.j.Add(new BBZ());
					this.H.f.Add(new BBZ());
					this.H.P.Add(true);
				}
			}

			if (lT.DW(table.L(), "Files")) {
				this.w = false;
			}

			base.uE(bnm);
		}

		public void o(AGA p) {
			table = p;
		}

		public void x(bool q) {
			ignoreItemLimit = q;
		}

		/// <summary>
		/// Records and returns whether ecn.Q yields a non-blank ServerRelativeUrl value; an
		/// exception counts as not present.
		/// </summary>
		public bool x() {
			try {
				hasServerRelativeUrl = !(lT.ks(ecn.Q("ServerRelativeUrl")));
			} catch (System.Exception) {
				hasServerRelativeUrl = false;
			}

			bool equ = hasServerRelativeUrl;

			return equ;
		}

		protected internal override Brs.bH M(BBZ q, BBZ t, GIv v, bool z, Aps<string, string> aa, string ab) {
			// GIy operands are not translated: p records them under ATp.ebu and bH.ece is
			// returned. Everything else goes to the base.
			if (v is GIy) {
				this.p(ATp.ebu, v);
				return Brs.bH.ece;
			} else {
				return base.M(q, t, v, z, aa, ab);
			}
		}

		// Build the SELECT query
		protected internal override string ud(GKu bnn) {
			string ret = base.ud(bnn);

			bool lists = lT.DW(table.br("entity"), "Lists");
			// When the base select list is longer than lT.z(maxSelectLength, 1000), it is rebuilt
			// as "*" plus the first segment of each selectable column's other:internalcolumnname,
			// each added once. For example, Author.Title and Author.Id add ",Author" a single
			// time.
			if (ret.Length > lT.z(maxSelectLength, 1000)) {
				BBZ sb = new BBZ("*");
				foreach (GZw column in ecn.B()) {
					// We need to return these columns for the Lists and Files rest tables to function.
					if (lists && lT.DW(column.F(), "HasCopyMoveRules") || lT.DW(column.F(), "IsSiteAssetsLibrary") || lT.DW(column.F(), "IsEnterpriseGalleryLibrary")) {
						continue;
					}

					// You cannot use Nested Properties in a Select statement, blow past the actual schema column name, pull the nested columns,
					// but because we select * above, we pull back the entire object.
					if (column.vM() || !column.vL()) {
						if (!lT.Ds(column.br("other:supportsselect"), true)) {
							continue;
						}

						if (lT.Du(column.br("other:internalcolumnname"), null) != null) {
							string[] pn = lT.ss(lT.Du(column.br("other:internalcolumnname"), null), ".");
							if (!lT.h(sb.ToString(), pn[0], false)) {
								sb.jE(",").jE(pn[0]);
							}
							continue;
						}
					}
				}
				ret = sb.ToString();
			} else {
				// We need to return these columns for the Lists and Files rest tables to function.
				if (lists && !lT.h(ret, "*", false)) {
					ret = "*," + ret;
				}
			}

			return ret;
		}

		// Get the select columns for an SP Table
		protected internal override void tM(GZw q, string t, BBZ v, Gpf<string> z) {
			// Columns whose other:supportsselect lT.Ds rejects are kept out of the select list,
			// matching the filter in ud.
			if (!lT.Ds(q.br("other:supportsselect"), true)) {
				return;
			}

			base.tM(q, t, v, z);
		}

		// Select Star Expand Only Required COlumn names
		public void e(string q) {
			maxSelectLength = q;
		}
	}

	// Allows our schema to function on Site Users and Site Groups
	class Buc : Brx {
		/// <summary>
		/// Bus registers this as the translator for the "rest" ruleset.
		/// </summary>
		public Buc() {
			ede = true;
		}

		protected internal override Gsp IX(GKu b) {
			// Special case for Files, there is no way to get the underlying file name from the File url, we need to fudge the Query
			// to force the Underlying File name
			if (lT.DW(b.e(), "Files")) {
				Gsr ekrFC = new Gsr(ATN.eew);
				Gpf<object> ekrkR = new Gpf<object>();
				ekrkR.Add(GsM.P);
				Aps<ATp, Gpf<object>> kbm = new Aps<ATp, Gpf<object>>();
				kbm.x(ATp.ebu, ekrkR);
				ekrFC.c(kbm);
				return ekrFC;
			} else {
				return base.IX(b);
			}
		}

		protected internal override bool Iq(GIM b) {
			// A GEl named count returns false; every other node defers to the base.
			if (b is GEl && lT.DW("count", b.T())) {
				return false;
			} else {
				return base.Iq(b);
			}
		}

		// No Join support
		protected internal override bool In(GIv b) {
			bool ret = true;
			return ret;
		}

		protected internal override void OX() {
			// The writer is replaced with Bux before the base OX runs.
			O = new Bux();
			base.OX();
		}
	}

	class BuJ : Brf, yB {
		/// <summary>
		/// Targets _api/web/ on premise and _api/ online. On premise, a Jy whose message contains
		/// "Unrecognized response from the server" is swallowed; the same message online, or any
		/// other failure, is rethrown.
		/// </summary>
		public void Xv(AyI x) {
			base.D(x);

			BuG.D((rE)dzj, x, dzc);
			bool det = lT.DW(dzc.jW("edition"), "sharepointonpremise");

			dzc.YY("url", dzd + "_api/" + (det ? "web/" : ""));

			try {
				this.x(x);
			}
			catch (Jy e) {
				if (det && lT.XH(e).Contains("Unrecognized response from the server")) {
					// User doesn't have permissions on the web, but has permissions on at least one list or list item
					// Connect with Lists as the default
				}
				else {
					throw;
				}
			}
		}

		public string qf() {
			string ret = "";
			return ret;
		}
	}

}
