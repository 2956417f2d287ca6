/*
 * Keeps a connection usable across cluster failovers by wrapping an inner connection and repeating
 * calls that fail. AttachInterceptor installs RetryInvoker, so every call that ProxyConnection
 * routes through Interceptor runs inside its retry loop. The overridden connect, commit and
 * transaction methods call Inner directly and run their own loops. Each loop hands the caught
 * exception to cluster.F: a non-null answer goes to cluster.c and is followed by
 * SyncTransactionState before the retry, while a null answer rethrows. The state and inTransaction
 * fields are shared by all of these paths, and inTransaction stops RetryInvoker from retrying.
 */
using System;
using System.Data.Common;
namespace QueryRewriting
{
	internal class FailoverConnection : ProxyConnection, IRoutingConnection
	{
		/// <summary>
		/// Interceptor that re-runs a proxied Inner call until it succeeds, or until cluster.F
		/// returns null for the failure or a transaction is open.
		/// </summary>
		internal sealed class RetryInvoker : Invoker
		{
			private FailoverConnection owner;
			private IBaseConnection connection;
			private IClusterContext context;
			public RetryInvoker(FailoverConnection arg0, IBaseConnection arg1, IClusterContext arg2)
            {
                this.owner = arg0;
                this.connection = arg1;
                this.context = arg2;
            }
			/// <summary>
			/// arg0 is bound to an Inner method and arg1 holds its arguments. arg1 may be rewritten
			/// between attempts, and the next attempt uses that same array.
			/// </summary>
			public override object Invoke(System.Delegate arg0, object[] arg1)
			{
				object result = null;
				object result2;
				while (true)
				{
					try
					{
						// DynamicInvoke wraps an exception thrown by the target in a
						// TargetInvocationException, which is why the rethrows below use
						// InnerException.
						result = arg0.DynamicInvoke(arg1);
						break;
					}
					catch (System.Exception ex)
					{
						// While inTransaction is set nothing is retried: the callee's exception is
						// rethrown at once.
						bool flag = this.owner.inTransaction;
						if (flag)
						{
							throw ex.InnerException;
						}
						System.Exception ex2 = this.owner.cluster.F(ex);
						flag = (ex2 != null);
						if (flag)
						{
							// ProxyConnection binds each delegate to a method of this.Inner, so
							// this is the Inner method's own name, e.g. "ReadResult".
							string name = arg0.Method.Name;
							this.owner.cluster.c(ex2, name);
							this.owner.SyncTransactionState();
							// For ReadResult and ExecuteBatch, the statement in arg1[0] is passed
							// to @or, whose failure is only logged, and is then replaced by one
							// built from its oo() value. Other methods are retried with unchanged
							// arguments.
							flag = (ImportHelpers.Cr(name, "ReadResult") || ImportHelpers.Cr(name, "ExecuteBatch"));
							if (flag)
							{
								flag = (arg1[0] is IStatement);
								if (flag)
								{
									try
									{
										((IStatement)arg1[0]).@or();
									}
                                    catch (System.Exception ex3)
                                    {
                                        flag = this.context.GetLogger() != null;
										if (flag)
										{
											this.context.GetLogger().s(3, LogCategories.NM.ql(FailoverConnection.LogPrefix), "Failed to close current statement, error message: {0}", new object[]
											{
												ImportHelpers.oV(ex3)
											});
										}
									}
									// owner.CreateStatement also goes through this interceptor, so
									// building the replacement statement is itself retried.
									arg1[0] = this.owner.CreateStatement(((IStatement)arg1[0]).oo());
									continue;
								}
								// A matching method whose first argument is not an IStatement
								// cannot be re-run, so the loop ends with an exception.
								throw new System.Exception(ImportHelpers.PP("Invalid method name: {0}", name));
							}
							continue;
						}
						throw ex.InnerException;
					}
				}
				result2 = result;
				return result2;
			}
		}
		/// <summary>
		/// Connect steps through these values. StateConnected means Inner.Connect succeeded but
		/// GetTimeout has not yet, so a retry skips reconnecting.
		/// </summary>
		private static readonly int StateDisconnected = 0;
		private static readonly int StateConnected = 1;
		private static readonly int StateReady = 2;
		private static readonly string LogPrefix = "[Cluster]";
		private ClusterManager cluster;
		private int state;
		private bool inTransaction;
		private int timeout;
		public override void AttachInterceptor()
		{
			this.Interceptor = new FailoverConnection.RetryInvoker(this, base.Inner, this.Context);
		}
		public override void Commit()
		{
			// Commit bypasses the interceptor and retries by itself, reporting each failure to
			// cluster.c under the name "testConnection".
			bool flag = this.state != FailoverConnection.StateDisconnected;
			if (flag)
			{
				while (true)
				{
					try
					{
						base.Inner.Commit();
						break;
					}
                    catch (System.Exception ex)
                    {
                        System.Exception ex2 = this.cluster.F(ex);
						if (ex2 != null)
						{
							this.cluster.c(ex2, "testConnection");
							this.SyncTransactionState();
							continue;
						}
						throw;
					}
				}
			}
			else
			{
				// With no live connection, Commit only opens one and closes it again. The finally
				// block returns state to StateDisconnected even if Connect throws.
				try
				{
					this.Connect();
				}
				finally
				{
					this.Disconnect();
				}
			}
		}
		public override void Connect()
		{
			bool flag = this.cluster == null;
			if (flag)
			{
				throw new InvalidStateException(FailoverConnection.LogPrefix, "The instance of ClusterManager cannot be empty.");
			}
			this.cluster.g();
			this.cluster.m();
			// Trace: from StateDisconnected, Inner.Connect succeeds (state 1) and then GetTimeout
			// throws. If F returns non-null the loop repeats and, because state is 1, goes
			// straight to GetTimeout.
			while (this.state != FailoverConnection.StateReady)
			{
				try
				{
					flag = (this.state == FailoverConnection.StateDisconnected);
					if (flag)
					{
						base.Inner.Connect();
						this.state = FailoverConnection.StateConnected;
					}
					this.timeout = base.Inner.GetTimeout();
					this.inTransaction = false;
					this.state = FailoverConnection.StateReady;
				}
                catch (System.Exception ex)
                {
                    System.Exception ex2 = this.cluster.F(ex);
					if (ex2 == null)
					{
						throw;
					}
					this.cluster.c(ex2, "connect");
				}
			}
		}
		public override void Disconnect()
		{
			try
			{
				base.Inner.Disconnect();
			}
            catch (System.Exception ex)
            {
                this.Log(1, "Failed to execute method disconnect, error message: {0}", new object[]
				{
					ImportHelpers.oV(ex)
				});
				throw;
			}
			finally
			{
				// Runs even when Inner.Disconnect throws, so state is reset and cluster.i is
				// called in every case; the error itself is logged and rethrown.
				this.state = FailoverConnection.StateDisconnected;
				this.cluster.i();
			}
		}
		public override void Cancel()
		{
			base.Inner.Cancel();
		}
		public override void BeginTransaction()
		{
			while (true)
			{
				try
				{
					base.Inner.BeginTransaction();
					// Set only after Inner.BeginTransaction returns, so during the retries of a
					// failed begin the flag stays clear.
					this.inTransaction = true;
					break;
				}
                catch (System.Exception ex)
                {
                    System.Exception ex2 = this.cluster.F(ex);
					if (ex2 != null)
					{
						this.cluster.c(ex2, "beginTransaction");
						this.SyncTransactionState();
						continue;
					}
					throw;
				}
			}
		}
		public override void CommitTransaction()
		{
			// No retry here: a failure is logged at level 5 and rethrown, and inTransaction stays
			// set.
			try
			{
				base.Inner.CommitTransaction();
			}
            catch (System.Exception ex)
            {
                this.Log(5, "Failed to commit transaction, error message: {0}", new object[]
				{
					ImportHelpers.oV(ex)
				});
				throw ex;
			}
			// These steps run only after success: clear the flag, call cluster.v, then
			// SyncTransactionState.
			this.inTransaction = false;
			this.cluster.v();
			this.SyncTransactionState();
		}
		public override void RollbackTransaction()
		{
			try
			{
				base.Inner.RollbackTransaction();
			}
            catch (System.Exception ex)
            {
                this.Log(5, "Failed to rollback transaction, error message: {0}", new object[]
				{
					ImportHelpers.oV(ex)
				});
				throw ex;
			}
			this.inTransaction = false;
			this.cluster.v();
			this.SyncTransactionState();
		}
		/// <summary>
		/// Loops until the state object from cluster.D reports L() or its i() call succeeds, asking
		/// D again on each pass. An i() failure is logged and passed to cluster.c as
		/// "onChannelSwitched" if F returns non-null, and rethrown otherwise.
		/// </summary>
		private void SyncTransactionState()
		{
			while (true)
			{
				ITransactionState transactionState = this.cluster.D();
				bool flag = transactionState.L();
				if (flag)
				{
					break;
				}
				try
				{
					// Cleared before i() runs, so the flag stays clear even if i() throws.
					this.inTransaction = false;
					transactionState.i();
					break;
				}
                catch (System.Exception ex)
                {
                    System.Exception ex2 = this.cluster.F(ex);
					if (ex2 == null)
					{
						throw;
					}
					this.Log(1, "Switch successfully, but failed to update the transaction status, error message: {0}", new object[]
					{
						ImportHelpers.oV(ex2)
					});
					this.cluster.c(ex2, "onChannelSwitched");
				}
			}
		}

		/// <summary>
		/// Prepends LogPrefix to the message and does nothing when the context has no logger.
		/// </summary>
		private void Log(int arg0, string arg1, params object[] arg2)
		{
			if (this.Context.GetLogger() != null)
			{
				this.Context.GetLogger().s(arg0, LogCategories.NM, FailoverConnection.LogPrefix + arg1, arg2);
			}
		}
		#region Cluster Connections Special Accessors
		/// <summary>
		/// These three accessors forward only when Inner implements IRoutingConnection; otherwise
		/// they return null or do nothing.
		/// </summary>
		public EvdeFenReader ResolveStatement(string arg0)
		{
			EvdeFenReader result = null;
			if ((object)base.Inner is IRoutingConnection)
			{
				result = ((IRoutingConnection)((object)base.Inner)).ResolveStatement(arg0);
			}
			return result;
		}
		public EvdeFenReader ResolveResult(string arg0)
		{
			EvdeFenReader result = null;
			if ((object)base.Inner is IRoutingConnection)
			{
				result = ((IRoutingConnection)((object)base.Inner)).ResolveResult(arg0);
			}
			return result;
		}
		public void ReleaseHandle(string arg0)
		{
			if ((object)base.Inner is IRoutingConnection)
			{
				((IRoutingConnection)((object)base.Inner)).ReleaseHandle(arg0);
			}
		}
		#endregion

	}
}
