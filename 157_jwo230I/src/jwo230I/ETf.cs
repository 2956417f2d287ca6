/*
 * Caches database metadata for one connection so repeated lookups can skip the driver. Catalog,
 * schema, table and procedure lists go into the ETD store. Columns, primary keys, indexes,
 * procedure parameters and imported and exported foreign keys go into separate dictionaries, each
 * keyed by the upper-cased catalog/schema/table string from t(). Each write method stores arrays
 * per key and can mark a whole kind as Complete in settings. Once a kind is Complete, a lookup
 * that misses its exact key can gather entries by key prefix or suffix instead of returning null.
 * R() invalidates entries under the shared write lock, and X() hands out per-key lock objects.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;

namespace jwo230I
{
	/// <summary>
	/// Owns one ETD store and six key-to-entry dictionaries; each jv entry holds the cached array
	/// in boo and the value from Dfw.U() in b, which M(ETI, ...) checks against expiration.
	/// </summary>
	internal sealed class ETf
	{
		/// <summary>
		/// Schema used whenever a caller passes null, or when the driver does not support schemas
		/// (settings.m is false).
		/// </summary>
		private string defaultSchema;
		/// <summary>
		/// Catalog used whenever a caller passes null, or when the driver does not support catalogs
		/// (settings.g is false).
		/// </summary>
		private string defaultCatalog;
		private ETD store;
		/// <summary>
		/// Starts at 1 in both constructors and is changed only by V() and R().
		/// </summary>
		private int referenceCount;
		private int expiration;

		/// <summary>
		/// Returned by X() for ETI.Global; copies made by H(ETI...) share this object with their
		/// source.
		/// </summary>
		private object globalLock = new object();

		/// <summary>
		/// Returned by f() for every request, so all invalidations in R() run under this one lock;
		/// copies made by H share it too.
		/// </summary>
		private object writeLock = new object();

		/// <summary>
		/// Lock objects created on demand by X(), one per normalized key; each instance has its own
		/// map, even a copy.
		/// </summary>
		private fgH<string, object> locks = new fgH<string, object>();

		private fgH<string, jv> primaryKeyCache = new fgH<string, jv>();

		private fgH<string, jv> columnCache = new fgH<string, jv>();

		private fgH<string, jv> indexCache = new fgH<string, jv>();

		private fgH<string, jv> procedureParameterCache = new fgH<string, jv>();

		private fgH<string, jv> importedKeyCache = new fgH<string, jv>();

		private fgH<string, jv> exportedKeyCache = new fgH<string, jv>();

		/// <summary>
		/// Set by p() after a full-scope column load; it lets l() answer a missed table with an
		/// empty array instead of null.
		/// </summary>
		private bool columnsLoaded = false;

		/// <summary>
		/// Shared with the store. It holds the cached-metadata list (S), schema and catalog support
		/// (m, g) and the Complete states for tables (t), procedure parameters (B), imported keys
		/// (u) and exported keys (k).
		/// </summary>
		private ETw settings = null;

		public ETf(ND connection, int expiration)
		{
			defaultCatalog = connection.Ao();
			defaultSchema = connection.AB();
			this.expiration = expiration;
			referenceCount = 1;
			settings = new ETw();
			settings.s = connection.Cv();
			// The property value is cast to string[], so it is expected to be an array of metadata
			// type names; p() searches it for "Columns".
			settings.S = (string[])connection.Av(EzH.CachedMetadata);
			// Both support flags default to false when the connection does not supply them.
			settings.m = connection.qu(EzH.SupportsSchemas, false);
			settings.g = connection.qu(EzH.SupportsCatalogs, false);
			store = new ETD(settings);
		}

		/// <summary>
		/// Copy constructor for H(). Field initializers first create fresh lock objects, then the
		/// lines below replace them with the source's, so only the two locks are shared. Caches,
		/// the store and settings start empty.
		/// </summary>
		private ETf(ND connection, int expiration, object globalLock, object writeLock)
		{
			defaultCatalog = connection.Ao();
			defaultSchema = connection.AB();
			this.expiration = expiration;
			referenceCount = 1;
			settings = new ETw();
			settings.s = connection.Cv();
			settings.S = (string[])connection.Av(EzH.CachedMetadata);
			settings.m = connection.qu(EzH.SupportsSchemas, false);
			settings.g = connection.qu(EzH.SupportsCatalogs, false);
			store = new ETD(settings);
			this.globalLock = globalLock;
			this.writeLock = writeLock;
		}

		/// <summary>
		/// Gives a new connection an empty cache that still serializes on the same global and write
		/// locks as this one.
		/// </summary>
		public ETf H(ND connection, int expiration)
		{
			ETf copy = new ETf(connection, expiration, globalLock, writeLock);
			return copy;
		}

		/// <summary>
		/// Upper-cases a name so lookups ignore case; null becomes the empty string.
		/// </summary>
		public static string M(string value)
		{
			string result = ((value == null) ? "" : value.ToUpper());
			return result;
		}

		/// <summary>
		/// Builds the cache key as catalog, schema and table, each followed by a NUL character,
		/// then upper-cases it. A null part leaves its segment empty. For example ("db", "dbo",
		/// "Orders") gives "DB\0DBO\0ORDERS\0", and (null, null, "x") gives "\0\0X\0". Because
		/// every key ends in a separator, one key can be used as a prefix of another.
		/// </summary>
		public static string t(string catalog, string schema, string table)
		{
			string key = null;
			if (catalog != null)
			{
				if (schema != null)
				{
					if (table != null)
					{
						key = catalog + "\0" + schema + "\0" + table + "\0";
					}
					else
					{
						key = catalog + "\0" + schema + "\0\0";
					}
				}
				else
				{
					key = ((table != null) ? (catalog + "\0\0" + table + "\0") : (catalog + "\0\0\0"));
				}
			}
			else if (schema != null)
			{
				key = ((table != null) ? ("\0" + schema + "\0" + table + "\0") : ("\0" + schema + "\0\0"));
			}
			else if (table != null)
			{
				key = "\0\0" + table + "\0";
			}
			else
			{
				key = "\0\0\0";
			}
			string result = key.ToUpper();
			return result;
		}

		/// <summary>
		/// Each catalog is wrapped in an ETY with the shared settings and stored under its own name
		/// from D().
		/// </summary>
		public void U(EzE[] catalogs)
		{
			int index = 0;
			while (index < catalogs.Length)
			{
				store.a(ETI.Catalogs, catalogs[index].D(), null, null, new ETY(catalogs[index], settings));
				index++;
			}
		}

		/// <summary>
		/// Returns null when the store has nothing for catalogs, so callers can tell "not cached"
		/// from an empty list.
		/// </summary>
		public EzE[] H()
		{
			Egx<object> found = store.Y(ETI.Catalogs, null, null, null, null);
			EzE[] result;
			if (found != null)
			{
				EzE[] array = new EzE[found.cE()];
				int index = 0;
				while (index < array.Length)
				{
					array[index] = (EzE)found.vw(index);
					index++;
				}
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Each schema is filed under its own catalog from t(); ResolveCatalog falls back to the
		/// given catalog and then to the default.
		/// </summary>
		public void V(string catalog, fIf[] schemas)
		{
			int index = 0;
			while (index < schemas.Length)
			{
				fIf schemaInfo = schemas[index];
				string name = ResolveCatalog(catalog, schemaInfo.t());
				string schemaName = schemaInfo.k();
				store.a(ETI.Schemas, name, null, schemaName, schemaInfo);
				index++;
			}
		}

		/// <summary>
		/// As with catalogs, a null result means nothing is cached for this catalog.
		/// </summary>
		public fIf[] y(string catalog)
		{
			Egx<object> found = store.Y(ETI.Schemas, catalog, null, null, null);
			fIf[] result;
			if (found != null)
			{
				fIf[] array = new fIf[found.cE()];
				int index = 0;
				while (index < array.Length)
				{
					array[index] = (fIf)found.vw(index);
					index++;
				}
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Each table is keyed by its own catalog and schema when present, otherwise by the
		/// arguments, otherwise by the defaults.
		/// </summary>
		public void J(string catalog, string schema, fIq[] tables)
		{
			int index = 0;
			while (index < tables.Length)
			{
				fIq tableInfo = tables[index];
				string catalogName = ResolveCatalog(catalog, tableInfo.t());
				string schemaName = ResolveSchema(schema, tableInfo.k());
				store.a(ETI.Tables, catalogName, schemaName, tableInfo.n(), tableInfo);
				index++;
			}
		}

		/// <summary>
		/// Catalog and schema are forced to the defaults when the driver lacks catalog or schema
		/// support, matching how J() filed the tables.
		/// </summary>
		public fIq[] S(string catalog, string schema, string table, string[] types)
		{
			if (!settings.g)
			{
				catalog = defaultCatalog;
			}
			if (!settings.m)
			{
				schema = defaultSchema;
			}
			Egx<object> found = store.Y(ETI.Tables, catalog, schema, table, types);
			fIq[] result;
			if (found != null)
			{
				Egx<fIq> list = new Egx<fIq>(found.cE());
				int index = 0;
				while (index < found.cE())
				{
					fIq tableInfo = (fIq)found.vw(index);
					// The store call also receives types, but results are filtered again here; a
					// null types array keeps every row.
					if (types == null || Hw.He(types, tableInfo.I()))
					{
						list.Add(tableInfo);
					}
					index++;
				}
				result = list.g();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Procedures are filed the same way as tables in J(), with the schema taken from J() on
		/// each procedure.
		/// </summary>
		public void f(string catalog, string schema, fIY[] procedures)
		{
			int index = 0;
			while (index < procedures.Length)
			{
				fIY procedureInfo = procedures[index];
				string catalogName = ResolveCatalog(catalog, procedureInfo.t());
				string schemaName = ResolveSchema(schema, procedureInfo.J());
				store.a(ETI.Procedures, catalogName, schemaName, procedureInfo.f(), procedureInfo);
				index++;
			}
		}

		/// <summary>
		/// Uses the same default substitution as S(); no type filter applies to procedures.
		/// </summary>
		public fIY[] I(string catalog, string schema, string name)
		{
			if (!settings.g)
			{
				catalog = defaultCatalog;
			}
			if (!settings.m)
			{
				schema = defaultSchema;
			}
			Egx<object> found = store.Y(ETI.Procedures, catalog, schema, name, null);
			fIY[] result;
			if (found != null)
			{
				fIY[] array = new fIY[found.cE()];
				int index = 0;
				while (index < array.Length)
				{
					array[index] = (fIY)found.vw(index);
					index++;
				}
				result = array;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Null catalog or schema is replaced by the default before the key is built, so defaulted
		/// and explicit lookups hit the same entry.
		/// </summary>
		public Ezf[] l(string catalog, string schema, string table)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			string key = t(catalog, schema, table);
			Ezf[] result;
			// For one table, a miss returns an empty array only when columnsLoaded says every
			// column was loaded; otherwise it returns null, which means not cached.
			if (table != null)
			{
				if (columnCache.ContainsKey(key))
				{
					jv entry = columnCache.t(key);
					result = (Ezf[])entry.boo;
				}
				else if (columnsLoaded)
				{
					result = new Ezf[0];
				}
				else
				{
					result = null;
				}
			}
			else
			{
				Egx<Ezf> list = null;
				string prefix;
				// Picks a key prefix for the scope. With catalog and schema, "C\0S\0\0" is cut by
				// one character to "C\0S\0". With only a catalog, "C\0\0\0" is cut by two to
				// "C\0". With an empty catalog the prefix is cut to nothing, so every key matches.
				if (!Hw.Fe(catalog))
				{
					if (!Hw.Fe(schema))
					{
						prefix = t(catalog, schema, null);
						prefix = DDE.M(prefix, 0, prefix.Length - 1);
					}
					else
					{
						prefix = t(catalog, null, null);
						prefix = DDE.M(prefix, 0, prefix.Length - 2);
					}
				}
				else
				{
					prefix = t(catalog, null, null);
					prefix = DDE.M(prefix, 0, prefix.Length - 3);
				}
				Dfx keys = columnCache.H();
				while (keys.TA())
				{
					string current = (string)keys.Tq();
					if (Hw.gN(current, prefix, false))
					{
						if (list == null)
						{
							list = new Egx<Ezf>();
						}
						Ezf[] items = (Ezf[])columnCache.t(current).boo;
						foreach (Ezf item in items)
						{
							list.Add(item);
						}
					}
				}
				// Null when no key matched the prefix; otherwise all matching arrays are joined in
				// the order the dictionary yields keys.
				result = list?.g();
			}
			return result;
		}

		/// <summary>
		/// Exact-key lookup only: there is no prefix scan and no Complete shortcut, so a miss
		/// always returns null.
		/// </summary>
		public fIv[] k(string catalog, string schema, string table)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			string key = t(catalog, schema, table);
			fIv[] result;
			if (indexCache.ContainsKey(key))
			{
				jv entry = indexCache.t(key);
				result = (fIv[])entry.boo;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Exact-key lookup for primary keys, with the same default substitution as the other
		/// lookups; a miss returns null.
		/// </summary>
		public Ezx[] C(string catalog, string schema, string table)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			string key = t(catalog, schema, table);
			Ezx[] result;
			if (primaryKeyCache.ContainsKey(key))
			{
				jv entry = primaryKeyCache.t(key);
				result = (Ezx[])entry.boo;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// A hit on the exact key is returned first. After a miss, entries are gathered only when
		/// settings.B marks procedure parameters Complete; otherwise the result is null.
		/// </summary>
		public EzK[] U(string catalog, string schema, string table)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			if (table != null)
			{
				string key = t(catalog, schema, table);
				if (procedureParameterCache.ContainsKey(key))
				{
					jv entry = procedureParameterCache.t(key);
					return (EzK[])entry.boo;
				}
				if (settings.B == ETE.Complete)
				{
					Egx<EzK> list = null;
					string suffix = null;
					// Builds a suffix to match keys from any catalog. "\0S\0T\0" loses one leading
					// character to give "S\0T\0". With no schema, "\0\0T\0" loses two to give
					// "T\0", which matches that name in any schema.
					if (!Hw.Fe(schema))
					{
						if (Hw.Fe(catalog))
						{
							suffix = t(null, schema, table);
							suffix = DDE.vj(suffix, 1);
						}
					}
					else
					{
						suffix = t(null, null, table);
						suffix = DDE.vj(suffix, 2);
					}
					Dfx keys = procedureParameterCache.H();
					while (keys.TA())
					{
						string current = (string)keys.Tq();
						if (Hw.gL(current, suffix, false))
						{
							if (list == null)
							{
								list = new Egx<EzK>();
							}
							EzK[] items = (EzK[])procedureParameterCache.t(current).boo;
							foreach (EzK item in items)
							{
								list.Add(item);
							}
						}
					}
					return list?.g();
				}
			}
			else
			{
				Egx<EzK> list = null;
				string prefix;
				// The no-table path uses the same prefix rules as l(), but only when procedure
				// parameters are Complete; otherwise list stays null.
				if (settings.B == ETE.Complete)
				{
					if (!Hw.Fe(catalog))
					{
						if (!Hw.Fe(schema))
						{
							prefix = t(catalog, schema, null);
							prefix = DDE.M(prefix, 0, prefix.Length - 1);
						}
						else
						{
							prefix = t(catalog, null, null);
							prefix = DDE.M(prefix, 0, prefix.Length - 2);
						}
					}
					else
					{
						prefix = t(catalog, null, null);
						prefix = DDE.M(prefix, 0, prefix.Length - 3);
					}
					Dfx keys = procedureParameterCache.H();
					while (keys.TA())
					{
						string current = (string)keys.Tq();
						if (Hw.gN(current, prefix, false))
						{
							if (list == null)
							{
								list = new Egx<EzK>();
							}
							EzK[] items = (EzK[])procedureParameterCache.t(current).boo;
							foreach (EzK item in items)
							{
								list.Add(item);
							}
						}
					}
				}
				return list?.g();
			}
			return null;
		}

		/// <summary>
		/// Works like U(string, ...) for foreign keys: type chooses the imported or exported
		/// dictionary, and the Complete flag is settings.u for imported and settings.k for
		/// exported.
		/// </summary>
		public EzP[] C(string catalog, string schema, string table, ETI type)
		{
			if (catalog == null)
			{
				catalog = defaultCatalog;
			}
			if (schema == null)
			{
				schema = defaultSchema;
			}
			if (table != null)
			{
				string key = t(catalog, schema, table);
				switch (type)
				{
				case ETI.ImportedKeys:
					if (importedKeyCache.ContainsKey(key))
					{
						jv entry = importedKeyCache.t(key);
						return (EzP[])entry.boo;
					}
					if (settings.u == ETE.Complete)
					{
						Egx<EzP> list = null;
						string suffix = null;
						if (!Hw.Fe(schema))
						{
							if (Hw.Fe(catalog))
							{
								suffix = t(null, schema, table);
								suffix = DDE.vj(suffix, 1);
							}
						}
						else
						{
							suffix = t(null, null, table);
							suffix = DDE.vj(suffix, 2);
						}
						Dfx keys = importedKeyCache.H();
						while (keys.TA())
						{
							string current = (string)keys.Tq();
							if (Hw.gL(current, suffix, false))
							{
								if (list == null)
								{
									list = new Egx<EzP>();
								}
								EzP[] items = (EzP[])importedKeyCache.t(current).boo;
								foreach (EzP item in items)
								{
									list.Add(item);
								}
							}
						}
						return list?.g();
					}
					break;
				case ETI.ExportedKeys:
					if (exportedKeyCache.ContainsKey(key))
					{
						jv entry2 = exportedKeyCache.t(key);
						return (EzP[])entry2.boo;
					}
					if (settings.k == ETE.Complete)
					{
						Egx<EzP> list2 = null;
						string suffix = null;
						if (!Hw.Fe(schema))
						{
							if (Hw.Fe(catalog))
							{
								suffix = t(null, schema, table);
								suffix = DDE.vj(suffix, 1);
							}
						}
						else
						{
							suffix = t(null, null, table);
							suffix = DDE.vj(suffix, 2);
						}
						Dfx keys2 = exportedKeyCache.H();
						while (keys2.TA())
						{
							string current = (string)keys2.Tq();
							if (Hw.gL(current, suffix, false))
							{
								if (list2 == null)
								{
									list2 = new Egx<EzP>();
								}
								EzP[] items = (EzP[])exportedKeyCache.t(current).boo;
								foreach (EzP item2 in items)
								{
									list2.Add(item2);
								}
							}
						}
						return list2?.g();
					}
					break;
				}
				// Reached for any other type, or after a miss when the chosen direction is not
				// Complete.
				return null;
			}
			// No table given: gather by catalog/schema prefix, built as in l(), from the
			// dictionary chosen by type, and only if that direction is Complete.
			Egx<EzP> list3 = null;
			string prefix;
			if (!Hw.Fe(catalog))
			{
				if (!Hw.Fe(schema))
				{
					prefix = t(catalog, schema, null);
					prefix = DDE.M(prefix, 0, prefix.Length - 1);
				}
				else
				{
					prefix = t(catalog, null, null);
					prefix = DDE.M(prefix, 0, prefix.Length - 2);
				}
			}
			else
			{
				prefix = t(catalog, null, null);
				prefix = DDE.M(prefix, 0, prefix.Length - 3);
			}
			if (type == ETI.ImportedKeys && settings.u == ETE.Complete)
			{
				Dfx keys3 = importedKeyCache.H();
				while (keys3.TA())
				{
					string current = (string)keys3.Tq();
					if (Hw.gN(current, prefix, false))
					{
						if (list3 == null)
						{
							list3 = new Egx<EzP>();
						}
						EzP[] items = (EzP[])importedKeyCache.t(current).boo;
						foreach (EzP item3 in items)
						{
							list3.Add(item3);
						}
					}
				}
			}
			else if (type == ETI.ExportedKeys && settings.k == ETE.Complete)
			{
				Dfx keys4 = exportedKeyCache.H();
				while (keys4.TA())
				{
					string current = (string)keys4.Tq();
					if (Hw.gN(current, prefix, false))
					{
						if (list3 == null)
						{
							list3 = new Egx<EzP>();
						}
						EzP[] items = (EzP[])exportedKeyCache.t(current).boo;
						foreach (EzP item4 in items)
						{
							list3.Add(item4);
						}
					}
				}
			}
			return list3?.g();
		}

		/// <summary>
		/// Keys the entry by the first row's catalog and schema when present. An empty or null
		/// input still stores an empty array, so a later C() call returns an empty result rather
		/// than null.
		/// </summary>
		public void W(string catalog, string schema, string table, Ezx[] keys)
		{
			if (keys != null && keys.Length != 0)
			{
				string key = t(ResolveCatalog(catalog, keys[0].H()), ResolveSchema(schema, keys[0].I()), table);
				StorePrimaryKeys(key, keys);
			}
			else
			{
				string key = t(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				StorePrimaryKeys(key, new Ezx[0]);
			}
		}

		/// <summary>
		/// With a narrow scope (table given, and catalog and schema given or unsupported) the whole
		/// array goes under one key. Otherwise rows are grouped by their own catalog, schema and
		/// procedure name so each group gets its own entry.
		/// </summary>
		public void e(string catalog, string schema, string table, EzK[] parameters)
		{
			if (parameters != null && parameters.Length != 0)
			{
				if (table == null || (catalog == null && settings.g) || (schema == null && settings.m))
				{
					fgH<string, Egx<EzK>> groups = new fgH<string, Egx<EzK>>();
					int index = 0;
					int count = parameters.Length;
					while (index < count)
					{
						EzK parameter = parameters[index];
						string name = ResolveCatalog(catalog, parameter.n());
						string name2 = ResolveSchema(schema, parameter.I());
						string name3 = parameter.Q();
						string key = t(name, name2, name3);
						if (groups.ContainsKey(key))
						{
							Egx<EzK> group = groups.t(key);
							group.Add(parameter);
						}
						else
						{
							Egx<EzK> group2 = new Egx<EzK>();
							group2.Add(parameter);
							groups.xK(key, group2);
						}
						index++;
					}
					Dfx keys = groups.H();
					while (keys.TA())
					{
						string groupKey = (string)keys.Tq();
						Egx<EzK> group = groups.t(groupKey);
						StoreProcedureParameters(groupKey, group.g());
					}
					// Marks procedure parameters Complete only when the load covered every table
					// in every catalog and schema the driver supports. This lets U() answer misses
					// by scanning instead of returning null.
					if (table == null && (!settings.g || catalog == null) && (!settings.m || schema == null))
					{
						settings.B = ETE.Complete;
					}
				}
				else
				{
					string key = t(ResolveCatalog(catalog, parameters[0].n()), ResolveSchema(schema, parameters[0].I()), table);
					StoreProcedureParameters(key, parameters);
				}
			}
			else
			{
				// An empty result is cached as an empty array so the lookup can report "none"
				// without another query.
				string key = t(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				StoreProcedureParameters(key, new EzK[0]);
			}
		}

		/// <summary>
		/// direction 1 files rows as imported keys and direction 2 as exported keys. Grouping and
		/// the Complete rule follow e(); each row's O(), M() or W() values and its R() or e() name
		/// form the key.
		/// </summary>
		public void M(string catalog, string schema, string table, int direction, EzP[] foreignKeys)
		{
			if (foreignKeys != null && foreignKeys.Length != 0)
			{
				if (table == null || (catalog == null && settings.g) || (schema == null && settings.m))
				{
					fgH<string, Egx<EzP>> groups = new fgH<string, Egx<EzP>>();
					int index = 0;
					int count = foreignKeys.Length;
					while (index < count)
					{
						EzP foreignKey = foreignKeys[index];
						string name = ResolveCatalog(catalog, (direction == 1) ? foreignKey.O() : foreignKey.W());
						string name2 = ResolveSchema(schema, (direction == 1) ? foreignKey.M() : foreignKey.W());
						string name3 = ((direction == 1) ? foreignKey.R() : foreignKey.e());
						string key = t(name, name2, name3);
						if (groups.ContainsKey(key))
						{
							Egx<EzP> group = groups.t(key);
							group.Add(foreignKey);
						}
						else
						{
							Egx<EzP> group2 = new Egx<EzP>();
							group2.Add(foreignKey);
							groups.xK(key, group2);
						}
						index++;
					}
					Dfx keys = groups.H();
					while (keys.TA())
					{
						string groupKey = (string)keys.Tq();
						Egx<EzP> group = groups.t(groupKey);
						StoreForeignKeys(groupKey, direction, group.g());
					}
					// A full-scope load sets u for direction 1 or k for direction 2. The return
					// after setting u only skips the direction 2 check.
					if (table == null && (!settings.g || catalog == null) && (!settings.m || schema == null))
					{
						if (direction == 1)
						{
							settings.u = ETE.Complete;
							return;
						}
						if (direction == 2)
						{
							settings.k = ETE.Complete;
						}
					}
				}
				else
				{
					string key = t(ResolveCatalog(catalog, (direction == 1) ? foreignKeys[0].O() : foreignKeys[0].W()), ResolveSchema(schema, (direction == 1) ? foreignKeys[0].M() : foreignKeys[0].W()), table);
					StoreForeignKeys(key, direction, foreignKeys);
				}
			}
			else
			{
				string key = t(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				StoreForeignKeys(key, direction, new EzP[0]);
			}
		}

		/// <summary>
		/// Columns follow the same narrow-or-grouped storage as e(), keyed by each column's k(),
		/// V() and R().
		/// </summary>
		public void p(string catalog, string schema, string table, Ezf[] columns)
		{
			if (columns != null && columns.Length != 0)
			{
				if (table == null || (catalog == null && settings.g) || (schema == null && settings.m))
				{
					fgH<string, Egx<Ezf>> groups = new fgH<string, Egx<Ezf>>();
					int index = 0;
					int count = ((columns == null) ? 0 : columns.Length);
					while (index < count)
					{
						Ezf column = columns[index];
						string name = ResolveCatalog(catalog, column.k());
						string name2 = ResolveSchema(schema, column.V());
						string name3 = column.R();
						string key = t(name, name2, name3);
						if (groups.ContainsKey(key))
						{
							Egx<Ezf> group = groups.t(key);
							group.Add(column);
						}
						else
						{
							Egx<Ezf> group2 = new Egx<Ezf>();
							group2.Add(column);
							groups.xK(key, group2);
						}
						index++;
					}
					Dfx keys = groups.H();
					while (keys.TA())
					{
						string groupKey = (string)keys.Tq();
						Egx<Ezf> group = groups.t(groupKey);
						StoreColumns(groupKey, group.g());
					}
				}
				else
				{
					string key = t(ResolveCatalog(catalog, columns[0].k()), ResolveSchema(schema, columns[0].V()), table);
					StoreColumns(key, columns);
				}
				// columnsLoaded is set only when "Columns" is among the configured cached metadata
				// types, and only after a non-empty load that covered the whole scope.
				if (Hw.Hl(settings.S, "Columns") > -1 && table == null &&
					(!settings.g || catalog == null) && (!settings.m || schema == null))
				{
					columnsLoaded = true;
				}
			}
			else
			{
				string key = t(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				StoreColumns(key, new Ezf[0]);
			}
		}

		/// <summary>
		/// Indexes are always stored under a single key built from the first row's catalog and
		/// schema; rows are never grouped.
		/// </summary>
		public void O(string catalog, string schema, string table, fIv[] indexes)
		{
			if (indexes != null && indexes.Length != 0)
			{
				string key = t(ResolveCatalog(catalog, indexes[0].W()), ResolveSchema(schema, indexes[0].e()), table);
				StoreIndexes(key, indexes);
			}
			else
			{
				string key = t(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				StoreIndexes(key, new fIv[0]);
			}
		}

		/// <summary>
		/// Passes the new state to the store or catalog entries for the kind given; other kinds are
		/// ignored here.
		/// </summary>
		public void U(ETI type, string catalog, string schema, string[] types, ETE state)
		{
			if (type == ETI.Catalogs)
			{
				SetCatalogState(state);
			}
			else if (type == ETI.Schemas)
			{
				SetSchemaState(catalog, state);
			}
			else if (type == ETI.Tables)
			{
				this.n(catalog, schema, types, state);
			}
			else if (type == ETI.Procedures)
			{
				SetProcedureState(catalog, schema, state);
			}
		}

		/// <summary>
		/// For the store-backed kinds the store's own check answers for the whole store. For keyed
		/// kinds this looks at the entry's t(expiration) result: by exact key when catalog and
		/// table are given, or by suffix or prefix match otherwise. It returns false when no entry
		/// matches.
		/// </summary>
		public bool M(ETI type, string catalog, string schema, string table)
		{
			if (type == ETI.Catalogs || type == ETI.Schemas || type == ETI.Tables || type == ETI.Views || type == ETI.Procedures)
			{
				return store.f(expiration);
			}
			if (table != null)
			{
				if (catalog != null)
				{
					// Only schema is defaulted here, not catalog, because a null catalog switches
					// to the suffix scan below.
					string schemaName = ((schema != null) ? schema : defaultSchema);
					string key = t(catalog, schemaName, table);
					if (type == ETI.Columns)
					{
						if (columnCache.ContainsKey(key))
						{
							return columnCache.t(key).t(expiration);
						}
					}
					else if (type == ETI.PrimaryKeys)
					{
						if (primaryKeyCache.ContainsKey(key))
						{
							return primaryKeyCache.t(key).t(expiration);
						}
					}
					else if (type == ETI.Indexes)
					{
						if (indexCache.ContainsKey(key))
						{
							return indexCache.t(key).t(expiration);
						}
					}
					else if (type == ETI.ProcedureParameters)
					{
						if (procedureParameterCache.ContainsKey(key))
						{
							return procedureParameterCache.t(key).t(expiration);
						}
					}
					else if (type == ETI.ImportedKeys)
					{
						if (importedKeyCache.ContainsKey(key))
						{
							return importedKeyCache.t(key).t(expiration);
						}
					}
					else if (type == ETI.ExportedKeys && exportedKeyCache.ContainsKey(key))
					{
						return exportedKeyCache.t(key).t(expiration);
					}
				}
				else
				{
					// Same suffix rules as the lookups. Any matching entry whose check returns
					// true ends the scan with true.
					string suffix;
					if (schema == null)
					{
						suffix = t(null, null, table);
						suffix = DDE.vj(suffix, 2);
					}
					else
					{
						suffix = t(null, schema, table);
						suffix = DDE.vj(suffix, 1);
					}
					if (type == ETI.Columns)
					{
						Dfx keys = columnCache.H();
						while (keys.TA())
						{
							string current = (string)keys.Tq();
							if (Hw.gL(current, suffix, false) && columnCache.t(current).t(expiration))
							{
								return true;
							}
						}
					}
					else if (type == ETI.PrimaryKeys)
					{
						Dfx keys2 = primaryKeyCache.H();
						while (keys2.TA())
						{
							string current = (string)keys2.Tq();
							if (Hw.gL(current, suffix, false) && primaryKeyCache.t(current).t(expiration))
							{
								return true;
							}
						}
					}
					else if (type == ETI.Indexes)
					{
						Dfx keys3 = indexCache.H();
						while (keys3.TA())
						{
							string current = (string)keys3.Tq();
							if (Hw.gL(current, suffix, false) && indexCache.t(current).t(expiration))
							{
								return true;
							}
						}
					}
					else if (type == ETI.ProcedureParameters)
					{
						Dfx keys4 = procedureParameterCache.H();
						while (keys4.TA())
						{
							string current = (string)keys4.Tq();
							if (Hw.gL(current, suffix, false) && procedureParameterCache.t(current).t(expiration))
							{
								return true;
							}
						}
					}
					else if (type == ETI.ImportedKeys)
					{
						Dfx keys5 = importedKeyCache.H();
						while (keys5.TA())
						{
							string current = (string)keys5.Tq();
							if (Hw.gL(current, suffix, false) && importedKeyCache.t(current).t(expiration))
							{
								return true;
							}
						}
					}
					else if (type == ETI.ExportedKeys)
					{
						Dfx keys6 = exportedKeyCache.H();
						while (keys6.TA())
						{
							string current = (string)keys6.Tq();
							if (Hw.gL(current, suffix, false) && exportedKeyCache.t(current).t(expiration))
							{
								return true;
							}
						}
					}
				}
			}
			else
			{
				// With no table, entries are matched by the same prefix shapes as l(). Here a
				// null, not empty, catalog selects the three-character cut.
				string prefix;
				if (catalog != null)
				{
					if (schema != null)
					{
						prefix = t(catalog, schema, null);
						prefix = DDE.M(prefix, 0, prefix.Length - 1);
					}
					else
					{
						prefix = t(catalog, null, null);
						prefix = DDE.M(prefix, 0, prefix.Length - 2);
					}
				}
				else
				{
					prefix = t(catalog, null, null);
					prefix = DDE.M(prefix, 0, prefix.Length - 3);
				}
				if (type == ETI.Columns)
				{
					Dfx keys = columnCache.H();
					while (keys.TA())
					{
						string current = (string)keys.Tq();
						if (Hw.gN(current, prefix, false) && columnCache.t(current).t(expiration))
						{
							return true;
						}
					}
				}
				else if (type == ETI.PrimaryKeys)
				{
					Dfx keys2 = primaryKeyCache.H();
					while (keys2.TA())
					{
						string current = (string)keys2.Tq();
						if (Hw.gN(current, prefix, false) && primaryKeyCache.t(current).t(expiration))
						{
							return true;
						}
					}
				}
				else if (type == ETI.Indexes)
				{
					Dfx keys3 = indexCache.H();
					while (keys3.TA())
					{
						string current = (string)keys3.Tq();
						if (Hw.gN(current, prefix, false) && indexCache.t(current).t(expiration))
						{
							return true;
						}
					}
				}
				else if (type == ETI.ProcedureParameters)
				{
					Dfx keys4 = procedureParameterCache.H();
					while (keys4.TA())
					{
						string current = (string)keys4.Tq();
						if (Hw.gN(current, prefix, false) && procedureParameterCache.t(current).t(expiration))
						{
							return true;
						}
					}
				}
				else if (type == ETI.ImportedKeys)
				{
					Dfx keys5 = importedKeyCache.H();
					while (keys5.TA())
					{
						string current = (string)keys5.Tq();
						if (Hw.gN(current, prefix, false) && importedKeyCache.t(current).t(expiration))
						{
							return true;
						}
					}
				}
				else if (type == ETI.ExportedKeys)
				{
					Dfx keys6 = exportedKeyCache.H();
					while (keys6.TA())
					{
						string current = (string)keys6.Tq();
						if (Hw.gN(current, prefix, false) && exportedKeyCache.t(current).t(expiration))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Removes cached metadata for the normalized key. Store-backed kinds are removed from the
		/// store, and settings.J() runs under the write lock.
		/// </summary>
		public void R(ETI type, string catalog, string schema, string table)
		{
			string[] parts = NormalizeKey(type, catalog, schema, table);
			object lockObject = f(type, catalog, schema, table);
			switch (type)
			{
			case ETI.Catalogs:
			case ETI.Schemas:
			case ETI.Tables:
			case ETI.Procedures:
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(lockObject, ref lockTaken);
					store.a(type, parts[0], parts[1], parts[2]);
					settings.J();
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockObject);
					}
				}
				break;
			}
			case ETI.Columns:
			{
				// Checks outside the lock first, so a missing key costs no locking, then checks
				// again inside it. The dictionary is cloned, the key removed from the clone and
				// the field replaced. Readers holding the old dictionary keep a map that does not
				// change under them.
				string key = t(parts[0], parts[1], parts[2]);
				if (columnCache.ContainsKey(key))
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(lockObject, ref lockTaken);
						if (columnCache.ContainsKey(key))
						{
							fgH<string, jv> copy = (fgH<string, jv>)columnCache.Clone();
							copy.k(key);
							columnCache = copy;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
				break;
			}
			case ETI.PrimaryKeys:
			{
				string key = t(parts[0], parts[1], parts[2]);
				if (primaryKeyCache.ContainsKey(key))
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(lockObject, ref lockTaken);
						if (primaryKeyCache.ContainsKey(key))
						{
							fgH<string, jv> copy = (fgH<string, jv>)primaryKeyCache.Clone();
							copy.k(key);
							primaryKeyCache = copy;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
				break;
			}
			case ETI.Indexes:
			{
				string key = t(parts[0], parts[1], parts[2]);
				if (indexCache.ContainsKey(key))
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(lockObject, ref lockTaken);
						if (indexCache.ContainsKey(key))
						{
							fgH<string, jv> copy = (fgH<string, jv>)indexCache.Clone();
							copy.k(key);
							indexCache = copy;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
				break;
			}
			case ETI.ProcedureParameters:
			{
				string key = t(parts[0], parts[1], parts[2]);
				if (procedureParameterCache.ContainsKey(key))
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(lockObject, ref lockTaken);
						if (procedureParameterCache.ContainsKey(key))
						{
							fgH<string, jv> copy = (fgH<string, jv>)procedureParameterCache.Clone();
							copy.k(key);
							procedureParameterCache = copy;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
				break;
			}
			case ETI.ImportedKeys:
			{
				string key = t(parts[0], parts[1], parts[2]);
				if (importedKeyCache.ContainsKey(key))
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(lockObject, ref lockTaken);
						if (importedKeyCache.ContainsKey(key))
						{
							fgH<string, jv> copy = (fgH<string, jv>)importedKeyCache.Clone();
							copy.k(key);
							importedKeyCache = copy;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
				break;
			}
			case ETI.ExportedKeys:
			{
				string key = t(parts[0], parts[1], parts[2]);
				if (exportedKeyCache.ContainsKey(key))
				{
					bool lockTaken = false;
					try
					{
						Monitor.Enter(lockObject, ref lockTaken);
						if (exportedKeyCache.ContainsKey(key))
						{
							fgH<string, jv> copy = (fgH<string, jv>)exportedKeyCache.Clone();
							copy.k(key);
							exportedKeyCache = copy;
						}
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(lockObject);
						}
					}
				}
				break;
			}
			}
		}

		/// <summary>
		/// Delegates to the store's O() and leaves the six keyed dictionaries alone.
		/// </summary>
		public void J()
		{
			store.O();
		}

		/// <summary>
		/// Returns one lock object per normalized key; catalog, schema and table combinations that
		/// normalize alike share it. The map is locked only when the key is missing, and the second
		/// ContainsKey stops two threads both adding it.
		/// </summary>
		public object X(ETI type, string catalog, string schema, string table)
		{
			if (type == ETI.Global)
			{
				return globalLock;
			}
			string[] parts = NormalizeKey(type, catalog, schema, table);
			string key = t(parts[0], parts[1], parts[2]);
			if (!locks.ContainsKey(key))
			{
				bool lockTaken = false;
				fgH<string, object> lockMap;
				try
				{
					Monitor.Enter(lockMap = locks, ref lockTaken);
					if (!locks.ContainsKey(key))
					{
						locks.xK(key, new object());
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockMap);
					}
				}
			}
			object result = locks.t(key);
			return result;
		}

		/// <summary>
		/// Ignores its arguments and always returns the shared writeLock.
		/// </summary>
		public object f(ETI type, string catalog, string schema, string table)
		{
			object result = writeLock;
			return result;
		}

		/// <summary>
		/// Records a state only for ETI.Tables; other kinds are ignored.
		/// </summary>
		public void Q(ETI type, ETE state)
		{
			if (type == ETI.Tables)
			{
				settings.t = state;
			}
		}

		/// <summary>
		/// Increments referenceCount; R() decrements it with no lower bound.
		/// </summary>
		public void V()
		{
			referenceCount++;
		}

		public void R()
		{
			referenceCount--;
		}

		/// <summary>
		/// Each Store* helper stamps the array with Dfw.U() and files it with xK, so M(ETI, ...)
		/// can later check its age.
		/// </summary>
		private void StoreColumns(string key, Ezf[] columns)
		{
			jv entry = new jv();
			entry.boo = columns;
			entry.b = Dfw.U();
			columnCache.xK(key, entry);
		}

		private void StorePrimaryKeys(string key, Ezx[] keys)
		{
			jv entry = new jv();
			entry.boo = keys;
			entry.b = Dfw.U();
			primaryKeyCache.xK(key, entry);
		}

		private void StoreIndexes(string key, fIv[] indexes)
		{
			jv entry = new jv();
			entry.boo = indexes;
			entry.b = Dfw.U();
			indexCache.xK(key, entry);
		}

		private void StoreProcedureParameters(string key, EzK[] parameters)
		{
			jv entry = new jv();
			entry.boo = parameters;
			entry.b = Dfw.U();
			procedureParameterCache.xK(key, entry);
		}

		/// <summary>
		/// Any direction other than 1 or 2 builds the entry but stores it nowhere.
		/// </summary>
		private void StoreForeignKeys(string key, int direction, EzP[] foreignKeys)
		{
			jv entry = new jv();
			entry.boo = foreignKeys;
			entry.b = Dfw.U();
			if (direction == 1)
			{
				importedKeyCache.xK(key, entry);
			}
			else if (direction == 2)
			{
				exportedKeyCache.xK(key, entry);
			}
		}

		/// <summary>
		/// A Complete state is never replaced, so a later Partial report cannot hide a full load.
		/// </summary>
		private void SetCatalogState(ETE state)
		{
			if (store.K != ETE.Complete)
			{
				store.K = state;
			}
		}

		/// <summary>
		/// A null catalog applies the state to every catalog entry in the store. Entries already
		/// Complete keep that state, as in SetCatalogState.
		/// </summary>
		private void SetSchemaState(string catalog, ETE state)
		{
			if (catalog == null)
			{
				Egx<ETY> entries = store.Q();
				int index = 0;
				while (index < entries.cE())
				{
					ETY entry = entries.vw(index);
					if (entry.d != ETE.Complete)
					{
						entry.d = state;
					}
					index++;
				}
			}
			else
			{
				ETY entry = store.I(catalog);
				if (entry != null && entry.d != ETE.Complete)
				{
					entry.d = state;
				}
			}
		}

		/// <summary>
		/// Passes schema, types and state to each catalog entry's J, or only to the named catalog's
		/// entry if it exists; an unknown catalog changes nothing.
		/// </summary>
		public void n(string catalog, string schema, string[] types, ETE state)
		{
			if (catalog == null)
			{
				Egx<ETY> entries = store.Q();
				int index = 0;
				while (index < entries.cE())
				{
					ETY entry = entries.vw(index);
					entry.J(schema, types, state);
					index++;
				}
			}
			else
			{
				ETY entry = store.I(catalog);
				if (entry != null)
				{
					entry.J(schema, types, state);
				}
			}
		}

		/// <summary>
		/// Same fan-out as n(), using each entry's X for procedure state.
		/// </summary>
		private void SetProcedureState(string catalog, string schema, ETE state)
		{
			if (catalog == null)
			{
				Egx<ETY> entries = store.Q();
				int index = 0;
				while (index < entries.cE())
				{
					ETY entry = entries.vw(index);
					entry.X(schema, state);
					index++;
				}
			}
			else
			{
				ETY entry = store.I(catalog);
				if (entry != null)
				{
					entry.X(schema, state);
				}
			}
		}

		/// <summary>
		/// Returns value unless Hw.Fe holds for it, then fallback, then defaultCatalog. For
		/// example, (null, "db") gives "db", and ("sales", "") gives "sales".
		/// </summary>
		private string ResolveCatalog(string fallback, string value)
		{
			string result = value;
			if (Hw.Fe(value))
			{
				result = fallback;
			}
			if (Hw.Fe(result))
			{
				result = defaultCatalog;
			}
			return result;
		}

		/// <summary>
		/// Same order as ResolveCatalog: the row's value, then the caller's schema, then
		/// defaultSchema.
		/// </summary>
		private string ResolveSchema(string fallback, string value)
		{
			string result = value;
			if (Hw.Fe(value))
			{
				result = fallback;
			}
			if (Hw.Fe(result))
			{
				result = defaultSchema;
			}
			return result;
		}

		/// <summary>
		/// Clears the parts a kind does not use, so locks and invalidation act on its natural
		/// scope. Catalogs use no parts, schemas use the catalog, and tables and procedures use
		/// catalog and schema. Missing parts take the defaults; table is kept only for the
		/// per-table kinds.
		/// </summary>
		private string[] NormalizeKey(ETI type, string catalog, string schema, string table)
		{
			switch (type)
			{
			case ETI.Catalogs:
				catalog = null;
				schema = null;
				table = null;
				break;
			case ETI.Schemas:
				catalog = ((catalog != null) ? catalog : defaultCatalog);
				schema = null;
				table = null;
				break;
			case ETI.Tables:
			case ETI.Procedures:
				catalog = ((catalog != null) ? catalog : defaultCatalog);
				schema = ((schema != null) ? schema : defaultSchema);
				table = null;
				break;
			default:
				catalog = ((catalog != null) ? catalog : defaultCatalog);
				schema = ((schema != null) ? schema : defaultSchema);
				break;
			}
			return new string[3] { catalog, schema, table };
		}
	}
}
