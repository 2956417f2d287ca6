/*
 * Wraps an IMetadataSource and keeps two in-memory caches: table lists returned by GetIndexList
 * and column lists returned by GetProcedureList, both keyed by catalog, schema and table. Every
 * other Get and Save call passes straight to the source. The Load, Flush, Write, WriteBatch,
 * ReadProperty and stamp calls are forwarded only when the source is also a SchemaReaderBase2.
 * Write and WriteBatch seed the caches before forwarding, and LoadCatalogs empties the column
 * cache. Cache reads and writes happen under syncLock, and a cache miss calls the source while
 * that lock is held, so concurrent misses run one at a time.
 */
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class CachingMetadataProvider : SchemaReaderBase2
	{
		/// <summary>
		/// Table lists keyed by BuildKey(catalog, schema, table), plus the StringUtil.wF suffix
		/// over the table types when any are given. An empty array is a valid cached value, and
		/// CacheTables never stores null.
		/// </summary>
		private SyncHashtable<string, ITableEntry[]> tableCache;

		/// <summary>
		/// Column lists keyed by BuildKey(catalog, schema, table) alone. WriteBatch may store null
		/// or empty arrays here, but GetProcedureList treats either as a miss.
		/// </summary>
		private SyncHashtable<string, IColumnInfo[]> columnCache;

		/// <summary>
		/// Guards both caches so that a lookup and the store that follows it happen as one step.
		/// Monitor is reentrant, so CacheTables and CacheColumns can take the lock again while
		/// their caller already holds it.
		/// </summary>
		private object syncLock = new object();

		/// <summary>
		/// Backing metadata source; every uncached call ends up here.
		/// </summary>
		private IMetadataSource source;

		public CachingMetadataProvider(IMetadataSource metadataSource, ISessionContext session) : base(session)
		{
			this.source = metadataSource;
			this.tableCache = new SyncHashtable<string, ITableEntry[]>();
			this.columnCache = new SyncHashtable<string, IColumnInfo[]>();
		}

		public override void LoadMetadata()
		{
			// Sources that are only an IMetadataSource have no load step, so for them this call
			// does nothing.
			if (source is SchemaReaderBase2)
			{
				((SchemaReaderBase2)source).LoadMetadata();
			}
		}

		public override void LoadCatalogs()
		{
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				// Assigning lockObject inside the Enter call and testing lockTaken in finally
				// means Exit runs only when the lock was actually acquired.
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				// Only column lists are dropped here; cached table lists survive a catalog reload.
				this.columnCache.Clear();
				if (source is SchemaReaderBase2)
				{
					((SchemaReaderBase2)source).LoadCatalogs();
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public override void LoadObjects(string catalog, string schema, string table, string objectType, string filter)
		{
			if (source is SchemaReaderBase2)
			{
				((SchemaReaderBase2)source).LoadObjects(catalog, schema, table, objectType, filter);
			}
		}

		public override void Flush()
		{
			if (source is SchemaReaderBase2)
			{
				((SchemaReaderBase2)source).Flush();
			}
		}

		public override DataTypeEntry[] GetCatalogs()
		{
			DataTypeEntry[] catalogs = this.source.GetCatalogs();
			return catalogs;
		}

		public override IIndexInfo[] GetSchemas(string catalog)
		{
			IIndexInfo[] schemas = this.source.GetSchemas(catalog);
			return schemas;
		}

		public override ITableEntry[] GetIndexList(string catalog, string schema, string table, string[] tableTypes)
		{
			ITableEntry[] entries = null;
			bool lockTaken = false;
			object lockObject = null;
			ITableEntry[] found;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				// A hit includes an empty array, which is returned without asking the source; only
				// a missing key triggers the fetch.
				entries = this.FindCachedTables(catalog, schema, table, tableTypes);
				if (entries == null)
				{
					// The source is queried while syncLock is held, so every other cached lookup
					// waits for it. A null result is not cached, so the next call asks the source
					// again.
					entries = this.source.GetIndexList(catalog, schema, table, tableTypes);
					this.CacheTables(catalog, schema, table, tableTypes, entries);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			found = entries;
			return found;
		}

		public override IProcedureInfo[] GetKeyList(string catalog, string schema, string table)
		{
			IProcedureInfo[] keys = this.source.GetKeyList(catalog, schema, table);
			return keys;
		}

		public override IColumnInfo[] GetProcedureList(string catalog, string schema, string table)
		{
			IColumnInfo[] columns = null;
			bool lockTaken = false;
			object lockObject = null;
			IColumnInfo[] found;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				columns = this.FindCachedColumns(catalog, schema, table);
				// Unlike tables, an empty cached column list counts as a miss. A table with no
				// columns is therefore re-queried on every call: a cached empty array leads to
				// GetProcedureList on the source and a fresh Put of the non-null result.
				if (columns == null || columns.Length == 0)
				{
					columns = this.source.GetProcedureList(catalog, schema, table);
					this.CacheColumns(catalog, schema, table, columns);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			found = columns;
			return found;
		}

		public override IProcedureParameter[] GetConstraintList(string catalog, string schema, string table)
		{
			IProcedureParameter[] constraints = this.source.GetConstraintList(catalog, schema, table);
			return constraints;
		}

		public override IIndexEntry[] GetViewList(string catalog, string schema, string table)
		{
			IIndexEntry[] views = this.source.GetViewList(catalog, schema, table);
			return views;
		}

		public override ColumnRef[] GetSequenceList(string catalog, string schema, string table)
		{
			ColumnRef[] sequences = this.source.GetSequenceList(catalog, schema, table);
			return sequences;
		}

		public override IForeignKeyInfo[] GetSequenceValueList(string catalog, string schema, string table, int count)
		{
			IForeignKeyInfo[] values = this.source.GetSequenceValueList(catalog, schema, table, count);
			return values;
		}

		public override void SaveCatalogs(DataTypeEntry[] catalogs)
		{
			this.source.SaveCatalogs(catalogs);
		}

		public override void SaveColumns(string catalog, IIndexInfo[] schemas)
		{
			this.source.SaveColumns(catalog, schemas);
		}

		public override void SaveIndexes(string catalog, string schema, string table, string[] tableTypes, ITableEntry[] entries)
		{
			this.source.SaveIndexes(catalog, schema, table, tableTypes, entries);
		}

		public override void SaveKeys(string catalog, string schema, string table, IProcedureInfo[] keys)
		{
			this.source.SaveKeys(catalog, schema, table, keys);
		}

		public override void SaveProcedures(string catalog, string schema, string table, IColumnInfo[] columns)
		{
			this.source.SaveProcedures(catalog, schema, table, columns);
		}

		public override void SaveConstraints(string catalog, string schema, string table, IProcedureParameter[] constraints)
		{
			this.source.SaveConstraints(catalog, schema, table, constraints);
		}

		public override void SaveViews(string catalog, string schema, string table, IIndexEntry[] views)
		{
			this.source.SaveViews(catalog, schema, table, views);
		}

		public override void SaveSequences(string catalog, string schema, string table, ColumnRef[] sequences)
		{
			this.source.SaveSequences(catalog, schema, table, sequences);
		}

		public override void SaveSequenceValues(string catalog, string schema, string table, int count, IForeignKeyInfo[] values)
		{
			this.source.SaveSequenceValues(catalog, schema, table, count, values);
		}

		public override void Write(ITableEntry entry)
		{
			// The key is built from the entry's own M(), V() and W() values, with B() appended
			// when StringUtil.wF(B()) is false, and the entry is stored as a one-element array
			// under that key.
			string key = SchemaCache.BuildKey(entry.M(), entry.V(), entry.W());
			if (!StringUtil.wF(entry.B()))
			{
				key += entry.B();
			}
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				this.tableCache.Put(key, new ITableEntry[] { entry });
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			// Forwarding happens after the lock is released, so the source call does not block
			// cache readers.
			if (source is SchemaReaderBase2)
			{
				((SchemaReaderBase2)source).Write(entry);
			}
		}

		public override void WriteBatch(TableInfo table, IColumnInfo[] columns)
		{
			// The columns are cached under the table's I(), V(), A() key before forwarding, so a
			// later GetProcedureList with a matching key returns them without asking the source,
			// as long as the array is non-empty.
			string key = SchemaCache.BuildKey(table.I(), table.V(), table.A());
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				this.columnCache.Put(key, columns);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			if (source is SchemaReaderBase2)
			{
				((SchemaReaderBase2)source).WriteBatch(table, columns);
			}
		}

		public override object ReadProperty(string catalog, string schema, string table, string name)
		{
			object value;
			if (source is SchemaReaderBase2)
			{
				value = ((SchemaReaderBase2)source).ReadProperty(catalog, schema, table, name);
			}
			else
			{
				value = syncLock;
			}
			return value;
		}

		public override object ReadSetting(string catalog, string schema, string table, string name)
		{
			object value;
			// Settings are read only from a DbMetadataStorage source, not from any
			// SchemaReaderBase2.
			if (source is DbMetadataStorage)
			{
				value = ((DbMetadataStorage)source).ReadSetting(catalog, schema, table, name);
			}
			else
			{
				value = syncLock;
			}
			return value;
		}

		public override long GetCacheStamp()
		{
			long stamp;
			if (source is SchemaReaderBase2)
			{
				return ((SchemaReaderBase2)source).GetCacheStamp();
			}
			// Sources that are not a SchemaReaderBase2 report a stamp of 0.
			stamp = 0L;
			return stamp;
		}

		/// <summary>
		/// Stores a non-null table list. The key must be built exactly as in FindCachedTables, or
		/// the stored entries would never be found again.
		/// </summary>
		private void CacheTables(string catalog, string schema, string table, string[] tableTypes, ITableEntry[] entries)
		{
			string key;
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				if (entries != null)
				{
					key = SchemaCache.BuildKey(catalog, schema, table);
					if (tableTypes != null && tableTypes.Length > 0)
					{
						key += StringUtil.wF("\0", tableTypes);
					}
					this.tableCache.Put(key, entries);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Stores non-null column lists under BuildKey(catalog, schema, table), the same key that
		/// FindCachedColumns reads.
		/// </summary>
		private void CacheColumns(string catalog, string schema, string table, IColumnInfo[] columns)
		{
			string key;
			object lockObject = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncLock, ref lockTaken);
				if (columns != null)
				{
					key = SchemaCache.BuildKey(catalog, schema, table);
					this.columnCache.Put(key, columns);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// ContainsKey is checked before Get so that a missing key yields null, which callers treat
		/// as a miss. It is called only with syncLock already held.
		/// </summary>
		private ITableEntry[] FindCachedTables(string catalog, string schema, string table, string[] tableTypes)
		{
			string key = SchemaCache.BuildKey(catalog, schema, table);
			if (tableTypes != null && tableTypes.Length > 0)
			{
				key += StringUtil.wF("\0", tableTypes);
			}
			ITableEntry[] entries;
			if (this.tableCache.ContainsKey(key))
			{
				entries = this.tableCache.Get(key);
			}
			else
			{
				entries = null;
			}
			return entries;
		}

		/// <summary>
		/// Same lookup for columns; it is called only with syncLock held.
		/// </summary>
		private IColumnInfo[] FindCachedColumns(string catalog, string schema, string table)
		{
			string key = SchemaCache.BuildKey(catalog, schema, table);
			IColumnInfo[] columns;
			if (this.columnCache.ContainsKey(key))
			{
				columns = this.columnCache.Get(key);
			}
			else
			{
				columns = null;
			}
			return columns;
		}
	}
}
