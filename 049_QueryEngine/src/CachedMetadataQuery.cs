/*
 * Wraps an inner metadata provider with a process-wide cache of catalogs, schemas, tables,
 * columns, procedures, procedure parameters and indexes. Instances whose connection identity
 * upper-cases to the same string share one ScopedRegistry in the static caches table. GetEntry
 * creates that registry on first use; the constructor calls Acquire on it when it already exists
 * and ResetEntry calls Release. Each cached getter whose CreateFlags flag is on looks in the
 * registry and, on a miss, locks a per-request handle, checks again, queries the inner provider,
 * then stores the result under a store handle and records the change. Foreign keys, column
 * privileges, requests, transactions and connection calls go straight to the inner provider.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace QueryEngine {
	/// <summary>
	/// Every getter returns an empty array when innerQuery is null, except GetForeignKeys and
	/// GetColumnPrivileges, which return null instead.
	/// </summary>
	internal class CachedMetadataQuery : BaseProvider, IQueryCache {
		/// <summary>
		/// Static and false, so the console tracing in each getter is off unless this value is
		/// changed.
		/// </summary>
		private static bool debug = false;
		/// <summary>
		/// Shared by all instances in the process and keyed by CacheKey. Creation and removal lock
		/// on this table, while GetEntry's first read does not.
		/// </summary>
		private static SynchronizedTable<string, ScopedRegistry> caches = new SynchronizedTable<string, ScopedRegistry>();
		/// <summary>
		/// Cache lifetime in seconds, passed to each new ScopedRegistry. It is 3600 unless the
		/// schemacacheduration property parses to another value.
		/// </summary>
		private int cacheDuration;
		private BaseProvider innerQuery;
		private MetadataCacheFlags cacheFlags;
		/// <summary>
		/// Filled lazily by GetCacheKey from the upper-cased connection identity. After that it
		/// does not change for this instance.
		/// </summary>
		protected internal string CacheKey;
		protected internal DataConnection Connection;
		/// <summary>
		/// Key of the column group seen last by GroupByTable. It lives on the instance, so it
		/// carries over from one GetColumns call to the next.
		/// </summary>
		private string lastKey;

		/// <summary>
		/// The argument is cast through object to DataConnection, so any other runtime type throws
		/// InvalidCastException here.
		/// </summary>
		public CachedMetadataQuery(AdapterOptions jconn, BaseProvider MetaDataQuery) {
			innerQuery = MetaDataQuery;
			// Connection must be set first, because CreateFlags, GetCacheDuration and GetCacheKey
			// all read it.
			Connection = (DataConnection)(object)jconn;
			// The flags are read once, so property changes made after construction do not switch
			// caching on or off for this instance.
			cacheFlags = CreateFlags(Connection);
			cacheDuration = GetCacheDuration(3600);
			CacheKey = GetCacheKey();
			ScopedRegistry cache;
			// Acquire is called only when a registry already exists for the key. If it does not,
			// GetEntry creates one later and no Acquire is made for this instance.
			lock(caches) {
				if (caches.ContainsKey(CacheKey)) {
					cache = (ScopedRegistry)caches.GetItem(CacheKey);
					cache.Acquire();
				}
			}
		}

		/// <summary>
		/// Returns the shared registry for this identity, creating it if needed. The first read is
		/// unlocked for speed; on a null result the lookup is repeated under the caches lock so
		/// that two threads cannot both insert.
		/// </summary>
		internal ScopedRegistry GetEntry() {
			string hashKey = GetCacheKey();
			ScopedRegistry cache = (ScopedRegistry)caches.GetItem(hashKey);
			if (cache != null) {
				return cache;
			} else {
				lock(caches) {
					if (caches.ContainsKey(hashKey)) {
						return (ScopedRegistry)caches.GetItem(hashKey);
					} else {
						cache = new ScopedRegistry(Connection, cacheDuration);
						// Swap stores the new registry under the key; the lock makes this the only
						// insert for a key that was absent.
						caches.Swap(hashKey, cache);
						return cache;
					}
				}
			}
		}

		/// <summary>
		/// For schemas, tables and indexes the singular property wins over the plural one, and the
		/// connection's default setting is the fallback. If parsing throws, the default is
		/// returned. CATALOGS shares the SCHEMAS branch, and any kind not listed, including
		/// UNKNOWN, yields false.
		/// </summary>
		private static bool IsCacheEnabled(MetadataKind type, DataConnection jconn) {
			switch(type) {
				case MetadataKind.CATALOGS:
				case MetadataKind.SCHEMAS:
					string schemaProp = jconn.GetProperty("cachemetadataschema");
					string schemasProp = jconn.GetProperty("cachemetadataschemas");
					bool schemaValDefault = jconn.GetBoolSetting(SettingKey.CacheSchemasDefault, true);
					try {
						if (!StringUtil.IsEmpty(schemaProp)) {
							// For example, an unset cachemetadataschema with cachemetadataschemas
							// set to a value ParseBoolean cannot read falls back to
							// schemaValDefault, or to the same value through the catch.
							return StringUtil.ParseBoolean(schemaProp, schemaValDefault);
						}
						if (!StringUtil.IsEmpty(schemasProp)) {
							return StringUtil.ParseBoolean(schemasProp, schemaValDefault);
						}
						return schemaValDefault;
					} catch (Exception e) {
						return schemaValDefault;
					}
				case MetadataKind.TABLES:
					string tableProp = jconn.GetProperty("cachemetadatatable");
					string tablesProp = jconn.GetProperty("cachemetadatatables");
					bool tableValDefault = jconn.GetBoolSetting(SettingKey.CacheTablesDefault, true);
					try {
						if (!StringUtil.IsEmpty(tableProp)) {
							return StringUtil.ParseBoolean(tableProp, tableValDefault);
						}
						if (!StringUtil.IsEmpty(tablesProp)) {
							return StringUtil.ParseBoolean(tablesProp, tableValDefault);
						}
						return tableValDefault;
					} catch (Exception e) {
						return tableValDefault;
					}
				case MetadataKind.COLUMNS:
					// Columns, procedures and procedure parameters read a single property each
					// through GetBoolProperty, with no singular or plural pair.
					return jconn.GetBoolProperty("cachemetadatatablecolumns", jconn.GetBoolSetting(SettingKey.CacheColumnsDefault, true));
				case MetadataKind.PROCEDURES:
					return jconn.GetBoolProperty("cachemetadataprocedures", jconn.GetBoolSetting(SettingKey.CacheProceduresDefault, true));
				case MetadataKind.PROCEDURE_PARAMS:
					return jconn.GetBoolProperty("cachemetadataprocedureparameters", jconn.GetBoolSetting(SettingKey.CacheProcedureParametersDefault, true));
				case MetadataKind.INDEXES:
					string indexProp = jconn.GetProperty("cachemetadataindex");
					string indexesProp = jconn.GetProperty("cachemetadataindexes");
					bool indexValDefault = jconn.GetBoolSetting(SettingKey.CacheIndexesDefault, true);
					try {
						if (!StringUtil.IsEmpty(indexProp)) {
							return StringUtil.ParseBoolean(indexProp, indexValDefault);
						}
						if (!StringUtil.IsEmpty(indexesProp)) {
							return StringUtil.ParseBoolean(indexesProp, indexValDefault);
						}
						return indexValDefault;
					} catch (Exception e) {
						return indexValDefault;
					}
				case MetadataKind.PSEUDO_COLUMNS:
				default:
					return false;
			}
		}
		public BaseProvider GetInnerSource() {
			BaseProvider tempPointer = innerQuery;
			return tempPointer;
		}

		public int GetVersion() {
			if (innerQuery != null) {
				return innerQuery.GetVersion();
			} else {
				return 0;
			}
		}

		public bool IsAvailable() {
			if (innerQuery != null) {
				return innerQuery.IsAvailable();
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns cached catalogs when schema caching is on, because CreateFlags sets
		/// CatalogsEnabled equal to SchemasEnabled.
		/// </summary>
		public TypeNameKey[] GetCatalogs() {
			TypeNameKey[] cache;
			if (innerQuery == null) {
				return new TypeNameKey[0];
			}
			if (cacheFlags.CatalogsEnabled) {
				ScopedRegistry FClass = this.GetEntry();
				// Reset is called before every lookup in each cached getter.
				FClass.Reset();
				cache = FClass.GetSourceItems();
				if (cache != null) {
					return cache;
				}
				// This handle serialises fetches for catalogs. A thread that waited here finds the
				// list another thread stored and returns it without querying the inner provider
				// again.
				object ss = FClass.GetSharedValue(MetadataKind.CATALOGS, null, null, null);
				lock(ss) {
					cache = FClass.GetSourceItems();
					if (cache != null) {
						return cache;
					}
					if (debug)
						System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
					TypeNameKey[] tempValue = innerQuery.GetCatalogs();
					object sss = FClass.GetStoreHandle(MetadataKind.CATALOGS, null, null, null);
					// Writes go under a separate store handle, and ApplyChange with Overwrite
					// marks the catalog entry as filled.
					lock(sss) {
						FClass.AddSourceItems(tempValue);
						FClass.ApplyChange(MetadataKind.CATALOGS, null, null, null, AccessLevel.Overwrite);
					}
					cache = tempValue;
				}
			} else {

				if (debug)
					System.Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
				cache = innerQuery.GetCatalogs();
			}
			return cache;
		}

		/// <summary>
		/// A null catalog is passed through unchanged as the cache key and to the inner provider.
		/// </summary>
		public NamedDescriptor[] GetSchemas(string catalog) {
			NamedDescriptor[] cache;
			if (innerQuery == null) {
				return new NamedDescriptor[0];
			}
			if (cacheFlags.SchemasEnabled) {
				ScopedRegistry FClass = this.GetEntry();
				FClass.Reset();
				cache = FClass.GetFields(catalog);
				if (cache != null) {
					return cache;
				}
				object ss = FClass.GetSharedValue(MetadataKind.SCHEMAS, catalog, null, null);
				lock(ss) {
					cache = FClass.GetFields(catalog);
					if (cache != null) {
						return cache;
					}
					if (debug)
						System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getSchemas({0})", new string[] {
							catalog
						}));
					NamedDescriptor[] tempValue = innerQuery.GetSchemas(catalog);
					object sss = FClass.GetStoreHandle(MetadataKind.SCHEMAS, catalog, null, null);
					lock(sss) {
						// An empty result is not stored as fields, but the SCHEMAS change is still
						// applied below.
						if (tempValue.Length > 0) {
							bool tempBoolValue = Connection.GetBoolSetting(SettingKey.InvalidateSchemaDependents, false);
							FClass.AddFields(catalog, tempValue);
							// The catalog entry is overwritten unless a catalog was given and
							// InvalidateSchemaDependents is on. For example, catalog "c" with that
							// setting true invalidates catalogs, while a null catalog always
							// overwrites.
							FClass.ApplyChange(MetadataKind.CATALOGS, null, null, null, catalog == null || !tempBoolValue ? AccessLevel.Overwrite : AccessLevel.Invalidate);
						}
						FClass.ApplyChange(MetadataKind.SCHEMAS, catalog, null, null, AccessLevel.Overwrite);
					}
					cache = tempValue;
				}
			} else {
				if (debug)
					System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getSchemas({0})", new string[] {
						catalog
					}));
				cache = innerQuery.GetSchemas(catalog);
			}
			return cache;
		}

		/// <summary>
		/// The types filter is part of the cache lookup and of the TABLES change. Patterns are
		/// forwarded as given.
		/// </summary>
		public CacheKey[] GetTables(string catalog, string schemaPattern, string tableNamePattern, string[] types) {
			CacheKey[] cache;
			if (innerQuery == null) {
				return new CacheKey[0];
			}
			if (cacheFlags.TablesEnabled) {
				ScopedRegistry FClass = this.GetEntry();
				FClass.Reset();
				cache = FClass.GetProperties(catalog, schemaPattern, tableNamePattern, types);
				if (cache != null) {
					return cache;
				}
				object ss = FClass.GetSharedValue(MetadataKind.TABLES, catalog, schemaPattern, tableNamePattern);
				lock(ss) {
					cache = FClass.GetProperties(catalog, schemaPattern, tableNamePattern, types);
					if (cache != null) {
						return cache;
					}
					if (debug)
						System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getTables({0}, {1}, {2})", new[] {
							catalog,
							schemaPattern,
							tableNamePattern
						}));
					CacheKey[] tempValue = innerQuery.GetTables(catalog, schemaPattern, tableNamePattern, types);
					object sss = FClass.GetStoreHandle(MetadataKind.TABLES, catalog, schemaPattern, tableNamePattern);
					lock(sss) {
						if (tempValue.Length > 0) {
							FClass.AddProperties(catalog, schemaPattern, tempValue);
							// PreloadMetadata is read as a string array. When it lists "Tables",
							// catalogs and all schemas are overwritten rather than only the
							// schemas of this catalog.
							if (StringUtil.IndexOf(((string[])Connection.GetSetting(SettingKey.PreloadMetadata)), "Tables") > -1) {
								FClass.ApplyChange(MetadataKind.CATALOGS, null, null, null, AccessLevel.Overwrite);
								FClass.ApplyChange(MetadataKind.SCHEMAS, null, null, null, AccessLevel.Overwrite);
							} else {
								bool inValidatedSchemaDependents = Connection.GetBoolSetting(SettingKey.InvalidateSchemaDependents, false);
								bool inValidatedOther = Connection.GetBoolSetting(SettingKey.InvalidateOtherDependents, false);
								// Without preloading, InvalidateSchemaDependents decides the
								// catalog entry and InvalidateOtherDependents decides the schema
								// entry for this catalog.
								FClass.ApplyChange(MetadataKind.CATALOGS, null, null, null, inValidatedSchemaDependents ? AccessLevel.Invalidate : AccessLevel.Overwrite);
								FClass.ApplyChange(MetadataKind.SCHEMAS, catalog, null, null, inValidatedOther ? AccessLevel.Invalidate : AccessLevel.Overwrite);
							}
						}
						// A null table pattern overwrites the TABLES entry; any pattern, even a
						// literal name, invalidates it instead.
						FClass.ApplyChange(MetadataKind.TABLES, catalog, schemaPattern, types, tableNamePattern == null ? AccessLevel.Overwrite : AccessLevel.Invalidate);
					}
					cache = tempValue;
				}
			} else {
				if (debug)
					System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getTables({0}, {1}, {2})", new[] {
						catalog,
						schemaPattern,
						tableNamePattern
					}));
				cache = innerQuery.GetTables(catalog, schemaPattern, tableNamePattern, types);
			}
			return cache;
		}

		/// <summary>
		/// When caching is on, results are stored even if empty, so an empty list is cached too.
		/// </summary>
		public ModuleDescriptor[] GetProcedures(string catalog, string schemaPattern, string procedureNamePattern) {
			ModuleDescriptor[] cache;
			if (innerQuery == null) {
				return new ModuleDescriptor[0];
			}
			if (cacheFlags.ProceduresEnabled) {
				ScopedRegistry FClass = this.GetEntry();
				FClass.Reset();
				cache = FClass.GetEvents(catalog, schemaPattern, procedureNamePattern);
				if (cache != null) {
					return cache;
				}
				object ss = FClass.GetSharedValue(MetadataKind.PROCEDURES, catalog, schemaPattern, procedureNamePattern);
				lock(ss) {
					cache = FClass.GetEvents(catalog, schemaPattern, procedureNamePattern);
					if (cache != null) {
						return cache;
					}
					if (debug)
						System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new[] {
							catalog,
							schemaPattern,
							procedureNamePattern
						}));
					ModuleDescriptor[] tempValue = innerQuery.GetProcedures(catalog, schemaPattern, procedureNamePattern);
					object sss = FClass.GetStoreHandle(MetadataKind.PROCEDURES, catalog, schemaPattern, procedureNamePattern);
					lock(sss) {
						FClass.AddEvents(catalog, schemaPattern, tempValue);
						// Like tables, a null name pattern overwrites and any other pattern
						// invalidates.
						FClass.ApplyChange(MetadataKind.PROCEDURES, catalog, schemaPattern, null, procedureNamePattern == null ? AccessLevel.Overwrite : AccessLevel.Invalidate);
					}
					cache = tempValue;
				}
			} else {
				if (debug)
					System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new[] {
						catalog,
						schemaPattern,
						procedureNamePattern
					}));
				cache = innerQuery.GetProcedures(catalog, schemaPattern, procedureNamePattern);
			}
			return cache;
		}

		/// <summary>
		/// Unlike the other cached getters, this path records no ApplyChange. The columns are
		/// stored through AddClasses, directly or inside FilterColumns.
		/// </summary>
		public ColumnMetadata[] GetColumns(string catalog, string schemaPattern, string tableNamePattern) {
			ColumnMetadata[] cache;
			if (innerQuery == null) {
				return new ColumnMetadata[0];
			}
			if (cacheFlags.ColumnsEnabled) {
				ScopedRegistry FClass = this.GetEntry();
				FClass.Reset();
				cache = FClass.GetClasses(catalog, schemaPattern, tableNamePattern);
				if (cache != null) {
					return cache;
				}
				object ss = FClass.GetSharedValue(MetadataKind.COLUMNS, catalog, schemaPattern, tableNamePattern);
				lock(ss) {
					cache = FClass.GetClasses(catalog, schemaPattern, tableNamePattern);
					if (cache != null) {
						return cache;
					}
					if (debug)
						System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getColumns({0}, {1}, {2})", new[] {
							catalog,
							schemaPattern,
							tableNamePattern
						}));
					bool getCacheForAll;
					// When PreloadMetadata lists "Columns", every column is fetched once with null
					// arguments. The result is then split per table, stored, and filtered down to
					// the request.
					if (StringUtil.IndexOf(((string[])Connection.GetSetting(SettingKey.PreloadMetadata)), "Columns") > -1) {
						cache = innerQuery.GetColumns(null, null, null);
						getCacheForAll = true;
					} else {
						cache = innerQuery.GetColumns(catalog, schemaPattern, tableNamePattern);
						// Without preloading, CacheAllColumns still routes the narrower result
						// through FilterColumns, so it is stored per table group rather than under
						// the request's patterns.
						getCacheForAll = Connection.GetBoolSetting(SettingKey.CacheAllColumns, false);
					}
					object sss = FClass.GetStoreHandle(MetadataKind.COLUMNS, catalog, schemaPattern, tableNamePattern);
					lock(sss) {
						if (getCacheForAll) {
							// The returned array is the filtered list, not the full result from
							// the inner provider.
							cache = FilterColumns(cache, FClass, catalog, schemaPattern, tableNamePattern);
						} else {
							FClass.AddClasses(catalog, schemaPattern, tableNamePattern, cache);
						}
					}
				}
			} else {
				if (debug)
					System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getColumns({0}, {1}, {2})", new[] {
						catalog,
						schemaPattern,
						tableNamePattern
					}));
				// With caching off, CacheAllColumns still filters the result, but the null
				// registry means nothing is stored.
				cache = innerQuery.GetColumns(catalog, schemaPattern, tableNamePattern);
				if (Connection.GetBoolSetting(SettingKey.CacheAllColumns, false)) {
					cache = FilterColumns(cache, null, catalog, schemaPattern, tableNamePattern);
				}
			}
			return cache;
		}

		/// <summary>
		/// Foreign keys and column privileges are never cached; each call goes to the inner
		/// provider.
		/// </summary>
		public IndexDefinition[] GetForeignKeys(string catalog, string schemaPattern, string tableNamePattern) {
			IndexDefinition[] cache;
			if (innerQuery != null) {
				cache = innerQuery.GetForeignKeys(catalog, schemaPattern, tableNamePattern);
			} else {
				cache = null;
			}
			return cache;
		}

		public FieldDefinition[] GetColumnPrivileges(string catalog, string schemaPattern, string tableNamePattern, int unique) {
			FieldDefinition[] cache;
			if (innerQuery != null) {
				cache = innerQuery.GetColumnPrivileges(catalog, schemaPattern, tableNamePattern, unique);
			} else {
				cache = null;
			}
			return cache;
		}

		/// <summary>
		/// Indexes are stored without an ApplyChange call, so no dependent entries are overwritten
		/// or invalidated.
		/// </summary>
		public ColumnSpec[] GetIndexes(string catalog, string schemaPattern, string tableNamePattern) {
			ColumnSpec[] cache;
			if (innerQuery == null) {
				return new ColumnSpec[0];
			}
			if (cacheFlags.IndexesEnabled) {
				ScopedRegistry FClass = this.GetEntry();
				FClass.Reset();
				cache = FClass.GetConstants(catalog, schemaPattern, tableNamePattern);
				if (cache != null) {
					return cache;
				}
				object ss = FClass.GetSharedValue(MetadataKind.INDEXES, catalog, schemaPattern, tableNamePattern);
				lock(ss) {
					cache = FClass.GetConstants(catalog, schemaPattern, tableNamePattern);
					if (cache != null) {
						return cache;
					}
					if (debug)
						System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new[] {
							catalog,
							schemaPattern,
							tableNamePattern
						}));
					ColumnSpec[] tempValue = innerQuery.GetIndexes(catalog, schemaPattern, tableNamePattern);
					object sss = FClass.GetStoreHandle(MetadataKind.INDEXES, catalog, schemaPattern, tableNamePattern);
					lock(sss) {
						// An empty index array is stored as well, so it counts as a cached answer
						// on the next lookup.
						FClass.AddConstants(catalog, schemaPattern, tableNamePattern, tempValue);
					}
					cache = tempValue;
				}
			} else {
				if (debug)
					System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new[] {
						catalog,
						schemaPattern,
						tableNamePattern
					}));
				cache = innerQuery.GetIndexes(catalog, schemaPattern, tableNamePattern);
			}
			return cache;
		}

		/// <summary>
		/// Follows the same fetch-and-store path as GetIndexes, with no dependent changes applied.
		/// </summary>
		public ScanSettings[] GetProcedureParameters(string catalog, string schemaPattern, string procedureNamePattern) {
			ScanSettings[] cache;
			if (innerQuery == null) {
				return new ScanSettings[0];
			}
			if (cacheFlags.ProcedureParametersEnabled) {
				ScopedRegistry FClass = this.GetEntry();
				FClass.Reset();
				cache = FClass.GetStructs(catalog, schemaPattern, procedureNamePattern);
				if (cache != null) {
					return cache;
				}
				object ss = FClass.GetSharedValue(MetadataKind.PROCEDURE_PARAMS, catalog, schemaPattern, procedureNamePattern);
				lock(ss) {
					cache = FClass.GetStructs(catalog, schemaPattern, procedureNamePattern);
					if (cache != null) {
						return cache;
					}
					if (debug)
						System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new[] {
							catalog,
							schemaPattern,
							procedureNamePattern
						}));
					ScanSettings[] tempValue = innerQuery.GetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
					object sss = FClass.GetStoreHandle(MetadataKind.PROCEDURE_PARAMS, catalog, schemaPattern, procedureNamePattern);
					lock(sss) {
						FClass.AddStructs(catalog, schemaPattern, procedureNamePattern, tempValue);
					}
					cache = tempValue;
				}
			} else {
				if (debug)
					System.Console.Out.WriteLine(StringUtil.FormatMessage("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new[] {
						catalog,
						schemaPattern,
						procedureNamePattern
					}));
				cache = innerQuery.GetProcedureParameters(catalog, schemaPattern, procedureNamePattern);
			}
			return cache;
		}

		/// <summary>
		/// Request and transaction calls below are forwarded as they are. With no inner provider
		/// the value-returning ones give null and the void ones do nothing.
		/// </summary>
		public ConnectionHandle OpenRequest(SessionContext ji) {
			ConnectionHandle tempValue;
			if (innerQuery != null) {
				tempValue = innerQuery.OpenRequest(ji);
			} else {
				tempValue = null;
			}
			return tempValue;
		}

		public FunctionSignature CloseRequest(ConnectionHandle jrset) {
			if (innerQuery != null) {
				return innerQuery.CloseRequest(jrset);
			}
			return null;
		}

		public DbConnection2 ExecuteRequest(ConnectionHandle jrset, DataValueCollection r, int row) {
			if (innerQuery != null) {
				return innerQuery.ExecuteRequest(jrset, r, row);
			}
			return null;
		}

		public void Connect() {
			if (innerQuery != null) {
				innerQuery.Connect();
			}
		}

		public void Disconnect() {
			if (innerQuery != null) {
				innerQuery.Disconnect();
			}
		}

		public void BeginTransaction() {
			if (innerQuery != null) {
				innerQuery.BeginTransaction();
			}
		}
		public void CommitTransaction() {
			if (innerQuery != null) {
				innerQuery.CommitTransaction();
			}
		}
		public void SetAutoCommit(bool b1) {
			if (innerQuery != null) {
				innerQuery.SetAutoCommit(b1);
			}
		}

		public void RollbackTransaction() {
			if (innerQuery != null) {
				innerQuery.RollbackTransaction();
			}
		}

		public void Flush() {
			if (innerQuery != null) {
				innerQuery.Flush();
			}
		}

		public void Release() {
			if (innerQuery != null) {
				innerQuery.Release();
			}
		}

		public void SetTimeout(int seconds) {
			if (innerQuery != null) {
				innerQuery.SetTimeout(seconds);
			}
		}

		public void ReleaseResult(ConnectionHandle jrset) {
		}

		/// <summary>
		/// Removes the registry for this identity from the shared table, so every instance with the
		/// same key gets a new one on its next GetEntry.
		/// </summary>
		public void RemoveEntry() {
			lock(caches) {
				string hashKey = GetCacheKey();
				if (caches.ContainsKey(hashKey)) {
					caches.RemoveItem(hashKey);
				}
			}
		}

		/// <summary>
		/// GetEntry creates the registry if it is absent, so this call always reaches a registry
		/// before handing the kind and patterns to it.
		/// </summary>
		public void InvalidateKind(MetadataKind type, string catalog, string schemaPattern, string tableNamePattern) {
			ScopedRegistry cache = this.GetEntry();
			cache.CacheKey(type, catalog, schemaPattern, tableNamePattern);
		}

		/// <summary>
		/// Calls Release on the registry for CacheKey only if the registry is still in the table;
		/// it is not removed from the table here.
		/// </summary>
		public void ResetEntry() {
			lock(caches) {
				if (caches.ContainsKey(CacheKey)) {
					ScopedRegistry cache = (ScopedRegistry)caches.GetItem(CacheKey);
					cache.Release();
				}
			}
		}

		/// <summary>
		/// CatalogsEnabled and SchemasEnabled always share one value, as do TableListEnabled and
		/// TablesEnabled. UnknownKindEnabled is always false because IsCacheEnabled has no case for
		/// UNKNOWN.
		/// </summary>
		public static MetadataCacheFlags CreateFlags(DataConnection propertyBag) {
			MetadataCacheFlags elbevel = new MetadataCacheFlags();
			elbevel.CatalogsEnabled = elbevel.SchemasEnabled = IsCacheEnabled(MetadataKind.SCHEMAS, propertyBag);
			elbevel.TableListEnabled = elbevel.TablesEnabled = IsCacheEnabled(MetadataKind.TABLES, propertyBag);
			elbevel.ColumnsEnabled = IsCacheEnabled(MetadataKind.COLUMNS, propertyBag);
			elbevel.ProceduresEnabled = IsCacheEnabled(MetadataKind.PROCEDURES, propertyBag);
			elbevel.ProcedureParametersEnabled = IsCacheEnabled(MetadataKind.PROCEDURE_PARAMS, propertyBag);
			elbevel.IndexesEnabled = IsCacheEnabled(MetadataKind.INDEXES, propertyBag);
			elbevel.UnknownKindEnabled = IsCacheEnabled(MetadataKind.UNKNOWN, propertyBag);
			return elbevel;
		}

		/// <summary>
		/// Each group's first column supplies the values for both storing and matching. An empty
		/// argument matches any value, and a non-empty one must equal it ignoring case. For
		/// example, with a null catalog, schema "s" and table "t", a group whose first column has
		/// qualifier "S" and schema name "T" is kept.
		/// </summary>
		private ColumnMetadata[] FilterColumns(ColumnMetadata[] columns, ScopedRegistry FClass, string catalog, string schema, string table) {
			TypedList<ColumnMetadata> sortedColumns = new TypedList<ColumnMetadata>();
			ComparableOrderedMap<string, TypedList<ColumnMetadata>> sorted = GroupByTable(columns);
			foreach(string key in sorted.Keys) {
				TypedList<ColumnMetadata> cArr = (TypedList<ColumnMetadata>)sorted.GetValue(key);
				// With a registry, every group is stored, including groups the filter then drops,
				// so later calls for other tables can hit the cache.
				if (FClass != null) {
					FClass.AddClasses(cArr.GetAt(0).GetName(), cArr.GetAt(0).GetQualifier(), cArr.GetAt(0).GetSchemaName(), cArr.ToTypedArray(typeof(ColumnMetadata)));
				}
				if (!((!StringUtil.IsEmpty(catalog) && !StringUtil.EqualsIgnoreCase(cArr.GetAt(0).GetName(), catalog)) ||
					(!StringUtil.IsEmpty(schema) && !StringUtil.EqualsIgnoreCase(cArr.GetAt(0).GetQualifier(), schema)) ||
					(!StringUtil.IsEmpty(table) && !StringUtil.EqualsIgnoreCase(cArr.GetAt(0).GetSchemaName(), table))))
					sortedColumns.AddRange(cArr);
			}
			return (ColumnMetadata[])sortedColumns.ToTypedArray(typeof(ColumnMetadata));
		}

		/// <summary>
		/// Upper-casing makes identities that differ only by case share one cache entry. A null
		/// identity throws here.
		/// </summary>
		private string GetUserKey() {
			string tmpProp = Connection.GetIdentity();
			string tmp = tmpProp.ToUpper();
			return tmp;
		}

		private int GetCacheDuration(int seconds) {
			string cacheProp = Connection.GetProperty("schemacacheduration");
			if (!StringUtil.IsEmpty(cacheProp)) {
				try {
					// ParseInt is given the default as its fallback. A SinkException is logged,
					// and the method then returns the default.
					return StringUtil.ParseInt(cacheProp, seconds);
				} catch(SinkException nfe) {
					Connection.Log("The QueryCache property requires a numeric value.", 3, "META", "Cache ");
				}
			}
			return seconds;
		}

		private string GetCacheKey() {
			if (StringUtil.IsEmpty(CacheKey)) {
				CacheKey = this.GetUserKey();
			}
			return CacheKey;
		}

		/// <summary>
		/// Walks table, then schema, then catalog backwards against lastKey from its end, skipping
		/// '\0' separators and comparing against the upper-cased argument characters. Returns false
		/// only when every supplied part matches and the walk ends at a separator or the key start.
		/// A null table throws; a table longer than the stored key counts as changed.
		/// </summary>
		private bool IsKeyChanged(string catalog, string schema, string table) {
			// Example: with lastKey "S\0T", table "t", schema "s" and an empty catalog, the walk
			// matches T at index 2, skips '\0' at 1, matches S at 0 and ends at -1, so the method
			// returns false.
			int tablePos = table.Length - 1;
			int catPos = this.lastKey.Length - 1;
			while(tablePos >= 0) {
				if (catPos < 0) {
					return true;
				}
				char current = this.lastKey[catPos];
				if (current == '\0') {
					catPos--;
					continue;
				}
				if (current != char.ToUpper(table[tablePos])) {
					return true;
				}
				tablePos--;
				catPos--;
			}
			// With no schema or catalog, the key must end at a separator or near its start after
			// the table walk. Otherwise more name parts are left and the key counts as changed.
			if (StringUtil.IsEmpty(schema) && StringUtil.IsEmpty(catalog)) {
				if (catPos <= 0 || this.lastKey[catPos] == '\0') {
					return false;
				}
			} else {
				int schemaPos = StringUtil.IsEmpty(schema) ? -1 : schema.Length - 1;
				while(schemaPos >= 0) {
					if (catPos < 0) {
						return true;
					}
					char current = this.lastKey[catPos];
					if (current == '\0') {
						catPos--;
						continue;
					}
					if (current != char.ToUpper(schema[schemaPos])) {
						return true;
					}
					schemaPos--;
					catPos--;
				}
				if (StringUtil.IsEmpty(catalog)) {
					if (catPos <= 0 || this.lastKey[catPos] == '\0') {
						return false;
					}
				} else {
					int catalogPos = catalog.Length - 1;
					while(catalogPos >= 0) {
						if (catPos < 0) {
							return true;
						}
						char current = this.lastKey[catPos];
						if (current == '\0') {
							catPos--;
							continue;
						}
						if (current != char.ToUpper(catalog[catalogPos])) {
							return true;
						}
						catalogPos--;
						catPos--;
					}
					if (catPos <= 0 || this.lastKey[catPos] == '\0') {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The map compares keys by current culture ignoring case, so keys that differ only in case
		/// fall into one group.
		/// </summary>
		private ComparableOrderedMap<string, TypedList<ColumnMetadata>> GroupByTable(ColumnMetadata[] columns) {
			ComparableOrderedMap<string, TypedList<ColumnMetadata>> sorted = new ComparableOrderedMap<string, TypedList<ColumnMetadata>>(StringComparer.CurrentCultureIgnoreCase);
			foreach(ColumnMetadata c in columns) {
				// BuildKey runs only when the column's catalog, schema or table differs from
				// lastKey. A run of columns from one table reuses the same key string; for columns
				// of tables A, A, B, BuildKey runs for the first and the third.
				if (this.lastKey == null) {
					this.lastKey = ScopedRegistry.BuildKey(c.GetName(), c.GetQualifier(), c.GetSchemaName());
				} else if (IsKeyChanged(c.GetName(), c.GetQualifier(), c.GetSchemaName())) {
					this.lastKey = ScopedRegistry.BuildKey(c.GetName(), c.GetQualifier(), c.GetSchemaName());
				}

				// Columns of the same table are added to one list even when other tables come
				// between them, because grouping is by key and not by position.
				if (sorted.ContainsKey(this.lastKey)) {
					((TypedList<ColumnMetadata>)sorted.GetValue(this.lastKey)).Add(c);
				} else {
					TypedList<ColumnMetadata> current = new TypedList<ColumnMetadata>();
					current.Add(c);
					sorted.SetValue(this.lastKey, current);
				}
			}
			return sorted;
		}
	}

	/// <summary>
	/// Filled once by CreateFlags. The getters in CachedMetadataQuery read each flag to choose
	/// between the cached path and a direct inner call.
	/// </summary>
	internal class MetadataCacheFlags {
		public bool CatalogsEnabled;
		public bool SchemasEnabled;
		public bool TablesEnabled;
		public bool TableListEnabled;
		public bool ProceduresEnabled;
		public bool ColumnsEnabled;
		public bool IndexesEnabled;
		public bool ProcedureParametersEnabled;
		public bool UnknownKindEnabled;
	}
}
