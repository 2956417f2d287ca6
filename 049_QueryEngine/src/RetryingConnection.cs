/*
 * Wraps a BaseProvider so that, when a FailoverConnection is attached, each forwarded call that
 * throws is offered to failover.ShouldFailover. If that returns true, the inner provider is
 * disconnected, reconnected and the call repeated once; otherwise the caught exception is
 * rethrown. ShouldFailover may move the failover object's server index and test inner against
 * candidate servers before answering, so the reconnect follows a server switch. Without a failover
 * object every call goes straight to inner. Statement-executing calls rebuild their handle after
 * reconnecting, and a few calls differ in their retry steps, as noted at each.
 */
using System;
namespace QueryEngine
{
	internal class RetryingConnection : BaseProvider, IResultProvider
	{
		/// <summary>
		/// Provider every call is forwarded to; GetInner exposes it.
		/// </summary>
		private BaseProvider inner;

		/// <summary>
		/// When null, no call is retried and exceptions from inner reach the caller as thrown.
		/// </summary>
		private FailoverConnection failover;

		public BaseProvider GetInner()
		{
			BaseProvider result = inner;
			return result;
		}

		/// <summary>
		/// Shows the pattern most methods below repeat: the retried call runs outside any try, so a
		/// second failure propagates without another ShouldFailover check.
		/// </summary>
		public int GetActiveServerIndex()
		{
			int result;
			if (failover != null)
			{
				try
				{
					result = inner.GetActiveServerIndex();
				}
				catch (Exception ee)
				{
					// ShouldFailover receives inner itself and may test it against other servers
					// while searching for one that answers.
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetActiveServerIndex();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetActiveServerIndex();
			}
			return result;
		}

		public bool IsReady()
		{
			bool result;
			if (failover != null)
			{
				try
				{
					result = inner.IsReady();
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.IsReady();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.IsReady();
			}
			return result;
		}

		/// <summary>
		/// Catalog lookups from here through GetSynonymList repeat the single-retry pattern,
		/// passing their arguments unchanged to both attempts.
		/// </summary>
		public TypeNameKey[] GetTableList()
		{
			TypeNameKey[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetTableList();
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetTableList();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetTableList();
			}
			return result;
		}

		public NamedDescriptor[] GetColumnList(string b)
		{
			NamedDescriptor[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetColumnList(b);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetColumnList(b);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetColumnList(b);
			}
			return result;
		}

		public CacheKey[] GetIndexList(string b, string c, string d, string[] e)
		{
			CacheKey[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetIndexList(b, c, d, e);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetIndexList(b, c, d, e);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetIndexList(b, c, d, e);
			}
			return result;
		}

		public ColumnMetadata[] GetProcedureList(string b, string c, string d)
		{
			ColumnMetadata[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetProcedureList(b, c, d);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetProcedureList(b, c, d);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetProcedureList(b, c, d);
			}
			return result;
		}

		public ColumnSpec[] GetViewList(string b, string c, string d)
		{
			ColumnSpec[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetViewList(b, c, d);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetViewList(b, c, d);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetViewList(b, c, d);
			}
			return result;
		}

		public ModuleDescriptor[] GetSequenceList(string b, string c, string d)
		{
			ModuleDescriptor[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetSequenceList(b, c, d);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetSequenceList(b, c, d);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetSequenceList(b, c, d);
			}
			return result;
		}

		public ScanSettings[] GetSynonymList(string b, string c, string d)
		{
			ScanSettings[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetSynonymList(b, c, d);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetSynonymList(b, c, d);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetSynonymList(b, c, d);
			}
			return result;
		}

		public ConnectionHandle CreateStatement(SessionContext b)
		{
			ConnectionHandle result;
			// This is guarded by inner rather than failover, so the catch block also checks
			// failover. When inner is null, the result is null.
			if (inner != null)
			{
				try
				{
					result = inner.CreateStatement(b);
				}
				catch (Exception ee)
				{
					// ExecuteUpdate and ExecuteQuery also reach this method after a reconnect, so
					// a failure here can fail over once more inside their retry.
					if (failover != null && failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.CreateStatement(b);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

		public FunctionSignature ExecuteUpdate(ConnectionHandle b)
		{
			FunctionSignature result;
			if (failover != null)
			{
				try
				{
					result = inner.ExecuteUpdate(b);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						// After reconnecting, the old handle goes through KU and a new one is made
						// from its Ke() value via this class's CreateStatement; reassigning b
						// changes only the local parameter, so the caller keeps its own handle
						// reference.
						b.KU();
						b = CreateStatement(b.Ke());
						result = inner.ExecuteUpdate(b);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.ExecuteUpdate(b);
			}
			return result;
		}

		public DbConnection2 ExecuteQuery(ConnectionHandle b, DataValueCollection c, int d)
		{
			DbConnection2 result;
			if (failover != null)
			{
				try
				{
					result = inner.ExecuteQuery(b, c, d);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						// Same handle rebuild as ExecuteUpdate; c and d are passed unchanged to
						// the retried query.
						b.KU();
						b = CreateStatement(b.Ke());
						result = inner.ExecuteQuery(b, c, d);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.ExecuteQuery(b, c, d);
			}
			return result;
		}

		public void TestConnection()
		{
			if (failover != null)
			{
				try
				{
					inner.TestConnection();
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						// Unlike most methods, the retry follows Disconnect with no Connect call
						// and tests inner again.
						inner.Disconnect();
						inner.TestConnection();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.TestConnection();
			}
		}

		public void Connect()
		{
			if (failover != null)
			{
				try
				{
					inner.Connect();
				}
				catch (Exception ee)
				{
					// A failing Connect that qualifies for failover is followed by Disconnect and
					// one more Connect; a second failure propagates.
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.Connect();
			}
		}

		public void Disconnect()
		{
			// Not retried; a null inner is ignored.
			if (inner != null)
			{
				inner.Disconnect();
			}
		}

		public void Release()
		{
			// Without failover configured, the inner provider is released directly.
			if (failover != null)
			{
				try
				{
					// A null inner is skipped, so nothing can throw and the method just returns.
					if (inner != null)
					{
						inner.Release();
					}
					return;
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						// As in TestConnection, the retry calls Release right after Disconnect,
						// with no Connect in between.
						inner.Disconnect();
						inner.Release();
						return;
					}
					throw ee;
				}
			}
			else if (inner != null)
			{
				inner.Release();
			}
		}

		public void SetAutoCommit(bool b)
		{
			if (failover != null)
			{
				try
				{
					inner.SetAutoCommit(b);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						inner.SetAutoCommit(b);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.SetAutoCommit(b);
			}
		}

		public void BeginTransaction()
		{
			if (failover != null)
			{
				try
				{
					// Transaction calls use the same single retry, so the repeated Begin, Commit
					// or Rollback runs on the reconnected inner provider.
					inner.BeginTransaction();
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						inner.BeginTransaction();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.BeginTransaction();
			}
		}

		public void CommitTransaction()
		{
			if (failover != null)
			{
				try
				{
					inner.CommitTransaction();
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						inner.CommitTransaction();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.CommitTransaction();
			}
		}

		public void RollbackTransaction()
		{
			if (failover != null)
			{
				try
				{
					inner.RollbackTransaction();
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						inner.RollbackTransaction();
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.RollbackTransaction();
			}
		}

		public void SetIsolationLevel(int b)
		{
			if (failover != null)
			{
				try
				{
					inner.SetIsolationLevel(b);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						inner.SetIsolationLevel(b);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.SetIsolationLevel(b);
			}
		}

		public void CloseStatement(ConnectionHandle b)
		{
			if (failover != null)
			{
				try
				{
					// The same handle b is reused after reconnecting; unlike ExecuteUpdate, no new
					// handle is created.
					inner.CloseStatement(b);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						inner.CloseStatement(b);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				inner.CloseStatement(b);
			}
		}

		public DbConnection2 GetResultSet(string b)
		{
			DbConnection2 result = null;
			if (failover != null)
			{
				try
				{
					// The result stays null when inner does not implement IResultProvider, with or
					// without failover; the type test is repeated after reconnecting.
					if (inner is IResultProvider)
					{
						result = ((IResultProvider)inner).GetResultSet(b);
					}
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						if (inner is IResultProvider)
						{
							result = ((IResultProvider)inner).GetResultSet(b);
						}
					}
					else
					{
						throw ee;
					}
				}
			}
			else if (inner is IResultProvider)
			{
				result = ((IResultProvider)inner).GetResultSet(b);
			}
			return result;
		}

		public DbConnection2 GetCachedResultSet(string b)
		{
			DbConnection2 result = null;
			if (failover != null)
			{
				try
				{
					if (inner is IResultProvider)
					{
						result = ((IResultProvider)inner).GetCachedResultSet(b);
					}
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						if (inner is IResultProvider)
						{
							result = ((IResultProvider)inner).GetCachedResultSet(b);
						}
					}
					else
					{
						throw ee;
					}
				}
			}
			else if (inner is IResultProvider)
			{
				result = ((IResultProvider)inner).GetCachedResultSet(b);
			}
			return result;
		}

		public void ResetResultSet(string b)
		{
			// Forwarded without any failover handling, and ignored when inner lacks
			// IResultProvider.
			if (inner is IResultProvider)
			{
				((IResultProvider)inner).ResetResultSet(b);
			}
		}

		/// <summary>
		/// Constraint and trigger lookups follow the same single-retry pattern as the other catalog
		/// methods.
		/// </summary>
		public IndexDefinition[] GetConstraintList(string b, string c, string d)
		{
			IndexDefinition[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetConstraintList(b, c, d);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetConstraintList(b, c, d);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetConstraintList(b, c, d);
			}
			return result;
		}

		public FieldDefinition[] GetTriggerList(string b, string c, string d, int e)
		{
			FieldDefinition[] result;
			if (failover != null)
			{
				try
				{
					result = inner.GetTriggerList(b, c, d, e);
				}
				catch (Exception ee)
				{
					if (failover.ShouldFailover(ee, inner))
					{
						inner.Disconnect();
						inner.Connect();
						result = inner.GetTriggerList(b, c, d, e);
					}
					else
					{
						throw ee;
					}
				}
			}
			else
			{
				result = inner.GetTriggerList(b, c, d, e);
			}
			return result;
		}
	}
}
