/*
 * Caches the tables of one table type, keyed by Baw.D of the name, together with a State saying
 * whether the cached set is complete. set stores an entry. getPropertyInfo reads one entry or all
 * of them and returns null when State does not cover the request. invalidate clears all entries or
 * removes one.
 */
using System.Collections;

namespace dto220g
{
	internal sealed class Bvq
	{
		public Bad State;
		private string typeName;
		private BvB settings;
		private SyncOrderedMap tables;
		public Bvq(string typeName, BvB connInfo)
		{
			this.typeName = typeName;
			tables = new SyncOrderedMap();
			settings = connInfo;
			State = Bad.Unknown;
		}

		public void set(string name, object value)
		{
			string fullName = Baw.D(name);
			SyncOrderedMap omems = tables;
			// Locking the map runs the containsKey, removeKey and put sequence as one step against
			// readers that also lock it. Removing first lets put store a key that already existed,
			// which then moves to the end of the order.
			lock (omems)
			{
				if (omems.containsKey(fullName))
				{
					omems.removeKey(fullName);
					omems.put(fullName, value);
				}
				else
				{
					omems.put(fullName, value);
				}
			}
		}

		public BSa<object> getPropertyInfo(string name)
		{
			SyncOrderedMap omems = default(SyncOrderedMap);
			BSa<object> infoValues = new BSa<object>();
			if (name == null)
			{
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(omems = tables, ref lockTaken);
					IDictionaryEnumerator enumerator = this.tables.getEnumerator();
					while (enumerator.MoveNext())
					{
						infoValues.Add(enumerator.Value);
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(omems);
					}
				}
			}
			else
			{
				string fullName = Baw.D(name);
				if (this.tables.containsKey(fullName))
				{
					infoValues.Add(tables.get(fullName));
				}
			}
			// Same rule as BaZ.getInfo: listing all entries, or finding nothing, needs State
			// Complete, otherwise the result is null.
			if (name == null && State != Bad.Complete)
			{
				return null;
			}
			else if (infoValues.Ka() == 0 && State != Bad.Complete)
			{
				return null;
			}
			else
			{
				return infoValues;
			}
		}

		public void invalidate(string propertyName)
		{
			if (propertyName == null)
			{
				tables = new SyncOrderedMap();
				this.State = Bad.Unknown;
			}
			else
			{
				// Removal is copy-on-write and marks the set Incomplete even when the name was not
				// cached.
				string fullName = Baw.D(propertyName);
				SyncOrderedMap omems = tables.copy();
				omems.removeKey(fullName);
				tables = omems;
				State = Bad.Incomplete;
			}
		}
	}
}
