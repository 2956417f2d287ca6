/*
 * Top level of a metadata cache. It holds catalogs keyed by Baw.D of the name, each a BaX holding
 * that catalog's schemas, and routes writes, reads and invalidations down to them by name.
 * setProperty creates catalog entries on demand and starts a lease clock on its first call;
 * isExpired compares elapsed time with a lease length, and clearExpiration stops the clock.
 * getNodeInfo returns null whenever this level or any child lacks a complete answer.
 */
using System;
using System.Collections;

namespace dto220g
{
	internal sealed class Baj
	{
		/// <summary>
		/// Lease start taken from awX.G(). A value of -1 means no lease is running; it is set at
		/// construction and by clearExpiration.
		/// </summary>
		private long startTime;
		private BvB settings;
		private Nq connection;
		private SyncOrderedMap catalogs;
		/// <summary>
		/// Completeness of the catalog list; no method shown here sets it to Complete.
		/// </summary>
		public Bad State;
		public Baj(Nq connection, BvB connInfo)
		{
			this.State = Bad.Unknown;
			this.settings = connInfo;
			this.connection = connection;
			this.startTime = -1L;
			this.catalogs = new SyncOrderedMap();
		}

		public void invalidate(BaO objectType, string nodeName, string schemaName, string name)
		{
			if (objectType == BaO.Catalog)
			{
				if (nodeName != null)
				{
					string fullNodeName = Baw.D(nodeName);
					if (this.catalogs.containsKey(fullNodeName))
					{
						// Copy-on-write removal: the previous map object stays untouched, and the
						// list is marked Incomplete.
						SyncOrderedMap newNodes = this.catalogs.copy();
						newNodes.removeKey(fullNodeName);
						this.catalogs = newNodes;
						this.State = Bad.Incomplete;
					}
				}
				else
				{
					// A full catalog invalidation also replaces settings with a fresh BvB, which
					// resets every shared state flag to Unknown. Catalogs created afterwards
					// receive the new object.
					this.settings = new BvB();
					this.catalogs = new SyncOrderedMap();
					this.State = Bad.Unknown;
				}
			}
			else if (nodeName == null)
			{
				var e = this.getNodes().U();
				try
				{
					while (e.MoveNext())
					{
						BaX node = e.Current;
						// schemaName becomes the propertyName argument of BaX.invalidate.
						node.invalidate(objectType, schemaName, name);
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
				BaX node = this.findNode(nodeName);
				if (node != null)
				{
					node.invalidate(objectType, schemaName, name);
				}
			}
		}

		public void clearExpiration()
		{
			startTime = -1L;
		}

		public BaX findNode(string nodeName)
		{
			BaX result = null;
			string fullNodeName = Baw.D(nodeName);
			if (this.catalogs.containsKey(fullNodeName))
			{
				result = ((BaX)(this.catalogs.get(fullNodeName)));
			}
			return result;
		}

		public BSa<BaX> getNodes()
		{
			// Locks the map itself, the same object SyncOrderedMap locks in its own methods, so the snapshot
			// does not interleave with put or removeKey.
			Object syncLock = this.catalogs;
			bool lockTaken = false;
			BSa<BaX> result;
			try
			{
				System.Threading.Monitor.Enter(syncLock, ref lockTaken);
				BSa<BaX> entries = new BSa<BaX>();
				IDictionaryEnumerator iter = this.catalogs.getEnumerator();
				while (iter.MoveNext())
				{
					entries.Add((BaX)iter.Value);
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

		public void setProperty(BaO objectType, string nodeName, string schemaName, string name, object value)
		{
			string fullNodeName = Baw.D(nodeName);
			// Only the first write after construction or clearExpiration starts the lease clock;
			// later writes do not extend it.
			if (startTime < 0L)
			{
				startTime = awX.G();
			}
			if (objectType == BaO.Catalog)
			{
				// Catalog entries hold a BdB built from the bare name. Setting an existing catalog
				// again replaces its BaX and drops every schema cached under it.
				if (!this.catalogs.containsKey(fullNodeName))
				{
					this.catalogs.put(fullNodeName, new BaX(new BdB(nodeName, null), this.connection, this.settings));
				}
				else
				{
					this.catalogs.removeKey(fullNodeName);
					this.catalogs.put(fullNodeName, new BaX(new BdB(nodeName, null), this.connection, this.settings));
				}
			}
			else
			{
				BaX node;
				if (this.catalogs.containsKey(fullNodeName))
				{
					node = ((BaX)(this.catalogs.get(fullNodeName)));
				}
				else
				{
					// Writes below catalog level create the catalog on demand, and BaX.setProperty
					// then does the same for the schema.
					node = new BaX(new BdB(nodeName, null), this.connection, this.settings);
					this.catalogs.put(fullNodeName, node);
				}
				node.setProperty(objectType, schemaName, name, value);
			}
		}

		/// <summary>
		/// Catalog requests return each catalog's BdB host. Other types are gathered from every BaX
		/// and concatenated, or give null if any child returns null.
		/// </summary>
		public BSa<object> getNodeInfo(BaO objectType, string nodeName, string schemaName, string name, string[] types)
		{
			BSa<BaX> nodes = new BSa<BaX>();
			if (nodeName == null)
			{
				nodes.t(this.getNodes());
			}
			else
			{
				BaX node = this.findNode(nodeName);
				if (node != null)
				{
					nodes.Add(node);
				}
			}
			if (BaO.Catalog == objectType)
			{
				if (nodeName == null && this.State != Bad.Complete)
				{
					return null;
				}
				else if (nodes.Ka() == 0 && this.State != Bad.Complete)
				{
					return null;
				}
				else
				{
					BSa<object> list = new BSa<object>();
					var e = nodes.U();
					try
					{
						while (e.MoveNext())
						{
							BaX node = e.Current;
							list.Add(node.host());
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
			// When settings.TableState is Complete, Table requests bypass these checks. Otherwise
			// a request for all catalogs needs State Complete, and an empty node set gives null
			// even when State is Complete.
			if (!(this.settings.TableState == Bad.Complete && objectType == BaO.Table))
			{
				if (nodeName == null && this.State != Bad.Complete)
				{
					return null;
				}
				if (nodes.Ka() == 0)
				{
					return null;
				}
			}
			BSa<object> result = new BSa<object>();
			var iter = nodes.U();
			try
			{
				while (iter.MoveNext())
				{
					BaX node = iter.Current;
					BSa<object> properties = node.getPropertyInfo(objectType, schemaName, name, types);
					if (properties == null)
					{
						return null;
					}
					result.t(properties);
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

		public bool isExpired(int leaseTimeSec)
		{
			if (startTime < 0L)
			{
				return false;
			}
			// Example: leaseTimeSec 60 gives a limit of 60000, so the lease counts as expired once
			// two awX.G() readings differ by more than 60000. With no lease running, it is never
			// expired.
			long currentTimeMillis = awX.G();
			long difMillis = currentTimeMillis - startTime;
			return difMillis > (leaseTimeSec * 1000);
		}
	}
}
