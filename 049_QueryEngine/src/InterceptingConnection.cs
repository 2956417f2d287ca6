/*
 * Wraps another BaseProvider held in innerConnection and forwards each operation to it, optionally
 * routing the call through an InvocationHandlerBase. When interceptor is set, each forwarding
 * method binds the matching inner member to one of the private delegate types. It packs the
 * arguments into an object array, or null when there are none, and hands both to
 * interceptor.Invoke, casting what comes back to the declared return type. When interceptor is
 * null, the method calls the inner member directly. The interceptor field is read on every call,
 * so assigning or clearing it changes the routing of later calls. Close always calls the inner
 * member directly.
 */
namespace QueryEngine
{
    internal abstract class InterceptingConnection : BaseProvider
    {
        /// <summary>
        /// One private delegate type per forwarded signature. Each gives the interceptor a Delegate
        /// whose parameters line up, in order, with the args array built by the matching method.
        /// </summary>
        private delegate int GetCountDelegate();
        private delegate bool IsOpenDelegate();
        private delegate TypeNameKey[] GetParametersDelegate();
        private delegate NamedDescriptor[] GetItemsDelegate(string name);
        private delegate CacheKey[] AliasDelegate(string catalog, string schema, string table, string[] columns);
        private delegate ColumnMetadata[] GetTablesDelegate(string catalog, string schema, string table);
        private delegate IndexDefinition[] GetForeignKeysDelegate(string catalog, string schema, string table);
        private delegate ScanSettings[] GetIndexesDelegate(string catalog, string schema, string table);
        private delegate ColumnSpec[] TableNamesDelegate(string catalog, string schema, string table);
        private delegate ModuleDescriptor[] ReadTableColumnsDelegate(string catalog, string schema, string table);
        private delegate ConnectionHandle CreateCommandDelegate(SessionContext context);
        private delegate FunctionSignature ReleaseCommandDelegate(ConnectionHandle handle);
        private delegate FieldDefinition[] GetProceduresDelegate(string catalog, string schema, string name, int kind);
        private delegate DbConnection2 ExecuteCommandDelegate(ConnectionHandle handle, DataValueCollection values, int options);
        private delegate void CommitDelegate();
        private delegate void ResetDelegate();
        private delegate void BeginDelegate();
        private delegate void RollbackDelegate();
        private delegate void OpenDelegate();
        private delegate void ClearDelegate();
        private delegate void SetTimeoutDelegate(int timeout);
        private delegate void SetCommandDelegate(ConnectionHandle handle);
        private delegate void SetAutoCommitDelegate(bool enabled);
        /// <summary>
        /// Target of every forwarded call. It is dereferenced without a null check, so it must be
        /// assigned before any method here runs.
        /// </summary>
        protected internal BaseProvider innerConnection;
        protected internal AdapterOptions sessionContext;
        /// <summary>
        /// When null, all calls go straight to innerConnection. When set, every method except Close
        /// routes through its Invoke.
        /// </summary>
        protected InvocationHandlerBase interceptor;
        /// <summary>
        /// Each concrete subclass provides its own body.
        /// </summary>
        public abstract void Setup();
        /// <summary>
        /// Returns the wrapped provider itself, letting a caller reach it without passing through
        /// the interceptor.
        /// </summary>
        public BaseProvider GetInner()
        {
            return this.innerConnection;
        }
        /// <summary>
        /// Forwards to rV. The (int) unboxing means a null returned by Invoke throws
        /// NullReferenceException, and any other boxed type throws InvalidCastException.
        /// </summary>
        public int GetCount()
        {
            int result;
            if (this.interceptor != null)
            {
                // The delegate is created from the method group on the current innerConnection, so
                // it is bound to that instance at this moment.
                InterceptingConnection.GetCountDelegate method = new InterceptingConnection.GetCountDelegate(this.innerConnection.rV);
                result = (int)this.interceptor.Invoke(method, null);
            }
            else
            {
                result = this.innerConnection.rV();
            }
            return result;
        }
        /// <summary>
        /// Forwards to rG. The bool unboxing follows the same null and type rules as GetCount.
        /// </summary>
        public bool IsOpen()
        {
            bool result;
            if (this.interceptor != null)
            {
                InterceptingConnection.IsOpenDelegate method = new InterceptingConnection.IsOpenDelegate(this.innerConnection.rG);
                result = (bool)this.interceptor.Invoke(method, null);
            }
            else
            {
                result = this.innerConnection.rG();
            }
            return result;
        }
        /// <summary>
        /// Forwards to rI with no arguments, so Invoke receives null rather than an empty array.
        /// </summary>
        public TypeNameKey[] GetParameters()
        {
            TypeNameKey[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.GetParametersDelegate method = new InterceptingConnection.GetParametersDelegate(this.innerConnection.rI);
                result = (TypeNameKey[])this.interceptor.Invoke(method, null);
            }
            else
            {
                result = this.innerConnection.rI();
            }
            return result;
        }
        /// <summary>
        /// Forwards name to rz as the only element of the args array.
        /// </summary>
        public NamedDescriptor[] GetItems(string name)
        {
            NamedDescriptor[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.GetItemsDelegate method = new InterceptingConnection.GetItemsDelegate(this.innerConnection.rz);
                object[] args = new object[1];
                args[0] = name;
                result = (NamedDescriptor[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.rz(name);
            }
            return result;
        }
        /// <summary>
        /// Forwards to As. The columns array is stored as the fourth element of args, after
        /// catalog, schema and table.
        /// </summary>
        public CacheKey[] GetAliases(string catalog, string schema, string table, string[] columns)
        {
            CacheKey[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.AliasDelegate method = new InterceptingConnection.AliasDelegate(this.innerConnection.As);
                object[] args = new object[4];
                args[0] = catalog;
                args[1] = schema;
                args[2] = table;
                args[3] = columns;
                result = (CacheKey[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.As(catalog, schema, table, columns);
            }
            return result;
        }
        /// <summary>
        /// Forwards to TQ with catalog, schema and table in that order. A reference-type cast
        /// follows, so a null from Invoke is returned as null instead of throwing.
        /// </summary>
        public ColumnMetadata[] GetTables(string catalog, string schema, string table)
        {
            ColumnMetadata[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.GetTablesDelegate method = new InterceptingConnection.GetTablesDelegate(this.innerConnection.TQ);
                object[] args = new object[3];
                args[0] = catalog;
                args[1] = schema;
                args[2] = table;
                result = (ColumnMetadata[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.TQ(catalog, schema, table);
            }
            return result;
        }
        /// <summary>
        /// Forwards to Te. As with the other array-returning methods, a null from Invoke comes back
        /// as null.
        /// </summary>
        public IndexDefinition[] GetForeignKeys(string catalog, string schema, string table)
        {
            IndexDefinition[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.GetForeignKeysDelegate method = new InterceptingConnection.GetForeignKeysDelegate(this.innerConnection.Te);
                object[] args = new object[3];
                args[0] = catalog;
                args[1] = schema;
                args[2] = table;
                result = (IndexDefinition[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.Te(catalog, schema, table);
            }
            return result;
        }
        /// <summary>
        /// Forwards to AF. kind is boxed into the fourth slot of the args array.
        /// </summary>
        public FieldDefinition[] GetProcedures(string catalog, string schema, string name, int kind)
        {
            FieldDefinition[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.GetProceduresDelegate method = new InterceptingConnection.GetProceduresDelegate(this.innerConnection.AF);
                object[] args = new object[4];
                args[0] = catalog;
                args[1] = schema;
                args[2] = name;
                args[3] = kind;
                result = (FieldDefinition[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.AF(catalog, schema, name, kind);
            }
            return result;
        }
        /// <summary>
        /// Forwards to TN, not TQ. GetTables and GetTableNames take the same three strings but
        /// reach different inner members.
        /// </summary>
        public ColumnSpec[] GetTableNames(string catalog, string schema, string table)
        {
            ColumnSpec[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.TableNamesDelegate method = new InterceptingConnection.TableNamesDelegate(this.innerConnection.TN);
                object[] args = new object[3];
                args[0] = catalog;
                args[1] = schema;
                args[2] = table;
                result = (ColumnSpec[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.TN(catalog, schema, table);
            }
            return result;
        }
        /// <summary>
        /// Forwards to Tz with catalog, schema and table.
        /// </summary>
        public ScanSettings[] GetIndexes(string catalog, string schema, string table)
        {
            ScanSettings[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.GetIndexesDelegate method = new InterceptingConnection.GetIndexesDelegate(this.innerConnection.Tz);
                object[] args = new object[3];
                args[0] = catalog;
                args[1] = schema;
                args[2] = table;
                result = (ScanSettings[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.Tz(catalog, schema, table);
            }
            return result;
        }
        /// <summary>
        /// Forwards to TU. Apart from its return type, its signature matches the other three-string
        /// lookups.
        /// </summary>
        public ModuleDescriptor[] GetTableColumns(string catalog, string schema, string table)
        {
            ModuleDescriptor[] result;
            if (this.interceptor != null)
            {
                InterceptingConnection.ReadTableColumnsDelegate method = new InterceptingConnection.ReadTableColumnsDelegate(this.innerConnection.TU);
                object[] args = new object[3];
                args[0] = catalog;
                args[1] = schema;
                args[2] = table;
                result = (ModuleDescriptor[])this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.TU(catalog, schema, table);
            }
            return result;
        }
        /// <summary>
        /// Forwards to Pj. CacheTableManager calls Pj on a provider to get the handle it later
        /// passes to yj and releases with KU.
        /// </summary>
        public ConnectionHandle CreateCommand(SessionContext context)
        {
            ConnectionHandle result;
            if (this.interceptor != null)
            {
                InterceptingConnection.CreateCommandDelegate method = new InterceptingConnection.CreateCommandDelegate(this.innerConnection.Pj);
                object[] args = new object[1];
                args[0] = context;
                result = (ConnectionHandle)this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.Pj(context);
            }
            return result;
        }
        /// <summary>
        /// Forwards handle to PA and returns its FunctionSignature result, with the same
        /// reference-cast rule as the array methods.
        /// </summary>
        public FunctionSignature ReleaseCommand(ConnectionHandle handle)
        {
            FunctionSignature result;
            if (this.interceptor != null)
            {
                InterceptingConnection.ReleaseCommandDelegate method = new InterceptingConnection.ReleaseCommandDelegate(this.innerConnection.PA);
                object[] args = new object[1];
                args[0] = handle;
                result = (FunctionSignature)this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.PA(handle);
            }
            return result;
        }
        /// <summary>
        /// Forwards to yj. options is boxed into the third slot, after handle and values.
        /// </summary>
        public DbConnection2 ExecuteCommand(ConnectionHandle handle, DataValueCollection values, int options)
        {
            DbConnection2 result;
            if (this.interceptor != null)
            {
                InterceptingConnection.ExecuteCommandDelegate method = new InterceptingConnection.ExecuteCommandDelegate(this.innerConnection.yj);
                object[] args = new object[3];
                args[0] = handle;
                args[1] = values;
                args[2] = options;
                result = (DbConnection2)this.interceptor.Invoke(method, args);
            }
            else
            {
                result = this.innerConnection.yj(handle, values, options);
            }
            return result;
        }
        /// <summary>
        /// Forwards to rl. Begin, Reset, Commit, Rollback, Open and Clear are virtual, so a
        /// subclass can replace their routing. In each of them, the value returned by Invoke is
        /// discarded.
        /// </summary>
        public virtual void Begin()
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.BeginDelegate method = new InterceptingConnection.BeginDelegate(this.innerConnection.rl);
                this.interceptor.Invoke(method, null);
            }
            else
            {
                this.innerConnection.rl();
            }
        }
        /// <summary>
        /// Forwards to rr.
        /// </summary>
        public virtual void Reset()
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.ResetDelegate method = new InterceptingConnection.ResetDelegate(this.innerConnection.rr);
                this.interceptor.Invoke(method, null);
            }
            else
            {
                this.innerConnection.rr();
            }
        }
        /// <summary>
        /// Never consults interceptor: the call always reaches rP on the inner provider directly,
        /// whether or not interception is active.
        /// </summary>
        public virtual void Close()
        {
            this.innerConnection.rP();
        }
        /// <summary>
        /// Forwards to rH.
        /// </summary>
        public virtual void Commit()
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.CommitDelegate method = new InterceptingConnection.CommitDelegate(this.innerConnection.rH);
                this.interceptor.Invoke(method, null);
            }
            else
            {
                this.innerConnection.rH();
            }
        }
        /// <summary>
        /// Forwards to PT. enabled is boxed into the only slot of the args array.
        /// </summary>
        public void SetAutoCommit(bool enabled)
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.SetAutoCommitDelegate method = new InterceptingConnection.SetAutoCommitDelegate(this.innerConnection.PT);
                object[] args = new object[1];
                args[0] = enabled;
                this.interceptor.Invoke(method, args);
            }
            else
            {
                this.innerConnection.PT(enabled);
            }
        }
        /// <summary>
        /// Forwards to rK.
        /// </summary>
        public virtual void Rollback()
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.RollbackDelegate method = new InterceptingConnection.RollbackDelegate(this.innerConnection.rK);
                this.interceptor.Invoke(method, null);
            }
            else
            {
                this.innerConnection.rK();
            }
        }
        /// <summary>
        /// Forwards to ro.
        /// </summary>
        public virtual void Open()
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.OpenDelegate method = new InterceptingConnection.OpenDelegate(this.innerConnection.ro);
                this.interceptor.Invoke(method, null);
            }
            else
            {
                this.innerConnection.ro();
            }
        }
        /// <summary>
        /// Forwards to rm.
        /// </summary>
        public virtual void Clear()
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.ClearDelegate method = new InterceptingConnection.ClearDelegate(this.innerConnection.rm);
                this.interceptor.Invoke(method, null);
            }
            else
            {
                this.innerConnection.rm();
            }
        }
        /// <summary>
        /// Forwards to Py with timeout boxed as an int.
        /// </summary>
        public void SetTimeout(int timeout)
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.SetTimeoutDelegate method = new InterceptingConnection.SetTimeoutDelegate(this.innerConnection.Py);
                object[] args = new object[1];
                args[0] = timeout;
                this.interceptor.Invoke(method, args);
            }
            else
            {
                this.innerConnection.Py(timeout);
            }
        }
        /// <summary>
        /// Forwards to PV with handle as the single argument. Nothing is returned in either path.
        /// </summary>
        public void SetCommand(ConnectionHandle handle)
        {
            if (this.interceptor != null)
            {
                InterceptingConnection.SetCommandDelegate method = new InterceptingConnection.SetCommandDelegate(this.innerConnection.PV);
                object[] args = new object[1];
                args[0] = handle;
                this.interceptor.Invoke(method, args);
            }
            else
            {
                this.innerConnection.PV(handle);
            }
        }
    }
}
