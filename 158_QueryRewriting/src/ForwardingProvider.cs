/*
 * A base wrapper that implements IDataSource and IPlanState by passing each call to an optional
 * inner source; subclasses override the members they need to change. When inner is null, each void
 * call does nothing. IsReady then returns true and GetDepth returns 0. Most metadata calls return
 * empty arrays, while GetFunctions, GetParameters, PrepareQuery, GetQueryPlan and ExecuteQuery
 * return null. Initialize does nothing even when an inner source exists.
 */
namespace QueryRewriting
{
	internal abstract class ForwardingProvider : IDataSource, IPlanState
	{
		/// <summary>
		/// Kept for subclasses; nothing in this class reads it.
		/// </summary>
		protected ConfigReader provider;
		/// <summary>
		/// May be null; each forwarding method checks it before use.
		/// </summary>
		protected IDataSource inner = null;
		public ForwardingProvider (ConfigReader provider, IDataSource inner)
		{
			this.provider = provider;
			this.inner = inner;
		}
		/// <summary>
		/// With no inner source the wrapper reports ready, so a subclass without one is not held
		/// back.
		/// </summary>
		public virtual bool IsReady ()
		{
			if (this.inner != null)
			{
				return this.inner.IsReady ();
			}
			return true;
		}
		public virtual void SetEnabled (bool enabled)
		{
			if (this.inner != null)
			{
				this.inner.SetEnabled (enabled);
			}
		}
		public virtual void Close ()
		{
			if (this.inner != null)
			{
				this.inner.Close ();
			}
		}
		public virtual void Commit ()
		{
			if (this.inner != null)
			{
				this.inner.Commit ();
			}
		}
		public virtual void Rollback ()
		{
			if (this.inner != null)
			{
				this.inner.Rollback ();
			}
		}
		/// <summary>
		/// Returns 0 with no inner source, and SetDepth then stores nothing, so the depth stays 0.
		/// </summary>
		public virtual int GetDepth ()
		{
			if (this.inner != null)
			{
				return this.inner.GetDepth ();
			}
			return 0;
		}
		public virtual void SetDepth (int depth)
		{
			if (this.inner != null)
			{
				this.inner.SetDepth (depth);
			}
		}
		/// <summary>
		/// Not forwarded: the inner source's Initialize is never called from this class.
		/// </summary>
		public virtual void Initialize ()
		{
		}
		public virtual NamedValues[] GetTables ()
		{
			if (this.inner != null)
			{
				return this.inner.GetTables ();
			}
			// Returns an empty array rather than null, letting callers loop over the result
			// without a null check.
			return new NamedValues[0];
		}
		public virtual SchemaInfo[] GetIndexes (string name)
		{
			if (this.inner != null)
			{
				return this.inner.GetIndexes (name);
			}
			return new SchemaInfo[0];
		}
		public virtual TableInfo[] GetForeignKeys (string catalog, string schema, string table, string[] types)
		{
			if (this.inner != null)
			{
				return this.inner.GetForeignKeys (catalog, schema, table, types);
			}
			return new TableInfo[0];
		}
		public virtual ColumnDescriptor[] GetViews (string catalog, string schema, string table, string column)
		{
			if (this.inner != null)
			{
				return this.inner.GetViews (catalog, schema, table, column);
			}
			return new ColumnDescriptor[0];
		}
		public virtual ConnectionSettings[] GetSequences (string catalog, string schema, string name)
		{
			if (this.inner != null)
			{
				return this.inner.GetSequences (catalog, schema, name);
			}
			return new ConnectionSettings[0];
		}
		public virtual FieldDescriptor[] GetFunctions (string catalog, string schema, string name)
		{
			if (this.inner != null)
			{
				return this.inner.GetFunctions (catalog, schema, name);
			}
			// Unlike most metadata calls, this returns null with no inner source, so callers must
			// check for null.
			return null;
		}
		public virtual ServerDetails[] GetParameters (string catalog, string schema, string name, int kind)
		{
			if (this.inner != null)
			{
				return this.inner.GetParameters (catalog, schema, name, kind);
			}
			return null;
		}
		public virtual ProcedureInfo[] GetSynonyms (string catalog, string schema, string name)
		{
			if (this.inner != null)
			{
				return this.inner.GetSynonyms (catalog, schema, name);
			}
			return new ProcedureInfo[0];
		}
		public virtual ParameterInfo2[] GetTriggers (string catalog, string schema, string name)
		{
			if (this.inner != null)
			{
				return this.inner.GetTriggers (catalog, schema, name);
			}
			return new ParameterInfo2[0];
		}
		public virtual ProcedureInfo[] GetConstraints (string catalog, string schema, string name)
		{
			if (this.inner != null)
			{
				return this.inner.GetConstraints (catalog, schema, name);
			}
			return new ProcedureInfo[0];
		}
		public virtual ParameterInfo2[] GetPartitions (string catalog, string schema, string name)
		{
			if (this.inner != null)
			{
				return this.inner.GetPartitions (catalog, schema, name);
			}
			return new ParameterInfo2[0];
		}
		/// <summary>
		/// The returned context is the handle later passed to GetQueryPlan, ExecuteQuery and
		/// Release; with no inner source it is null.
		/// </summary>
		public virtual ISqlContext PrepareQuery (IOptions options)
		{
			if (this.inner != null)
			{
				return this.inner.PrepareQuery (options);
			}
			return null;
		}
		public virtual ResultSet GetQueryPlan (ISqlContext context)
		{
			if (this.inner != null)
			{
				return this.inner.GetQueryPlan (context);
			}
			return null;
		}
		/// <summary>
		/// behavior is passed through unchanged; its meaning is left to the inner source.
		/// </summary>
		public virtual DataReaderWrapper ExecuteQuery (ISqlContext context, CommandParameters parameters, int behavior)
		{
			if (this.inner != null)
			{
				return this.inner.ExecuteQuery (context, parameters, behavior);
			}
			return null;
		}
		public virtual void BeginTransaction ()
		{
			if (this.inner != null)
			{
				this.inner.BeginTransaction ();
			}
		}
		public virtual void EndTransaction ()
		{
			if (this.inner != null)
			{
				this.inner.EndTransaction ();
			}
		}
		public virtual void Cancel ()
		{
			if (this.inner != null)
			{
				this.inner.Cancel ();
			}
		}
		/// <summary>
		/// Returns the wrapped source, which may be null, letting callers walk down a chain of
		/// wrappers.
		/// </summary>
		public virtual IDataSource GetInner ()
		{
			return this.inner;
		}
		public virtual void Release (ISqlContext context)
		{
			if (this.inner != null)
			{
				this.inner.Release (context);
			}
		}
		public virtual void Pump ()
		{
			// Forwarded only when the inner source also implements IPlanState; the is test is
			// false for a null inner too.
			if (this.inner is IPlanState)
			{
				((IPlanState)this.inner).Pump ();
			}
		}
	}
}
