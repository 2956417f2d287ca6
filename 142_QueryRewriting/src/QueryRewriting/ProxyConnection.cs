/*
 * Implements IBaseConnection by passing each call on to Inner, optionally through an Invoker. When
 * Interceptor is null, a method calls the matching Inner method directly. Otherwise it binds that
 * Inner method to a private delegate type, packs the arguments into a new object array, and casts
 * whatever Interceptor.Invoke returns back to the method's result type. Subclasses choose the
 * Invoker in AttachInterceptor and may override the virtual connection and transaction methods.
 * Disconnect always bypasses the interceptor.
 */
using System.Data.Common;
namespace QueryRewriting
{
	abstract class ProxyConnection : IBaseConnection
	{	
		/// <summary>
		/// One delegate type per proxied method, each matching the signature of its Inner method so
		/// that the method group converts to it and can be handed to Invoke as a System.Delegate.
		/// </summary>
		delegate void ReleaseCallback(IStatement arg0);
		delegate void FetchSizeCallback(int arg0);
		delegate bool IsReadyCallback();
		delegate EvdeFenReader ExecuteBatchCallback(IStatement arg0, BatchOptions arg1, int arg2);
		delegate PrimaryKeyInfo[] PrimaryKeysCallback(string arg0, string arg1, string arg2);
		delegate TableInfo[] TablesCallback(string arg0);
		delegate IStatement CreateStatementCallback(StatementRequest arg0);
		delegate int TimeoutCallback();
		delegate ParameterMetadata[] SequencesCallback(string arg0, string arg1, string arg2);
		delegate TriggerInfo[] TriggersCallback(string arg0, string arg1, string arg2);
		delegate ParameterMetadata[] ViewsCallback(string arg0, string arg1, string arg2);
		delegate TriggerInfo[] SynonymsCallback(string arg0, string arg1, string arg2);
		delegate void RollbackCallback();
		delegate ColumnInfo[] ColumnsCallback();
		delegate RoutineInfo[] RoutinesCallback(string arg0, string arg1, string arg2, int arg3);
		delegate IResultSet ReadResultCallback(IStatement arg0);
		delegate void CancelCallback();
		delegate IndexInfo[] IndexesCallback(string arg0, string arg1, string arg2, string[] arg3);
		delegate ForeignKeyInfo[] ForeignKeysCallback(string arg0, string arg1, string arg2);
		delegate void AutoCommitCallback(bool arg0);
		delegate void ConnectCallback();
		delegate void BeginTransactionCallback();
		delegate void CommitCallback();
		delegate void CommitTransactionCallback();
		delegate ProcedureInfo[] ProceduresCallback(string arg0, string arg1, string arg2, string arg3);
		/// <summary>
		/// Every forwarded call lands on Inner. The delegates bind to its methods, so a delegate's
		/// Method.Name is the Inner method's name, which RetryInvoker checks.
		/// </summary>
		protected internal IBaseConnection Inner;
		/// <summary>
		/// Not used in this class; FailoverConnection passes it on to RetryInvoker.
		/// </summary>
		protected internal IClusterContext Context;
		/// <summary>
		/// Null means calls go straight to Inner.
		/// </summary>
		protected Invoker Interceptor;
		public abstract void AttachInterceptor();
		public IBaseConnection GetInner()
		{
			IBaseConnection @object = this.Inner;
			return @object;
		}
		/// <summary>
		/// Parameterless methods pass null as the argument array. The int cast unboxes Invoke's
		/// result, so a null return would make it throw.
		/// </summary>
		public int GetTimeout()
		{
			TimeoutCallback method;
			int result;
			if (Interceptor != null)
			{
				method = new TimeoutCallback(this.Inner.GetTimeout);
				result = (int)Interceptor.Invoke(method, null);
			}
			else
			{
				result = this.Inner.GetTimeout();
			}
			return result;
		}
		public bool IsReady()
		{
			IsReadyCallback method;
			bool result;
			if (Interceptor != null)
			{
				method = new IsReadyCallback(this.Inner.IsReady);
				result = (bool)Interceptor.Invoke(method, null);
			}
			else
			{
				result = this.Inner.IsReady();
			}
			return result;
		}
		public ColumnInfo[] GetColumns()
		{
			ColumnsCallback method;
			ColumnInfo[] result;
			if (Interceptor != null)
			{
				method = new ColumnsCallback(this.Inner.GetColumns);
				result = (ColumnInfo[])Interceptor.Invoke(method, null);
			}
			else
			{
				result = this.Inner.GetColumns();
			}
			return result;
		}
		/// <summary>
		/// Arguments are copied into a fresh array in parameter order, so an Invoker that replaces
		/// entries changes only its own retry, not the caller's variables.
		/// </summary>
		public TableInfo[] GetTables(string arg0)
		{
			TablesCallback method;
			TableInfo[] result;
			if (Interceptor != null)
			{
				method = new TablesCallback(this.Inner.GetTables);
				result = (TableInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0
				});
			}
			else
			{
				result = this.Inner.GetTables(arg0);
			}
			return result;
		}
		/// <summary>
		/// The string[] arg3 becomes a single array element and is not spread into separate
		/// arguments.
		/// </summary>
		public IndexInfo[] GetIndexes(string arg0, string arg1, string arg2, string[] arg3)
		{
			IndexesCallback method;
			IndexInfo[] result;
			if (Interceptor != null)
			{
				method = new IndexesCallback(this.Inner.GetIndexes);
				result = (IndexInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2,
					arg3
				});
			}
			else
			{
				result = this.Inner.GetIndexes(arg0, arg1, arg2, arg3);
			}
			return result;
		}
		public ProcedureInfo[] GetProcedures(string arg0, string arg1, string arg2, string arg3)
		{
			ProceduresCallback method;
			ProcedureInfo[] result;
			if (Interceptor != null)
			{
				method = new ProceduresCallback(this.Inner.GetProcedures);
				result = (ProcedureInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2,
					arg3
				});
			}
			else
			{
				result = this.Inner.GetProcedures(arg0, arg1, arg2, arg3);
			}
			return result;
		}
		public ForeignKeyInfo[] GetForeignKeys(string arg0, string arg1, string arg2)
		{
			ForeignKeysCallback method;
			ForeignKeyInfo[] result;
			if (Interceptor != null)
			{
				method = new ForeignKeysCallback(this.Inner.GetForeignKeys);
				result = (ForeignKeyInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2
				});
			}
			else
			{
				result = this.Inner.GetForeignKeys(arg0, arg1, arg2);
			}
			return result;
		}
		/// <summary>
		/// The int arg3 is boxed into the argument array and unboxed again by DynamicInvoke.
		/// </summary>
		public RoutineInfo[] GetRoutines(string arg0, string arg1, string arg2, int arg3)
		{
			RoutinesCallback method;
			RoutineInfo[] result;
			if (Interceptor != null)
			{
				method = new RoutinesCallback(this.Inner.GetRoutines);
				result = (RoutineInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2,
					arg3
				});
			}
			else
			{
				result = this.Inner.GetRoutines(arg0, arg1, arg2, arg3);
			}
			return result;
		}
		public PrimaryKeyInfo[] GetPrimaryKeys(string arg0, string arg1, string arg2)
		{
			PrimaryKeysCallback method;
			PrimaryKeyInfo[] result;
			if (Interceptor != null)
			{
				method = new PrimaryKeysCallback(this.Inner.GetPrimaryKeys);
				result = (PrimaryKeyInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2
				});
			}
			else
			{
				result = this.Inner.GetPrimaryKeys(arg0, arg1, arg2);
			}
			return result;
		}
		/// <summary>
		/// Each cast must match the Inner method's return type, e.g. ParameterMetadata[] here, or
		/// it throws InvalidCastException.
		/// </summary>
		public ParameterMetadata[] GetViews(string arg0, string arg1, string arg2)
		{
			ViewsCallback method;
			ParameterMetadata[] result;
			if (Interceptor != null)
			{
				method = new ViewsCallback(this.Inner.GetViews);
				result = (ParameterMetadata[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2
				});
			}
			else
			{
				result = this.Inner.GetViews(arg0, arg1, arg2);
			}
			return result;
		}
		public TriggerInfo[] GetSynonyms(string arg0, string arg1, string arg2)
		{
			SynonymsCallback method;
			TriggerInfo[] result;
			if (Interceptor != null)
			{
				method = new SynonymsCallback(this.Inner.GetSynonyms);
				result = (TriggerInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2
				});
			}
			else
			{
				result = this.Inner.GetSynonyms(arg0, arg1, arg2);
			}
			return result;
		}
		public ParameterMetadata[] GetSequences(string arg0, string arg1, string arg2)
		{
			SequencesCallback method;
			ParameterMetadata[] result;
			if (Interceptor != null)
			{
				method = new SequencesCallback(this.Inner.GetSequences);
				result = (ParameterMetadata[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2
				});
			}
			else
			{
				result = this.Inner.GetSequences(arg0, arg1, arg2);
			}
			return result;
		}
		public TriggerInfo[] GetTriggers(string arg0, string arg1, string arg2)
		{
			TriggersCallback method;
			TriggerInfo[] result;
			if (Interceptor != null)
			{
				method = new TriggersCallback(this.Inner.GetTriggers);
				result = (TriggerInfo[])Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2
				});
			}
			else
			{
				result = this.Inner.GetTriggers(arg0, arg1, arg2);
			}
			return result;
		}
		/// <summary>
		/// RetryInvoker calls this to build a replacement statement, so creating it also runs
		/// through the interceptor.
		/// </summary>
		public IStatement CreateStatement(StatementRequest arg0)
		{
			CreateStatementCallback method;
			IStatement result;
			if (Interceptor != null)
			{
				method = new CreateStatementCallback(this.Inner.CreateStatement);
				result = (IStatement)Interceptor.Invoke(method, new object[]
				{
					arg0
				});
			}
			else
			{
				result = this.Inner.CreateStatement(arg0);
			}
			return result;
		}
		/// <summary>
		/// The statement must stay at index 0, because RetryInvoker swaps arg1[0] for a new
		/// IStatement before re-running ReadResult.
		/// </summary>
		public IResultSet ReadResult(IStatement arg0)
		{
			ReadResultCallback method;
			IResultSet result;
			if (Interceptor != null)
			{
				method = new ReadResultCallback(this.Inner.ReadResult);
				result = (IResultSet)Interceptor.Invoke(method, new object[]
				{
					arg0
				});
			}
			else
			{
				result = this.Inner.ReadResult(arg0);
			}
			return result;
		}
		/// <summary>
		/// Same rule as ReadResult for the statement at index 0; on a retry arg1 and arg2 are
		/// reused unchanged.
		/// </summary>
		public EvdeFenReader ExecuteBatch(IStatement arg0, BatchOptions arg1, int arg2)
		{
			ExecuteBatchCallback method;
			EvdeFenReader result;
			if (Interceptor != null)
			{
				method = new ExecuteBatchCallback(this.Inner.ExecuteBatch);
				result = (EvdeFenReader)Interceptor.Invoke(method, new object[]
				{
					arg0,
					arg1,
					arg2
				});
			}
			else
			{
				result = this.Inner.ExecuteBatch(arg0, arg1, arg2);
			}
			return result;
		}
		/// <summary>
		/// The void methods discard Invoke's return value. FailoverConnection overrides Commit,
		/// Connect, Cancel and the transaction methods to call Inner directly, so in that class the
		/// interceptor does not apply to them.
		/// </summary>
		public virtual void Commit()
		{
			CommitCallback method;
			if (Interceptor != null)
			{
				method = new CommitCallback(this.Inner.Commit);
				Interceptor.Invoke(method, null);
			}
			else
			{
				this.Inner.Commit();
			}
		}
		public virtual void Connect()
		{
			ConnectCallback method;
			if (Interceptor != null)
			{
				method = new ConnectCallback(this.Inner.Connect);
				Interceptor.Invoke(method, null);
			}
			else
			{
				this.Inner.Connect();
			}
		}
		/// <summary>
		/// Calls Inner directly even when an interceptor is installed.
		/// </summary>
		public virtual void Disconnect()
		{
			this.Inner.Disconnect();
		}
		public virtual void Cancel()
		{
			CancelCallback method;
			if (Interceptor != null)
			{
				method = new CancelCallback(this.Inner.Cancel);
				Interceptor.Invoke(method, null);
			}
			else
			{
				this.Inner.Cancel();
			}
		}
		/// <summary>
		/// The bool is boxed into the argument array.
		/// </summary>
		public void SetAutoCommit(bool arg0)
		{
			AutoCommitCallback method;
			if (Interceptor != null)
			{
				method = new AutoCommitCallback(this.Inner.SetAutoCommit);
				Interceptor.Invoke(method, new object[]
				{
					arg0
				});
			}
			else
			{
				this.Inner.SetAutoCommit(arg0);
			}
		}
		public virtual void BeginTransaction()
		{
			BeginTransactionCallback method;
			if (Interceptor != null)
			{
				method = new BeginTransactionCallback(this.Inner.BeginTransaction);
				Interceptor.Invoke(method, null);
			}
			else
			{
				this.Inner.BeginTransaction();
			}
		}
		public virtual void CommitTransaction()
		{
			CommitTransactionCallback method;
			if (Interceptor != null)
			{
				method = new CommitTransactionCallback(this.Inner.CommitTransaction);
				Interceptor.Invoke(method, null);
			}
			else
			{
				this.Inner.CommitTransaction();
			}
		}
		public virtual void RollbackTransaction()
		{
			RollbackCallback method;
			if (Interceptor != null)
			{
				method = new RollbackCallback(this.Inner.RollbackTransaction);
				Interceptor.Invoke(method, null);
			}
			else
			{
				this.Inner.RollbackTransaction();
			}
		}
		public void SetFetchSize(int arg0)
		{
			FetchSizeCallback method;
			if (Interceptor != null)
			{
				method = new FetchSizeCallback(this.Inner.SetFetchSize);
				Interceptor.Invoke(method, new object[]
				{
					arg0
				});
			}
			else
			{
				this.Inner.SetFetchSize(arg0);
			}
		}
		/// <summary>
		/// Goes through the interceptor, so under RetryInvoker a failed release is retried with the
		/// same statement unless a transaction is open.
		/// </summary>
		public void ReleaseStatement(IStatement arg0)
		{
			ReleaseCallback method;
			if (Interceptor != null)
			{
				method = new ReleaseCallback(this.Inner.ReleaseStatement);
				Interceptor.Invoke(method, new object[]
				{
					arg0
				});
			}
			else
			{
				this.Inner.ReleaseStatement(arg0);
			}
		}
	}
}
