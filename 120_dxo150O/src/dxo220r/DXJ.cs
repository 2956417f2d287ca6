/*
 * Acts as one connection's front end to a process-wide metadata cache. Each instance resolves its
 * shared DXv through s(), using the upper-cased connection key held in g, and delegates every read
 * and write to it. Each read first asks cache.s about an entry kind and scope, and throws
 * DSu("Expired", label) when that returns true. Writes store results and then record DXq.Complete
 * or DXq.Partial, chosen from the request's filters and the connection's browse options. Other
 * methods map object-type strings onto DXA kinds, and column results can be split per table using
 * the lastTableKey state.
 */
using System;

namespace dxo220r {
	internal sealed class DXJ : vE, vq, vv {
		/// <summary>
		/// This registry is static, so all connections whose upper-cased connection key is equal
		/// share one DXv. Every change to the registry locks on cachesLock.
		/// </summary>
		private static XTO<string,DXv> caches = new XTO<string,DXv>();
		private static readonly Object cachesLock = new Object();
		/// <summary>
		/// Read once in the constructor, but s() uses it only when this instance creates the
		/// registry entry, so a shared DXv keeps the duration of whichever connection created it.
		/// </summary>
		private int cacheDuration;
		/// <summary>
		/// Instance state that outlives a call: the first column of a new GroupColumnsByTable call
		/// is compared against the key left by the previous call.
		/// </summary>
		private String lastTableKey;

		// ========================
		// Public / Protected Fields
		// ========================
		protected internal String g;
		protected internal LX Q;

		/// <summary>
		/// The connection must be an LX or the cast throws. Q is set before GetCacheDuration and
		/// GetCacheKey because both read it.
		/// </summary>
		public DXJ (un connection) : base(connection) {
			Q = (LX) connection;
			cacheDuration = GetCacheDuration(3600);
			g = GetCacheKey();
		}

		/// <summary>
		/// Acts only on an entry that already exists, and never creates one the way s() does.
		/// </summary>
		public override void Gu() {
			XTO<String,DXv> registry = caches;
			lock (cachesLock) {
				if (caches.ContainsKey(g)) {
					DXv cache = caches.T(g);
					cache.T();
				}
			}
		}

		public override void GP() {
			XTO<String,DXv> registry = caches;
			lock (cachesLock) {
				if (caches.ContainsKey(g)) {
					DXv cache = caches.T(g);
					cache.o();
				}
			}
		}

		public override long GD() {
			long result = (long) DSY.C;
			return result;
		}
		/// <summary>
		/// s() runs before branching, so for ROOT a missing entry is created and then removed at
		/// once. objectType must be non-null because Equals is called on it, and the TABLE branch
		/// also needs a non-null metadataType. Unrecognized values make no call.
		/// </summary>
		public override void t(String catalog, String schema, String table, String objectType, String metadataType) {
			DXv cache = s();
			if (objectType.Equals("ROOT")) {
				XTO<String,DXv> registry = caches;
				lock (cachesLock) {
					if (caches.ContainsKey(g)) {
						caches.c(g);
					}
				}
			}
			else if (objectType.Equals("CATALOG") || objectType.Equals("SCHEMA")) {
				// Catalog and schema changes both map to the Catalogs kind with no scope, followed
				// by cache.Q().
				cache.R(DXA.Catalogs, null, null, null);
				cache.Q();
			}
			else if (XvA.T(objectType, "TABLE")) {
				if (metadataType.Equals("COLUMNS")) {
					cache.R(DXA.Columns, catalog, schema, table);
				}
				else if (metadataType.Equals("INDEXES")) {
					cache.R(DXA.Indexes, catalog, schema, table);
				}
				else if (metadataType.Equals("PRIMARYKEYS")) {
					cache.R(DXA.PrimaryKeys, catalog, schema, table);
				}
				else if (metadataType.Equals("IMPORTED_FOREIGNKEYS")) {
					cache.R(DXA.ImportedForeignKeys, catalog, schema, table);
				}
				else if (metadataType.Equals("EXPORTED_FOREIGNKEYS")) {
					cache.R(DXA.ExportedForeignKeys, catalog, schema, table);
				}
				else if (metadataType.Equals("*")) {
					cache.R(DXA.Columns, catalog, schema, table);
					cache.R(DXA.Indexes, catalog, schema, table);
					cache.R(DXA.PrimaryKeys, catalog, schema, table);
					cache.R(DXA.ImportedForeignKeys, catalog, schema, table);
					cache.R(DXA.ExportedForeignKeys, catalog, schema, table);
				}
			}
			else if (XvA.T(objectType, "PROCEDURE")) {
				cache.R(DXA.Parameters, catalog, schema, table);
			}
		}

		/// <summary>
		/// Replaces the map rather than emptying it, so the next s() call for any key builds a
		/// fresh DXv.
		/// </summary>
		public override void Gx() {
			XTO<String,DXv> registry = caches;
			lock (cachesLock) {
				caches = new XTO<String,DXv>();
			}
		}

		public override DAS[] SZ() {
			DXv cache = s();
			bool expired = cache.s(DXA.Catalogs, null, null, null);
			if (expired) {
				throw new DSu("Expired", "Catalogs");
			}
			DAS[] catalogs = cache.M();
			return catalogs;
		}
		public override void VA(DAS[] catalogs) {
			DXv cache = s();
			cache.M(catalogs);
			cache.F(DXA.Catalogs, null, null, null, DXq.Complete);
		}

		/// <summary>
		/// Schemas, like tables and procedures, are gated on the Catalogs entry rather than on
		/// their own kind.
		/// </summary>
		public override DqB[] Vr(String catalog) {
			DXv cache = s();
			bool expired = cache.s(DXA.Catalogs, null, null, null);
			if (expired) {
				throw new DSu("Expired", "Schemas");
			}
			DqB[] schemas = cache.h(catalog);
			return schemas;
		}

		public override void PS(String catalog, DqB[] schemas) {
			DXv cache = s();
			// Example: with catalog "sales" and the BrowseAllCatalogs value true, Catalogs is
			// marked Partial. With catalog null, or the value false, it is marked Complete.
			if (schemas.Length > 0) {
				bool allCatalogs = Q.ul(DAu.BrowseAllCatalogs, false);
				cache.i(catalog, schemas);
				cache.F(DXA.Catalogs, null, null, null, catalog == null || !allCatalogs ? DXq.Complete : DXq.Partial);
			}

			// This runs even for an empty array, so an empty schema list is still recorded as
			// Complete for that catalog.
			cache.F(DXA.Schemas, catalog, null, null, DXq.Complete);
		}

		public override DqY[] fu(String catalog, String schema, String table, String[] tableTypes) {
			DXv cache = s();
			bool expired = cache.s(DXA.Catalogs, null, null, null);
			if (expired) {
				throw new DSu("Expired", "Tables");
			}
			DqY[] tables = cache.F(catalog, schema, table, tableTypes);
			return tables;
		}

		public override void H(String catalog, String schema, String table, String[] tableTypes, DqY[] tables) {
			DXv cache = s();
			if (tables.Length > 0) {
				cache.F(catalog, schema, tables);
				// When nG.FW finds "Tables" in the CacheMetadata value, Catalogs and Schemas are
				// marked Complete without any scope, and the browse options are ignored.
				if (nG.FW((String[]) Q.PY(DAu.CacheMetadata), "Tables") > -1) {
					cache.F(DXA.Catalogs, null, null, null, DXq.Complete);
					cache.F(DXA.Schemas, null, null, null, DXq.Complete);
				}
				else {
					bool allCatalogs = Q.ul(DAu.BrowseAllCatalogs, false);
					bool allSchemas = Q.ul(DAu.BrowseAllSchemas, false);
					cache.F(DXA.Catalogs, null, null, null, allCatalogs ? DXq.Partial : DXq.Complete);
					cache.F(DXA.Schemas, catalog, null, null, allSchemas ? DXq.Partial : DXq.Complete);
					// The Complete mark goes to b only for an unfiltered request: no table name,
					// no table types, and no catalog or schema filter whose browse option is on.
					if (!((allCatalogs && catalog != null) || (allSchemas && schema != null) || table != null || tableTypes != null)) {
						cache.b(DXA.Tables, DXq.Complete);
					}
				}
			}

			// Recorded even when tables is empty. A request naming one table only ever yields
			// Partial.
			cache.F(DXA.Tables, catalog, schema, tableTypes, table == null ? DXq.Complete : DXq.Partial);
		}
		/// <summary>
		/// Stores a single table and marks Tables Partial for its catalog and schema. A one-element
		/// array holding table.J() goes in the table-types slot.
		/// </summary>
		public override void VB(DqY table) {
			DXv cache = s();
			String catalog = table.F();
			String schema = table.y();
			cache.F(catalog, schema, new DqY[]{table});
			cache.F(DXA.Tables, catalog, schema, new String[]{table.J()}, DXq.Partial);
		}
		public override Dqn[] un(String catalog, String schema, String procedure) {
			DXv cache = s();
			bool expired = cache.s(DXA.Catalogs, null, null, null);
			if (expired) {
				throw new DSu("Expired", "Procedures");
			}
			Dqn[] procedures = cache.d(catalog, schema, procedure);
			return procedures;
		}

		public override void fD(String catalog, String schema, String procedure, Dqn[] procedures) {
			DXv cache = s();
			cache.o(catalog, schema, procedures);
			// Marked Complete only when no procedure name narrowed the request.
			cache.F(DXA.Procedures, catalog, schema, null, procedure == null ? DXq.Complete : DXq.Partial);
		}

		public override DAO[] uk(String catalog, String schema, String table) {
			DXv cache = s();
			bool expired = cache.s(DXA.Columns, catalog, schema, table);
			if (expired) {
				throw new DSu("Expired", "Columns");
			}
			DAO[] columns = cache.T(catalog, schema, table);
			return columns;
		}

		/// <summary>
		/// Grouping applies when nG.FW finds "Columns" in CacheMetadata, and otherwise follows the
		/// CacheAllColumns value, which defaults to false.
		/// </summary>
		public override void fl(String catalog, String schema, String table, DAO[] columns) {
			DXv cache = s();
			bool groupByTable = false;
			if (nG.FW((String[]) Q.PY(DAu.CacheMetadata), "Columns") > -1) {
				groupByTable = true;
			}
			else {
				groupByTable = Q.ul(DAu.CacheAllColumns, false);
			}

			if (groupByTable) {
				// Each table's columns are stored under that table's own names, not under the
				// requested ones. The filtered array returned is discarded.
				CacheColumnsByTable(columns, cache, catalog, schema, table);
			}
			else {
				cache.K(catalog, schema, table, columns);
			}
		}

		/// <summary>
		/// Same as fl, except catalog, schema and table come from tableRef.h, X and i, in that
		/// order.
		/// </summary>
		public override void PG(DPf tableRef, DAO[] columns) {
			DXv cache = s();
			bool groupByTable = false;
			if (nG.FW((String[]) Q.PY(DAu.CacheMetadata), "Columns") > -1) {
				groupByTable = true;
			}
			else {
				groupByTable = Q.ul(DAu.CacheAllColumns, false);
			}

			String catalog = tableRef.h();
			String schema = tableRef.X();
			String table = tableRef.i();
			if (groupByTable) {
				CacheColumnsByTable(columns, cache, catalog, schema, table);
			}
			else {
				cache.K(catalog, schema, table, columns);
			}
		}

		public override Dqi[] uw(String catalog, String schema, String procedure) {
			DXv cache = s();
			bool expired = cache.s(DXA.Parameters, catalog, schema, procedure);
			if (expired) {
				throw new DSu("Expired", "Procedures");
			}
			Dqi[] parameters = cache.M(catalog, schema, procedure);
			return parameters;
		}

		/// <summary>
		/// Unlike tables and procedures, parameters, primary keys, indexes and foreign keys are
		/// stored without recording any DXq state.
		/// </summary>
		public override void fV(String catalog, String schema, String procedure, Dqi[] parameters) {
			DXv cache = s();
			cache.v(catalog, schema, procedure, parameters);
		}

		public override DAG[] uY(String catalog, String schema, String table) {
			DXv cache = s();
			bool expired = cache.s(DXA.Indexes, catalog, schema, table);
			if (expired) {
				throw new DSu("Expired", "Indexes");
			}
			DAG[] indexes = cache.E(catalog, schema, table);
			return indexes;
		}

		public override DqD[] ur(String catalog, String schema, String table) {
			DXv cache = s();
			bool expired = cache.s(DXA.PrimaryKeys, catalog, schema, table);
			if (expired) {
				throw new DSu("Expired", "PrimaryKeys");
			}
			DqD[] primaryKeys = cache.K(catalog, schema, table);
			return primaryKeys;
		}

		public override void fG(String catalog, String schema, String table, DqD[] primaryKeys) {
			DXv cache = s();
			cache.J(catalog, schema, table, primaryKeys);
		}

		public override DAk[] fP(String catalog, String schema, String table, int direction) {
			DXv cache = s();
			// Example: direction 1 selects ImportedForeignKeys, and any other value, such as 0 or
			// 2, selects ExportedForeignKeys.
			DXA kind = direction == 1 ? DXA.ImportedForeignKeys : DXA.ExportedForeignKeys;
			bool expired = cache.s(kind, catalog, schema, table);
			if (expired) {
				throw new DSu("Expired", "ForeignKeys");
			}
			DAk[] foreignKeys = cache.y(catalog, schema, table, kind);
			return foreignKeys;
		}

		public override void fS(String catalog, String schema, String table, DAG[] indexes) {
			DXv cache = s();
			cache.a(catalog, schema, table, indexes);
		}

		/// <summary>
		/// The raw direction goes to cache.Q, unlike fP, which converts it to a DXA kind first.
		/// </summary>
		public override void C(String catalog, String schema, String table, int direction, DAk[] foreignKeys) {
			DXv cache = s();
			cache.Q(catalog, schema, table, direction, foreignKeys);
		}

		/// <summary>
		/// Calls Equals on the literal, so a null or unknown objectType yields null instead of
		/// throwing.
		/// </summary>
		public override Object fH(String objectType, String catalog, String schema, String table) {
			DXv cache = s();
			Object result;
			if ("ROOT".Equals(objectType)) {
				result = cache.d(DXA.Root, catalog, schema, table);
			}
			else if ("CATALOG".Equals(objectType)) {
				result = cache.d(DXA.Catalogs, catalog, schema, table);
			}
			else if ("SCHEMA".Equals(objectType)) {
				result = cache.d(DXA.Schemas, catalog, schema, table);
			}
			else if ("TABLE".Equals(objectType)) {
				result = cache.d(DXA.Tables, catalog, schema, table);
			}
			else if ("VIEW".Equals(objectType)) {
				result = cache.d(DXA.Views, catalog, schema, table);
			}
			else if ("PROCEDURE".Equals(objectType)) {
				result = cache.d(DXA.Procedures, catalog, schema, table);
			}
			else if ("COLUMNS".Equals(objectType)) {
				result = cache.d(DXA.Columns, catalog, schema, table);
			}
			else if ("INDEXES".Equals(objectType)) {
				result = cache.d(DXA.Indexes, catalog, schema, table);
			}
			else if ("PARAMETERS".Equals(objectType)) {
				result = cache.d(DXA.Parameters, catalog, schema, table);
			}
			else if ("PRIMARYKEYS".Equals(objectType)) {
				result = cache.d(DXA.PrimaryKeys, catalog, schema, table);
			}
			else if ("IMPORTED_FOREIGNKEYS".Equals(objectType)) {
				result = cache.d(DXA.ImportedForeignKeys, catalog, schema, table);
			}
			else if ("EXPORTED_FOREIGNKEYS".Equals(objectType)) {
				result = cache.d(DXA.ExportedForeignKeys, catalog, schema, table);
			}
			else {
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Mirrors fH through cache.U but has no ROOT branch, so "ROOT" returns null.
		/// </summary>
		public override Object fC(String objectType, String catalog, String schema, String table) {
			DXv cache = s();
			Object result;
			if ("CATALOG".Equals(objectType)) {
				result = cache.U(DXA.Catalogs, catalog, schema, table);
			}
			else if ("SCHEMA".Equals(objectType)) {
				result = cache.U(DXA.Schemas, catalog, schema, table);
			}
			else if ("TABLE".Equals(objectType)) {
				result = cache.U(DXA.Tables, catalog, schema, table);
			}
			else if ("VIEW".Equals(objectType)) {
				result = cache.U(DXA.Views, catalog, schema, table);
			}
			else if ("PROCEDURE".Equals(objectType)) {
				result = cache.U(DXA.Procedures, catalog, schema, table);
			}
			else if ("COLUMNS".Equals(objectType)) {
				result = cache.U(DXA.Columns, catalog, schema, table);
			}
			else if ("INDEXES".Equals(objectType)) {
				result = cache.U(DXA.Indexes, catalog, schema, table);
			}
			else if ("PARAMETERS".Equals(objectType)) {
				result = cache.U(DXA.Parameters, catalog, schema, table);
			}
			else if ("PRIMARYKEYS".Equals(objectType)) {
				result = cache.U(DXA.PrimaryKeys, catalog, schema, table);
			}
			else if ("IMPORTED_FOREIGNKEYS".Equals(objectType)) {
				result = cache.U(DXA.ImportedForeignKeys, catalog, schema, table);
			}
			else if ("EXPORTED_FOREIGNKEYS".Equals(objectType)) {
				result = cache.U(DXA.ExportedForeignKeys, catalog, schema, table);
			}
			else {
				result = null;
			}

			return result;
		}
		/// <summary>
		/// When nG.FR holds for the schemacacheduration value, the default (3600 from the
		/// constructor) is kept. Otherwise the value goes through nG.FB.
		/// </summary>
		private int GetCacheDuration(int defaultDuration) {
			String setting = Q.Pk("schemacacheduration");
			int duration = defaultDuration;
			if (!nG.FR(setting)) {
				try {
					duration = nG.FB(setting, defaultDuration);
				}
				catch (BL) {
					Q.q("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
					duration = defaultDuration;
				}
			}

			return duration;
		}

		/// <summary>
		/// Builds the key and stores it in g when nG.FR(g) holds, and later calls reuse g. The
		/// constructor's call therefore runs before g is assigned.
		/// </summary>
		private String GetCacheKey() {
			String key;
			if (nG.FR(g)) {
				g = this.BuildCacheKey();
			}

			key = g;
			return key;
		}

		/// <summary>
		/// ToUpper() uses the current culture, so the key depends on the culture in effect at
		/// construction.
		/// </summary>
		private String BuildCacheKey() {
			String connectionKey = Q.ez();
			String key = connectionKey.ToUpper();
			return key;
		}

		internal DXv s() {
			String key = GetCacheKey();
			// This first lookup takes no lock. A non-null result is returned directly.
			DXv cache = caches.T(key);
			DXv result;
			if (cache != null) {
				result = cache;
			}
			else {
				XTO<String,DXv> registry = caches;
				lock (cachesLock) {
					// Checked again under the lock so that two callers missing at once end up with
					// one DXv for the key.
					if (caches.ContainsKey(key)) {
						result = caches.T(key);
					}
					else {
						// The new DXv gets this connection's Q and cacheDuration, and later
						// instances with the same key reuse it.
						cache = new DXv(Q, cacheDuration);
						caches.T(key, cache);
						result = cache;
					}
				}
			}

			return result;
		}
		/// <summary>
		/// Stores every table group in the cache, then returns only the columns of groups that pass
		/// the catalog, schema and table filters.
		/// </summary>
		private DAO[] CacheColumnsByTable(DAO[] columns, DXv cache, String catalog, String schema, String table) {
			DCO<DAO> matching = new DCO<DAO>();
			XTu<String,DCO<DAO>> groups = this.GroupColumnsByTable(columns);
			foreach (String key in groups.Keys) {
				DCO<DAO> group = groups.tt(key);
				// With a null cache nothing is stored and only the filtering happens.
				if (cache != null) {
					cache.K(group.Ge(0).tB(), group.Ge(0).tj(), group.Ge(0).tq(), (DAO[]) group.U(typeof (DAO)));
				}

				bool skip = true;
				// A filter passes when nG.FR holds for it or nG.FI matches it against the group's
				// first column. A group is kept only if all three pass.
				if ((nG.FR(catalog) || nG.FI(group.Ge(0).tB(), catalog)) && (nG.FR(schema) || nG.FI(group.Ge(0).tj(), schema))) {
					skip = !nG.FR(table) && !nG.FI(group.Ge(0).tq(), table);
				}

				if (!skip) {
					matching.X(group);
				}
			}

			DAO[] result = (DAO[]) matching.U(typeof (DAO));
			return result;
		}
		private XTu<String,DCO<DAO>> GroupColumnsByTable(DAO[] columns) {
			// Keys differing only in case, under the current culture, land in the same group.
			XTu<String,DCO<DAO>> groups = new XTu<String,DCO<DAO>>(StringComparer.CurrentCultureIgnoreCase);
			foreach (DAO column in columns) {
				// DXv.Q is rebuilt only when the column's table differs from the last key, so
				// consecutive columns of one table reuse it.
				if (this.lastTableKey == null) {
					this.lastTableKey = DXv.Q(column.tB(), column.tj(), column.tq());
				}
				else if (IsDifferentTable(column.tB(), column.tj(), column.tq())) {
					this.lastTableKey = DXv.Q(column.tB(), column.tj(), column.tq());
				}

				if (groups.ContainsKey(this.lastTableKey)) {
					groups.tt(this.lastTableKey).Add(column);
				}
				else {
					DCO<DAO> group = new DCO<DAO>();
					group.Add(column);
					groups.lB(this.lastTableKey, group);
				}
			}

			return groups;
		}

		private bool IsDifferentTable(String catalog, String schema, String table) {
			int nameIndex = table.Length - 1;
			int keyIndex = lastTableKey.Length - 1;
			while (nameIndex >= 0) {
				// Running out of key while name characters remain means a different table.
				if (keyIndex < 0) {
					return true;
				}
				char current = lastTableKey[keyIndex];
				if (current == '\u0000') {
					keyIndex--;
				}
				else if (current != char.ToUpper(table[nameIndex])) {
					return true;
				}
				else {
					nameIndex--;
					keyIndex--;
				}
			}

			// With no schema or catalog, leftover non-separator key content marks the table as
			// different.
			if (nG.FR(schema) && nG.FR(catalog)) {
				return keyIndex > 0 && lastTableKey[keyIndex] != '\u0000';
			}

			nameIndex = nG.FR(schema) ? -1 : schema.Length - 1;
			while (nameIndex >= 0) {
				if (keyIndex < 0) {
					return true;
				}
				char current = lastTableKey[keyIndex];
				if (current == '\u0000') {
					keyIndex--;
				}
				else if (current != char.ToUpper(schema[nameIndex])) {
					return true;
				}
				else {
					nameIndex--;
					keyIndex--;
				}
			}

			if (nG.FR(catalog)) {
				return keyIndex > 0 && lastTableKey[keyIndex] != '\u0000';
			}

			nameIndex = catalog.Length - 1;
			while (nameIndex >= 0) {
				if (keyIndex < 0) {
					return true;
				}
				char current = lastTableKey[keyIndex];
				if (current == '\u0000') {
					keyIndex--;
				}
				else if (current != char.ToUpper(catalog[nameIndex])) {
					return true;
				}
				else {
					nameIndex--;
					keyIndex--;
				}
			}

			// The same leftover check as after the table and schema passes, applied once the
			// catalog is matched.
			return keyIndex > 0 && lastTableKey[keyIndex] != '\u0000';
		}
	}
}
