/*
 * Sits in front of an ICatalogProvider and keeps two in-memory caches, one for foreign keys and
 * one for routines, in synchronized tables guarded by one lock. Every other read and every Set
 * call goes straight to the wrapped source. GetForeignKeys and GetRoutines look in their cache
 * first and, on a miss, ask the source and store what it returns. Execute and Dispatch write
 * entries directly and then forward. Initialize, Reset2, QueryObjects and Close reach the source
 * only when it is itself a SchemaReaderBase. Reset2 empties the routine cache but leaves foreign
 * key entries in place.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Management;
using System.Security.Cryptography;

namespace QueryEngine
{
	internal sealed class CachingMetadataProvider : SchemaReaderBase
	{
		private ICatalogProvider source;

		/// <summary>
		/// Keyed by ScopedRegistry.BuildKey of three name parts. When a column list is given, the
		/// StringUtil.mQ result over that list is appended; when the entry comes from Execute, the
		/// alias is appended instead.
		/// </summary>
		private SynchronizedTable<string, CacheKey[]> foreignKeyCache;

		/// <summary>
		/// Keyed by ScopedRegistry.BuildKey of the three name parts alone.
		/// </summary>
		private SynchronizedTable<string, ColumnMetadata[]> routineCache;

		/// <summary>
		/// One lock guards both caches. Monitor is reentrant, so GetForeignKeys can call
		/// CacheForeignKeys while it already holds the lock. ExecuteQuery and ExecuteCommand also
		/// return this object when the source is not of the type they forward to.
		/// </summary>
		private object syncRoot = new object();

		public CachingMetadataProvider(ICatalogProvider b, IConnectionSettings c) : base(c)
		{
			this.source = b;
			this.foreignKeyCache = new SynchronizedTable<string, CacheKey[]>();
			this.routineCache = new SynchronizedTable<string, ColumnMetadata[]>();
		}

		public override void Initialize()
		{
			if (this.source is SchemaReaderBase)
			{
				((SchemaReaderBase)this.source).Initialize();
			}
		}

		/// <summary>Clear the cached routines and the underlying cache</summary> 
		public override void Reset2()
		{
			// Holding the lock keeps GetRoutines from refilling the routine cache between the
			// clear and the forwarded reset.
			object e = this.syncRoot;
			Monitor.Enter(e);
			try
			{
				this.routineCache.Clear();
				if (this.source is SchemaReaderBase)
				{
					((SchemaReaderBase)this.source).Reset2();
				}
			}
			finally
			{
				Monitor.Exit(e);
			}
		}

		public override void QueryObjects(string b, string c, string e, string f, string i)
		{
			if (this.source is SchemaReaderBase)
			{
				((SchemaReaderBase)this.source).QueryObjects(b, c, e, f, i);
			}
		}

		public override void Close()
		{
			if (this.source is SchemaReaderBase)
			{
				((SchemaReaderBase)this.source).Close();
			}
		}

		public override TypeNameKey[] GetSchemas()
		{
			TypeNameKey[] schemas = this.source.GetSchemas();
			return schemas;
		}

		public override NamedDescriptor[] GetColumns(string b)
		{
			NamedDescriptor[] columns = this.source.GetColumns(b);
			return columns;
		}

		/// <summary>Return the foreign keys, from the cache when present</summary> 
		public override CacheKey[] GetForeignKeys(string b, string c, string e, string[] f)
		{
			CacheKey[] keys = null;
			Monitor.Enter(this.syncRoot);
			try
			{
				keys = this.GetCachedForeignKeys(b, c, e, f);
				// Any cached array, even an empty one, counts as a hit here.
				if (keys == null)
				{
					keys = this.source.GetForeignKeys(b, c, e, f);
					// CacheForeignKeys skips a null result, so a source that returns null is asked
					// again on the next call.
					this.CacheForeignKeys(b, c, e, f, keys);
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			return keys;
		}

		public override ModuleDescriptor[] GetTriggers(string b, string c, string e)
		{
			ModuleDescriptor[] triggers = this.source.GetTriggers(b, c, e);
			return triggers;
		}

		/// <summary>Return the routines, from the cache when present</summary> 
		public override ColumnMetadata[] GetRoutines(string b, string c, string e)
		{
			ColumnMetadata[] routines = null;
			Monitor.Enter(this.syncRoot);
			try
			{
				routines = this.GetCachedRoutines(b, c, e);
				// Unlike foreign keys, an empty cached array counts as a miss, so an empty routine
				// list is fetched from the source on every call.
				if (routines == null || (int)routines.Length == 0)
				{
					routines = this.source.GetRoutines(b, c, e);
					this.CacheRoutines(b, c, e, routines);
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			return routines;
		}

		public override ScanSettings[] GetConstraints(string b, string c, string e)
		{
			ScanSettings[] constraints = this.source.GetConstraints(b, c, e);
			return constraints;
		}

		public override ColumnSpec[] GetChecks(string b, string c, string e)
		{
			ColumnSpec[] checks = this.source.GetChecks(b, c, e);
			return checks;
		}

		public override IndexDefinition[] GetUsers(string b, string c, string e)
		{
			IndexDefinition[] users = this.source.GetUsers(b, c, e);
			return users;
		}

		public override FieldDefinition[] GetPrivileges(string b, string c, string e, int f)
		{
			FieldDefinition[] privileges = this.source.GetPrivileges(b, c, e, f);
			return privileges;
		}

		public override void SetSchemas(TypeNameKey[] b)
		{
			this.source.SetSchemas(b);
		}

		public override void SetColumns(string b, NamedDescriptor[] c)
		{
			this.source.SetColumns(b, c);
		}

		public override void SetForeignKeys(string b, string c, string e, string[] f, CacheKey[] i)
		{
			this.source.SetForeignKeys(b, c, e, f, i);
		}

		public override void SetTriggers(string b, string c, string e, ModuleDescriptor[] f)
		{
			this.source.SetTriggers(b, c, e, f);
		}

		public override void SetRoutines(string b, string c, string e, ColumnMetadata[] f)
		{
			this.source.SetRoutines(b, c, e, f);
		}

		public override void SetConstraints(string b, string c, string e, ScanSettings[] f)
		{
			this.source.SetConstraints(b, c, e, f);
		}

		public override void SetChecks(string b, string c, string e, ColumnSpec[] f)
		{
			this.source.SetChecks(b, c, e, f);
		}

		public override void SetUsers(string b, string c, string e, IndexDefinition[] f)
		{
			this.source.SetUsers(b, c, e, f);
		}

		public override void SetPrivileges(string b, string c, string e, int f, FieldDefinition[] i)
		{
			this.source.SetPrivileges(b, c, e, f, i);
		}

		/// <summary>Cache a foreign key in memory, then pass it on</summary> 
		public override void Execute(CacheKey b)
		{
			// The key is BuildKey of schema, table and column. The alias is appended with no
			// separator when StringUtil.yv on it returns false.
			string empty = ScopedRegistry.BuildKey(b.GetSchema(), b.GetTable(), b.GetColumn());
			string str = b.GetAlias();
			if (!StringUtil.yv(str))
			{
				empty = string.Concat(empty, str);
			}
			Monitor.Enter(this.syncRoot);
			try
			{
				// The key is stored as a one-element array under the lock.
				this.foreignKeyCache.Swap(empty, new CacheKey[] { b });
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			// Forwarding happens after the lock is released, so the source's own Execute runs
			// outside syncRoot.
			if (this.source is SchemaReaderBase)
			{
				((SchemaReaderBase)this.source).Execute(b);
			}
		}

		/// <summary>Cache routine metadata in memory, then pass it on</summary> 
		public override void Dispatch(QueryField b, ColumnMetadata[] c)
		{
			string str = ScopedRegistry.BuildKey(b.GetSchemaName(), b.GetTableName(), b.GetColumnName());
			Monitor.Enter(this.syncRoot);
			try
			{
				// Stored under the three-part key as given, null or empty arrays included;
				// GetRoutines treats either of those as a miss.
				this.routineCache.Swap(str, c);
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
			if (this.source is SchemaReaderBase)
			{
				((SchemaReaderBase)this.source).Dispatch(b, c);
			}
		}

		public override object ExecuteQuery(string b, string c, string e, string f)
		{
			object result;
			if (this.source is SchemaReaderBase)
			{
				result = ((SchemaReaderBase)this.source).ExecuteQuery(b, c, e, f);
			}
			else
			{
				result = this.syncRoot;
			}
			return result;
		}

		public override object ExecuteCommand(string b, string c, string e, string f)
		{
			object result;
			// Unlike its neighbours, this checks for DbMetadataStorage rather than
			// SchemaReaderBase.
			if (this.source is DbMetadataStorage)
			{
				result = ((DbMetadataStorage)this.source).ExecuteCommand(b, c, e, f);
			}
			else
			{
				result = this.syncRoot;
			}
			return result;
		}

		public override long GetRowCount()
		{
			if (this.source is SchemaReaderBase)
			{
				return ((SchemaReaderBase)this.source).GetRowCount();
			}
			// Zero when the source is not a SchemaReaderBase.
			return (long)0;
		}

		/// <summary>Store foreign keys in the cache</summary> 
		private void CacheForeignKeys(string b, string c, string e, string[] f, CacheKey[] i)
		{
			string empty;
			Monitor.Enter(this.syncRoot);
			try
			{
				// A null array is never cached, so it never becomes a stored miss.
				if (i != null)
				{
					empty = ScopedRegistry.BuildKey(b, c, e);
					// A null or empty column list leaves the bare three-part key. Otherwise the
					// StringUtil.mQ result over the names with "\0" is appended.
					if (f != null && (int)f.Length > 0)
					{
						empty = string.Concat(empty, StringUtil.mQ("\0", f));
					}
					this.foreignKeyCache.Swap(empty, i);
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
		}

		/// <summary>Store routines in the cache</summary> 
		private void CacheRoutines(string b, string c, string e, ColumnMetadata[] f)
		{
			string str;
			Monitor.Enter(this.syncRoot);
			try
			{
				if (f != null)
				{
					str = ScopedRegistry.BuildKey(b, c, e);
					this.routineCache.Swap(str, f);
				}
			}
			finally
			{
				Monitor.Exit(this.syncRoot);
			}
		}

		/// <summary>Get cached foreign keys</summary> 
		private CacheKey[] GetCachedForeignKeys(string b, string c, string e, string[] f)
		{
			// Must build the key exactly as CacheForeignKeys does, or stored entries are never
			// found. It runs under syncRoot from GetForeignKeys, which keeps the ContainsKey and
			// GetItem pair consistent.
			string empty = ScopedRegistry.BuildKey(b, c, e);
			CacheKey[] item;
			if (f != null && (int)f.Length > 0)
			{
				empty = string.Concat(empty, StringUtil.mQ("\0", f));
			}
			if (this.foreignKeyCache.ContainsKey(empty))
			{
				item = this.foreignKeyCache.GetItem(empty);
			}
			else
			{
				item = null;
			}
			return item;
		}

		/// <summary>Get cached routines</summary> 
		private ColumnMetadata[] GetCachedRoutines(string b, string c, string e)
		{
			ColumnMetadata[] item;
			// Same key shape as CacheRoutines and Dispatch.
			string str = ScopedRegistry.BuildKey(b, c, e);
			if (this.routineCache.ContainsKey(str))
			{
				item = this.routineCache.GetItem(str);
			}
			else
			{
				item = null;
			}
			return item;
		}
	}
}
