/*
 * Holds what is stored for one catalog: one SchemaObject per type name from the provider's sr()
 * and st() lists, plus separate column and privilege maps, each with its own AmR state. Attach
 * files an incoming object by Ame kind, and Query reads it back through GetObjects or
 * FilterValues. ApplyFilter drops entries and resets or marks states, while Grant sets states but
 * leaves any Attempted state alone. Reads return null instead of a list when the relevant state is
 * not Attempted and the request is a full listing or finds nothing.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal sealed class SchemaCatalog
	{
		/// <summary>
		/// Read through GetColumns; because Grant never overwrites Attempted, only ApplyFilter can
		/// move this off Attempted.
		/// </summary>
		private AmR columnState = AmR.Unfilled;
		private AmR privilegeState = AmR.Unfilled;
		private TableInfo table;
		private ProxyOptions options;
		private SyncOrderedMap columns;
		private SyncOrderedMap privileges;
		private SyncOrderedMap objects;

		internal SchemaCatalog(TableInfo info, ProxyOptions tableManager)
		{
			this.table = info;
			this.options = tableManager;
			this.columnState = AmR.Unfilled;
			this.privilegeState = AmR.Unfilled;
			this.columns = new SyncOrderedMap();
			this.privileges = new SyncOrderedMap();
			this.objects = new SyncOrderedMap();

			// uppercase the hash keys!
			AgZ provider = this.options.Provider;
			// Keys must be unique, so a name found in both lists, or twice after uppercasing,
			// makes OrderedDictionary.Add throw.
			string[] typeNames = provider.sr();
			for (int i = 0; i < typeNames.Length; i++)
			{
				this.objects.Add(typeNames[i].ToUpper(), new SchemaObject(typeNames[i], this.options));
			}
			typeNames = provider.st();
			for (int i = 0; i < typeNames.Length; i++)
			{
				this.objects.Add(typeNames[i].ToUpper(), new SchemaObject(typeNames[i], this.options));
			}
		}

		/// <summary>
		/// Gathers every value when like is null, or else the single value under AmZ.b(like). For
		/// example, with state Updated and a like name that isn't stored, filled is empty and the
		/// result is null; with state Attempted it is an empty list.
		/// </summary>
		private static ItemList<object> FilterValues(AmR state, string like, SyncOrderedMap map)
		{
			ItemList<object> filled = new ItemList<object>();
			if (like == null)
			{
				lock (map)
				{
					System.Collections.IDictionaryEnumerator entries = map.GetEnumerator();
					while (entries.MoveNext())
					{
						filled.Add(entries.Value);
					}
				}
			}
			else
			{
				string key = AmZ.b(like);
				if (map.ContainsKey(key))
				{
					filled.Add(map.Get(key));
				}
			}

			ItemList<object> result;
			if (like == null && state != AmR.Attempted)
			{
				result = null;
			}
			else if (filled.sC() == 0 && state != AmR.Attempted)
			{
				result = null;
			}
			else
			{
				result = filled;
			}

			return result;
		}

		public TableInfo GetHandle()
		{
			TableInfo info = this.table;
			return info;
		}

		public void ApplyFilter(Ame tableType, string likePattern)
		{
			if (tableType == Ame.tables)
			{
				// Table and view filters go to the fixed TABLE and VIEW objects; if the provider
				// offered neither name, the call has no effect.
				if (this.objects.ContainsKey("TABLE"))
				{
					((SchemaObject)this.objects.Get("TABLE")).SetFilter(likePattern);
				}
			}
			else if (tableType == Ame.views)
			{
				if (this.objects.ContainsKey("VIEW"))
				{
					((SchemaObject)this.objects.Get("VIEW")).SetFilter(likePattern);
				}
			}
			else if (tableType == Ame.tableColumns)
			{
				// A pattern drops just that column entry and marks Updated; null clears all
				// columns and sets Unfilled.
				if (likePattern != null)
				{
					string key = AmZ.b(likePattern);
					SyncOrderedMap copy = this.columns.Clone();
					copy.Remove(key);
					this.columns = copy;
					this.columnState = AmR.Updated;
				}
				else
				{
					this.columns = new SyncOrderedMap();
					this.columnState = AmR.Unfilled;
				}
			}
			else if (tableType == Ame.tableColumnPrivileges)
			{
				if (likePattern != null)
				{
					string key = AmZ.b(likePattern);
					SyncOrderedMap copy = this.privileges.Clone();
					copy.Remove(key);
					this.privileges = copy;
					this.privilegeState = AmR.Updated;
				}
				else
				{
					this.privileges = new SyncOrderedMap();
					this.privilegeState = AmR.Unfilled;
				}
			}
		}

		public void Grant(Ame tableType, AmR state, string[] tables)
		{
			// Sets the state on the objects named in tables (on all of them when tables is null),
			// or on the column or privilege state; Attempted always stays Attempted, and other Ame
			// kinds are ignored.
			if (tableType == Ame.tables)
			{
				ItemList<SchemaObject> found = this.FindObjects(tables);
				foreach (SchemaObject item in found)
				{
					if (item.State != AmR.Attempted)
					{
						item.State = state;
					}
				}
			}
			else if (tableType == Ame.tableColumns)
			{
				if (this.columnState != AmR.Attempted)
				{
					this.columnState = state;
				}
			}
			else if (tableType == Ame.tableColumnPrivileges)
			{
				if (this.privilegeState != AmR.Attempted)
				{
					this.privilegeState = state;
				}
			}
		}

		public void Attach(Ame tableType, string table, object Table)
		{
			if (tableType == Ame.tables)
			{
				SchemaObject target = null;
				string typeName = ((IndexInfo)Table).K();
				// The type comes from K() of the incoming IndexInfo, uppercased to match the
				// object keys; null falls back to TABLE, and an unknown type throws rather than
				// adding a new object.
				typeName = typeName == null ? "TABLE" : typeName.ToUpper();
				if (this.objects.ContainsKey(typeName))
				{
					target = (SchemaObject)this.objects.Get(typeName);
				}
				else
				{
					throw new System.ArgumentException("The table type '" + typeName + "' is not supported!");
				}

				target.SetValue(table, Table);
			}
			else if (tableType == Ame.tableColumns)
			{
				string key = AmZ.b(table);
				// Replacing by remove then add moves the key to the end of the insertion order.
				if (this.columns.ContainsKey(key))
				{
					this.columns.Remove(key);
					this.columns.Add(key, Table);
				}
				else
				{
					this.columns.Add(key, Table);
				}
			}
			else if (tableType == Ame.tableColumnPrivileges)
			{
				string key = AmZ.b(table);
				if (this.privileges.ContainsKey(key))
				{
					this.privileges.Remove(key);
					this.privileges.Add(key, Table);
				}
				else
				{
					this.privileges.Add(key, Table);
				}
			}
		}

		public ItemList<object> Query(Ame tableType, string escape, string[] columns)
		{
			ItemList<object> result;
			if (tableType == Ame.tableColumns)
			{
				result = this.GetColumns(escape);
			}
			else if (tableType == Ame.tableColumnPrivileges)
			{
				result = this.GetPrivileges(escape);
			}
			else if (tableType == Ame.tables)
			{
				result = this.GetObjects(escape, columns);
			}
			else
			{
				// Any other kind, views included, yields null, which Dispatch passes upward.
				result = null;
			}

			return result;
		}

		private ItemList<SchemaObject> FindObjects(string[] names)
		{
			ItemList<SchemaObject> filled = new ItemList<SchemaObject>();
			// A null array, or a null first entry, selects every object.
			if (names == null || names[0] == null)
			{
				lock (this.objects)
				{
					System.Collections.IDictionaryEnumerator entries = this.objects.GetEnumerator();
					while (entries.MoveNext())
					{
						filled.Add((SchemaObject)entries.Value);
					}
				}
			}
			else
			{
				for (int i = 0; i < names.Length; i++)
				{
					// Names are uppercased to match the keys; unknown names are skipped.
					string key = names[i].ToUpper();
					if (!this.objects.ContainsKey(key))
					{
						continue;
					}
					filled.Add((SchemaObject)this.objects.Get(key));
				}
			}
			return filled;
		}

		private ItemList<object> GetColumns(string escape)
		{
			return FilterValues(this.columnState, escape, columns);
		}

		private ItemList<object> GetPrivileges(string escape)
		{
			return FilterValues(this.privilegeState, escape, privileges);
		}

		private ItemList<object> GetObjects(string like, string[] names)
		{
			ItemList<object> collected = new ItemList<object>();
			ItemList<string> keys = new ItemList<string>();
			// A null names array means every stored type key, in insertion order.
			if (names == null)
			{
				lock (this.objects)
				{
					System.Collections.IDictionaryEnumerator entries = this.objects.GetEnumerator();
					while (entries.MoveNext())
					{
						keys.Add((string)entries.Key);
					}
				}
			}
			else
			{
				for (int i = 0; i < names.Length; i++)
				{
					keys.Add(names[i].ToUpper());
				}
			}
			for (int i = 0; i < keys.sC(); i++)
			{
				string key = keys.tk(i);
				if (!this.objects.ContainsKey(key))
				{
					continue;
				}

				SchemaObject item = (SchemaObject)this.objects.Get(key);
				ItemList<object> values = item.GetValues(like);
				if (values == null)
				{
					// One object returning null makes the whole result null.
					return null;
				}
				collected.U(values);
			}

			return collected;
		}
	}
}
