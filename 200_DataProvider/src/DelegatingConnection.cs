/*
 * Base class for a chain of statement builders. Each member forwards to Next, and subclasses
 * override only the calls they change. When Next is null, queries return a neutral value: IsRoot
 * is true, GetTransactionDepth is 0, most metadata lookups return empty arrays, and void calls do
 * nothing. Source is only stored here and is reachable by subclasses.
 */
namespace DataProvider
{
	internal abstract class DelegatingConnection : IStatementBuilder, ICloseable
	{
		protected IDatabase Source;
		protected IStatementBuilder Next = null;
		public DelegatingConnection(IDatabase source, IStatementBuilder next)
		{
			Source = source;
			Next = next;
		}

		/// <summary>
		/// Delegates down the chain, so the result comes from the last element, which reports true
		/// when it has no Next.
		/// </summary>
		public virtual bool IsRoot()
		{
			if (Next != null)
			{
				return Next.IsRoot();
			}

			return true;
		}

		public virtual void SetAutoCommit(bool autoCommit)
		{
			if (Next != null)
			{
				Next.SetAutoCommit(autoCommit);
			}
		}

		public virtual void BeginTransaction()
		{
			if (Next != null)
			{
				Next.BeginTransaction();
			}
		}

		public virtual void Commit()
		{
			if (Next != null)
			{
				Next.Commit();
			}
		}

		public virtual void Rollback()
		{
			if (Next != null)
			{
				Next.Rollback();
			}
		}

		public virtual int GetTransactionDepth()
		{
			if (Next != null)
			{
				return Next.GetTransactionDepth();
			}

			return 0;
		}

		public virtual void SetTimeout(int timeout)
		{
			if (Next != null)
			{
				Next.SetTimeout(timeout);
			}
		}

		/// <summary>
		/// Does nothing and does not forward, so a subclass must override it for the call to reach
		/// the inner builder.
		/// </summary>
		public virtual void Reset3()
		{
		}

		public virtual ProviderEntry[] GetDatabases()
		{
			if (Next != null)
			{
				return Next.GetDatabases();
			}

			return new ProviderEntry[0];
		}

		public virtual FieldGroup[] GetSchemas(string catalog)
		{
			if (Next != null)
			{
				return Next.GetSchemas(catalog);
			}

			return new FieldGroup[0];
		}

		public virtual ColumnKey[] GetTables(string catalog, string schema, string table, string[] types)
		{
			if (Next != null)
			{
				return Next.GetTables(catalog, schema, table, types);
			}

			return new ColumnKey[0];
		}

		public virtual ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
		{
			if (Next != null)
			{
				return Next.GetColumns(catalog, schema, table, column);
			}

			return new ConnectionSettings5[0];
		}

		public virtual ParameterDescriptor[] GetKeys(string catalog, string schema, string table)
		{
			if (Next != null)
			{
				return Next.GetKeys(catalog, schema, table);
			}

			return new ParameterDescriptor[0];
		}

		/// <summary>
		/// Unlike the lookups above, this returns null rather than an empty array when there is no
		/// Next. GetProcedures, CreateTableHandle, BeginScope and CreateTable do the same.
		/// </summary>
		public virtual ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table)
		{
			if (Next != null)
			{
				return Next.GetIndexes(catalog, schema, table);
			}

			return null;
		}

		public virtual ColumnDescriptor3[] GetProcedures(string catalog, string schema, string procedure, int kind)
		{
			if (Next != null)
			{
				return Next.GetProcedures(catalog, schema, procedure, kind);
			}

			return null;
		}

		public virtual SchemaEntry[] GetSequences(string catalog, string schema, string table)
		{
			if (Next != null)
			{
				return Next.GetSequences(catalog, schema, table);
			}

			return new SchemaEntry[0];
		}

		public virtual ColumnInfo2[] GetConstraints(string catalog, string schema, string table)
		{
			if (Next != null)
			{
				return Next.GetConstraints(catalog, schema, table);
			}

			return new ColumnInfo2[0];
		}

		public virtual SchemaEntry[] GetTriggers(string catalog, string schema, string table)
		{
			if (Next != null)
			{
				return Next.GetTriggers(catalog, schema, table);
			}

			return new SchemaEntry[0];
		}

		public virtual ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string table)
		{
			if (Next != null)
			{
				return Next.GetUniqueKeys(catalog, schema, table);
			}

			return new ColumnInfo2[0];
		}

		public virtual EvdeFenStatement CreateTableHandle(NamedItem item)
		{
			if (Next != null)
			{
				return Next.CreateTableHandle(item);
			}

			return null;
		}

		public virtual DescriptorSet BeginScope(EvdeFenStatement statement)
		{
			if (Next != null)
			{
				return Next.BeginScope(statement);
			}

			return null;
		}

		public virtual ResultSet CreateTable(EvdeFenStatement statement, TypedValueList values, int options)
		{
			if (Next != null)
			{
				return Next.CreateTable(statement, values, options);
			}

			return null;
		}

		public virtual void Open()
		{
			if (Next != null)
			{
				Next.Open();
			}
		}

		public virtual void Initialize()
		{
			if (Next != null)
			{
				Next.Initialize();
			}
		}

		public virtual void Close()
		{
			if (Next != null)
			{
				Next.Close();
			}
		}

		/// <summary>
		/// Exposes the next element so callers can walk or unwrap the chain.
		/// </summary>
		public virtual IStatementBuilder GetInner()
		{
			return Next;
		}

		public virtual void Attach(EvdeFenStatement statement)
		{
			if (Next != null)
			{
				Next.Attach(statement);
			}
		}

		public virtual void Disconnect()
		{
			// Forwards only when Next also implements ICloseable. Otherwise the call does nothing.
			ICloseable closeable = Next as ICloseable;
			if (closeable != null)
			{
				closeable.Disconnect();
			}
		}
	}
}
