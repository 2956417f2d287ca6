/*
 * Wraps an inner provider as a cluster-aware connection. Each lifecycle method forwards to
 * innerConnection, and when clusterManager.UnwrapException returns a non-null exception it calls
 * FailoverOnError and repeats the step until it succeeds or an error is rethrown. The state field
 * (closed, opening, open) lets Reset resume without repeating a Connect that already finished.
 * inTransaction records whether a transaction was begun here, so ReconnectingInvoker, installed by
 * Setup as the interceptor, never retries calls inside one. After a failover, commit or rollback,
 * SyncChannel checks clusterManager's current channel.
 */
using System;
namespace QueryEngine
{
	internal class ClusterConnection : InterceptingConnection, IResultProvider
	{
		private static readonly int StateClosed = 0;

		private static readonly int StateOpening = 1;

		private static readonly int StateOpen = 2;

		private static readonly string LogPrefix = "[Cluster]";

		private ClusterManager clusterManager;

		/// <summary>
		/// Starts at 0, which equals StateClosed, so a new instance counts as closed until Reset
		/// reaches StateOpen.
		/// </summary>
		private int state;

		/// <summary>
		/// Set true only after Rollback's BeginTransaction returns, and cleared by Reset, Open,
		/// Clear and SyncChannel; while it is true, ReconnectingInvoker rethrows every failure
		/// instead of failing over.
		/// </summary>
		private bool inTransaction;

		private int activeServerIndex;

		public override void Setup()
		{
			// The invoker receives sessionContext as its AdapterOptions and takes the logger from
			// it when closing a statement fails.
			interceptor = new ClusterConnection.ReconnectingInvoker(this, base.innerConnection, sessionContext);
		}

		public override void Begin()
		{
			// When the connection is not closed, TestConnection is retried after each failover
			// until it succeeds; an error that UnwrapException maps to null is rethrown unchanged.
			if (state != StateClosed)
			{
				while (true)
				{
					try
					{
						base.innerConnection.TestConnection();
						return;
					}
					catch (Exception ee)
					{
						Exception exception = clusterManager.UnwrapException(ee);
						if (exception != null)
						{
							clusterManager.FailoverOnError(exception, "testConnection");
							// SyncChannel runs before the retry so clusterManager's current
							// channel is checked and updated before TestConnection is tried again.
							SyncChannel();
							continue;
						}
						throw;
					}
				}
			}
			// From StateClosed, Reset runs and Close follows in finally, so Begin leaves the
			// connection closed whether Reset succeeds or fails.
			try
			{
				Reset();
			}
			finally
			{
				Close();
			}
		}

		public override void Reset()
		{
			// A null clusterManager is rejected before any channel or connection work starts.
			if (clusterManager == null)
			{
				throw new ClusterException(LogPrefix, "The instance of ClusterManager cannot be empty.");
			}
			clusterManager.Initialize();
			clusterManager.OpenDefaultChannel();
			// Each failure that UnwrapException accepts triggers FailoverOnError and another pass.
			// Example: Connect succeeds and state becomes StateOpening, then GetActiveServerIndex
			// fails over; the next pass skips Connect and only reads the index again.
			while (state != StateOpen)
			{
				try
				{
					if (state == StateClosed)
					{
						base.innerConnection.Connect();
						state = StateOpening;
					}
					activeServerIndex = base.innerConnection.GetActiveServerIndex();
					inTransaction = false;
					state = StateOpen;
				}
				catch (Exception ee)
				{
					Exception exception = clusterManager.UnwrapException(ee);
					if (exception != null)
					{
						clusterManager.FailoverOnError(exception, "connect");
						continue;
					}
					throw;
				}
			}
		}

		public override void Close()
		{
			// A Disconnect failure is logged at level 1 and rethrown, but finally still sets
			// StateClosed and closes all channels, so a failed Close never leaves the state open.
			try
			{
				base.innerConnection.Disconnect();
			}
			catch (Exception ee)
			{
				Log(1, LogPrefix, StringUtil.mI("Failed to execute method disconnect, error message: {0}", StringUtil.vb(ee)));
				throw;
			}
			finally
			{
				state = StateClosed;
				clusterManager.CloseAllChannels();
			}
		}

		public override void Commit()
		{
			// Only calls Release on the inner connection; inTransaction and the channels are not
			// touched.
			base.innerConnection.Release();
		}

		public override void Rollback()
		{
			// Begins a transaction on the inner connection, retrying after each failover with
			// SyncChannel; inTransaction becomes true only once BeginTransaction returns.
			while (true)
			{
				try
				{
					base.innerConnection.BeginTransaction();
					inTransaction = true;
					break;
				}
				catch (Exception ee)
				{
					Exception exception = clusterManager.UnwrapException(ee);
					if (exception != null)
					{
						clusterManager.FailoverOnError(exception, "beginTransaction");
						SyncChannel();
						continue;
					}
					throw;
				}
			}
		}

		public override void Open()
		{
			// On failure the error is logged at level 5 and rethrown before inTransaction or the
			// channel changes; on success inTransaction is cleared, SwitchAfterCommit runs and
			// SyncChannel follows.
			try
			{
				base.innerConnection.CommitTransaction();
			}
			catch (Exception ee)
			{
				Log(5, LogPrefix, StringUtil.mI("Failed to commit transaction, error message: {0}", StringUtil.vb(ee)));
				throw ee;
			}
			inTransaction = false;
			clusterManager.SwitchAfterCommit();
			SyncChannel();
		}

		public override void Clear()
		{
			// Same sequence as Open but rolling back the inner transaction; SwitchAfterCommit is
			// called after a rollback as well.
			try
			{
				base.innerConnection.RollbackTransaction();
			}
			catch (Exception ee)
			{
				Log(5, LogPrefix, StringUtil.mI("Failed to rollback transaction, error message: {0}", StringUtil.vb(ee)));
				throw ee;
			}
			inTransaction = false;
			clusterManager.SwitchAfterCommit();
			SyncChannel();
		}

		private void SyncChannel()
		{
			// When channel.t() returns true nothing changes; otherwise inTransaction is cleared
			// before channel.a() runs, even if a() then fails. An error UnwrapException accepts is
			// logged, fails over, and the loop fetches the now-current channel again; other errors
			// are rethrown.
			while (true)
			{
				Transaction channel = clusterManager.GetCurrentChannel();
				if (!channel.t())
				{
					try
					{
						inTransaction = false;
						channel.a();
					}
					catch (Exception ee)
					{
						Exception exception = clusterManager.UnwrapException(ee);
						if (exception == null)
						{
							throw;
						}
						Log(1, LogPrefix, StringUtil.mI("Switch successfully, but failed to update the transaction status, error message: {0}", StringUtil.vb(exception)));
						clusterManager.FailoverOnError(exception, "onChannelSwitched");
						continue;
					}
					return;
				}
				break;
			}
		}

		private void Log(int b, string c, string d)
		{
			// The message is dropped when sessionContext has no logger.
			if (sessionContext.GetLogger() != null)
			{
				sessionContext.GetLogger().LogText(b, c, d);
			}
		}

		public DbConnection2 GetResultSet(string b)
		{
			DbConnection2 result;
			// Returns null when the inner connection does not implement IResultProvider; these
			// result-set calls get no failover retry here.
			if (base.innerConnection is IResultProvider)
			{
				result = ((IResultProvider)base.innerConnection).GetResultSet(b);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public DbConnection2 GetCachedResultSet(string b)
		{
			DbConnection2 result;
			if (base.innerConnection is IResultProvider)
			{
				result = ((IResultProvider)base.innerConnection).GetCachedResultSet(b);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void ResetResultSet(string b)
		{
			if (base.innerConnection is IResultProvider)
			{
				((IResultProvider)base.innerConnection).ResetResultSet(b);
			}
		}

		/// <summary>
		/// Runs each intercepted delegate and repeats it after failover while no transaction is
		/// active.
		/// </summary>
		internal sealed class ReconnectingInvoker : InvocationHandlerBase
		{
			private ClusterConnection owner;

			private BaseProvider inner;

			private AdapterOptions options;

			public ReconnectingInvoker(ClusterConnection b, BaseProvider c, AdapterOptions d)
			{
				owner = b;
				inner = c;
				options = d;
			}

			public override object Invoke(Delegate b, object[] c)
			{
				object result = null;
				while (true)
				{
					try
					{
						// DynamicInvoke wraps an exception thrown by the target in a
						// TargetInvocationException, which is why InnerException is what gets
						// rethrown below.
						result = b.DynamicInvoke(c);
					}
					catch (Exception exception)
					{
						// Inside a transaction no failover is attempted, and the target's own
						// exception is rethrown.
						if (owner.inTransaction)
						{
							throw exception.InnerException;
						}
						Exception exception2 = owner.clusterManager.UnwrapException(exception);
						if (exception2 != null)
						{
							// The delegate's method name labels the failover and decides how the
							// retry proceeds.
							string name = b.Method.Name;
							owner.clusterManager.FailoverOnError(exception2, name);
							owner.SyncChannel();
							// For names that match neither Qn check, the same arguments are reused
							// on the next pass.
							if (!StringUtil.Qn(name, "prepareQuery") && !StringUtil.Qn(name, "executeQuery"))
							{
								continue;
							}
							// For prepareQuery and executeQuery the first argument must be a
							// ConnectionHandle; it is passed to KU with any error only logged at
							// level 3, then c[0] is replaced by owner.CreateCommand built from its
							// Ke() value, and the call is retried with that handle.
							if (c[0] is ConnectionHandle)
							{
								try
								{
									((ConnectionHandle)c[0]).KU();
								}
								catch (Exception e)
								{
									if (options.GetLogger() != null)
									{
										options.GetLogger().LogText(3, ClusterConnection.LogPrefix, StringUtil.mI("Failed to close current statement, error message: {0}", StringUtil.vb(e)));
									}
								}
								c[0] = owner.CreateCommand(((ConnectionHandle)c[0]).Ke());
								continue;
							}
							// Either of those two names without a ConnectionHandle first argument
							// ends the retry loop with an exception.
							throw new Exception(StringUtil.mI("Invalid method name: {0}", name));
						}
						// Errors UnwrapException rejects surface as the target's own exception.
						throw exception.InnerException;
					}
					break;
				}
				return result;
			}
		}
	}
}
