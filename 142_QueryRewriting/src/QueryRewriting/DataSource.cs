/*
 * Holds the SchemaCatalog entries for one source, keyed by AmZ.b of a name, and routes stores,
 * lookups, state changes and invalidations down to them. Store creates or fills catalogs, and
 * Dispatch gathers results from one catalog or all of them. Apply drops catalogs or forwards a
 * filter, and Load, SetStateOf and SetCatalogState pass an AmR state through PropagateState to
 * SchemaCatalog.Grant. The State field and the shared ProxyOptions decide whether a lookup may
 * answer from stored entries or returns null.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal sealed class DataSource
	{
		private ColumnInfo source;
		private ProxyOptions options;
		/// <summary>
		/// Becomes Updated when one catalog is dropped by name and Unfilled when all are cleared;
		/// Dispatch returns null for a full listing or an unmatched name unless it is Attempted.
		/// </summary>
		public AmR State = AmR.Unfilled;
		private SyncOrderedMap catalogs;

		public DataSource(ColumnInfo info, ProxyOptions tableManager)
		{
			this.source = info;
			this.options = tableManager;
			this.State = AmR.Unfilled;
			this.catalogs = new SyncOrderedMap();
		}

		public ColumnInfo GetSource()
		{
			ColumnInfo info = this.source;
			return info;
		}

		public void Apply(Ame tableType, string name, string likePattern)
		{
			if (tableType == Ame.schemas)
			{
				if (name == null)
				{
					// A null name drops every catalog and resets State, so later full listings
					// return null until State becomes Attempted again.
					catalogs = new SyncOrderedMap();
					State = AmR.Unfilled;
				}
				else
				{
					string key = AmZ.b(name);
					if (this.catalogs.ContainsKey(key))
					{
						// Removes through a copy that replaces the field; a name that isn't stored
						// leaves both the map and State unchanged.
						SyncOrderedMap copy = this.catalogs.Clone();
						copy.Remove(key);
						catalogs = copy;
						State = AmR.Updated;
					}
				}
			}
			else
			{
				if (name == null)
				{
					// Iterates a snapshot list, so the filter runs on each catalog outside the
					// map's lock.
					foreach (SchemaCatalog catalog in this.ListCatalogs())
					{
						catalog.ApplyFilter(tableType, likePattern);
					}
				}
				else
				{
					SchemaCatalog catalog = FindCatalog(name);
					if (catalog != null)
					{
						catalog.ApplyFilter(tableType, likePattern);
					}
				}
			}
		}

		public SchemaCatalog FindCatalog(string name)
		{
			SchemaCatalog found = null;
			string key = AmZ.b(name);
			if (catalogs.ContainsKey(key))
			{
				found = (SchemaCatalog)catalogs.Get(key);
			}

			return found;
		}

		private ItemList<SchemaCatalog> ListCatalogs()
		{
			ItemList<SchemaCatalog> list = new ItemList<SchemaCatalog>();
			lock (catalogs)
			{
				System.Collections.IDictionaryEnumerator entries = catalogs.GetEnumerator();
				while (entries.MoveNext())
				{
					// Copies only the values, in insertion order; callers get a list they can walk
					// after the lock is released.
					list.Add((SchemaCatalog)entries.Value);
				}
			}

			return list;
		}

		public void Load(string name, string[] tableTypes, AmR state)
		{
			// Load, SetStateOf and SetCatalogState differ only in the Ame kind passed on, which
			// picks the object, column or privilege state in SchemaCatalog.Grant.
			this.PropagateState(Ame.tables, state, name, tableTypes);
		}

		public void SetStateOf(string name, AmR state)
		{
			this.PropagateState(Ame.tableColumns, state, name, null);
		}

		public void SetCatalogState(string name, AmR state)
		{
			this.PropagateState(Ame.tableColumnPrivileges, state, name, null);
		}

		public void Store(Ame tableType, string like, string escape, object Object)
		{
			if (tableType == Ame.schemas)
			{
				// For schemas the third argument is the key, and an existing catalog is replaced
				// by a fresh one, dropping everything attached to the old one.
				string key = AmZ.b(escape);
				if (!catalogs.ContainsKey(key))
				{
					catalogs.Add(key, new SchemaCatalog((TableInfo)Object, this.options));
				}
				else
				{
					catalogs.Remove(key);
					catalogs.Add(key, new SchemaCatalog((TableInfo)Object, this.options));
				}
			}
			else
			{
				SchemaCatalog catalog = null;
				string key = AmZ.b(like);
				if (catalogs.ContainsKey(key))
				{
					catalog = (SchemaCatalog)catalogs.Get(key);
					catalog.Attach(tableType, escape, Object);
				}
				else
				{
					// A missing catalog is created from the like name, using K() of the source
					// when there is one, before the object is attached to it.
					catalog = new SchemaCatalog(new TableInfo(this.source == null ? null : this.source.K(), like, null), this.options);
					catalog.Attach(tableType, escape, Object);
					this.catalogs.Add(key, catalog);
				}
			}
		}

		public ItemList<object> Dispatch(Ame tableType, string like, string escape, string[] columns)
		{
			ItemList<SchemaCatalog> matches = new ItemList<SchemaCatalog>();
			if (like == null)
			{
				matches.U(this.ListCatalogs());
			}
			else
			{
				SchemaCatalog found = FindCatalog(like);
				if (found != null)
				{
					matches.Add(found);
				}
			}

			ItemList<object> result;
			if (Ame.schemas == tableType)
			{
				// A full listing (like null) or a lookup with no match returns null unless State
				// is Attempted; once Attempted, an empty list is returned instead.
				if (like == null && this.State != AmR.Attempted)
				{
					result = null;
				}
				else if (matches.sC() == 0 && this.State != AmR.Attempted)
				{
					result = null;
				}
				else
				{
					ItemList<object> collected = new ItemList<object>();
					foreach (SchemaCatalog catalog in matches)
					{
						collected.Add(catalog.GetHandle());
					}
					result = collected;
				}
			}
			else
			{
				// When tables are asked for and the options' TableState is Attempted, these checks
				// are skipped, so an unmatched name yields an empty list rather than null.
				if (this.options.TableState != AmR.Attempted || tableType != Ame.tables)
				{
					if (like == null && this.State != AmR.Attempted)
					{
						return null;
					}

					if (matches.sC() == 0 && this.State != AmR.Attempted)
					{
						return null;
					}
				}

				ItemList<object> collected = new ItemList<object>();
				foreach (SchemaCatalog catalog in matches)
				{
					ItemList<object> items = catalog.Query(tableType, escape, columns);
					if (items == null)
					{
						// Any catalog returning null makes the whole result null rather than a
						// partial list.
						return null;
					}
					collected.U(items);
				}
				result = collected;
			}
			return result;
		}

		private void PropagateState(Ame tableType, AmR state, string name, string[] tableTypes)
		{
			// A null name applies the state to every catalog; an unknown name does nothing.
			if (name == null)
			{
				foreach (SchemaCatalog catalog in this.ListCatalogs())
				{
					catalog.Grant(tableType, state, tableTypes);
				}
			}
			else
			{
				SchemaCatalog catalog = FindCatalog(name);
				if (catalog != null)
				{
					catalog.Grant(tableType, state, tableTypes);
				}
			}
		}
	}
}
