/*
 * Caches metadata fetched through an IDataSource and treats anything older than a caller-given
 * number of seconds as absent. Pages, styles and scripts sit in flat tables keyed by uppercased
 * name. Their getters return null on a miss or on expiry, so the caller refetches and calls the
 * matching setter. Records, assets and media sit in a CachedSchema tree of CachedTable and
 * CachedQuery nodes. Each store finds or adds the nodes on its path and marks them before adding
 * items, and each read walks that path and returns null when a node is missing or stale. Locks are
 * taken on the schema, table or catalog node at the level being changed.
 */
using System;

namespace DataProvider
{
	internal class ContentCache
	{
		/// <summary>
		/// Supplies default names when storing: GetDataSourceName fills a missing database name,
		/// and GetDatabaseName fills a missing catalog.
		/// </summary>
		private IDataSource dataSource;
		/// <summary>
		/// Each flat cache maps an uppercased name to a CacheEntry whose Value holds the typed
		/// array; the setters replace an entry whole and never merge into it.
		/// </summary>
		private TypedHashtable<string, CacheEntry> pageCache = new TypedHashtable<string, CacheEntry>();
		private TypedHashtable<string, CacheEntry> styleCache = new TypedHashtable<string, CacheEntry>();
		private TypedHashtable<string, CacheEntry> scriptCache = new TypedHashtable<string, CacheEntry>();

		/// <summary>
		/// Root of the schema tree and the object locked around database-level calls such as
		/// MarkLoaded, AddTable and GetTableNames.
		/// </summary>
		private CachedSchema schemaCache = null;

		public ContentCache(IDataSource metadataSet)
		{
			this.dataSource = metadataSet;
			// Created once here and never reassigned, so the lock statements on it below always
			// have an object to lock.
			this.schemaCache = new CachedSchema(this.dataSource);
		}


		/// <summary>
		/// Walks every key and removes entries whose age is strictly greater than the limit;
		/// younger entries stay, and an empty cache ends the loop at once.
		/// </summary>
		private void PurgeEntries(TypedHashtable<string, CacheEntry> cache, int expiryInSeconds)
		{
			ItemEnumerator iter = cache.KeyList();
			while (iter.MoveNext())
			{
				string key = (string) iter.Current();
				CacheEntry entry = cache.Lookup(key);
				if (entry.IsExpired(expiryInSeconds))
				{
					cache.RemoveKey(key);
				}
			}
		}

		/// <summary>
		/// The age check and ClearStaleTables run under the schema lock, so no store or read that
		/// locks the schema runs in between; a schema not yet older than the limit is left as is.
		/// </summary>
		private void PurgeSchema(CachedSchema cache, int expiryInSeconds)
		{
			lock(cache)
			{
				if (cache.IsOlderThan(expiryInSeconds))
				{
					cache.ClearStaleTables(expiryInSeconds);
				}
			}
		}

		/// <summary>
		/// Returns null for both a missing and an expired entry, so callers cannot tell them apart
		/// and must refetch. Example: stored at 10,000 ms and read at 15,500 ms with expires 5
		/// gives 5,500 &gt; 5,000, so null; read at exactly 15,000 ms, the entry is still served.
		/// </summary>
		public ColumnInfo[] GetPages(string cat, int expires)
		{
			// Keys are uppercased on both store and lookup, so "orders" and "Orders" share one
			// slot; a null cat throws before the lookup.
			CacheEntry res = (CacheEntry) pageCache.Lookup(cat.ToUpper());
			if (res == null || res.IsExpired(expires))
				return null;
			else
				return (ColumnInfo[]) res.Value;
		}

		/// <summary>
		/// Stamps the entry with the current time and overwrites any earlier entry for the key, so
		/// its age restarts from zero; the array is stored as given.
		/// </summary>
		public void SetPages(string cat, ColumnInfo[] props)
		{
			CacheEntry res = new CacheEntry();
			res.Value = props;
			res.Timestamp = Clock.CurrentMillis();
			pageCache.Replace(cat.ToUpper(), res);
		}

		/// <summary>
		/// Same miss-or-expired rule as GetPages, applied to the script table.
		/// </summary>
		public IndexInfo[] GetScripts(string cat, int expires)
		{
			CacheEntry res = (CacheEntry) scriptCache.Lookup(cat.ToUpper());
			if (res == null || res.IsExpired(expires))
				return null;
			else
				return (IndexInfo[]) res.Value;
		}

		/// <summary>
		/// Overwrites the script entry and restarts its age, as SetPages does.
		/// </summary>
		public void SetScripts(string cat, IndexInfo[] colls)
		{
			CacheEntry res = new CacheEntry();
			res.Value = colls;
			res.Timestamp = Clock.CurrentMillis();
			scriptCache.Replace(cat.ToUpper(), res);
		}

		/// <summary>
		/// Same miss-or-expired rule as GetPages, applied to the style table.
		/// </summary>
		public ParameterInfo2[] GetStyles(string cat, int expires)
		{
			CacheEntry res = (CacheEntry) styleCache.Lookup(cat.ToUpper());
			if (res == null || res.IsExpired(expires))
				return null;
			else
				return (ParameterInfo2[]) res.Value;
		}

		/// <summary>
		/// Overwrites the style entry and restarts its age, as SetPages does.
		/// </summary>
		public void SetStyles(string cat, ParameterInfo2[] items)
		{
			CacheEntry res = new CacheEntry();
			res.Value = items;
			res.Timestamp = Clock.CurrentMillis();
			styleCache.Replace(cat.ToUpper(), res);
		}
		
	
		
		/// <summary>
		/// Passes the names to the schema under its lock, so this cannot interleave with other
		/// calls that lock the schema.
		/// </summary>
		public void AddKeys(string[] databases)
		{
			lock(this.schemaCache)
			{
				this.schemaCache.LoadTables(databases);
			}
		}

		/// <summary>
		/// Copies the result out under the lock and returns it after release; GetTableNames decides
		/// what a stale or missing list yields.
		/// </summary>
		public string[] GetKeys(int expires)
		{
			string[] ret;
			lock(this.schemaCache)
			{
				ret = this.schemaCache.GetTableNames(expires);
			}
			return ret;
		}

		/// <summary>
		/// With no database, each SchemaInfo is filed under its own database and catalog, with the
		/// data source names as fallback; with a database, the whole array goes to that one table
		/// node through LoadQueries.
		/// </summary>
		public void StoreRecords(string database, SchemaInfo[] tables)
		{
			if (database == null)
			{
				// putting table into a database
				lock(this.schemaCache)
				{
					// remove the database from cache
					this.schemaCache.MarkLoaded(database);
				}
				
				// Each table is resolved on its own, so one call can create several database nodes
				// and catalog entries; an empty array only marks the schema.
				for (int i = 0; i < tables.Length; ++i)
				{
					SchemaInfo table = (SchemaInfo) tables[i];
					
					// if table does not have a databasename
					// then assume that it uses default database
					// the table belongs to.
					string db = table.GetDatabase();
					// Example: a SchemaInfo with neither database nor catalog lands under the data
					// source's GetDataSourceName() node, in its GetDatabaseName() catalog.
					if (db == null)
						db = this.dataSource.GetDataSourceName();
					
					// insert database if needed
					CachedTable tableSet = this.schemaCache.FindTable(db);
					if (tableSet == null)
					{
						lock(this.schemaCache)
						{
							tableSet = this.schemaCache.AddTable(db);
						}					
					}
					lock (tableSet)
					{
						// The table node is marked before the catalog is added, both under the
						// node's own lock.
						tableSet.MarkQueriesLoaded(null);

						// if table does not have a catalog
						// then assume that it uses the default catalog the
						// table belongs to.
						string cat = table.GetCatalog();
						if (cat == null)
							cat = this.dataSource.GetDatabaseName();

						// insert category if needed
						tableSet.AddQuery(cat);
					}			
				}
			}
			else
			{
				lock(this.schemaCache)
				{
					// remove the database from cache
					this.schemaCache.MarkLoaded(database);
				}
				
				// database name is given, so put all tables
				// into that database
				CachedTable tableSet = this.schemaCache.FindTable(database);
				// A newly added node is marked while the schema lock is still held; an existing
				// node is not marked here.
				if (tableSet == null)
				{
					lock(this.schemaCache)
					{
 						tableSet = this.schemaCache.AddTable(database);
						tableSet.MarkQueriesLoaded(null);
					}
				}
				lock (tableSet)
				{
					// All tables go to LoadQueries in one call under the node lock, unlike the
					// per-item path above.
					tableSet.LoadQueries(tables);					
				}
			}
		}

		/// <summary>
		/// Returns null rather than an empty array whenever nothing was gathered: a missing node,
		/// any null per-node result, or a schema state other than 3.
		/// </summary>
		public SchemaInfo[] GetRecords(string database, int expires)
		{
			ItemList<SchemaInfo> cache = new ItemList<SchemaInfo>();
			
			if (database == null)
			{
				lock(this.schemaCache)
				{
					// if number of DB > 1
					// cannot resolve table
					if (this.schemaCache.GetState() != 3)
						goto nodb;

					// get all databases				
					string[] dbs = this.schemaCache.GetTableNames(expires);
					// A null name list ends the call with null before any records are gathered.
					if (dbs == null)
						return null;			

					for (int i = 0; i < dbs.Length; ++i)
					{
						CachedTable tableSet = this.schemaCache.FindTable(dbs[i]);
						// One database with a null result voids the whole answer, even when
						// earlier databases already supplied records.
						ItemList<SchemaInfo> tables = tableSet.GetQueryDefinitions(expires);
						if (tables == null)
							return null;
						cache.AddRange(tables);
					}
				}
			}
			else
			{
				// The node is looked up before it is locked; only reading its definitions happens
				// under the lock.
				CachedTable tableSet = this.schemaCache.FindTable(database);
				if (tableSet == null)
					return null;
				lock(tableSet)
				{
					ItemList<SchemaInfo> tables = tableSet.GetQueryDefinitions(expires);
					if (tables == null)
						return null;
					cache.AddRange(tables);
				}
			}
			nodb:

			return (cache.Size() == 0) ? null : cache.ToArray();
		}

		/// <summary>
		/// Stores TableInfo items as indexes of a catalog node. If database or category is missing,
		/// each item is placed by its own names; otherwise the whole array goes to the given node
		/// in one AddIndexes call.
		/// </summary>
		public void StoreAssets(string database, string category, string cata, TableInfo[] columns)
		{
			if (database == null || category == null)
			{
				// put the columns into the correct category
				// inside the correct database
				for (int i = 0; i < columns.Length; ++i)
				{
					TableInfo column = columns[i];
					// A given argument wins over the item's own value; only a name that is still
					// missing falls back to the data source defaults.
					string db = (database == null) ? column.GetDatabase() : database;
					string cat = (category == null) ? column.GetCatalog() : category;

					if (db == null)
						db = this.dataSource.GetDataSourceName();
					if (cat == null)
						cat = this.dataSource.GetDatabaseName();

					// The schema is marked once per item with the caller's database argument, not
					// the resolved db.
					lock(this.schemaCache)
					{
						// remove the database from cache
						this.schemaCache.MarkLoaded(database);
					}

					CachedTable tableSet = this.schemaCache.FindTable(db);
					if (tableSet == null)
					{
						lock(this.schemaCache)
						{
							// remove the database from cache
							this.schemaCache.MarkLoaded(database);

							tableSet = this.schemaCache.AddTable(db);
						}

					}

					// An existing catalog node is still marked under the table lock, with the
					// caller's category argument rather than the resolved cat.
					CachedQuery table = tableSet.FindQuery(cat);
					if (table == null)
					{
						lock(tableSet)
						{
							tableSet.MarkQueriesLoaded(category);
							table = tableSet.AddQuery(cat);
						}																	
					}
					else
					{
						lock(tableSet)
						{
							tableSet.MarkQueriesLoaded(category);
						}																	
					}

					lock(table)
					{
						// Each item is marked and added alone, wrapped in a one-element array, so
						// one call may touch many catalog nodes.
						table.MarkIndexesLoaded(cata);
						table.AddIndexes(cata, new TableInfo[] {columns[i]});
					}
				}
			}
			else
			{
				// simply put the columns into the category given.
				CachedTable tableSet = this.schemaCache.FindTable(database);
				if (tableSet == null)
				{
					lock(this.schemaCache)
					{
						// remove the database from cache
						this.schemaCache.MarkLoaded(database);

						tableSet = this.schemaCache.AddTable(database);
					}
				}
				// In this branch an existing catalog node is used as is, without
				// MarkQueriesLoaded.
				CachedQuery table = tableSet.FindQuery(category);
				if (table == null)
				{
					lock(tableSet)
					{
						tableSet.MarkQueriesLoaded(category);
						table = tableSet.AddQuery(category);
					}																	
				}

				lock(table)
				{
					// The index set is marked before the whole array is added in one call.
					table.MarkIndexesLoaded(cata);
					table.AddIndexes(cata, columns);
				}
			}
		}

		/// <summary>
		/// Gathers index items and returns null on any failure. It returns an empty array when
		/// every check passes but nothing is found, for example when a named category has an empty
		/// index list or the schema holds no tables.
		/// </summary>
		public TableInfo[] GetAssets(string database, string category, string cata, int expires)
		{
			bool ok = true;
			ItemList<TableInfo> cache = new ItemList<TableInfo>();
			if (database == null)
			{
				lock(this.schemaCache)
				{
					// cannot resolve column since more
					// than 1 database.
					if (this.schemaCache.GetState() != 3)
					{
						ok = false;
						goto colmissing;
					}

					ItemList<CachedTable> tbls = this.schemaCache.GetTables();
					for (int i = 0; i < tbls.Size(); ++i)
					{
						CachedTable tbl = tbls.ItemAt(i);
						// A single stale table voids the whole result, even after earlier tables
						// supplied items.
						if (tbl.IsOlderThan(expires))
						{
							ok = false;
							goto colmissing;
						}						

						if (category == null)
						{
							// cannot resolve column since number
							// of tables inside database is
							// greather than one.
							if (tbl.GetState() != 3)
							{
								ok = false;
								goto colmissing;
							}

							ItemList<CachedQuery> cat = tbl.GetQueries();
							for (int j = 0; j < cat.Size(); ++j)
							{
								CachedQuery cato = cat.ItemAt(j);
								if (cato.IsOlderThan(expires))
								{
									ok = false;
									goto colmissing;
								}

								ItemList<TableInfo> cols = cato.GetIndexes(cata, expires);
								// A catalog with no matching indexes is skipped rather than
								// failing; only an empty total after the loop fails.
								if (cols == null)
								{
									continue;
								}
								cache.AddRange(cols);
							}
							// The count covers items from all tables walked so far, so a later
							// table with none still passes if an earlier table supplied some.
							if (cache.Size() == 0)
							{
								ok = false;
								goto colmissing;
							}
						}
						else
						{
							CachedQuery cato = tbl.FindQuery(category);
							// When a category is named, a catalog node that is missing, stale or
							// returns a null list fails the whole call.
							if (cato == null || (cato != null && cato.IsOlderThan(expires)))
							{
								ok = false;
								goto colmissing;
							}
							ItemList<TableInfo> cols = cato.GetIndexes(cata, expires);
							if (cols == null)
							{
								ok = false;
								goto colmissing;
							}
							cache.AddRange(cols);
						}
					}
				}
			}
			else
			{
				// The table node is found and its age checked before its lock is taken.
				CachedTable dbset = this.schemaCache.FindTable(database);
				if (dbset == null || (dbset != null && dbset.IsOlderThan(expires)))
				{
					ok = false;
					goto colmissing;
				}
				lock(dbset)
				{
					if (category == null)
					{
						// cannot resolve column since number
						// of tables inside database is
						// greather than one.
						if (dbset.GetState() != 3)
						{
							ok = false;
							goto colmissing;
						}

						ItemList<CachedQuery> cat = dbset.GetQueries();
						for (int j = 0; j < cat.Size(); ++j)
						{
							CachedQuery cato = cat.ItemAt(j);
							if (cato.IsOlderThan(expires))
							{
								ok = false;
								goto colmissing;
							}

							ItemList<TableInfo> cols = cato.GetIndexes(cata, expires);
							if (cols == null)
							{
								continue;;
							}
							cache.AddRange(cols);
						}
						// Example: three catalogs with no matching indexes give an empty list, so
						// null is returned instead of an empty array.
						if (cache.Size() == 0)
						{
							ok = false;
							goto colmissing;
						}						
					}
					else
					{
						CachedQuery catset = dbset.FindQuery(category);
						if (catset == null || (catset != null && catset.IsOlderThan(expires)))
						{
							ok = false;
							goto colmissing;
						}
						ItemList<TableInfo> cols = catset.GetIndexes(cata, expires);
						if (cols == null)
						{
							ok = false;
							goto colmissing;
						}
						cache.AddRange(cols);
					}
				}
			}

			// ok alone decides between null and an array; an empty list with ok still true yields
			// an empty array.
			colmissing:

			return (!ok) ? null : cache.ToArray();
		}

		/// <summary>
		/// Places items as StoreAssets does, but adds them to each catalog node's column list
		/// through MarkColumnsLoaded and AddColumns, the list FindAssets reads.
		/// </summary>
		public void AppendAssets(string database, string category, string cata, TableInfo[] columns)
		{
			if (database == null || category == null)
			{
				// put the columns into the correct category
				// inside the correct database
				for (int i = 0; i < columns.Length; ++i)
				{
					TableInfo column = columns[i];
					string db = (database == null) ? column.GetDatabase() : database;
					string cat = (category == null) ? column.GetCatalog() : category;

					if (db == null)
						db = this.dataSource.GetDataSourceName();
					if (cat == null)
						cat = this.dataSource.GetDatabaseName();

					lock(this.schemaCache)
					{
						// remove the database from cache
						this.schemaCache.MarkLoaded(database);
					}

					CachedTable tableSet = this.schemaCache.FindTable(db);
					if (tableSet == null)
					{
						lock(this.schemaCache)
						{
							// remove the database from cache
							this.schemaCache.MarkLoaded(database);

							tableSet = this.schemaCache.AddTable(db);
						}

					}

					CachedQuery table = tableSet.FindQuery(cat);
					if (table == null)
					{
						lock (tableSet)
						{
							tableSet.MarkQueriesLoaded(category);
							table = tableSet.AddQuery(cat);
						}
					}
					else
					{
						lock (tableSet)
						{
							tableSet.MarkQueriesLoaded(category);
						}
					}

					lock(table)
					{
						// The column set is marked first, then the single item is added.
						table.MarkColumnsLoaded(cata);
						table.AddColumns(cata, new TableInfo[] {columns[i]});
					}
				}
			}
			else
			{
				// simply put the columns into the category given.
				CachedTable tableSet = this.schemaCache.FindTable(database);
				if (tableSet == null)
				{
					lock(this.schemaCache)
					{
						// remove the database from cache
						this.schemaCache.MarkLoaded(database);

						tableSet = this.schemaCache.AddTable(database);
					}
				}
				CachedQuery table = tableSet.FindQuery(category);
				if (table == null)
				{
					lock (tableSet)
					{
						tableSet.MarkQueriesLoaded(category);
						table = tableSet.AddQuery(category);
					}
				}

				lock(table)
				{
					table.MarkColumnsLoaded(cata);
					table.AddColumns(cata, columns);
				}
			}
		}

		/// <summary>
		/// Reads the column lists filled by AppendAssets, with the same null and empty rules as
		/// GetAssets.
		/// </summary>
		public TableInfo[] FindAssets(string database, string category, string cata, int expires)
		{
			bool ok = true;
			ItemList<TableInfo> cache = new ItemList<TableInfo>();
			if (database == null)
			{
				lock(this.schemaCache)
				{
					// cannot resolve column since more
					// than 1 database.
					if (this.schemaCache.GetState() != 3)
					{
						ok = false;
						goto colmissing;
					}

					ItemList<CachedTable> tbls = this.schemaCache.GetTables();
					for (int i = 0; i < tbls.Size(); ++i)
					{
						CachedTable tbl = tbls.ItemAt(i);
						if (tbl.IsOlderThan(expires))
						{
							ok = false;
							goto colmissing;
						}						

						if (category == null)
						{
							// cannot resolve column since number
							// of tables inside database is
							// greather than one.
							if (tbl.GetState() != 3)
							{
								ok = false;
								goto colmissing;
							}

							ItemList<CachedQuery> cat = tbl.GetQueries();
							for (int j = 0; j < cat.Size(); ++j)
							{
								CachedQuery cato = cat.ItemAt(j);
								if (cato.IsOlderThan(expires))
								{
									ok = false;
									goto colmissing;
								}

								// A null column result is skipped; the count check after the loop
								// catches a call that found none.
								ItemList<TableInfo> cols = cato.GetColumns(cata, expires);
								if (cols == null)
								{
									continue;
								}
								cache.AddRange(cols);
							}
							if (cache.Size() == 0)
							{
								ok = false;
								goto colmissing;
							}
						}
						else
						{
							CachedQuery cato = tbl.FindQuery(category);
							if (cato == null || (cato != null && cato.IsOlderThan(expires)))
							{
								ok = false;
								goto colmissing;
							}
							ItemList<TableInfo> cols = cato.GetColumns(cata, expires);
							if (cols == null)
							{
								ok = false;
								goto colmissing;
							}
							cache.AddRange(cols);
						}
					}
				}
			}
			else
			{
				CachedTable dbset = this.schemaCache.FindTable(database);
				if (dbset == null || (dbset != null && dbset.IsOlderThan(expires)))
				{
					ok = false;
					goto colmissing;
				}
				lock(dbset)
				{
					if (category == null)
					{
						// cannot resolve column since number
						// of tables inside database is
						// greather than one.
						if (dbset.GetState() != 3)
						{
							ok = false;
							goto colmissing;
						}

						ItemList<CachedQuery> cat = dbset.GetQueries();
						for (int j = 0; j < cat.Size(); ++j)
						{
							CachedQuery cato = cat.ItemAt(j);
							if (cato.IsOlderThan(expires))
							{
								ok = false;
								goto colmissing;
							}

							ItemList<TableInfo> cols = cato.GetColumns(cata, expires);
							if (cols == null)
							{
								continue;
							}
							cache.AddRange(cols);
						}
						if (cache.Size() == 0)
						{
							ok = false;
							goto colmissing;
						}						
					}
					else
					{
						CachedQuery catset = dbset.FindQuery(category);
						if (catset == null || (catset != null && catset.IsOlderThan(expires)))
						{
							ok = false;
							goto colmissing;
						}
						ItemList<TableInfo> cols = catset.GetColumns(cata, expires);
						if (cols == null)
						{
							ok = false;
							goto colmissing;
						}
						cache.AddRange(cols);
					}
				}
			}

			colmissing:

			return (!ok) ? null : cache.ToArray();
		}

		/// <summary>
		/// Stores ProcedureInfo items as constraints of catalog nodes, placed as in StoreAssets;
		/// GetMedia reads them back.
		/// </summary>
		public void StoreMedia(string database, string category, string cata, ProcedureInfo[] columns)
		{
			if (database == null || category == null)
			{
				// put the columns into the correct cata
				// inside the correct database
				for (int i = 0; i < columns.Length; ++i)
				{
					ProcedureInfo column = columns[i];
					string db = (database == null) ? column.GetDatabase() : database;
					string cat = (category == null) ? column.GetCatalog() : category;

					if (db == null)
						db = this.dataSource.GetDataSourceName();
					if (cat == null)
						cat = this.dataSource.GetDatabaseName();

					lock(this.schemaCache)
					{
						// remove the database from cache
						this.schemaCache.MarkLoaded(database);
					}

					CachedTable tableSet = this.schemaCache.FindTable(db);
					if (tableSet == null)
					{
						lock(this.schemaCache)
						{
							// remove the database from cache
							this.schemaCache.MarkLoaded(database);

							tableSet = this.schemaCache.AddTable(db);
						}

					}

					CachedQuery table = tableSet.FindQuery(cat);
					if (table == null)
					{
						lock (tableSet)
						{
							tableSet.MarkQueriesLoaded(category);
							table = tableSet.AddQuery(cat);
						}
					}
					else
					{
						lock (tableSet)
						{
							tableSet.MarkQueriesLoaded(category);
						}
					}

					lock(table)
					{
						table.MarkConstraintsLoaded(cata);
						// The constraint set is marked, then the item is added in a one-element
						// array.
						table.AddConstraints(cata, new ProcedureInfo[] {columns[i]});
					}
				}
			}
			else
			{
				// simply put the columns into the category given.
				CachedTable tableSet = this.schemaCache.FindTable(database);
				if (tableSet == null)
				{
					lock(this.schemaCache)
					{
						// remove the database from cache
						this.schemaCache.MarkLoaded(database);

						tableSet = this.schemaCache.AddTable(database);
					}
				}
				CachedQuery table = tableSet.FindQuery(category);
				if (table == null)
				{
					lock (tableSet)
					{
						tableSet.MarkQueriesLoaded(category);
						table = tableSet.AddQuery(category);
					}
				}

				lock(table)
				{
					table.MarkConstraintsLoaded(cata);
					table.AddConstraints(cata, columns);
				}
			}
		}

		/// <summary>
		/// Walks the tree as GetAssets does, but over constraint lists; a stale node, a state other
		/// than 3 or a missing named catalog gives null.
		/// </summary>
		public ProcedureInfo[] GetMedia(string database, string category, string cata, int expires)
		{
			bool ok = true;
			ItemList<ProcedureInfo> cache = new ItemList<ProcedureInfo>();
			if (database == null)
			{
				lock(this.schemaCache)
				{
					// cannot resolve column since more
					// than 1 database.
					if (this.schemaCache.GetState() != 3)
					{
						ok = false;
						goto colmissing;
					}

					ItemList<CachedTable> tbls = this.schemaCache.GetTables();
					for (int i = 0; i < tbls.Size(); ++i)
					{
						CachedTable tbl = tbls.ItemAt(i);
						if (tbl.IsOlderThan(expires))
						{
							ok = false;
							goto colmissing;
						}						

						if (category == null)
						{
							// cannot resolve column since number
							// of tables inside database is
							// greather than one.
							if (tbl.GetState() != 3)
							{
								ok = false;
								goto colmissing;
							}

							ItemList<CachedQuery> cat = tbl.GetQueries();
							for (int j = 0; j < cat.Size(); ++j)
							{
								CachedQuery cato = cat.ItemAt(j);
								if (cato.IsOlderThan(expires))
								{
									ok = false;
									goto colmissing;
								}

								ItemList<ProcedureInfo> cols = cato.GetConstraints(cata, expires);
								if (cols == null)
								{
									continue;
								}
								cache.AddRange(cols);
							}
							if (cache.Size() == 0)
							{
								ok = false;
								goto colmissing;
							}
						}
						else
						{
							CachedQuery cato = tbl.FindQuery(category);
							if (cato == null || (cato != null && cato.IsOlderThan(expires)))
							{
								ok = false;
								goto colmissing;
							}
							ItemList<ProcedureInfo> cols = cato.GetConstraints(cata, expires);
							if (cols == null)
							{
								ok = false;
								goto colmissing;
							}
							cache.AddRange(cols);
						}
					}
				}
			}
			else
			{
				CachedTable dbset = this.schemaCache.FindTable(database);
				if (dbset == null || (dbset != null && dbset.IsOlderThan(expires)))
				{
					ok = false;
					goto colmissing;
				}
				lock(dbset)
				{
					if (category == null)
					{
						// cannot resolve column since number
						// of tables inside database is
						// greather than one.
						if (dbset.GetState() != 3)
						{
							ok = false;
							goto colmissing;
						}

						ItemList<CachedQuery> cat = dbset.GetQueries();
						for (int j = 0; j < cat.Size(); ++j)
						{
							CachedQuery cato = cat.ItemAt(j);
							if (cato.IsOlderThan(expires))
							{
								ok = false;
								goto colmissing;
							}

							ItemList<ProcedureInfo> cols = cato.GetConstraints(cata, expires);
							if (cols == null)
							{
								continue;
							}
							cache.AddRange(cols);
						}
						if (cache.Size() == 0)
						{
							ok = false;
							goto colmissing;
						}						
					}
					else
					{
						CachedQuery catset = dbset.FindQuery(category);
						if (catset == null || (catset != null && catset.IsOlderThan(expires)))
						{
							ok = false;
							goto colmissing;
						}
						ItemList<ProcedureInfo> cols = catset.GetConstraints(cata, expires);
						if (cols == null)
						{
							ok = false;
							goto colmissing;
						}
						cache.AddRange(cols);
					}
				}
			}

			colmissing:

			return (!ok) ? null : cache.ToArray();
		}

		/// <summary>
		/// Purges only the page table and the schema tree; style and script entries stay stored and
		/// are screened out by IsExpired when read.
		/// </summary>
		public void PurgeExpired(int expires)
		{
			PurgeEntries(pageCache, expires);
			PurgeSchema(this.schemaCache, expires);
		}
	}
}
