/*
 * Runs REST operations for a list-based connector: a batched update that posts one multipart body
 * with a changeset part per source row, table discovery from the site's lists endpoint, a service
 * document or $metadata, OAuth and SSO request setup, a connection test, and a checker that
 * decides which query clauses can be sent to the server. The operation classes keep request
 * settings in the inherited x item and read connection properties from dxa. Most of them call an
 * inherited d(context) first, then fill x and pass it to a context method together with a handler
 * whose IK receives each returned item. tvO.e sets up authentication before requests to the site's
 * _api root. tvF.AA must run before the other tvF checks, because it loads the table metadata and
 * the flags those checks read.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace rso200w {
	/// <summary>
	/// Update operation. When lF() is present and its d() is null, one update request is sent
	/// through t; otherwise the rows selected by lF().d() are sent together as one batch.
	/// </summary>
	internal class tvM : tXz, vq {
		public string IE() {
			string description = "";
			return description;
		}
		
		/// <summary>
		/// Calls the inherited d before this class's d, so whatever the base step sets on the
		/// shared state is in place before the update is built.
		/// </summary>
		public void qn(ipA context) {
			base.d(context);
			d(context);
		}
		
		public void d(ipA context) {
			ArO query = (ArO)context.hn("query");
			bool flag = query.lF() == null || query.lF().d() != null;
			if (!flag) {
				try {
					// The httpmethod setting comes from the UpdateHTTPMethod property when BW.wy
					// is false for it, or else from M when BW.wy is false for M; if neither
					// applies, x keeps its current method.
					flag = BW.wy(dxa.Rb("UpdateHTTPMethod"));
					if (!flag) {
						x.sW("httpmethod", dxa.Rb("UpdateHTTPMethod"));
					}
					else if (!BW.wy(M)) {
						x.sW("httpmethod", M);
					}

					t(context, g, new tFp(), G, "", X, "update", query.lF().ch());
				}
				catch (Ge ex) {
					// If the message contains one of the four listed resource or Id messages, the
					// error is rethrown as FK carrying only its text; any other Ge is rethrown
					// unchanged.
					flag = !BW.Px(ex).Contains("Resource not found for the segment") && !BW.Px(ex).Contains("The specified entity does not exist.") && !BW.Px(ex).Contains("Resource could not be discovered.") && !BW.Px(ex).Contains("Id is malformed.");
					if (!flag) {
						throw new FK(BW.Px(ex));
					}

					throw ex;
				}
			}
			else {
				BatchUpdate(context);
			}
		}
		
		private void BatchUpdate(ipA context) {
			// dwy also decides, further down, whether each entry in ids records the part URL or
			// the row's key values.
			x.sW("useidurl", dwy + "");
			ArO query = (ArO)context.hn("query");
			// If BW.wy is false for HTTPTestFile, both boundaries use the fixed text "guid"
			// instead of new GUIDs, so the body comes out the same on every run.
			bool flag = !BW.wy(dxa.Rb("HTTPTestFile"));
			string batchId = flag ? "guid" : Guid.NewGuid().ToString();
			iXq body = new iXq();
			// The body opens the batch and then declares a nested multipart/mixed changeset. Each
			// row adds one changeset part, and the closing delimiters of both are written after
			// the loop.
			body.WK("--batch_" + batchId + "\r\n");
			string changesetId = flag ? "guid" : Guid.NewGuid().ToString();
			body.WK("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
			Avq table = NF.U(context, query.lR().L(), true);
			string selectSql = query.lF().d().co().m();
			string tableName = table.i();
			string tableHref = table.cP("other:TableHref");
			// host starts just past "://" in TableHref and is cut at the next '/' when one
			// remains. It fills the Host header of every inner request.
			string host = iXd.N(tableHref, tableHref.IndexOf("://") + 3);
			flag = host.IndexOf("/") > -1;
			if (flag) {
				host = iXd.X(host, 0, host.IndexOf("/"));
			}

			double version = Y();
			string contentType = L(table);
			idO<string, tjt> columns = new idO<string, tjt>();
			idO<string, string> keys = new idO<string, string>();
			tCB formats = new tCB();
			// O fills columns, keys and formats for the table. All three go to the entry
			// serializer t, and keys also selects which values of each row are recorded in ids.
			O(tableName, context, columns, keys, formats);
			Kp connection = dxa.qu();
			KB reader = null;
			KG rowSource = null;
			try {
				// The rows to update come from running lF().d()'s select over dxa.qu(). Any
				// failure while opening them is wrapped as Be.
				reader = connection.m(new Apq(selectSql));
				rowSource = new KG(reader, query.lF().d().cu(), query.lF().cu(), query.lF().co(), (pe)dxa);
			}
			catch (Exception ex) {
				throw new Be(iLX.L(ex));
			}

			iKM ids = new iKM();
			flag = BW.wy(M);
			// If BW.wy holds for M, the method is picked from the service version: Y() of 3 or
			// more gives PATCH, and Y() of 2.0 gives PUT. An UpdateHTTPMethod property then
			// overrides this choice.
			if (flag) {
				M = Y() >= 3 ? "PATCH" : "PUT";
			}

			flag = BW.wy(dxa.Rb("UpdateHTTPMethod"));
			if (!flag) {
				M = BW.wh(dxa.Rb("UpdateHTTPMethod"));
			}

			// The etag column is looked up only on the first row, and its index is reused for
			// later rows. If the reader has no etag column, the index stays -1 and every part uses
			// an empty etag passed through a().
			int etagIndex = -1;
			flag = reader.II() <= 0;
			if (!flag) {
				for (int row = 0; reader.IR(); ++row) {
					flag = row != 0 || reader.qh("etag") <= -1;
					if (!flag) {
						etagIndex = reader.qh("etag");
					}

					string etag = "";
					flag = etagIndex > -1;
					if (flag) {
						etag = reader.qM(etagIndex);
					}

					etag = a(etag);
					ieB record = tXz.i(dwv, reader, rowSource);
					string url = M(columns, table, Y(), false, record, "");
					body.WK("--changeset_" + changesetId + "\r\n");
					body.WK("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
					// Content-ID numbers the parts from 1, so row 0 is part 1 and row 4 is part 5.
					body.WK(M + " " + url + S() + " HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (row + 1) + "\r\n");
					flag = I;
					if (flag) {
						body.WK("Cookie: " + dxa.Rb("_sapcookie") + "\r\n");
						body.WK("X-CSRF-Token: " + dxa.Rb("") + "\r\n");
					}

					flag = contentType.Equals("application/atom+xml");
					if (flag) {
						body.WK("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
					}
					else {
						body.WK("accept: application/json\r\n");
					}

					// When F is set, every update is conditional. If-Match sends the row's etag,
					// or * when BW.wy holds for the etag; * matches any current version.
					flag = F;
					if (flag) {
						body.WK(!BW.wy(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
					}

					// ids gets exactly one entry per part, in part order. That entry is the part
					// URL under Id when dwy is set, or otherwise each key column's value from the
					// current row.
					flag = dwy;
					if (flag) {
						iKy idRow = new iKy();
						idRow.C("Id", url);
						ids.Add(idRow);
					}
					else {
						iKy idRow = new iKy();
						iKe keyEnumerator = keys.m();
						while (keyEnumerator.MD()) {
							string key = (string)keyEnumerator.Mt();
							string column = keys.i(key);
							// Key columns are looked up by their lowercased names. A key that the
							// reader lacks is recorded as null rather than skipped.
							flag = reader.qh(column.ToLower()) > -1;
							if (flag) {
								idRow.C(column, reader.qM(reader.qh(column.ToLower())));
							}
							else {
								idRow.C(column, null);
							}
						}

						ids.Add(idRow);
					}

					string entry = t(reader, contentType, version, formats, columns, keys, rowSource, "", "update");
					// An XML declaration is added in front of XML entries that are not blank.
					// Content-Length is then taken from the Length of BW.PO(entry), not from the
					// string's length.
					flag = !BW.wy(entry) && contentType.Contains("xml");
					if (flag) {
						entry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + entry;
					}

					body.WK("Content-Length: " + BW.PO(entry).Length + "\r\n");
					body.WK("\r\n" + entry + "\r\n\r\n");
				}
			}

			// The changeset is closed before the batch, since it is nested inside it.
			body.WK("--changeset_" + changesetId + "--\r\n\r\n");
			body.WK("--batch_" + batchId + "--\r\n");
			x.sW("batchid", batchId);
			x.sW("postdata", body + "");
			x.sW("continueonerror", dxa.Rb("ContinueOnError"));
			T(x);
			x.sW("parentType", "Singleton");
			// The whole body goes out as postdata in a single request. The returned items, keys
			// and dwy are then passed to r.
			ieB[] results = context.AK(new tFt(), x);
			tXz.r(context, connection, keys, results, dwy);
		}
		
		internal idO<string, AXd> g = new idO<string, AXd>();
		protected internal string X = "";
		protected internal string G = "";
		/// <summary>
		/// M holds the HTTP method. BatchUpdate fills it in when BW.wy holds for it, an
		/// UpdateHTTPMethod property overrides it, and the single-update path sends it when no
		/// property is set.
		/// </summary>
		protected internal string M = "";
	}

	internal class tvU : tvp, vq {
		public void qn(ipA context) {
			// Runs the authorization step with tvO bound to the AdminAuthURL property, which takes
			// the second scope branch in tvO.w.
			Y(context, new tvO("AdminAuthURL"));
		}
		
	}

	/// <summary>
	/// Builds the schema for the site. It first registers tables and views under their entity
	/// property, and q then uses that map to give the base builder the real table name for each
	/// entity type.
	/// </summary>
	internal class tvN : tve, vq {
		public void qn(ipA context) {
			d(context);
			((tXz)this).F = false;
			dyc = false;
			// Authentication is set up from the request settings before the request url is pointed
			// at the site's _api root.
			tvO.e(dxa, context, x);
			x.sW("url", dww + "_api");
			try {
				string tableName = context.hy("tablename");
				// If BW.wy holds for tablename, every table is registered, along with every view
				// whose entity is not null; otherwise only the named table is looked up. Any
				// failure here is rethrown as Be.
				if (BW.wy(tableName)) {
					Avq[] tables = dxa.Py(null, null, null);
					Avq[] items = tables;
					int index = 0;
					while (index < items.Length) {
						Avq item = items[index];
						entities.O(item.cP("entity"), item);
						index++;
					}

					Avq[] views = dxa.PF(null, null, null);
					items = views;
					index = 0;
					while (index < items.Length) {
						Avq item = items[index];
						if (item.cP("entity") != null) {
							entities.O(item.cP("entity"), item);
						}

						index++;
					}
				}
				else {
					Avq item = NF.U(context, tableName, true);
					entities.O(item.cP("entity"), item);
				}
			}
			catch (Exception ex) {
				throw new Be(ex);
			}

			L(context);
		}
		
		protected internal override string Dc(string name) {
			name = BW.nd(tLs.e(name), " ", "");
			string result = base.Dc(name);
			return result;
		}
		
		protected internal override void Dl(tjt column) {
			// A column whose S matches Files and whose efl is false turns off ordering for the
			// output. The LinkFilename column of Documents turns off filtering instead. The base
			// handler runs in every case.
			bool flag = !BW.FY("Files", column.S) || column.efl;
			if (!flag) {
				dwv.AF("other:supportsorderby", "false");
			}
			else if (BW.FY("Documents", column.S) && BW.FY(column.c, "LinkFilename")) {
				dwv.AF("other:supportsfilter", "false");
			}

			base.Dl(column);
		}
		
		protected internal override void q(thz schema, ipA context, string entityName, thO entityType, tje container, thL entitySet, string prefix) {
			// Properties named Id are flagged K before the entity set is built.
			foreach (tjy property in entityType.B) {
				if (BW.FY(property.e, "Id")) {
					property.K = true;
				}
			}

			// The registered table is looked up by entityName first and then by the type name h.
			// An entity type that matches neither produces no entity set.
			if (entities.ContainsKey(entityName)) {
				base.q(schema, context, entities.i(entityName).i(), entityType, container, entitySet, prefix);
			}
			else if (entities.ContainsKey(entityType.h)) {
				base.q(schema, context, entities.i(entityType.h).i(), entityType, container, entitySet, prefix);
			}
		}
		
		public string IE() {
			string description = "";
			return description;
		}

		private idO<string, Avq> entities = new idO<string, Avq>();
	}

	/// <summary>
	/// Lists tables. When the Url property does not end in $metadata, the service document items
	/// arrive one at a time in IK; otherwise the parsed metadata is written out by J.
	/// </summary>
	internal class tvK : tXz, vq, Oq {
		public string IE() {
			string description = "";
			return description;
		}
		
		public void qn(ipA context) {
			d(context);
			e(context);
		}
		
		public void e(ipA context) {
			// This step does nothing unless NF.nt is true for the context.
			bool flag = NF.nt(context);
			if (!flag) {
				return;
			}

			useSimpleNames = dxa.bP("UseSimpleNames", false);
			m = x.WR("url");
			// A trailing '/' is added so that a missing href can be built by appending the list
			// name: a url ending in svc becomes svc/, and the name Items then gives svc/Items.
			flag = BW.wy(m) || m.EndsWith("/");
			if (!flag) {
				m += "/";
			}

			flag = BW.wy(dxa.Rb("Url")) || !dxa.Rb("Url").ToLower().EndsWith("$metadata");
			if (flag) {
				x.sW("addHeadersToOutput", "true");
				flag = !I || !BW.wy(dxa.Rb(""));
				if (!flag) {
					x.sM("header:name", "X-CSRF-Token");
					x.sM("header:value", "Fetch");
				}

				context.Rc(new tFB(), x, this);
			}
			else {
				thz metadata = tXz.ME(context, x);
				J(metadata, dwv, dxa, m);
			}
		}
		
		/// <summary>
		/// Writes one table row for each entity set in each container, in the positions set by X.
		/// The name fills both the name and real name positions, the href is the service url
		/// followed by the name, the kind is Singleton or EntitySet, the content type is null and
		/// the type is TABLE. Description, at position 8, is not added.
		/// </summary>
		public static void J(thz metadata, ipA output, es connection, string serviceUrl) {
			iKy columnMap = new iKy();
			X(columnMap);
			output.Wn().WV(true);
			output.Wn().Wc(columnMap);
			foreach (tje container in metadata.y) {
				foreach (thL entitySet in container.e) {
					iKM row = new iKM();
					row.Add(connection.RA());
					row.Add(connection.RI());
					row.Add((object)entitySet.eet);
					row.Add((object)entitySet.eet);
					row.Add((object)(serviceUrl + entitySet.eet));
					row.Add(entitySet.X ? (object)"Singleton" : (object)"EntitySet");
					row.Add(null);
					row.Add((object)"TABLE");
					output.Wn().Wl(row);
					output.Wz();
				}
			}
		}
		
		/// <summary>
		/// Maps lowercased column names to row positions. TableType is position 7 even though it is
		/// listed fourth, so the order in which rows are filled has to follow the numbers, not the
		/// order of this list.
		/// </summary>
		public static void X(iKy columnMap) {
			columnMap.C("BaseSchemaName".ToLower(), 0);
			columnMap.C("BaseCatalogName".ToLower(), 1);
			columnMap.C("TableName".ToLower(), 2);
			columnMap.C("TableType".ToLower(), 7);
			columnMap.C("other:TableRealName".ToLower(), 3);
			columnMap.C("other:TableHref".ToLower(), 4);
			columnMap.C("other:TableKind".ToLower(), 5);
			columnMap.C("other:ContentType".ToLower(), 6);
			columnMap.C("Description".ToLower(), 8);
		}
		
		protected internal virtual void Et() {
			X(dyl);
		}
		
		public virtual void IK(ieB item) {
			bool flag;
			// The column map is installed on the first item only.
			if (needsColumnMap) {
				Et();
				dwv.Wn().WV(true);
				dwv.Wn().Wc(dyl);
				needsColumnMap = false;
			}

			// d takes the first item content type seen while d is still blank, and only if the
			// DataFormat property is blank or AUTO.
			flag = !BW.wy(d) || BW.wy(item.WR("contenttype")) || !BW.wy(dxa.Rb("DataFormat")) && !BW.FY(dxa.Rb("DataFormat"), "AUTO");
			if (!flag) {
				d = item.WR("contenttype");
			}

			string kind = item.WR("kind");
			string name = item.WR("name");
			string title = item.WR("title");
			flag = !BW.wy(title);
			if (!flag) {
				title = name;
			}

			// A row is written only when kind is EntitySet or Singleton and E does not contain the
			// title, which falls back to name. E then records the name.
			flag = E.Contains(title) || BW.wy(kind) || !kind.Equals("EntitySet") && !kind.Equals("Singleton");
			if (!flag) {
				iKM row = new iKM();
				dwv.Wn().Wl(row);
				// The row is handed to Wl before it is filled; Capacity is raised to 9, one slot
				// for each mapped position.
				flag = row.Capacity < 9;
				if (flag) {
					row.Capacity = 9;
				}

				O(row, item, title, name);
				E.Add(name);
				dwv.Wz();
			}

			flag = BW.wy(item.WR("_odataserviceurl"));
			if (!flag) {
				dxa.PD("_odataserviceurl", item.WR("odata:_odataserviceurl"));
			}

			flag = BW.wy(item.WR("_odatatablefeeddata"));
			if (!flag) {
				dxa.PD("_odatatablefeeddata", item.WR("odata:_odatatablefeeddata"));
			}

			tXz.r(I, dxa, item);
		}
		
		/// <summary>
		/// Fills the row in the order X expects. The title goes through base.e, and through BW.wa
		/// first when UseSimpleNames is set. A blank href falls back to m followed by BW.wq(name).
		/// </summary>
		protected internal virtual void O(iKM row, ieB item, string title, string name) {
			row.Add(dxa.RA());
			row.Add(dxa.RI());
			row.Add(useSimpleNames ? base.e(BW.wa(title)) : base.e(title));
			row.Add(name);
			string href = item.WR("href");
			if (BW.wy(href)) {
				href = m + BW.wq(name);
			}

			row.Add(href);
			row.Add(item.WR("kind"));
			row.Add(d);
			row.Add("TABLE");
		}
		
		/// <summary>
		/// E holds the names already listed, so that repeated items in the service document are
		/// dropped.
		/// </summary>
		protected internal Atj<string> E = new Atj<string>();
		private bool useSimpleNames = false;
		private bool needsColumnMap = true;
		/// <summary>
		/// d is the content type written into every row. It stays blank until IK picks one up.
		/// </summary>
		protected internal string d = "";
		protected internal iKy dyl = new iKy();
		protected internal string m;
	}

	/// <summary>
	/// Lists the site's lists as tables and delegates the column listing to tvy. Each step runs
	/// only when the matching NF check is true for the context.
	/// </summary>
	internal class tvX : tvK, vq {
		public void qn(ipA context) {
			bool flag = !NF.nt(context);
			if (!flag) {
				ListTables(context);
			}
			
			flag = !NF.nR(context);
			if (!flag) {
				ListColumns(context);
			}
			
		}
		
		private void ListTables(ipA context) {
			d(context);
			dwy = false;
			tvO.e(dxa, context, x);
			x.sW("url", dww + "_api");
			// lists must be reset before the request, because the overridden IK only appends the
			// entries it receives.
			lists = new Atj<ieB>();
			x.sW("url", dww + "_api/lists");
			// Each /feed/entry/ element of the lists feed is delivered to IK as one item.
			x.sW("repeatElementXPath", "/feed/entry/");
			dwv.Rc(new tyt(), x, this);
			iKO<ieB> items = lists.e();
			try {
				while (items.MoveNext()) {
					ieB list = items.get_Current();
					string title = list.WR("content_properties_title");
					string entity = list.WR("content_properties_ListItemEntityTypeFullName");
					bool flag = !BW.nn(entity, "SP.Data.", true);
					if (!flag) {
						entity = BW.nm(entity, "SP.Data.", "");
					}
					
					// The table href points at the list's Items collection below the _api root, so
					// reads of the table go to the list items.
					string href = dww + "_api/" + list.WR("link@href") + "/Items";
					AddTable(context, title, href, "EntitySet", entity, list.WR("content_properties_EntityTypeName"), list.WR("content_properties_ItemCount"));
				}
			}
			finally {
				if (items != null) {
					((IDisposable)items).Dispose();
				}
			}
		}
		
		private void ListColumns(ipA context) {
			((ipi)(object)context).AD(new tvy(), context.WK());
		}
		
		public override void IK(ieB item) {
			lists.Add(item);
		}
		
		/// <summary>
		/// Writes one catalog row through context.AF and commits it with Wz. Besides the usual
		/// table columns, it records entity, entitytypename, itemcount and islist as true.
		/// </summary>
		private void AddTable(ipA context, string title, string href, string kind, string entity, string entityTypeName, string itemCount) {
			context.AF("BaseCatalogName", dxa.RI());
			context.AF("BaseSchemaName", dxa.RA());
			context.AF("TableName", title);
			context.AF("TableType", "TABLE");
			context.AF("other:TableRealName", title);
			context.AF("other:TableHref", href);
			context.AF("other:TableKind", kind);
			context.AF("entity", entity);
			context.AF("other:entitytypename", entityTypeName);
			context.AF("other:itemcount", itemCount);
			context.AF("other:islist", "true");
			context.Wz();
		}
		
		public string IE() {
			string description = "";
			return description;
		}

		private Atj<ieB> lists;
	}

	/// <summary>
	/// Builds the OAuth request settings. h names the property that holds the authorization URL,
	/// and w uses it to choose how the scope is set.
	/// </summary>
	internal class tvO : tvs {
		protected internal string h = "AuthURL";
		
		public tvO() {
		}
		
		public tvO(string urlProperty) {
			this.h = urlProperty;
		}
		
		public override ieB Do(ipA context) {
			ieB settings = base.Do(context);
			settings.sW("useEvdeFenCallback", "true");
			// client_secret, code and refresh_token are marked as sensitive request values, and
			// access_token and refresh_token as sensitive response values.
			r(settings, "client_secret,code,refresh_token");
			m(settings, "access_token,refresh_token");
			settings.sW("oauthendpointversion", "2.0");
			w(settings, context);
			ieB result = settings;
			return result;
		}
		
		/// <summary>
		/// Each part that BW.na yields for the scope setting is prefixed with the site URL, and the
		/// parts are joined by single spaces, so parts A and B give site/A site/B. Without a scope
		/// setting the scope is site/AllSites.Manage.
		/// </summary>
		public void w(ieB settings, ipA context) {
			pe connection = (pe)context.hn("connection");
			string siteUrl = BW.FW(connection.Rb("URL"), true);
			string scopes = "";
			bool flag = !BW.wy(settings.WR("scope"));
			if (flag) {
				string[] parts = BW.na(settings.WR("scope"), true, ' ');
				for (int i = 0; i < parts.Length; ++i) {
					scopes = scopes + siteUrl + "/" + parts[i];
					flag = i != parts.Length - 1;
					if (flag) {
						scopes += " ";
					}
				}
			}
			else {
				scopes = siteUrl + "/AllSites.Manage";
			}

			// AuthURL and AccessToken add offline_access to the scope. AdminAuthURL uses the
			// scopes alone, and any other property name leaves the scope setting as it was.
			flag = !BW.FY(this.h, "AuthURL") && !BW.FY(this.h, "AccessToken");
			if (!flag) {
				settings.sW("scope", scopes + " offline_access");
			}
			else if (BW.FY(this.h, "AdminAuthURL")) {
				settings.sW("scope", scopes);
			}

		}
		
		public void m(ieB settings, string attributes) {
			settings.sW("encodingsensitiveattributes", "true");
			settings.sW("sensitiveresponseattributes", attributes);
		}
		
		public void r(ieB settings, string parameters) {
			string sensitive = settings.WR("sensitiveurlparams");
			settings.sW("encodingsensitivepostdata", "true");
			// New names are appended after a comma: an existing "x" with "a,b" gives "x,a,b",
			// while an empty value gives "a,b".
			sensitive += sensitive.Length == 0 ? parameters : "," + parameters;
			settings.sW("sensitiveurlparams", sensitive);
		}
		
		public override string ED() {
			string value = "YOUR_OAUTH_CLIENT_ID";
			return value;
		}
		
		public override string Et() {
			string value = "YOUR_OAUTH_CLIENT_SECRET";
			return value;
		}
		
		/// <summary>
		/// Requires the url setting and throws a 500 error when BW.wy holds for it. All spaces are
		/// removed from the edition before the comparison, so "SharePoint On Premise" becomes
		/// "SharePointOnPremise".
		/// </summary>
		public static void e(pe connection, ipA context, ieB settings) {
			string edition;
			bool flag = !BW.wy(settings.WR("url"));
			if (!flag) {
				throw tLG.H("500", "The URL is required", new object[0]);
			}

			edition = connection.Rb("sharepointedition").Replace(" ", "");
			settings.sW("edition", edition);
			flag = !BW.FY(edition, "sharepointonpremise");
			if (!flag) {
				tXt.C(context, settings, (es)(object)connection);
			}
			else {
				ConfigureOnlineAuth(connection, context, settings);
			}
		}
		
		private static void ConfigureOnlineAuth(pe connection, ipA context, ieB settings) {
			// With UseSSO, a stored _ssoCookie is reused as the Cookie header. Otherwise tXs logs
			// in, and its cookie A is both sent and saved back to _ssoCookie so that later
			// requests can reuse it.
			bool flag = !BW.FK(connection.Rb("UseSSO"), false);
			if (!flag) {
				settings.sW("UseSSO", "true");
				flag = !BW.wy(connection.Rb("_ssoCookie"));
				if (!flag) {
					flag = BW.wy(connection.Rb("SSODomain"));
					if (!flag) {
						settings.sW("SSODomain", connection.Rb("SSODomain"));
					}

					settings.sW("siteurl", settings.WR("url"));
					settings.sW("SSOLoginUrl", connection.Rb("SSOLoginUrl"));
					settings.sW("SSOProperties", connection.Rb("SSOProperties"));
					tXs login = new tXs();
					login.d(context, settings);
					settings.sW("header:name", "Cookie");
					settings.sW("header:value", login.A);
					try {
						connection.PD("_ssoCookie", login.A);
					}
					catch (Exception exception) {
						throw new Ge("500", BW.Px(exception));
					}
				}
				else {
					settings.sW("header:name", "Cookie");
					settings.sW("header:value", connection.Rb("_ssoCookie"));
				}
			}
			else {
				string authScheme = settings.WR("");
				// Without SSO, the AuthScheme must match OAUTH or a 300 error is thrown. The
				// request itself then uses authscheme NONE with version 2.0.
				flag = BW.FY(authScheme, "OAUTH");
				if (!flag) {
					throw tLG.H("300", "To connect to Sharepoint Online using the REST schema, AuthScheme=OAuth is required.", new object[0]);
				}

				settings.sW("authscheme", "NONE");
				settings.sW("version", "2.0");
			}
		}
	}

	internal class tvL : AAt {
		/// <summary>
		/// Registers this connector's query options under "rest": the schema kinds it lists, tvC as
		/// the capability checker, and SUBSTRINGOF as the only function in both function lists.
		/// </summary>
		public override void VF() {
			AXB options = new AXB();
			tXi.w(options);
			string[] schemaTypes = new string[5];
			schemaTypes[0] = "Tables";
			schemaTypes[1] = "Views";
			schemaTypes[2] = "Columns";
			schemaTypes[3] = "Procedures";
			schemaTypes[4] = "SPParameters";
			options.L((AXM)80, (object)schemaTypes);
			options.L((AXM)79, (object)typeof(tvC));
			options.L((AXM)138, (object)"*");
			options.L((AXM)51, (object)true);
			string[] functions = new string[1];
			functions[0] = "SUBSTRINGOF";
			options.L((AXM)101, (object)functions);
			string[] filterFunctions = new string[1];
			filterFunctions[0] = "SUBSTRINGOF";
			options.L((AXM)76, (object)filterFunctions);
			options.L((AXM)110, (object)"WithoutPrecedence");
			T("rest", options);
		}
		
		protected internal override string VD() {
			string schema = BW.wt(Vt().Rb("schema"));
			return schema;
		}
	}

	/// <summary>
	/// Decides which clauses of a query can be sent to the server. AA loads the table's metadata
	/// and flags; if that fails, X is set and every later check except Au returns false.
	/// </summary>
	internal class tvF : hC {
		private ArF statement;
		protected internal Apq j;
		protected internal string T;
		protected internal string L = "any";
		protected internal bool I = true;
		protected internal bool O = false;
		protected internal bool p = false;
		protected internal bool r = false;
		/// <summary>
		/// m is the offset support. It is true only when the table's SupportsOffset allows it and
		/// UseClientSidePaging is not true.
		/// </summary>
		protected internal bool m = true;
		protected internal bool C = false;
		protected internal bool S = false;
		protected internal bool X = false;
		protected internal vU dzm = null;
		protected internal Avq A = null;
		private string tableKind = null;
		private string tableHref = null;
		private string[] functionNames = null;
		private idO<string, string> functionMap = null;
		protected internal tvh dzo = new tvh();
		
		protected internal override hz AA(ArF query) {
			this.j = query.co();
			statement = query;
			I = true;
			functionMap = null;
			try {
				// SupportsFormulas overrides C, and its current value is the default; tvC sets C
				// to true before this runs.
				C = BW.FK(bfn.Rb("SupportsFormulas"), C);
				Avq table = NF.d(bfn, (string)null, (string)null, j.m(), true, false);
				tableKind = table.cP("other:TableKind");
				tableHref = table.cP("other:TableHref");
				m = BW.FK(table.cP("other:SupportsOffset"), m);
				if (m) {
					m = !BW.FK(bfn.Rb("UseClientSidePaging"), false);
				}

				dzm = NF.r(bfn, query.co().H(), query.co().X(), query.co().m());
				A = NF.d(bfn, query.co().H(), query.co().X(), query.co().m(), true, false);
			}
			catch (Exception) {
				tableKind = null;
				dzm = null;
				X = true;
			}

			O = tFs.U(bfn, bfn.Rb("Url"));
			p = tFs.w(bfn, bfn.Rb("Url"));
			r = tFs.G(bfn, bfn.Rb("Url"));
			functionNames = tFs.Y(bfn);
			if (p) {
				B((AXC)0);
			}

			hz result = base.AA(query);
			return result;
		}
		
		/// <summary>
		/// A filter is supported only when the table metadata loaded and the base check passes.
		/// Tables of kind navigation_set are refused. Otherwise dzo is set up from the table kind
		/// and flags, and its GU check decides, with any exception counting as unsupported.
		/// </summary>
		protected internal override bool Ac(ABh expression) {
			bool supported;
			bool result;
			if (X) {
				result = false;
			}
			else if (dzm == null) {
				result = false;
			}
			else {
				supported = base.Ac(expression);
				try {
					if (A == null) {
						A = NF.d(bfn, (string)null, (string)null, j.m(), true, false);
					}

					string kind = A.cP("other:TableKind");
					if (!BW.wy(kind) && kind.Equals("navigation_set")) {
						supported = false;
					}

					if (supported) {
						dzo.Gl(A.cP("other:TableKind"));
						dzo.GR(C);
						dzo.Gh(S);
						bool isNavigation = BW.FY(tableKind, "navigation_set") || BW.FY(tableKind, "navigation_single");
						dzo.GX(isNavigation);
						dzo.G(dzm);
						dzo.X(tXz.w(T, bfn));
						dzo.U(L);
						// For navigation tables for which tXz.v holds, the last path segment of
						// the href is passed to dzo through GC.
						if (isNavigation && tXz.v(dzm.J(), bfn, statement, BW.FK(A.cP("other:ParentIsSingle"), false))) {
							dzo.GC(iXd.N(tableHref, tableHref.LastIndexOf('/') + 1));
						}

						supported = dzo.GU(statement);
					}
				}
				catch (Exception) {
					supported = false;
				}

				result = supported;
			}

			return result;
		}
		
		protected internal override bool Ao(Arv order) {
			bool supported;
			bool result;
			if (X) {
				result = false;
			}
			else {
				supported = Q;
				// functionMap is built once per query, and only when p is set.
				if (p && functionMap == null) {
					functionMap = tvh.S(statement.cu(), functionNames);
				}

				try {
					// ORDER BY is supported only when tvh.k produces text for which BW.wy is false
					// and does not throw.
					string orderBy = tvh.k(order, dzm, "", tableKind, I, functionNames, functionMap);
					if (BW.wy(orderBy)) {
						supported = false;
					}
				}
				catch (Exception) {
					supported = false;
				}

				result = supported;
			}

			return result;
		}
		
		protected internal override bool As(ABj column) {
			bool supported;
			bool result;
			if (X) {
				result = false;
			}
			else {
				supported = true;
				// Plain AMy columns are always allowed, and AMX functions only when p, r or count
				// applies. p checks through tvh.e and r through tvh.X. A count with no arguments
				// or one AMy argument is accepted, but an accepted count is refused on
				// navigation_set tables.
				if (supported && column is AMX && (p || r || BW.FY("count", column.e()))) {
					AMX function = (AMX)column;
					if (p) {
						supported = tvh.e(function, functionNames);
						I = false;
					}

					if (!supported && r) {
						supported = tvh.X(function, functionNames);
						I = false;
					}

					if (!supported && BW.FY(function.e(), "count") && (function.k().w() == 0 || function.k().w() == 1 && function.k().Y(0) is AMy)) {
						supported = true;
					}
					else if (supported && BW.FY(function.e(), "count") && tableKind.Equals("navigation_set")) {
						supported = false;
					}
				}
				else if (!(column is AMy)) {
					supported = false;
				}

				result = supported;
			}

			return result;
		}
		
		protected internal override bool Au(ABh expression) {
			// Unlike the other checks, this one does not look at X; it depends only on O and on
			// whether tvh.m returns a value.
			bool supported = O;
			bool result;
			try {
				if (supported) {
					supported = tvh.m(expression, dzm, true, "") != null;
					I = false;
				}
			}
			catch (Exception) {
				supported = false;
			}

			result = supported;
			return result;
		}
		
		protected internal override bool Al(AMd grouping) {
			bool supported;
			if (X) {
				supported = false;
			}
			else if (grouping != null) {
				// A grouping is supported only when p is set, and accepting it clears I. A missing
				// grouping counts as supported.
				I = !p;
				supported = !I;
			}
			else {
				supported = true;
			}

			return supported;
		}
		
		protected internal override bool AW(ABh expression) {
			bool supported;
			if (X) {
				supported = false;
			}
			else {
				supported = m;
			}

			return supported;
		}
		
		protected internal override bool Ah(ABh expression) {
			bool supported;
			bool result;
			if (X) {
				result = false;
			}
			else {
				// Starts from bfk and refuses when UseClientSidePaging is true or the table is a
				// navigation set or single. An exception keeps the value reached so far.
				supported = bfk;
				try {
					if (supported) {
						supported = !BW.FK(bfn.Rb("UseClientSidePaging"), false);
					}

					if (supported && ("navigation_set".Equals(tableKind) || "navigation_single".Equals(tableKind))) {
						supported = false;
					}
				}
				catch (Exception) {
				}

				result = supported;
			}

			return result;
		}
	}

	/// <summary>
	/// Checker with formulas on that refuses every count projection and otherwise defers to tvF.
	/// </summary>
	internal class tvC : tvF {
		public tvC() {
			this.C = true;
		}
		
		protected internal override bool As(ABj column) {
			bool supported;
			bool notCount = !(column is AMX) || !BW.FY("count", column.e());
			if (!notCount) {
				supported = false;
			}
			else {
				supported = base.As(column);
			}

			return supported;
		}
	}

	/// <summary>
	/// Tests the connection by requesting the service document. The test fails if no item arrives,
	/// or if the first item's Wq("href") is zero.
	/// </summary>
	internal class tvW : tXz, vq, Oq {
		public string IE() {
			string description = "";
			return description;
		}
		
		public void qn(ipA context) {
			d(context);
			X(context);
		}
		
		public void X(ipA context) {
			x.sW("addHeadersToOutput", "true");
			bool flag = !I || !BW.wy(dxa.Rb(""));
			if (!flag) {
				x.sM("header:name", "X-CSRF-Token");
				x.sM("header:value", "Fetch");
			}

			context.Rc(new tFB(), x, this);
			flag = dzp;
			if (!flag) {
				throw tjB.T("Test Connection", "Unrecognized response from the server.", new object[0]);
			}
		}
		
		public virtual void IK(ieB item) {
			// Only the first item is checked; once dzp is set, later items skip the check.
			bool flag = item.Wq("href") != 0 || dzp;
			if (!flag) {
				throw tjB.T("Test Connection", "The server did not return any tables.", new object[0]);
			}

			dzp = true;
			tXz.r(I, dxa, item);
		}
		
		protected internal bool dzp = false;
	}
}
