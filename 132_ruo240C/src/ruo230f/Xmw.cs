/*
 * Keeps metadata query results (catalogs, schemas, tables, procedures, functions, columns,
 * parameters, indexes and keys) in Xms instances, which are held in a static map keyed by an
 * upper-cased string from the connection, so every Xmw whose key matches shares one Xms. Each read
 * method first asks the Xms, through x with an XmG level and names, whether that level may be
 * served. When it may not, the method throws XBd("Expired", kind); otherwise it returns the stored
 * array, or null, and logs the count. Write methods hand the array to the Xms and then, for most
 * kinds, record the level through O with an Xmj flag. K, vb, vY and vm invalidate or reset those
 * entries, either for one key or, in vm's case, for every key at once.
 */
using System;
namespace ruo230f
{
	internal sealed class Xmw : Xdp, XdX, Xdd
	{
		/// <summary>
		/// Seconds-or-other unit as read from the "schemacacheduration" setting, default 3600; it
		/// is passed to each Xms this instance creates or rebuilds.
		/// </summary>
		private int cacheDuration;
		/// <summary>
		/// Key of the table the previous column belonged to; it survives between calls, so the
		/// first column of a new column batch is compared with the last table of the previous one.
		/// </summary>
		private string lastTableKey;
		/// <summary>
		/// Static, so entries are shared by every Xmw in the process; the map is replaced, not
		/// cleared, by vm, and its entries are added or swapped only while storagesLock is held.
		/// </summary>
		private static dYw<string, Xms> storages = new dYw<string, Xms>();
		private static readonly object storagesLock = new object();
		private mj logger;
		/// <summary>
		/// Storage key for this instance, filled once by GetStorageKey.
		/// </summary>
		protected internal string k;
		protected internal th bxb;
		/// <summary>
		/// The cast to th throws InvalidCastException when connection is not a th. bxb must be set
		/// before ReadCacheDuration and GetStorageKey, which both read it.
		/// </summary>
		public Xmw(Yt connection) : base(connection)
		{
			bxb
				= (th)connection;
			cacheDuration = ReadCacheDuration(3600);
			k = GetStorageKey();
			logger = connection.Ti();
		}

		/// <summary>
		/// Acts only on an Xms that already exists for k; when none was created yet, nothing
		/// happens and none is created.
		/// </summary>
		public override void vb()
		{
			Xms storage;
			lock (storagesLock)
			{
				if (storages.ContainsKey(k))
				{
					storage = storages.g(k);
					storage.x();
				}
			}
		}
				
		/// <summary>
		/// Like vb, but calls n on the existing Xms; a missing entry is skipped silently.
		/// </summary>
		public override void vY()
		{
			Xms storage;
			lock (storagesLock)
			{
				if (storages.ContainsKey(k))
				{
					storage = storages.g(k);
					storage.n();
				}
			}
		}
				
		public override long vr()
		{
			return XBX.C;
		}
				
		/// <summary>
		/// The container and object names pick which XmG levels of this Xms are passed to k;
		/// combinations not listed leave the cache unchanged.
		/// </summary>
		public override void K(string catalog, string schema, string table, string containerType, string objectType)
		{
			Log(2, "Clear cached object container: {0}, type: {1}, object: {2}.{3}.",
				table, objectType, catalog, schema);
			// s() runs first, so an entry for k exists when the ROOT branch checks, unless vm
			// replaced the map in between.
			Xms storage = s();
			// Equals on containerType throws NullReferenceException when it is null; the ROOT test
			// is case-sensitive.
			if (containerType.Equals("ROOT"))
			{
				lock (storagesLock)
				{
					if (storages.ContainsKey(k))
					{
						Xms current = storages.g(k);
						// The whole entry is swapped for the object returned by current.k, built
						// with this instance's bxb and cacheDuration, so other Xmw instances with
						// the same key see the new object too.
						storages.M(k, current.k(bxb, cacheDuration));
					}
					return;
				}
			}
			if (containerType.Equals("CATALOG") || containerType.Equals("SCHEMA"))
			{
				// CATALOG and SCHEMA both clear level 0 with no names and then call y on the same
				// Xms.
				storage.k((XmG)0, null, null, null);
				storage.y();
			}
			else
			{
				if (peU.O(containerType, "TABLE"))
				{
					// Here objectType must not be null. Levels used: COLUMNS 6, INDEXES 7,
					// PRIMARYKEYS 10, IMPORTED_FOREIGNKEYS 11, EXPORTED_FOREIGNKEYS 12.
					if (objectType.Equals("COLUMNS"))
					{
						storage.k((XmG)6, catalog, schema, table);
					}
					else
					{
						if (objectType.Equals("INDEXES"))
						{
							storage.k((XmG)7, catalog, schema, table);
						}
						else
						{
							if (objectType.Equals("PRIMARYKEYS"))
							{
								storage.k((XmG)10, catalog, schema, table);
							}
							else
							{
								if (objectType.Equals("IMPORTED_FOREIGNKEYS"))
								{
									storage.k((XmG)11, catalog, schema, table);
								}
								else
								{
									if (objectType.Equals("EXPORTED_FOREIGNKEYS"))
									{
										storage.k((XmG)12, catalog, schema, table);
									}
									else
									{
										// "*" clears all five table-level kinds in turn for the
										// same catalog, schema and table.
										if (objectType.Equals("*"))
										{
											storage.k((XmG)6, catalog, schema, table);
											storage.k((XmG)7, catalog, schema, table);
											storage.k((XmG)10, catalog, schema, table);
											storage.k((XmG)11, catalog, schema, table);
											storage.k((XmG)12, catalog, schema, table);
										}
									}
								}
							}
						}
					}
				}
				else
				{
					if (peU.O(containerType, "PROCEDURE"))
					{
						storage.k((XmG)8, catalog, schema, table);
					}
					else
					{
						if (peU.O(containerType, "FUNCTION"))
						{
							storage.k((XmG)9, catalog, schema, table);
						}
					}
				}
			}
		}
				
		/// <summary>
		/// Dropping the map affects every Xmw, since the field is static; the next s() call in any
		/// instance creates a fresh Xms.
		/// </summary>
		public override void vm()
		{
			lock (storagesLock)
			{
				storages = new dYw<string, Xms>();
			}
			Log(2, "MemoryMetadataStorage ", "Reset cached objects.");
		}
				
		public override dci[] vi()
		{
			Xms storage = s();
			// Catalog reads are gated on level 0 with no names; a false answer becomes an XBd
			// exception rather than a null return.
			if (!storage.x((XmG)0, null, null, null))
			{
				throw new XBd("Expired", "Catalogs");
			}
			dci[] catalogs = storage.P();
			// A null array is still returned to the caller; only the log line differs.
			if (catalogs != null)
			{
				Log(3, "Retrieved cached catalogs, count: {0}.",
					qr.Oj(catalogs.Length));
			}
			else
			{
				Log(3, "Retrieved cached catalogs failed.");
			}
			return catalogs;
		}
				
		/// <summary>
		/// catalogs must not be null, since its Length is read for the log line.
		/// </summary>
		public override void HY(dci[] catalogs)
		{
			Xms storage = s();
			storage.C(catalogs);
			storage.O((XmG)0, null, null, null, (Xmj)2);
			Log(3, "Cached catalogs, count: {0}.", qr.Oj(catalogs.Length));
		}
				
		public override dXN[] Hb(string catalog)
		{
			Xms storage = s();
			if (!storage.x((XmG)0, null, null, null))
			{
				throw new XBd("Expired", "Schemas");
			}
			dXN[] schemas = storage.J(catalog);
			if (schemas != null)
			{
				Log(3, "Retrieved cached schemas for '{0}', cached count: {1}.",
					catalog, qr.Oj(schemas.Length));
			}
			else
			{
				Log(3, "Retrieved cached schemas for '{0}' failed.",
					catalog);
			}
			return schemas;
		}
				
		public override void Tp(string catalog, dXN[] schemas)
		{
			Xms storage = s();
			// Level 0 is recorded only when at least one schema came back. An empty array skips it
			// but still records level 1 for the catalog below.
			if (schemas.Length > 0)
			{
				bool restrictCatalogs = bxb.oG((dcV)156, false);
				storage.B(catalog, schemas);
				// Flag 2 when catalog is null or option 156 is false, otherwise 1; e.g. catalog
				// "A" with option 156 set gives 1.
				storage.O((XmG)0, null, null, null, (Xmj)(catalog == null || !restrictCatalogs ? 2 : 1));
			}
			storage.O((XmG)1, catalog, null, null, (Xmj)2);
			Log(3, "Cached schemas for '{0}', count: {1}.",
				catalog, qr.Oj(schemas.Length));
		}
				
		public override dXo[] ND(string catalog, string schema, string table, string[] tableTypes)
		{
			Xms storage = s();
			if (!storage.x((XmG)0, null, null, null))
			{
				throw new XBd("Expired", "Tables");
			}
			dXo[] tables = storage.J(catalog, schema, table, tableTypes);
			if (tables != null)
			{
				Log(3, "Retrieved cached tables for '{0}.{1}.{2}', results count: {3}.",
					catalog, schema, table, qr.Oj(tables.Length));
			}
			else
			{
				Log(3, "Retrieved cached tables for '{0}.{1}.{2}' failed.",
					catalog, schema, table);
			}
			return tables;
		}
				
		/// <summary>
		/// The flags written here depend on whether "Tables" is in option 102 and on options 156
		/// and 157. Level 2 is always recorded at the end, even when tables is empty.
		/// </summary>
		public override void u(string catalog, string schema, string table, string[] tableTypes, dXo[] tables)
		{
			Xms storage = s();
			if (tables.Length > 0)
			{
				storage.F(catalog, schema, tables);
				// When qr.cN finds "Tables" in the option 102 array (result above -1), levels 0
				// and 1 are both recorded with flag 2 and no catalog name.
				if (qr.cN((string[])bxb.Tz((dcV)102), "Tables") > -1)
				{
					storage.O((XmG)0, null, null, null, (Xmj)2);
					storage.O((XmG)1, null, null, null, (Xmj)2);
				}
				else
				{
					bool restrictCatalogs = bxb.oG((dcV)156, false);
					bool restrictSchemas = bxb.oG((dcV)157, false);
					storage.O((XmG)0, null, null, null, (Xmj)(restrictCatalogs ? 1 : 2));
					storage.O((XmG)1, catalog, null, null, (Xmj)(restrictSchemas ? 1 : 2));
					// n(2, 2) runs only when nothing narrowed the query. For example, catalog,
					// schema, table and tableTypes all null qualify; a table name "T" or any
					// tableTypes array prevents it.
					if (!(restrictCatalogs && catalog != null || restrictSchemas && schema != null || table != null || tableTypes != null))
					{
						storage.n((XmG)2, (Xmj)2);
					}
				}	
			}
			// Flag 2 for a query without a table name, 1 for a single-table query.
			storage.O((XmG)2, catalog, schema, tableTypes, (Xmj)(table == null ? 2 : 1));
			Log(3, "Cached tables for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, table, qr.Oj(tables.Length));
		}
				
		/// <summary>
		/// Stores one table under its own catalog and schema. Level 2 is recorded with a
		/// one-element type array from table.y() and flag 1.
		/// </summary>
		public override void Hr(dXo table)
		{
			Xms storage = s();
			string catalog = table.s();
			string schema = table.l();
			storage.F(catalog, schema, new dXo[] { table });
			storage.O((XmG)2, catalog, schema, new string[] { table.y() }, (Xmj)1);
			Log(3, "Cached specified table '{0}.{1}.{2}'.",
				table.s(), table.l(), table.J());
		}
				
		public override dXt[] op(string catalog, string schema, string procedure)
		{
			Xms storage = s();
			if (!storage.x((XmG)0, null, null, null))
			{
				throw new XBd("Expired", "Procedures");
			}
			dXt[] procedures = storage.x(catalog, schema, procedure);
			if (procedures != null)
			{
				Log(3, "Retrieved cached procedures for '{0}.{1}.{2}, result count: {3}.'",
					catalog, schema, procedure, qr.Oj(procedures.Length));
			}
			else
			{
				Log(3, "Retrieved cached procedures for '{0}.{1}.{2}' failed.",
					catalog, schema, procedure);
			}
			return procedures;
		}
				
		public override void Nc(string catalog, string schema, string procedure, dXt[] procedures)
		{
			Xms storage = s();
			storage.d(catalog, schema, procedures);
			// The procedure name is not part of the level-4 record; only whether it was null
			// changes the flag.
			storage.O((XmG)4, catalog, schema, null, (Xmj)(procedure == null ? 2 : 1));
			Log(3, "Cached procedures for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, procedure, qr.Oj(procedures.Length));
		}
				
		public override dXt[] oW(string catalog, string schema, string function)
		{
			Xms storage = s();
			if (!storage.x((XmG)0, null, null, null))
			{
				throw new XBd("Expired", "Functions");
			}
			dXt[] functions = storage.A(catalog, schema, function);
			if (functions != null)
			{
				Log(3, "Retrieved cached functions for '{0}.{1}.{2}, result count: {3}.'",
					catalog, schema, function, qr.Oj(functions.Length));
			}
			else
			{
				Log(3, "Retrieved cached functions for '{0}.{1}.{2}' failed.",
					catalog, schema, function);
			}
			return functions;
		}
				
		public override void Nu(string catalog, string schema, string function, dXt[] functions)
		{
			Xms storage = s();
			storage.y(catalog, schema, functions);
			// Mirrors Nc with level 5: the function name only decides between flags 2 and 1.
			storage.O((XmG)5, catalog, schema, null, (Xmj)(function == null ? 2 : 1));
			Log(3, "Cached functions for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, function, qr.Oj(functions.Length));
		}
				
		public override dcN[] oH(string catalog, string schema, string table)
		{
			Xms storage = s();
			// Columns are gated per table on level 6 with the full names, unlike tables,
			// procedures and functions, which check level 0.
			if (!storage.x((XmG)6, catalog, schema, table))
			{
				throw new XBd("Expired", "Columns");
			}
			dcN[] columns = storage.k(catalog, schema, table);
			if (columns != null)
			{
				Log(3, "Retrieved cached columns for '{0}.{1}.{2}', result count: {3}.",
					catalog, schema, table, qr.Oj(columns.Length));
			}
			else
			{
				Log(3, "Retrieved cached columns for '{0}.{1}.{2}' failed.",
					catalog, schema, table);
			}
			return columns;
		}
				
		public override void NL(string catalog, string schema, string table, dcN[] columns)
		{
			Xms storage = s();
			bool cachePerTable;
			// Per-table caching is forced when "Columns" appears in option 102; otherwise option 3
			// decides, default false.
			if (qr.cN((string[])bxb.Tz((dcV)102), "Columns") > -1)
			{
				cachePerTable = true;
			}
			else
			{
				cachePerTable = bxb.oG((dcV)3, false);
			}
			if (cachePerTable)
			{
				// The filtered array returned by CacheColumnsPerTable is not used here; only its
				// writes to storage matter.
				CacheColumnsPerTable(columns, storage, catalog, schema, table);
			}
			else
			{
				// Without per-table caching the whole array is stored under the requested names,
				// which may be null or partial.
				storage.g(catalog, schema, table, columns);
			}
			Log(3, "Cached columns for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, table, qr.Oj(columns.Length));
		}
				
		/// <summary>
		/// Same choice as NL, but the three names come from tableName's M, P and U values.
		/// </summary>
		public override void TW(Xao tableName, dcN[] columns)
		{
			Xms storage = s();
			bool cachePerTable;
			if (qr.cN((string[])bxb.Tz((dcV)102), "Columns") > -1)
			{
				cachePerTable = true;
			}
			else
			{
				cachePerTable = bxb.oG((dcV)3, false);
			}	
			string catalog = tableName.M();
			string schema = tableName.P();
			string table = tableName.U();
			if (cachePerTable)
			{
				CacheColumnsPerTable(columns, storage, catalog, schema, table);
			}
			else
			{
				storage.g(catalog, schema, table, columns);
			}
			Log(3, "Cached specified columns for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, table, qr.Oj(columns.Length));
		}
				
		public override dXa[] ov(string catalog, string schema, string procedure)
		{
			Xms storage = s();
			// Procedure parameters are gated on level 8 with the procedure name in the table slot.
			if (!storage.x((XmG)8, catalog, schema, procedure))
			{
				throw new XBd("Expired", "Procedures");
			}
			dXa[] parameters = storage.h(catalog, schema, procedure);
			if (parameters != null)
			{
				Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.",
					catalog, schema, procedure, qr.Oj(parameters.Length));
			}
			else
			{
				Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.",
					catalog, schema, procedure);
			}
			return parameters;
		}
				
		public override void NK(string catalog, string schema, string procedure, dXa[] parameters)
		{
			Xms storage = s();
			storage.R(catalog, schema, procedure, parameters);
			Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, procedure, qr.Oj(parameters.Length));
		}
				
		public override dXa[] oS(string catalog, string schema, string function)
		{
			Xms storage = s();
			// Function parameters use level 9 the same way.
			if (!storage.x((XmG)9, catalog, schema, function))
			{
				throw new XBd("Expired", "Functions");
			}
			dXa[] parameters = storage.C(catalog, schema, function);
			if (parameters != null)
			{
				Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}', count: {3}.",
					catalog, schema, function, qr.Oj(parameters.Length));
			}
			else
			{
				Log(3, "Retrieved cached SpParameter for '{0}.{1}.{2}' failed.",
					catalog, schema, function);
			}
			return parameters;
		}
				
		public override void NX(string catalog, string schema, string function, dXa[] parameters)
		{
			Xms storage = s();
			storage.B(catalog, schema, function, parameters);
			Log(3, "Cached SpParameter for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, function, qr.Oj(parameters.Length));
		}
				
		public override dXp[] oD(string catalog, string schema, string table)
		{
			Xms storage = s();
			if (!storage.x((XmG)7, catalog, schema, table))
			{
				throw new XBd("Expired", "Indexes");
			}
			dXp[] indexes = storage.e(catalog, schema, table);
			if (indexes != null)
			{
				Log(3, "Retrieved cached indexes for '{0}.{1}.{2}', count: {3}.",
					catalog, schema, table, qr.Oj(indexes.Length));
			}
			else
			{
				Log(3, "Retrieved cached indexes for '{0}.{1}.{2}' failed.",
					catalog, schema, table);
			}
			return indexes;
		}
				
		public override dXs[] oE(string catalog, string schema, string table)
		{
			Xms storage = s();
			if (!storage.x((XmG)10, catalog, schema, table))
			{
				throw new XBd("Expired", "PrimaryKeys");
			}
			dXs[] primaryKeys = storage.M(catalog, schema, table);
			if (primaryKeys != null)
			{
				Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}', count: {3}.",
					catalog, schema, table, qr.Oj(primaryKeys.Length));
			}
			else
			{
				Log(3, "Retrieved cached primary keys for '{0}.{1}.{2}' failed.",
					catalog, schema, table);
			}
			return primaryKeys;
		}
				
		public override void Nq(string catalog, string schema, string table, dXs[] primaryKeys)
		{
			Xms storage = s();
			storage.w(catalog, schema, table, primaryKeys);
			Log(3, "Cached primary keys for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, table, qr.Oj(primaryKeys.Length));
		}
				
		public override dcz[] NE(string catalog, string schema, string table, int direction)
		{
			Xms storage = s();
			// Direction 1 selects level 11. Every other value, including 0 or 2, selects level 12.
			XmG level = ((direction == 1) ? (XmG)11 : ((XmG)12));
			if (!storage.x(level, catalog, schema, table))
			{
				throw new XBd("Expired", "ForeignKeys");
			}
			dcz[] foreignKeys = storage.A(catalog, schema, table, level);
			if (foreignKeys != null)
			{
				Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}', count: {3}.",
					catalog, schema, table, qr.Oj(foreignKeys.Length));
			}
			else
			{
				Log(3, "Retrieved cached foreign keys for '{0}.{1}.{2}' failed.",
					catalog, schema, table);
			}
			return foreignKeys;
		}
				
		public override void Na(string catalog, string schema, string table, dXp[] indexes)
		{
			Xms storage = s();
			storage.C(catalog, schema, table, indexes);
			Log(3, "Cached indexes for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, table, qr.Oj(indexes.Length));
		}
				
		public override void L(string catalog, string schema, string table, int direction, dcz[] foreignKeys)
		{
			Xms storage = s();
			// direction is passed through unchanged; only NE maps it to a level.
			storage.F(catalog, schema, table, direction, foreignKeys);
			Log(3, "Cached foreign keys for '{0}.{1}.{2}', count: {3}.",
				catalog, schema, table, qr.Oj(foreignKeys.Length));
		}
				
		/// <summary>
		/// Maps a level name to an XmG value and returns what storage.h gives for it. The literal
		/// is the receiver of Equals, so a null level falls through to null instead of throwing.
		/// </summary>
		public override object Ni(string level, string catalog, string schema, string name)
		{
			Xms storage = s();
			object result;
			if ("ROOT".Equals(level))
			{
				// ROOT maps to 13, a value no other method here uses.
				result = storage.h((XmG)13, catalog, schema, name);
			}
			else
			{
				if ("CATALOG".Equals(level))
				{
					result = storage.h((XmG)0, catalog, schema, name);
				}
				else
				{
					if ("SCHEMA".Equals(level))
					{
						result = storage.h((XmG)1, catalog, schema, name);
					}
					else
					{
						if ("TABLE".Equals(level))
						{
							result = storage.h((XmG)2, catalog, schema, name);
						}
						else
						{
							if ("VIEW".Equals(level))
							{
								result = storage.h((XmG)3, catalog, schema, name);
							}
							else
							{
								if ("PROCEDURE".Equals(level))
								{
									result = storage.h((XmG)4, catalog, schema, name);
								}
								else
								{
									if ("FUNCTION".Equals(level))
									{
										result = storage.h((XmG)5, catalog, schema, name);
									}
									else
									{
										if ("COLUMNS".Equals(level))
										{
											result = storage.h((XmG)6, catalog, schema, name);
										}
										else
										{
											if ("INDEXES".Equals(level))
											{
												result = storage.h((XmG)7, catalog, schema, name);
											}
											else
											{
												if ("PARAMETERS".Equals(level))
												{
													result = storage.h((XmG)8, catalog, schema, name);
												}
												else
												{
													if ("FUNC_PARAMETERS".Equals(level))
													{
														result = storage.h((XmG)9, catalog, schema, name);
													}
													else
													{
														if ("PRIMARYKEYS".Equals(level))
														{
															result = storage.h((XmG)10, catalog, schema, name);
														}
														else
														{
															if ("IMPORTED_FOREIGNKEYS".Equals(level))
															{
																result = storage.h((XmG)11, catalog, schema, name);
															}
															else
															{
																if ("EXPORTED_FOREIGNKEYS".Equals(level))
																{
																	result = storage.h((XmG)12, catalog, schema, name);
																}
																else
																{
																	result = null;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
				
		/// <summary>
		/// Same mapping as Ni but through storage.s. There is no ROOT case, so "ROOT" returns null
		/// here.
		/// </summary>
		public override object Nm(string level, string catalog, string schema, string name)
		{
			Xms storage = s();
			object result;
			if ("CATALOG".Equals(level))
			{
				result = storage.s((XmG)0, catalog, schema, name);
			}
			else
			{
				if ("SCHEMA".Equals(level))
				{
					result = storage.s((XmG)1, catalog, schema, name);
				}
				else
				{
					if ("TABLE".Equals(level))
					{
						result = storage.s((XmG)2, catalog, schema, name);
					}
					else
					{
						if ("VIEW".Equals(level))
						{
							result = storage.s((XmG)3, catalog, schema, name);
						}
						else
						{
							if ("PROCEDURE".Equals(level))
							{
								result = storage.s((XmG)4, catalog, schema, name);
							}
							else
							{
								if ("FUNCTION".Equals(level))
								{
									result = storage.s((XmG)5, catalog, schema, name);
								}
								else
								{
									if ("COLUMNS".Equals(level))
									{
										result = storage.s((XmG)6, catalog, schema, name);
									}
									else
									{
										if ("INDEXES".Equals(level))
										{
											result = storage.s((XmG)7, catalog, schema, name);
										}
										else
										{
											if ("PARAMETERS".Equals(level))
											{
												result = storage.s((XmG)8, catalog, schema, name);
											}
											else
											{
												if ("FUNC_PARAMETERS".Equals(level))
												{
													result = storage.s((XmG)9, catalog, schema, name);
												}
												else
												{
													if ("PRIMARYKEYS".Equals(level))
													{
														result = storage.s((XmG)10, catalog, schema, name);
													}
													else
													{
														if ("IMPORTED_FOREIGNKEYS".Equals(level))
														{
															result = storage.s((XmG)11, catalog, schema, name);
														}
														else
														{
															if ("EXPORTED_FOREIGNKEYS".Equals(level))
															{
																result = storage.s((XmG)12, catalog, schema, name);
															}
															else
															{
																result = null;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
				
		/// <summary>
		/// Returns defaultDuration when qr.Oz(value) holds or when qr.cl throws mF. In the latter
		/// case a message is also reported through bxb.NW before falling back.
		/// </summary>
		private int ReadCacheDuration(int defaultDuration)
		{
			string value = bxb.TY("schemacacheduration");
			int duration;
			if (!qr.Oz(value))
			{
				try
				{
					duration = qr.cl(value, defaultDuration);
				}
				catch (mF)
				{
					bxb.NW(3, Bq.Yg, "The QueryCache property requires a numeric value.",
						new object[]
						{
						});
					duration = defaultDuration;
				}
			}
			else
			{
				duration = defaultDuration;
			}
			return duration;
		}
				
		/// <summary>
		/// k is rebuilt only while qr.Oz(k) holds; after that the stored key is returned even if
		/// bxb.LB() later gives something else.
		/// </summary>
		private string GetStorageKey()
		{
			if (qr.Oz(k))
			{
				k = BuildStorageKey();
			}
			string key = k;
			return key;
		}
				
		/// <summary>
		/// Upper-casing makes two connections whose LB strings differ only in letter case share one
		/// Xms.
		/// </summary>
		private string BuildStorageKey()
		{
			string settings = bxb.LB();
			string key = settings.ToUpper();
			return key;
		}
				
		/// <summary>
		/// Returns the Xms for this key, creating it on first use. The lock is only entered when
		/// the first lookup finds nothing.
		/// </summary>
		internal Xms s()
		{
			string key = GetStorageKey();
			Xms storage = storages.g(key);
			if (storage != null)
			{
				return storage;
			}
			lock (storagesLock)
			{
				// Checked again inside the lock so two callers racing past the first lookup create
				// only one Xms; the loser gets the winner's instance.
				if (storages.ContainsKey(key))
				{
					storage = storages.g(key);
					return storage;
				}
				// The first Xmw to get here for a key fixes the bxb and cacheDuration that this
				// Xms keeps; later instances with the same key reuse it as is.
				storage = new Xms(bxb, cacheDuration);
				storages.M(key, storage);
				return storage;
			}
		}
				
		/// <summary>
		/// Stores each table's columns separately and returns only the groups whose first column
		/// matches the filters, concatenated in the order groups.Keys yields them.
		/// </summary>
		private dcN[] CacheColumnsPerTable(dcN[] columns, Xms storage, string catalog, string schema, string table)
		{
			XYX<dcN> matched = new XYX<dcN>();
			dYU<string, XYX<dcN>> groups = GroupColumnsByTable(columns);
			XYX<dcN> group;
			foreach (string key in groups.Keys)
			{
				group = groups.cL(key);
				if (storage != null)
				{
					// The group is stored under its first column's e(), A() and w() values, the
					// same three that GroupColumnsByTable passed to Xms.J. Every column of a group
					// shares the key built from them.
					storage.g(group.SL(0).e(), group.SL(0).A(), group.SL(0).w(), group.P(typeof(dcN)));
				}
				// A filter that qr.Oz accepts matches anything. For example, catalog null, schema
				// "S" and table null keep every group whose first column gives true for qr.cj
				// against "S".
				bool matches = (qr.Oz(catalog) || qr.cj(group.SL(0).e(), catalog))
					&& (qr.Oz(schema) || qr.cj(group.SL(0).A(), schema))
					&& (qr.Oz(table) || qr.cj(group.SL(0).w(), table));
				if (matches)
				{
					matched.y(group);
				}
			}
			dcN[] result = matched.P(typeof(dcN));
			return result;
		}
				
		private dYU<string, XYX<dcN>> GroupColumnsByTable(dcN[] columns)
		{
			// Keys compare case-insensitively with the current culture, so keys differing only in
			// letter case land in one group.
			dYU<string, XYX<dcN>> groups = new dYU<string, XYX<dcN>>(StringComparer.CurrentCultureIgnoreCase);
			foreach (dcN column in columns)
			{
				// Only the first column ever seen by this instance builds a key unconditionally;
				// after that a new key is built only when IsOtherTable reports a change.
				if (lastTableKey == null)
				{
					lastTableKey = Xms.J(column.e(), column.A(), column.w());
				}
				else
				{
					if (IsOtherTable(column.e(), column.A(), column.w()))
					{
						lastTableKey = Xms.J(column.e(), column.A(), column.w());
					}
				}
				// Columns of the same table arriving apart still join one group when Xms.J yields
				// the same key for them.
				if (groups.ContainsKey(lastTableKey))
				{
					groups.cL(lastTableKey).Add(column);
				}
				else
				{
					XYX<dcN> group = new XYX<dcN>();
					group.Add(column);
					groups.Wb(lastTableKey, group);
				}
			}
			dYU<string, XYX<dcN>> result = groups;
			return result;
		}
				
		/// <summary>
		/// Compares the given names with lastTableKey from the end: table first, then schema, then
		/// catalog. Each name is upper-cased before comparing, and zero characters in the key are
		/// skipped as separators. It returns true at the first mismatch. An empty schema is skipped
		/// when a catalog is given; when the names left are all empty, it returns true only if the key
		/// still has a non-zero character before the current position.
		/// </summary>
		private bool IsOtherTable(string catalog, string schema, string table)
		{
			// table must not be null, since its Length is read first. Comparison walks the table
			// name and the key from their last characters backwards.
			int index = table.Length - 1;
			int position = lastTableKey.Length - 1;
			while (index >= 0)
			{
				if (position < 0)
				{
					return true;
				}
				char current = lastTableKey[position];
				// A zero character consumes a key position but no name character.
				if (current == 0)
				{
					position--;
					continue;
				}
				else
				{
					// Only the name side is upper-cased, so the key is expected to hold upper-case
					// text already; for example, key ending "ORDERS" matches table "orders".
					if (current != char.ToUpper(table[index]))
					{
						return true;
					}
					index--;
					position--;
				}
			}
			if (qr.Oz(schema) && qr.Oz(catalog))
			{
				return position > 0 && lastTableKey[position] != 0;
			}
			else
			{
				// An empty schema skips straight to the catalog with position unchanged.
				index = qr.Oz(schema) ? -1 : schema.Length - 1;
				for (; index >= 0; )
				{
					if (position < 0)
					{
						return true;
					}
					char current = lastTableKey[position];
					if (current == 0)
					{
						position--;
						continue;
					}
					else
					{
						if (current != char.ToUpper(schema[index]))
						{
							return true;
						}
						index--;
						position--;
					}
				}
				if (qr.Oz(catalog))
				{
					return position > 0 && lastTableKey[position] != 0;
				}
				else
				{
					index = catalog.Length - 1;
					for (; index >= 0; )
					{
						if (position < 0)
						{
							return true;
						}
						char current = lastTableKey[position];
						if (current == 0)
						{
							position--;
							continue;
						}
						else
						{
							if (current != char.ToUpper(catalog[index]))
							{
								return true;
							}
							index--;
							position--;
						}
					}
					return position > 0 && lastTableKey[position] != 0;
				}
			}
		}
				
		/// <summary>
		/// Every log line here goes through this method, so nothing is logged when connection.Ti()
		/// returned null. The level number is passed on unchanged.
		/// </summary>
		private void Log(int level, string message, params object[] args)
		{
			if (logger != null)
			{
				logger.D(level, (BB)Bq.YH.g(bxb.Sj()), message, args);
			}
		}
	}
}
