/*
 * Implements xd and xM with fixed answers for most members: metadata lookups return empty arrays,
 * parent lookups return null and lifecycle calls do nothing. Only ReadColumns, ExecuteReader, the
 * scope calls and the quoting and type-name helpers reach the cache. ExecuteReader decides per
 * query whether to open a reader or run the SQL and report an affected-row count.
 */
using System;
using System.Data;

namespace DbBatchProcessing { 
	internal class StubDataProvider : xd, xM {
		YiG cache;
		st							owner;
		
		public StubDataProvider(st owner,YiG cache) {
		    this.owner = owner;
		    this.cache = cache;
		}
		
		public Kj GetConnectionInfo() {
		    Kj info = this.owner.Er();
		    return info;
		}
		
		public void SetParent(xM parent) { }
		
		public xM GetParent() {
		    xM parent = null;
		    return parent;
		}
		
		/// <summary>
		/// Throws InvalidCastException unless newOwner is an st.
		/// </summary>
		public void SetOwner(ep newOwner) {
		    this.owner = (st)((object)newOwner);
		}
		
		public bool IsEnabled() {
		    bool enabled = true;
		    return enabled;
		}
		
		public void SetFlag(bool flag) {}
		
		public void Initialize() {}
		
		public void Close() {}
		
		public void Flush() {}
		
		public int GetMaxDepth() {
		    int depth = 0;
		    return depth;
		}
		
		public void SetDepth(int depth) {}
		
		public string[] GetTableNames() {
		    string[] names = new string[0];
		    return names;
		}
		
		public Kf[] GetColumns(string table) {
		    Kf[] result = new Kf[0];
		    return result;
		}
		
		public Kv[] GetIndexes(string catalog,string schema,string table) {
		    Kv[] result = new Kv[0];
		    return result;
		}
		
		public Kv[] GetForeignKeys(string catalog,string schema,string table) {
		    Kv[] result = new Kv[0];
		    return result;
		}
		
		public KG[] ReadColumns(string catalog,string schema,string table) {
		    // The table name is bracket-quoted with ] doubled, so a]b becomes [a]]b] and null
		    // gives []. reader.Lw runs in finally even when LZ throws.
		    tM query = tM.S("SELECT * FROM [" + (table ?? "").Replace("]","]]") + "]");
		    eB reader = this.ExecuteReader(new Kh(query,1),null,2);
		    try {
			return reader.LZ();
		    } finally {
			reader.Lw();
		    } 
		}
		
		public KO[] GetViews(string catalog,string schema,string table) {
		    KO[] result = new KO[0];
		    return result;
		}
		
		public Kc[] GetParameters(string catalog,string schema,string table) {
		    Kc[] result = new Kc[0];
		    return result;
		}
		
		public Kp[] GetTriggers(string catalog,string schema,string table) {
		    Kp[] result = new Kp[0];
		    return result;
		}
		
		public eB CreateReader(Kh command) {
		    eB reader = null;
		    return reader;
		}
		
		/// <summary>
		/// Sets awv to false in the cache options, then brackets the work with cache.G and, in
		/// finally, cache.x. Queries that RequiresDirectReader accepts return a reader; all others
		/// run through cache.c, and the count comes back wrapped as Nx.
		/// </summary>
		public virtual eB ExecuteReader(Kh command,KA parameters,int behavior) {
		    YGG options = this.cache.u();
		    options.awv = false;
		    this.cache.O(options);
		    this.cache.G();
		    try {
				tM query = command.H();
				string sql = this.cache.q(query);
				if(RequiresDirectReader(query,owner)) {
				    eB reader = OpenReader(this.cache,this.owner,sql,query.N().e(),parameters,behavior);
				    return reader;
				}
				int affected = this.cache.c(sql,parameters);
				Nx result = new Nx(affected);
				return result;
		    } finally {
			this.cache.x();
		    }
		}
		
		public void Begin() {}
		
		public void BeginScope() {
		    this.cache.G();
		}
		
		public void EndScope() {
		    this.cache.x();
		}
		
		public void Validate() { }
		
		public xd GetParentProvider() {
		    xd parent = null;
		    return parent;
		}
		
		/// <summary>
		/// Without a cache or J(), the name is wrapped in brackets as is, with no escaping;
		/// GetColumnTypeName likewise falls back to Text.
		/// </summary>
		public string QuoteIdentifier(string name) {
		    string quoted;
		    if(this.cache != null && this.cache.J() != null) {
		    	quoted = this.cache.J().c(name);
		    }else {
		    	quoted = "[" + name + "]";
		    }
		    return quoted;
		}
		
		public string GetColumnTypeName(bool flag,int type,int size,int precision,int scale) {
		    string typeName;
		    if(this.cache != null && this.cache.J() != null) {
				typeName = this.cache.J().M(flag,type,size,precision,scale);
		    }else {
				typeName = "Text";
		    }
		    return typeName;
		}
		
		/// <summary>
		/// Calls cache.G a second time and adds CommandBehavior.KeyInfo, which asks for key column
		/// metadata. cache.x is called here only when opening fails.
		/// </summary>
		private static eB OpenReader(YiG cache,st owner,string sql,string tableName,KA parameters,int behavior) {
		    try {
				cache.G();
				System.Data.IDataReader reader = cache.P(sql,(CommandBehavior)behavior | CommandBehavior.KeyInfo,parameters);
				ed result = new ed(reader,-1,null);
				return result;
		    } catch(Exception ex) {
				cache.x();
				throw ex;
		    }
		}
		
		/// <summary>
		/// A reader is needed when owner.EE() holds or any of the four query parts is set;
		/// otherwise the SQL is run without one.
		/// </summary>
		private static bool RequiresDirectReader(tM query,st owner) {
		    if(owner.EE()) {
		    	return true;
		    }
		    bool result = query.k() != null || query.HI() != null || query.HE() != null || query.Hb() != null;
		    return result;
		}
	};
}
