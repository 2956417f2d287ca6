/*
 * Keeps an in-memory, layered cache of database schema metadata. SchemaCache maps connection keys
 * to ConnectionSchema, each of those maps database keys to DatabaseSchema, and DatabaseSchema
 * holds procedures, functions and ObjectGroup buckets of named tables or views. Writes enter
 * through RegisterConnection, which creates missing connection and database entries on the way
 * down. Invalidation enters through ApplyRequest and is passed down level by level until the kind
 * matches: there a null name clears the level and a name removes one entry by copy-and-swap.
 * Queries go down the same path, most levels answer null instead of an empty list unless their
 * load state is Live, and a null from below voids the whole result. All containers are
 * SyncDictionary, whose members lock the dictionary itself, so callers can lock it too around
 * compound steps and enumeration.
 */
using System;
using System.Collections.Specialized;

namespace DataProvider
{
	/// <summary>
	/// Top level of the cache: connection entries keyed by SchemaCache2.ToUpperKey, a load
	/// timestamp used by IsStale, and a LoadState that decides whether unnamed or unmatched
	/// connection queries are answered or reported as null.
	/// </summary>
	sealed
	class SchemaCache
	{
		/// <summary>
		/// Milliseconds from Clock.GetMilliseconds at the first registration after construction or
		/// MarkStale; -1 means unset, which makes IsStale report false.
		/// </summary>
		private long loadedAt;
		private SchemaContext context;
		/// <summary>
		/// Replaced by a new dictionary on removal and on a full clear, so a reference taken
		/// earlier may point at a dictionary that is no longer current.
		/// </summary>
		private SyncDictionary connections;
		/// <summary>
		/// Only CacheRefreshMode.Live is tested here: it lets QueryObjects answer an unnamed
		/// connection query. ApplyRequest sets Cached or None.
		/// </summary>
		public	CacheRefreshMode	LoadState;
		public SchemaCache(SchemaContext a)
		{
			this.LoadState = CacheRefreshMode.None;
			this.context = a;
			this.loadedAt = -1;
			this.connections = new SyncDictionary();
		}
		
		/// <summary>
		/// Invalidates cached entries. For CacheKind.Connection, a name c drops that one connection
		/// and marks the cache Cached, while a null c clears every connection, resets the context's
		/// states and sets None. Any other kind is forwarded with f and i to the named connection,
		/// or to all of them when c is null; an unknown name does nothing.
		/// </summary>
		public void ApplyRequest(  CacheKind  a,  string  c,  string  f,  string  i)
		{
		 	string b;
		 	SyncDictionary e;
		 	ConnectionSchema h;
		 	
		 	bool 	l = (a == CacheKind.Connection);
		 	
		 	if (l == true)
		 	{
		 	    l = (c == null);
		 	
		 	    if (l == false)
		 	    {
		 	        b = SchemaCache2.ToUpperKey(c);
		 	
		 	        l = (this.connections.ContainsKey(b) == false);
		 	
		 	        if (l == false)
		 	        {
		 	            // Removes from a copy and then swaps it in, so code already enumerating
		 	            // the old dictionary under its lock keeps a stable view.
		 	            e = this.connections.Clone();
		 	
		 	            e.RemoveEntry(b);
		 	
		 	            connections = e;
		 	
		 	            // A partial removal leaves the cache Cached rather than Live, so later
		 	            // unnamed connection queries return null.
		 	            this.LoadState = CacheRefreshMode.Cached;
		 	        }
		 	    }
		 	    else
		 	    {
		 	        // A full clear also resets the shared context's four states, including the
		 	        // ConnectionState that QueryObjects and CollectDatabaseObjects read.
		 	        this.context.ResetStates();
		 	        this.connections = new SyncDictionary();
		 	        this.LoadState = CacheRefreshMode.None;
		 	    }
		 	}
		 	else
		 	{
		 	    l = (c == null);
		 	    
		 	    if (l == false) 
		 	    {
		 	        h = this.GetConnection(c);
		 	
		 	        if (h != null)
		 	        {
		 	            h.ApplyToDatabases(a  , f, i);
		 	        }
		 	    }
		 	    else
		 	    {
		 	        // GetAllConnections returns a snapshot list, so each ApplyToDatabases call
		 	        // runs outside the dictionary lock.
		 	        using (ItemEnumerator<ConnectionSchema> p = this.GetAllConnections().CreateEnumerator())
		 	        {
		 	            while (p.MoveNext())
		 	            {
		 	                h = p.Current;
		 	                h.ApplyToDatabases(a, f, i);
		 	            }
		 	        }
		 	    }
		 	}
		}
		/// <summary>
		/// Clears the timestamp; IsStale then returns false until RegisterConnection records a new
		/// one.
		/// </summary>
		public void MarkStale() 
		{
			this.loadedAt = -1;
		}
		
		
		/// <summary>
		/// Normalizes a with SchemaCache2.ToUpperKey, the same key form used when storing, and
		/// returns null when no entry has that key.
		/// </summary>
		public ConnectionSchema GetConnection(  string  a)
		{
			ConnectionSchema d = null;
			string g = SchemaCache2.ToUpperKey(a);
			
			bool j = this.connections.ContainsKey(g);
		
			if (j == true) 
			{
				d = (ConnectionSchema)this.connections.GetValue(g);
			}
			
			return    d;
			
		}
		
		

		/// <summary>
		/// Copies the values into a new list while holding the dictionary's lock, since
		/// SyncDictionary.GetEnumerator takes no lock; callers then iterate the copy freely.
		/// </summary>
		public RecordList2<ConnectionSchema> GetAllConnections()
		{
			RecordList2<ConnectionSchema> d = new RecordList2<ConnectionSchema>();
			
			lock (this.connections) 
			{
				System.Collections.IDictionaryEnumerator c = this.connections.GetEnumerator();
				
				while (c.MoveNext())
				{
				    d.Add((ConnectionSchema)c.Value);
			    }
			}
		  
			return d;
		}

		/// <summary>
		/// For CacheKind.Connection, j itself is stored as the ConnectionSchema under c, replacing
		/// any existing one. Other kinds create a ConnectionSchema for c if needed, with a
		/// ProviderEntry named c, and pass a, f, i and j to its SetObject.
		/// </summary>
		public void RegisterConnection(  CacheKind  a,  string  c, string f,
		                string i,  object  j)
		{
			string n = SchemaCache2.ToUpperKey(c);
			ConnectionSchema l = null;
			
			// Stamps the load time only on the first registration after construction or MarkStale,
			// so IsStale measures age from the earliest entry of this load.
			bool o = (this.loadedAt < 0);
			
			if (o == true)
			{
				this.loadedAt = Clock.GetMilliseconds();
			}
			
			o = (a == CacheKind.Connection);
			
			if (o == true)
			{
				o = this.connections.ContainsKey(n);
				
				// OrderedDictionary.Add throws on an existing key, so the old entry is removed
				// first.
				if (o == true)
				{
				    this.connections.RemoveEntry(n);
				}
				this.connections.AddEntry(n, (ConnectionSchema)j);
			}
			else
			{
				o = this.connections.ContainsKey(n);
				
				if (o == false)
				{
					l = new ConnectionSchema(new ProviderEntry(c, null), this.context);
					l.SetObject(a , f, i, j);
					
					this.connections.AddEntry(n, l);
				}else
				{
				    l = (ConnectionSchema)this.connections.GetValue(n);
				    l.SetObject(a, f, i, j);
				}
			}
		}

		/// <summary>
		/// c selects one connection, or all of them when null; a picks what is returned; f, i and j
		/// are passed down. For CacheKind.Connection it returns each match's ProviderEntry,
		/// otherwise the CollectDatabaseObjects results of each match. Null means the cache cannot
		/// answer: no name was given and LoadState is not Live, or nothing matched.
		/// </summary>
		public	RecordList2<object>	QueryObjects(  CacheKind  a,  string  c,
		                               string f, string i,  string[]  j)
		{
			RecordList2<ConnectionSchema> l = new RecordList2<ConnectionSchema>();
			ConnectionSchema n;
			RecordList2<object> q;

			bool o = (c == null);
			
			if (o == false)
			{
				n = this.GetConnection(c);
				o = (n != null);
				
				if (o == true)
				{
				    l.Add(n);
				}
			}
			else
			{
				l.AddAll(this.GetAllConnections());
			}
			
			o = (CacheKind.Connection  ==  a);
			
			if (o == true)
			{
				// Example: c is null and LoadState is Cached, so the answer is null; with
				// LoadState Live and no connections stored, an empty list is returned instead.
				o = ((c != null) || (this.LoadState == CacheRefreshMode.Live));
				
				if (o == false)
				{
					q = null;

				}
				else
				{
				    o = ((l.Length() != 0) || (this.LoadState == CacheRefreshMode.Live));
				    
				    if (o == false)
				    {
						q = null;
				    }
				    else
				    {
						RecordList2<object> p = new RecordList2<object>();
						
						using (ItemEnumerator<ConnectionSchema> s = l.CreateEnumerator())
						{
							while (s.MoveNext())
							{
								n = s.Current;
							    p.Add(n.GetDataSource());
							}
					    }
					
						q = p;
					}				
				}

			}
			else
			{
				// When the context's ConnectionState is Live and tables are asked for, both null
				// checks are skipped, so an empty connection list yields an empty list rather than
				// null.
				o = ((this.context.ConnectionState == CacheRefreshMode.Live) & (a == CacheKind.Table));
				
				if (o == false)
				{
					o = ((c != null) || (this.LoadState == CacheRefreshMode.Live));
					
					if (o == false)
					{
					    return null;
					}
					// Unlike the connection branch, an empty match list gives null here even when
					// LoadState is Live.
					o = (l.Length() == 0);
					
					if (o == true)
					{
					    return null;
					}

				}
				
				RecordList2<object> p = new RecordList2<object>();
				
				using (ItemEnumerator<ConnectionSchema> s = l.CreateEnumerator())
				{
					while (s.MoveNext())
					{
						n = s.Current;
					    
					    RecordList2<object> r;
					    
					    // A null from any connection makes the whole answer null, discarding
					    // results already gathered from the others.
					    r = n.CollectDatabaseObjects(a, f, i, j);
					
						o = (r == null);
						
						if (o == true)
						{
						    return null;
						}
						p.AddAll(r);
					}
			    }
				
				q = p;
			}

       		return q;
		}
		
		// Whether the Cache is older than or not
		public	bool	IsStale(  int  a)
		{
			bool f;
			bool i;
			
			// The age limit a is in seconds. No recorded load time or a negative a gives false;
			// otherwise the elapsed milliseconds are compared with a * 1000. Example: loaded 45000
			// ms ago with a = 30 gives 45000 > 30000, so true; with a = 60 it is false.
			i = ((this.loadedAt < 0L) | (a < 0));
			
			if (i == true)
			{
				f = false;
			}
			else
			{
				long c = Clock.GetMilliseconds() - this.loadedAt;
				f = (c > (long)(a * 1000));
			}
			
			return f;
		}
	}
}


namespace DataProvider
{
	/// <summary>
	/// One connection's cache: its ProviderEntry and the databases under it, keyed by
	/// SchemaCache2.ToUpperKey. LoadState is set by ApplyToDatabases and read by
	/// CollectDatabaseObjects.
	/// </summary>
	sealed
	class ConnectionSchema
	{
		public	CacheRefreshMode	LoadState;
		private SchemaContext	context;
		private ProviderEntry	dataSource;
		private SyncDictionary	databases;
		public ConnectionSchema(ProviderEntry a, SchemaContext c)
		{
			this.dataSource = a;
			this.context = c;
			this.LoadState = CacheRefreshMode.None;
			this.databases = new SyncDictionary();
		}
		
		
		
		public	ProviderEntry	GetDataSource()
		{
			ProviderEntry a = this.dataSource;
			return a;
			
		}
		
		/// <summary>
		/// Second level of invalidation. For CacheKind.Database, a name c removes that database by
		/// copy-and-swap and sets Cached, while a null c clears all databases and sets None. Other
		/// kinds go to ApplyRestriction with restriction f, on database c or on every database when
		/// c is null.
		/// </summary>
		public	void	ApplyToDatabases(  CacheKind  a,
		                  string  c,  string  f)
		{
			string 	g;
			SyncDictionary		i;
			DatabaseSchema 	n;	
			bool 	o = (a  == CacheKind.Database);
			
			if (o == true)
			{
				o = (c == null);
				
				if (o == false)
				{
				    g = SchemaCache2.ToUpperKey(c);
				    o = (this.databases.ContainsKey(g) == false);
				   
					if (o == false)
					{
					    i = this.databases.Clone();
					    
					    i.RemoveEntry(g);
					    
					    this.databases = i;
					    
					    this.LoadState = CacheRefreshMode.Cached;
					}
				}
				else
				{
					this.databases = new SyncDictionary();
					this.LoadState = CacheRefreshMode.None;
				}
			}
			else
			{
				o = (c == null);
				
				if (o == true)
				{
				    using (ItemEnumerator<DatabaseSchema> p = this.GetAllDatabases().CreateEnumerator())
				    {
				        while (p.MoveNext())
				        {
				            n = p.Current;
				            n.ApplyRestriction(a, f);
				        }
				    }
				}
				else
				{
				    n = this.GetDatabase(c);
				    if (n != null)
				    {
				        n.ApplyRestriction(a, f);
				    }
				}
			}
		}
		
		public DatabaseSchema GetDatabase(  string  a)
		{
		
			DatabaseSchema c = null;
			string g = SchemaCache2.ToUpperKey(a);
			
			DatabaseSchema f;
			
			bool i = this.databases.ContainsKey(g);
			
			if (i == true) 
			{
				c = (DatabaseSchema)this.databases.GetValue(g);
			}
			
			f = c;
			
			return f;
			
		}
		

		private RecordList2<DatabaseSchema> GetAllDatabases()
		{
			RecordList2<DatabaseSchema> d = new RecordList2<DatabaseSchema>();
			
			lock (this.databases)
			{
				System.Collections.IDictionaryEnumerator c = this.databases.GetEnumerator();

				while (c.MoveNext())
				{
				    d.Add((DatabaseSchema)c.Value);
			    }
			}
		  
			return d;
		}

		/// <summary>
		/// Sets table load mode f on the groups named in c (all groups when c is null or starts
		/// with null) of database a, or of every database when a is null.
		/// </summary>
		public void LoadObjects(string a, string[] c, CacheRefreshMode f)
		{
			this.SetLoadState(CacheKind.Table, f, a, c);
		}
		/// <summary>
		/// Passes CacheKind.Procedure, so mode c becomes the procedure state of database a, or of
		/// all databases when a is null; a Live state is kept.
		/// </summary>
		public void RequestTables(string a, CacheRefreshMode c)
		{
			this.SetLoadState(CacheKind.Procedure, c, a, null);
		}
		/// <summary>
		/// Passes CacheKind.Function, so mode c becomes the function state of database a, or of all
		/// databases when a is null; a Live state is kept.
		/// </summary>
		public void RequestViews(string a, CacheRefreshMode c)
		{
			this.SetLoadState(CacheKind.Function, c, a, null);
		}
		/// <summary>
		/// For CacheKind.Database, f is the database name and g must be a FieldGroup; a fresh
		/// DatabaseSchema replaces any existing one, dropping its cached procedures, functions and
		/// groups. For other kinds, c names the database, which is created on demand, and f and g
		/// go to its AddObject.
		/// </summary>
		public void SetObject(CacheKind a, string c, string f, object g)
		{
			
			bool i = (a == CacheKind.Database);
			
			if (i == true)
			{
				i = this.databases.ContainsKey(SchemaCache2.ToUpperKey(f));
			
				if (i == false)
				{
				    this.databases.AddEntry(SchemaCache2.ToUpperKey(f), new DatabaseSchema((FieldGroup)g, this.context));
				}else
				{
				    this.databases.RemoveEntry(SchemaCache2.ToUpperKey(f));
	
				    this.databases.AddEntry(SchemaCache2.ToUpperKey(f), new DatabaseSchema((FieldGroup)g, this.context));
				}
			}
			else
			{
				DatabaseSchema j = null;
				string o = SchemaCache2.ToUpperKey(c);
				
				i = this.databases.ContainsKey(o);
				
				if (i == false)
				{
				    // The FieldGroup takes this connection's name from its ProviderEntry, or null
				    // when there is none.
				    j = new DatabaseSchema(new FieldGroup((this.dataSource == null) ? null : this.dataSource.GetName(), c, null), this.context);
					j.AddObject(a, f, g);
					this.databases.AddEntry(o, j);
				}
				else
				{
				    j = (DatabaseSchema)this.databases.GetValue(o);
					j.AddObject(a, f, g);
				}
			}
		}

		
		/// <summary>
		/// Mirrors SchemaCache.QueryObjects one level down: c selects one database or all of them.
		/// CacheKind.Database returns each database's FieldGroup; other kinds gather FetchObjects
		/// results, and any null among them makes the answer null.
		/// </summary>
		public	RecordList2<object>	CollectDatabaseObjects(  CacheKind  a,  string  c,
		                        string f, string[] g)
		{
			RecordList2<DatabaseSchema> i = new RecordList2<DatabaseSchema>();
			DatabaseSchema n;
			RecordList2<object> q;

			bool 	o = (c == null);
			
			if (o == false)
			{
				n = this.GetDatabase(c);
				o = (n != null);
				
				if (o == true)
				{
				    i.Add(n);
				}
			}
			else
			{
				i.AddAll(this.GetAllDatabases());
			}
			o = (CacheKind.Database  ==  a);
			
			if (o == true)
			{
				o = ((c != null) || (this.LoadState == CacheRefreshMode.Live));
				
				if (o == false)
				{
					q = null;

				}
				else
				{
				    o = ((i.Length() != 0) || (this.LoadState == CacheRefreshMode.Live));
				    
				    if (o == false)
				    {
						q = null;
				    }
				    else
				    {
						RecordList2<object> p = new RecordList2<object>();
						
						using (ItemEnumerator<DatabaseSchema> s = i.CreateEnumerator())
						{
							while (s.MoveNext())
							{
								n = s.Current;
							    p.Add(n.GetInfo());
							}
					    }
					
						q = p;
					}				
				}

			}
			else
			{
				o = ((this.context.ConnectionState == CacheRefreshMode.Live) & (a == CacheKind.Table));
				
				if (o == false)
				{
					o = ((c != null) || (this.LoadState == CacheRefreshMode.Live));
					if (o == false)
					{
					    return null;
					}
					// Here a Live LoadState lets an empty match list through, so the answer is an
					// empty list instead of null.
					o = ((i.Length() != 0) || (this.LoadState == CacheRefreshMode.Live));
					
					if (o == false)
					{
					    return null;
					}

				}
				
				RecordList2<object> p = new RecordList2<object>();
				
				using (ItemEnumerator<DatabaseSchema> s = i.CreateEnumerator())
				{
					while (s.MoveNext())
					{
						n = s.Current;
					    
					    RecordList2<object> r;
					    
					    r = n.FetchObjects(a, f, g);
					
						o = (r == null);
						
						if (o == true)
						{
						    return null;
						}
						p.AddAll(r);
					}
			    }
				
				q = p;
			}

       		return q;
		}
		
		/// <summary>
		/// Applies mode c for kind a to database f, or to all databases when f is null, working
		/// over a snapshot list; an unknown name is ignored.
		/// </summary>
		private	void	SetLoadState(CacheKind  a,  CacheRefreshMode  c,
		                  string  f,  string[]  g)
		{
			bool 	i = (f == null);
		
			if (i == true)
			{
				using (ItemEnumerator<DatabaseSchema> o = this.GetAllDatabases().CreateEnumerator())
				{
					while (o.MoveNext())
					{
						DatabaseSchema n = o.Current;
				    	n.ApplyLoadState(a, c, g);
					}
				}
			}
			else
			{
				DatabaseSchema j = this.GetDatabase(f);
				i = (j != null);

				if (i == true)
				{
				    j.ApplyLoadState(a, c, g);
				}
			}
			
		}
	}
}



namespace	DataProvider
{
	/// <summary>
	/// One database's cache: its FieldGroup, procedures and functions by normalized name with their
	/// own states, and one ObjectGroup for each table or view type reported by the context's
	/// SchemaInfo.
	/// </summary>
	sealed 
	class DatabaseSchema
	{
		private	CacheRefreshMode		procedureState;
		private	CacheRefreshMode 	functionState;
		private FieldGroup		info;
		private SchemaContext		context;
		private SyncDictionary		procedures;
		private SyncDictionary 	functions;
		private	SyncDictionary		groups;

		internal DatabaseSchema(FieldGroup a, SchemaContext c)
		{
			this.info = a;
			this.context = c;
			this.procedureState = CacheRefreshMode.None;
			this.functionState = CacheRefreshMode.None;	

			this.procedures = new SyncDictionary();
			this.functions = new SyncDictionary();

			this.groups = new SyncDictionary();
			
			{
			    IStringSource f =  this.context.SchemaInfo; 

			    int i;
			    // Group keys come from string.ToUpper, not SchemaCache2.ToUpperKey. A type name
			    // repeated across both arrays makes AddEntry throw, because OrderedDictionary
			    // rejects duplicate keys.
			    string[] g = f.GetTableTypes();
			    for (i=0; i<g.Length; i++)
			    {
			        this.groups.AddEntry(g[i].ToUpper(),
					         new ObjectGroup(g[i], this.context));
			    }

			    g = f.GetViewTypes();

				int n;

				for (n = 0; n < g.Length; n ++)
				{
				    this.groups.AddEntry(g[n].ToUpper(),
								 new ObjectGroup(g[n], this.context));
				}
			}
		}

		/// <summary>
		/// Shared lookup for procedures and functions: a null c returns every value, otherwise only
		/// the entry for c's key. Example: c = null with a = Cached gives null even if entries
		/// exist, while a = Live with no entries gives an empty list.
		/// </summary>
		private static RecordList2<object> FindEntries(CacheRefreshMode a, string c, SyncDictionary f)
		{
			RecordList2<object> g = new RecordList2<object>();
			bool q = (c == null);

			if (q == true)
			{
				// Locking the dictionary uses the same monitor as SyncDictionary's own lock(this),
				// so no AddEntry or RemoveEntry on it runs during the enumeration.
				lock (f)
				{
					System.Collections.IDictionaryEnumerator i = f.GetEnumerator();

					while (i.MoveNext())
					{
						g.Add(i.Value);
					}
				}
			}
			else
			{
				string o = SchemaCache2.ToUpperKey(c);
				q = f.ContainsKey(o);

				if (q == true)
				{
					g.Add(f.GetValue(o));
				}
			}

			RecordList2<object> p;

			q = ((c != null) || (a == CacheRefreshMode.Live));

			if (q == false)
			{
				p = null;
			}
			else
			{
				q = ((g.Length() != 0) || (a == CacheRefreshMode.Live));

				if (q == false)
				{
					p = null;
				}
				else
				{
					p = g;
				}
			}

			return p;
		}

		public FieldGroup	GetInfo()
		{
			FieldGroup a = this.info;
			return a;
		}
		/// <summary>
		/// Third level of invalidation. Table and View pass c to the SetRestriction of the group
		/// keyed "TABLE" or "VIEW", if it exists. Procedure and Function clear their dictionary and
		/// set None when c is null, or remove c's entry by copy-and-swap and set Cached. Other
		/// kinds do nothing.
		/// </summary>
		public	void	ApplyRestriction(CacheKind  a, string  c)
		{
			ObjectGroup f;
			string g;
			SyncDictionary i, n;
			bool o = (a == CacheKind.Table);
			if (o == true)
			{
				o = (this.groups.ContainsKey("TABLE") == false);
				if (o == false)
				{
					f = (ObjectGroup)this.groups.GetValue("TABLE");
					f.SetRestriction(c);
				}
			}
			else
			{
				o = (a == CacheKind.View);
				if (o == true)
				{
					o = (this.groups.ContainsKey("VIEW") == false);
					if (o == false)
					{
						f = (ObjectGroup)this.groups.GetValue("VIEW");
						f.SetRestriction(c);
					}
				}
				else
				{
					o = (a  ==  CacheKind.Procedure);
					if (o == true)
					{
						o = (c != null);
						if (o == false)
						{
							this.procedures = new SyncDictionary();
							this.procedureState = CacheRefreshMode.None;
						}
						else
						{
							g = SchemaCache2.ToUpperKey(c);
							i = this.procedures.Clone();

							i.RemoveEntry(g);

							this.procedures = i;

							this.procedureState = CacheRefreshMode.Cached;
						}	
					}
					else
					{
						o = (a  ==  CacheKind.Function);
						if (o == true)
						{
							o = (c != null);
							if (o == false)
							{
								this.functions = new SyncDictionary();
								this.functionState = CacheRefreshMode.None;
							}
							else
							{
								g = SchemaCache2.ToUpperKey(c);
								n = this.functions.Clone();

								n.RemoveEntry(g);

								this.functions = n;

								this.functionState = CacheRefreshMode.Cached;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Sets load state c for table groups chosen by GetGroups(f), for procedures or for
		/// functions. A state already Live is left alone, so this never lowers Live; only
		/// ApplyRestriction moves a state back to None or Cached.
		/// </summary>
		public	void	ApplyLoadState(CacheKind a, CacheRefreshMode  c, string[]  f)
		{
			ObjectGroup g;
			
			bool 	i = (a  == CacheKind.Table);
			
			if (i == false)
			{
				i = (a  == CacheKind.Procedure);
				
				if (i == false)
				{
				    i = (a  == CacheKind.Function);
					
					if (i == true)
					{
					    i = ((this.functionState == CacheRefreshMode.Live));
						
						if (i == false)
						{
						    this.functionState = c;
						}
					}
				}else
				{
				    i = ((this.procedureState == CacheRefreshMode.Live));
					
					if (i == false)
					{
					    this.procedureState = c;
					}
				}
			
			}
			else
			{			
				using (ItemEnumerator<ObjectGroup> n = this.GetGroups(f).CreateEnumerator())
				{
					while (n.MoveNext())
					{
						g = n.Current;
						i = (g.LoadState == CacheRefreshMode.Live);
						
						if (i == false)
						{
						    g.LoadState = c;
						}
					}
			    }
								
			}

		}
		
		/// <summary>
		/// For tables, f must be a ColumnKey: its upper-cased column value picks the ObjectGroup,
		/// with TABLE when it is null, and an unknown type throws ArgumentException before anything
		/// is stored. Procedures and functions store f under c's normalized key, replacing any
		/// earlier entry; other kinds are ignored.
		/// </summary>
		public	void	AddObject(CacheKind a, string c, object f)
		{
			ObjectGroup g;
			string i, n;
			
			bool o = (a  ==  CacheKind.Table);
			
			if (o == true)
			{
			    i = ((ColumnKey)f).GetColumn();
				if (i == null)
				{
				    i = "TABLE";
				}
				else
				{
				    i = i.ToUpper();
				}
				
				o = this.groups.ContainsKey(i);
				if (o == true)
				{
				    g = (ObjectGroup)this.groups.GetValue(i);
				}
				else
				{
				    throw new System.ArgumentException("The table type '" + i  +  "' is not supported!");
				}
				
				g.AddNamedObject(c, f);
			}
			else
			{
				o = (a == CacheKind.Procedure);
				if (o == true)
				{
				    n = SchemaCache2.ToUpperKey(c);
					o = this.procedures.ContainsKey(n);
					
					if (o == true)
					{
					    this.procedures.RemoveEntry(n);
					    this.procedures.AddEntry(n, f);
					}else
					{
					    this.procedures.AddEntry(n, f);
					}
				}
				else
				{
				    o = (a == CacheKind.Function);
					
					if (o == true)
					{
					    n = SchemaCache2.ToUpperKey(c);
						
						o = this.functions.ContainsKey(n);
						
						if (o == true)
						{
						    this.functions.RemoveEntry(n);
						    this.functions.AddEntry(n, f);
						}
						else
						{
						    this.functions.AddEntry(n, f);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Procedures and functions go through FindEntries with their own states, tables through
		/// CollectGroupObjects with c and type names f; any other kind gives null, which also voids
		/// the callers' combined results.
		/// </summary>
		public	RecordList2<object>	FetchObjects(CacheKind  a,  string  c, string[]  f)
		{
			RecordList2<object> g;
			
			bool 	i;
		
			i = (a  ==  CacheKind.Procedure);
			
			if (i == true)
			{
				g = this.GetProcedures(c);
			}
			else
			{
				i = (a == CacheKind.Function);
				if (i == false)
				{
				    
				    i = (a == CacheKind.Table);
					
					if (i == true)
					{
					    g = this.CollectGroupObjects(c, f);
					}
					else
					{
					    g = null;
					}
				}
				else
				{
				    g = this.GetFunctions(c);
				}
			}

		    return g;
		}
	
		/// <summary>
		/// Null names, or a null first name, select every group; otherwise each name is upper-cased
		/// and unknown types are skipped, so the list may be empty.
		/// </summary>
		private	RecordList2<ObjectGroup>	GetGroups(string[]  a)
		{
			SyncDictionary p = this.groups;
			
			RecordList2<ObjectGroup> c = new RecordList2<ObjectGroup>();
			
			bool 	i = ((a  ==  null) || (a[0]  ==  null));
			if (i == true)
			{
				lock (p)
				{
				    System.Collections.IDictionaryEnumerator f = this.groups.GetEnumerator();

				    while (f.MoveNext())
				    {
					    c.Add((ObjectGroup)f.Value);
				    }
				}
			}
			else
			{
				int n;
				for (n = 0; n < a.Length; n ++)
				{
				    string q = a[n].ToUpper();
					
				    bool o = this.groups.ContainsKey(q);
					
					if (o == false)
					{
					    continue;
					}
					c.Add((ObjectGroup)this.groups.GetValue(q));
				}
			}

			return c;
		}
		
		private	RecordList2<object>	GetProcedures(  string  a)
		{
			RecordList2<object> c = FindEntries(this.procedureState, a, this.procedures);
			
			return c;
		}
		
		private	RecordList2<object>	GetFunctions(  string  a)
		{
			RecordList2<object> c = FindEntries(this.functionState, a, this.functions);
			
			return c;
		}
		
		/// <summary>
		/// Builds the list of type keys first, all group keys when c is null or else the given
		/// names upper-cased, then asks each existing group for object a. A null from any group's
		/// FindObjects, such as an unnamed query on a group that is not Live, makes the result
		/// null.
		/// </summary>
		private	RecordList2<object>	CollectGroupObjects(string  a,  string[]  c)
		{
			SyncDictionary p = this.groups;
			
			RecordList2<object> f = new RecordList2<object>();
		 	RecordList2<string> g = new RecordList2<string>();
			int n;
			
			bool 	i = (c == null);
			
			if (i == true)
			{
				// Keys are copied under the lock so the loop below can run without it.
				lock (p)
				{
				    System.Collections.IDictionaryEnumerator s = this.groups.GetEnumerator();

				    while (s.MoveNext())
				    {
				        g.Add((string)s.Key);
				    }
				}
			}
			else
			{
			    for (n=0; n < c.Length; n ++)
				{
					g.Add(c[n].ToUpper());
				}
			}

			for (n = 0; n < g.Length(); n ++)
			{
				string q = g.GetAt(n);
				
			    bool o = this.groups.ContainsKey(q);
			
				if (o == false)
				{
				    continue;
				}
				
				ObjectGroup h = (ObjectGroup)this.groups.GetValue(q);
				RecordList2<object> r = h.FindObjects(a);
				
				o = (r == null);
				
				if (o == true)
				{
				    return null;
				}
				
				f.AddAll(r);
			}

			return f;
		}
	}
}


namespace DataProvider
{
	/// <summary>
	/// Named objects of one table or view type, keyed by SchemaCache2.ToUpperKey, with the load
	/// state that decides whether FindObjects answers an unnamed or unmatched query.
	/// </summary>
	sealed
	class ObjectGroup
	{
		public	CacheRefreshMode	LoadState;
		private string	typeName;
		private SchemaContext	context;
		private SyncDictionary	objects;
		public ObjectGroup(string a, SchemaContext c)
		{
			this.typeName = a;
			this.objects = new SyncDictionary();
			this.context = c;
			this.LoadState = CacheRefreshMode.None;
		}
		
		/// <summary>
		/// Holds the dictionary's lock across the check, remove and add. SyncDictionary locks the
		/// same object and Monitor locks are reentrant, so the replacement is atomic with respect
		/// to other SyncDictionary calls.
		/// </summary>
		public void AddNamedObject(string a,  object c)
		{
			string d = SchemaCache2.ToUpperKey(a);
			SyncDictionary g = this.objects;
			
			lock (g)
			{
				bool f = (g.ContainsKey(d) == false);
				
				if (f == false)
				{
				    g.RemoveEntry(d);
				    g.AddEntry(d, c);
				}
				else
				{
				    g.AddEntry(d, c);
				}
			}
		}
		
		/// <summary>
		/// Same rules as FindEntries, using this group's LoadState: an unnamed query is answered
		/// only when Live, and a named miss returns null unless Live.
		/// </summary>
		public RecordList2<object>	FindObjects(  string  a)
		{
			RecordList2<object> c = new RecordList2<object>();
			bool 	f = (a  ==  null);
			
			if (f == true)
			{
				lock (this.objects)
				{
				    System.Collections.IDictionaryEnumerator d = this.objects.GetEnumerator();

				    while (d.MoveNext())
				    {
						c.Add(d.Value);
				    }
				}

			}
			else
			{
				string g = SchemaCache2.ToUpperKey(a);
				f = (this.objects.ContainsKey(g) == true);
				
				if (f == true)
				{
				    c.Add((object)this.objects.GetValue(g));
				}
			}
			
			RecordList2<object> i;
			
			f = ((a != null) || (this.LoadState == CacheRefreshMode.Live));
			
			if (f == false)
			{
				i = null;

			}
			else
			{
			    f = ((c.Length()  !=  0)  ||  (this.LoadState == CacheRefreshMode.Live));
			    
			    if (f == false)
			    {
					i = null;
				}
			    else
			    {
			     		i = c;
				}				
			}
			

			return i;
		}
		
		/// <summary>
		/// Null clears every object and sets None. A name removes that object from a copy, which
		/// then replaces the dictionary, and sets Cached, so later unnamed queries return null
		/// until the state is Live again.
		/// </summary>
		public void SetRestriction(string a)
		{
			bool 	c = (a  ==  null);
			
			if (c == true)
			{
				
				this.objects = new SyncDictionary();
				this.LoadState = CacheRefreshMode.None;
			}
			else
			{
				SyncDictionary g = this.objects.Clone();
				string d = SchemaCache2.ToUpperKey(a);
				
				
				g.RemoveEntry(d);
				
				
				this.objects = g;
				this.LoadState = CacheRefreshMode.Cached;
			}
		}
	}
}

namespace	DataProvider
{
	/// <summary>
	/// Shared settings handed to every level. ConnectionState is read by QueryObjects and
	/// CollectDatabaseObjects, and SchemaInfo by the DatabaseSchema constructor.
	/// </summary>
	sealed
	class SchemaContext
	{
		public	CacheRefreshMode	ConnectionState;
		public	CacheRefreshMode ProcedureState;
		public	CacheRefreshMode ColumnState;
		public	CacheRefreshMode IndexState;
		public	string[] RestrictionNames;
		public	bool	CacheEnabled;
		public	bool	AutoRefresh;		
		public	IStringSource	SchemaInfo;
		/// <summary>
		/// Sets the four states to None and leaves RestrictionNames, CacheEnabled, AutoRefresh and
		/// SchemaInfo as they are; SchemaCache calls it when clearing all connections.
		/// </summary>
		public void ResetStates()
		{
			this.ConnectionState = CacheRefreshMode.None;
			this.ProcedureState = CacheRefreshMode.None;
			this.ColumnState = CacheRefreshMode.None;
			this.IndexState = CacheRefreshMode.None;
		}
	}
}

namespace	DataProvider
{

	/// <summary>
	/// Wraps an OrderedDictionary, so enumeration follows insertion order. Every member except
	/// GetEnumerator locks the wrapper itself, which lets callers lock the same object to group
	/// several calls or to enumerate.
	/// </summary>
	sealed
	class SyncDictionary
	{
		private	OrderedDictionary	entries;
		public SyncDictionary()
		{
			this.entries = new OrderedDictionary();
		}

		public SyncDictionary(OrderedDictionary a)
		{
			this.entries = a;
		}

		public bool	ContainsKey(object  a)
		{
			bool f;
			lock (this)
			{
				f = this.entries.Contains(a);
			}
			
			return f;
		}

		/// <summary>
		/// The OrderedDictionary key indexer returns null for a missing key, which is why callers
		/// check ContainsKey before casting.
		/// </summary>
		public object	GetValue(string  a)
		{
			object c;
			
			lock (this)
			{
				c = this.entries[a];
			}
			
			return c;
		}
		
		/// <summary>
		/// OrderedDictionary.Add throws ArgumentException on a duplicate key, so callers that
		/// replace entries remove the key first.
		/// </summary>
		public void	AddEntry(object  a, object d)
		{
			lock (this)
			{
				this.entries.Add(a, d);
			}
		}
		
		public void	RemoveEntry(object  a)
		{
			lock (this)
			{
				this.entries.Remove(a);
			}
		}
		
		/// <summary>
		/// Takes no lock. Callers lock this dictionary while enumerating, because adding or
		/// removing entries during enumeration invalidates the enumerator.
		/// </summary>
		public System.Collections.IDictionaryEnumerator   GetEnumerator()
		{
            System.Collections.IDictionaryEnumerator f = this.entries.GetEnumerator();
			
			return f;
		}

		/// <summary>
		/// Copies entries under the lock, so the copy-and-swap pattern gets a consistent copy.
		/// </summary>
		public SyncDictionary Clone()
		{
			lock (this)
			{
				// Copies in enumeration order, so the clone keeps the insertion order; the new
				// wrapper has its own separate lock.
				OrderedDictionary c = new OrderedDictionary(this.entries.Count);
				System.Collections.IDictionaryEnumerator f = this.entries.GetEnumerator();

				while (f.MoveNext())
					c.Add(f.Key, f.Value);

				return new SyncDictionary(c);
			}
		}
	}
}
