/*
 * Caches one catalog's schemas, keyed by Baw.D of the schema name, where each schema is a BaZ
 * holding its procedures and table types. setProperty is the write path and creates schema entries
 * on demand. defineTables and defineProcedures pass completeness values down to the schemas.
 * getPropertyInfo answers reads from the cache and returns null whenever State or a child cannot
 * vouch for a complete answer. invalidate drops a single schema by copying the map, removing the
 * key and swapping the reference, so a reader still holding the old map object sees it unchanged.
 */
using System;
using System.Collections;

namespace dto220g
{
	internal sealed class BaX
	{
		/// <summary>
		/// Completeness of the schema list itself. No method in this class sets it to Complete; it
		/// is public and read by getPropertyInfo.
		/// </summary>
		public Bad State;
		private BvB settings;
		private BdB catalog;
		private Nq connection;
		private SyncOrderedMap schemas;
		public BaX(BdB host, Nq connection, BvB connInfo)
		{
			this.catalog = host;
			this.settings = connInfo;
			this.connection = connection;
			this.State = Bad.Unknown;
			this.schemas = new SyncOrderedMap();
		}

		public BdB host()
		{
			BdB result = this.catalog;
			return result;
		}

		public void invalidate(BaO objectType, string propertyName, string name)
		{
			if (objectType == BaO.Schema)
			{
				if (propertyName == null)
				{
					// Dropping all schemas resets State to Unknown, so getPropertyInfo returns
					// null for list requests until State is made Complete again.
					this.schemas = new SyncOrderedMap();
					this.State = Bad.Unknown;
				}
				else
				{
					string fullNodeName = Baw.D(propertyName);
					if (this.schemas.containsKey(fullNodeName))
					{
						// Copy-on-write: the old map object is left unchanged for anyone already
						// reading it, and the field then points at a copy without the key. State
						// becomes Incomplete because the list now lacks an entry it once had.
						SyncOrderedMap newNodes = this.schemas.copy();
						newNodes.removeKey(fullNodeName);
						this.schemas = newNodes;
						this.State = Bad.Incomplete;
					}
				}
			}
			else if (propertyName == null)
			{
				// With no schema name, the invalidation fans out to every schema in a snapshot and
				// passes name down unchanged.
				var e = this.getEnumerator().U();
				try
				{
					while (e.MoveNext())
					{
						BaZ prop = e.Current;
						prop.invalidate(objectType, name);
					}
				}
				finally
				{
					if (e != null)
					{
						((System.IDisposable)e).Dispose();
					}
				}
			}
			else
			{
				BaZ prop = this.getProperty(propertyName);
				if (prop != null)
				{
					prop.invalidate(objectType, name);
				}
			}
		}

		public BaZ getProperty(string propertyName)
		{
			BaZ result = null;
			string fullName = Baw.D(propertyName);
			if (this.schemas.containsKey(fullName))
			{
				result = ((BaZ)(this.schemas.get(fullName)));
			}
			return result;
		}

		private BSa<BaZ> getEnumerator()
		{
			// syncLock is captured once, so Exit releases the same object that Enter took even if
			// invalidate swaps the schemas field in the meantime.
			Object syncLock = this.schemas;
			bool lockTaken = false;
			BSa<BaZ> result;
			try
			{
				System.Threading.Monitor.Enter(syncLock, ref lockTaken);
				BSa<BaZ> entries = new BSa<BaZ>();
				IDictionaryEnumerator iter = this.schemas.getEnumerator();
				while (iter.MoveNext())
				{
					entries.Add((BaZ)iter.Value);
				}
				result = entries;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncLock);
				}
			}
			return result;
		}

		public void defineTables(string schemaName, string[] tableTypes, Bad value)
		{
			this.defineRestrictionValue(BaO.Table, value, schemaName, tableTypes);
		}

		public void defineProcedures(string schemaName, Bad value)
		{
			this.defineRestrictionValue(BaO.Procedure, value, schemaName, null);
		}

		public void setProperty(BaO objectType, string propertyName, string name, object value)
		{
			string fullPropertyName;
			BaZ column;
			// For Schema entries the value must be a Bwa. An existing schema is replaced by a
			// fresh BaZ, which discards its cached procedures and tables. removeKey comes before
			// put because put adds to an OrderedDictionary, which throws on an existing key.
			if (objectType == BaO.Schema)
			{
				fullPropertyName = Baw.D(name);
				if (!this.schemas.containsKey(fullPropertyName))
				{
					this.schemas.put(fullPropertyName, new BaZ(((Bwa)value), this.connection, this.settings));
				}
				else
				{
					this.schemas.removeKey(fullPropertyName);
					this.schemas.put(fullPropertyName, new BaZ(((Bwa)value), this.connection, this.settings));
				}
			}
			else
			{
				column = null;
				string shortPropName = Baw.D(propertyName);
				if (this.schemas.containsKey(shortPropName))
				{
					column = ((BaZ)(this.schemas.get(shortPropName)));
				}
				else
				{
					// A missing schema is created on demand with a Bwa built from the catalog's
					// p() value (null when there is no catalog) and the schema name. Constructing
					// a BaZ calls connection.wP().
					column = new BaZ(new Bwa(catalog == null ? null : catalog.p(), propertyName, null), this.connection, this.settings);
					this.schemas.put(shortPropName, column);
				}
				column.setAttribute(objectType, name, value);
			}
		}

		/// <summary>
		/// With propertyName null every schema is collected, otherwise only the named one. A Schema
		/// request returns the schemas' Bwa hosts; other requests are delegated to each BaZ and the
		/// results are concatenated.
		/// </summary>
		public BSa<object> getPropertyInfo(BaO objectType, string propertyName, string name, string[] types)
		{
			BSa<BaZ> properties = new BSa<BaZ>();
			if (propertyName == null)
			{
				properties.t(this.getEnumerator());
			}
			else
			{
				BaZ prop = this.getProperty(propertyName);
				if (prop != null)
				{
					properties.Add(prop);
				}
			}
			if (BaO.Schema == objectType)
			{
				// A request for all schemas needs State Complete, and so does a request whose
				// named schema is absent. Example: with State Incomplete and schema A cached,
				// asking for A gives a list with A's host, while asking for an uncached B gives
				// null.
				if (propertyName == null && this.State != Bad.Complete)
				{
					return null;
				}
				else if (properties.Ka() == 0 && this.State != Bad.Complete)
				{
					return null;
				}
				else
				{
					BSa<object> list = new BSa<object>();
					var e = properties.U();
					try
					{
						while (e.MoveNext())
						{
							BaZ prop = e.Current;
							list.Add(prop.host());
						}
					}
					finally
					{
						if (e != null)
						{
							((System.IDisposable)e).Dispose();
						}
					}
					return list;
				}
			}
			// When the shared settings mark tables Complete, Table requests skip this level's
			// State checks and go straight to the schemas.
			if (!(this.settings.TableState == Bad.Complete && objectType == BaO.Table))
			{
				if (propertyName == null && this.State != Bad.Complete)
				{
					return null;
				}
				if (properties.Ka() == 0 && this.State != Bad.Complete)
				{
					return null;
				}
			}
			BSa<object> result = new BSa<object>();
			var iter = properties.U();
			try
			{
				while (iter.MoveNext())
				{
					BaZ prop = iter.Current;
					BSa<object> propList = prop.getPropertyInfo(objectType, name, types);
					// One child without a complete answer makes the whole result null rather than
					// partial. BaZ.getPropertyInfo answers only Procedure and Table, so any other
					// object type gives null as soon as a schema is visited.
					if (propList == null)
					{
						return null;
					}
					result.t(propList);
				}
			}
			finally
			{
				if (iter != null)
				{
					((System.IDisposable)iter).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Applies a completeness value to every schema when tableName is null, or only to the
		/// named schema; an unknown name does nothing. colNameValues selects table types and is
		/// null for procedures.
		/// </summary>
		private void defineRestrictionValue(BaO value, Bad scope, string tableName, string[] colNameValues)
		{
			if (tableName == null)
			{
				var e = this.getEnumerator().U();
				try
				{
					while (e.MoveNext())
					{
						BaZ prop = e.Current;
						prop.defineState(value, scope, colNameValues);
					}
				}
				finally
				{
					if (e != null)
					{
						((System.IDisposable)e).Dispose();
					}
				}
			}
			else
			{
				BaZ prop = this.getProperty(tableName);
				if (prop != null)
				{
					prop.defineState(value, scope, colNameValues);
				}
			}
		}
	}
}
