/*
 * Lists an OData service's entity sets and singletons as TABLE rows. For a $metadata URL, J parses
 * the document directly and writes rows through u. Otherwise it sends a request through context.IX
 * with this object as handler, and bt turns each entry into a row filled by P. Rows follow the
 * column positions set by A, and fgo collects the names already written.
 */
namespace cao220y {
	using System;
	using System.Windows.Forms;

	internal class Cxl : CuD, tGa, tzy {
		protected internal Dji<string> fgo = new Dji<string>();
		private bool useSimpleNames = false; // Connection Option : UseSimpleNames
		private bool columnsPending = true;

		protected internal string fgq;
		protected internal string fgp = "";

		protected internal szW fgr = new szW();

		public string bz() {
			string ret = "";
			return ret;
		}

		public void bG(sns q) {
			k(q);
			J(q);
		}

		public void J(sns context) {
			bool flag = tvk.WT(context);
			if (!flag) {
				return;
			}

			Cjy FileEntry;
			useSimpleNames = d.jw("UseSimpleNames", false);

			fgq = q.UK("url");
			// Appends a slash to a non-empty base URL so that entity names can be concatenated
			// directly onto it.
			flag = tEv.Un(fgq) || fgq.EndsWith("/");
			if (!flag) {
				fgq += "/";
			}

			// The flag is false only when Url ends with $metadata, ignoring case; that branch
			// reads the metadata file instead of querying the service.
			flag = tEv.Un(d.sn("Url")) || !d.sn("Url").ToLower().EndsWith("$metadata");
			if (!flag) {
				FileEntry = CuD.HH(context, q);
				u(FileEntry, fej, d, fgq);
				flag = !tEv.Un(d.sn("_DetectedODataVersion"));
				if (!flag) {
					d.Vz("_DetectedODataVersion", String.Concat(FileEntry.fib));
				}
			} else {
				q.eG("addHeadersToOutput", "true");
				// The CSRF fetch header pair is added only when fev is set and the empty-named
				// connection property is empty.
				flag = !fev || !tEv.Un(d.sn(""));
				if (!flag) {
					q.ef("header:name", "X-CSRF-Token");
					q.ef("header:value", "Fetch");
				}

				context.IX(new CxG(), q, this);
			}
		}

		public static void u(Cjy metadata, sns context, tBx connection, string baseUrl) {
			szW columns = new szW();
			A(columns);
			context.ml().UU(true);
			context.ml().Um(columns);

			// Writes one row per entity across every schema, in A's positions; the content-type
			// slot stays null, and href is baseUrl plus the entity name.
			foreach (CRf info in metadata.d) {
				foreach (CjO Entity in info.i) {
					szk row = new szk();
					row.Add(tEv.AD(connection.eV(), context.UV("schemaname")));
					row.Add(connection.ew());
					row.Add(Entity.W);
					row.Add(Entity.W);
					row.Add(baseUrl + Entity.W);
					row.Add(Entity.Y ? "Singleton" : "EntitySet");
					row.Add(null);
					row.Add("TABLE");
					context.ml().Ua(row);
					context.af();
				}
			}
		}

		/// <summary>
		/// Maps lower-cased column names to row positions; TableType is listed out of order but
		/// sits at 7, matching where the "TABLE" value is appended.
		/// </summary>
		public static void A(szW columns) {
			columns.S("BaseSchemaName".ToLower(), 0);
			columns.S("BaseCatalogName".ToLower(), 1);
			columns.S("TableName".ToLower(), 2);
			columns.S("TableType".ToLower(), 7);
			columns.S("other:TableRealName".ToLower(), 3);
			columns.S("other:TableHref".ToLower(), 4);
			columns.S("other:TableKind".ToLower(), 5);
			columns.S("other:ContentType".ToLower(), 6);
			columns.S("Description".ToLower(), 8);
		}

		protected internal virtual void x() {
			A(fgr);
		}

		public virtual void bt(sQO entry) {
			// The column map is installed only once, when the first entry arrives.
			if (columnsPending) {
				x();
				fej.ml().UU(true);
				fej.ml().Um(fgr);
				columnsPending = false;
			}

			//Format required
			if (tEv.Un(fgp) && !tEv.Un(entry.UK("contenttype")) && (tEv.Un(d.sn("DataFormat")) || tEv.Ay(d.sn("DataFormat"), "AUTO"))) {
				// The first content type seen is kept for every later row, and it is taken only
				// when DataFormat is empty or AUTO.
				fgp = entry.UK("contenttype");
			}

			string kind = entry.UK("kind");
			string name = entry.UK("name");
			string title = entry.UK("title");
			if (tEv.Un(title)) {
				title = name;
			}

			if (!fgo.Contains(title) && !tEv.Un(kind)) {
				if (kind != null) {
					if (kind.Equals("EntitySet") || kind.Equals("Singleton")) {
						var row = new szk();
						// The row is added to the result before P fills it; a capacity of 9
						// matches the nine values P appends.
						fej.ml().Ua(row);
						if (row.Capacity < 9) {
							row.Capacity = 9;
						}

						P(row, entry, title, name);

						fgo.Add(name);
						fej.af();
					}
				}
			}

			if (!tEv.Un(entry.UK("_odataserviceurl"))) {
				d.Vz("_odataserviceurl", entry.UK("odata:_odataserviceurl"));
			}

			CuD.E(fev, d, entry);
		}

		/// <summary>
		/// Appends values in A's positions 0 to 8; the display name is passed through tEv.UF when
		/// UseSimpleNames is set, and a missing href falls back to fgq plus tEv.UU(name).
		/// </summary>
		protected internal virtual void P(szk row, sQO entry, string title, string name) {
			row.Add(tEv.AD(d.eV(), entry.UK("schemaname")));
			row.Add(d.ew());
			if (useSimpleNames) {
				row.Add(this.nu(tEv.UF(title)));
			} else {
				row.Add(this.nu(title));
			}

			row.Add(name);
			string href = entry.UK("href");
			if (tEv.Un(href)) {
				href = fgq + tEv.UU(name);
			}

			row.Add(href);
			row.Add(entry.UK("kind"));
			row.Add(fgp);
			row.Add("TABLE");
			row.Add(entry.UK("Description"));
		}
	}
}
