/*
 * Stores the values for one table type under AmZ.b of a name, with an AmR State that GetValues
 * consults: a full listing, or a lookup that finds nothing, returns null unless State is
 * Attempted. SetFilter drops one entry and marks Updated, or drops all and sets Unfilled, and
 * SetValue replaces an entry by removing and re-adding it.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
	internal sealed class SchemaObject
	{
		public AmR State = AmR.Unfilled;
		private string name;
		private ProxyOptions options;
		private SyncOrderedMap values;

		public SchemaObject(string typeName, ProxyOptions tableManager)
		{
			this.name = typeName;
			this.values = new SyncOrderedMap();
			this.options = tableManager;
			this.State = AmR.Unfilled;
		}

		public void SetValue(string name, object Objects)
		{
			string key = AmZ.b(name);
			SyncOrderedMap map = this.values;
			// The lock keeps the check, remove and add together, so two writers cannot both see
			// the key missing and both add it.
			lock (map)
			{
				if (map.ContainsKey(key))
				{
					map.Remove(key);
					map.Add(key, Objects);
				}
				else
				{
					map.Add(key, Objects);
				}
			}
		}

		public ItemList<object> GetValues(string like)
		{
			ItemList<object> filled = new ItemList<object>();
			if (like == null)
			{
				lock (this.values)
				{
					System.Collections.IDictionaryEnumerator entries = this.values.GetEnumerator();
					while (entries.MoveNext())
					{
						filled.Add(entries.Value);
					}
				}
			}
			else
			{
				string key = AmZ.b(like);
				if (this.values.ContainsKey(key))
				{
					filled.Add(this.values.Get(key));
				}
			}

			ItemList<object> result;
			if (like == null && State != AmR.Attempted)
			{
				result = null;
			}
			else if (filled.sC() == 0 && State != AmR.Attempted)
			{
				result = null;
			}
			else
			{
				result = filled;
			}

			return result;
		}

		public void SetFilter(string like)
		{
			if (like == null)
			{
				values = new SyncOrderedMap();
				State = AmR.Unfilled;
			}
			else
			{
				string key = AmZ.b(like);
				SyncOrderedMap copy = this.values.Clone();
				copy.Remove(key);
				values = copy;
				State = AmR.Updated;
			}
		}
	}
}
