/*
 * Forwards its data source calls to Inner, optionally through a CallInterceptor. Each method
 * checks Interceptor: when it is null, Inner is called directly. Otherwise the matching Inner
 * method is bound to a private delegate type and the arguments are packed into an object array in
 * parameter order. Both go to Interceptor.Invoke, and the returned object is cast back to the
 * method's return type. Subclasses implement Release, and the virtual lifecycle methods let them
 * reshape that routing.
 */
namespace QueryRewriting
{
    abstract class ProxyBase : IDataSource
    {
        /// <summary>
        /// Target of every forwarded call. Both paths dereference it and neither checks it for
        /// null, so it must be set before any method runs.
        /// </summary>
        protected internal IDataSource Inner;
        protected internal ConfigReader Host;
        /// <summary>
        /// When null, calls go straight to Inner and no delegate or argument array is allocated.
        /// </summary>
        protected CallInterceptor Interceptor;
        /// <summary>
        /// Returns Inner itself, bypassing the interceptor.
        /// </summary>
        public IDataSource GetInner() { IDataSource inner = Inner; return inner; }
        /// <summary>
        /// Abstract and not routed through the interceptor; each subclass defines what releasing
        /// does.
        /// </summary>
        public abstract void Release();
        /// <summary>
        /// Commit passes through the interceptor when one is set, like Rollback.
        /// </summary>
        public virtual void Commit()
        {
            ProxyBase.CommitCall call;
            // On this path the proxy never calls Inner itself, so Inner.Commit runs only if the
            // interceptor invokes the delegate it is given. Parameterless calls pass null, not an
            // empty array, and the return value is ignored.
            if (!(Interceptor == null)) { call = new ProxyBase.CommitCall(Inner.Commit); Interceptor.Invoke(call, null); } else { Inner.Commit(); }
        }
        public int GetCommandTimeout()
        {
            ProxyBase.GetCommandTimeoutCall call; int result;
            if (!(Interceptor == null))
            {
                // The interceptor must return a boxed int. A null result makes the unboxing cast
                // throw NullReferenceException, and any other type throws InvalidCastException.
                call = new ProxyBase.GetCommandTimeoutCall(Inner.GetCommandTimeout); result = (int)Interceptor.Invoke(call, null);
            }
            else { result = Inner.GetCommandTimeout(); }
            return result;
        }
        public bool IsOpen()
        {
            ProxyBase.IsOpenCall call; bool result;
            if (!(Interceptor == null))
            {
                // The same rule as GetCommandTimeout applies, but the returned object must be a
                // boxed bool.
                call = new ProxyBase.IsOpenCall(Inner.IsOpen); result = (bool)Interceptor.Invoke(call, null);
            }
            else { result = Inner.IsOpen(); }
            return result;
        }
        public NamedValues[] GetTables()
        {
            ProxyBase.GetTablesCall call; NamedValues[] result;
            // Reference-type results use a plain cast, so null passes through while a wrong array
            // type throws InvalidCastException.
            if (!(Interceptor == null)) { call = new ProxyBase.GetTablesCall(Inner.GetTables); result = (NamedValues[])Interceptor.Invoke(call, null); } else { result = Inner.GetTables(); }
            return result;
        }
        public SchemaInfo[] GetProcedures(string pattern)
        {
            ProxyBase.GetProceduresCall call; SchemaInfo[] result;
            if (!(Interceptor == null))
            {
                // A single argument is still wrapped in a one-element array such as { pattern },
                // so a null pattern arrives as a null element, not a null array.
                call = new ProxyBase.GetProceduresCall(Inner.GetProcedures); CallInterceptor interceptor = Interceptor; ProxyBase.GetProceduresCall target = call; object[] args = new object[] { pattern }; result = (SchemaInfo[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetProcedures(pattern); }
            return result;
        }
        public TableInfo[] GetForeignKeys(string catalog, string schema, string table, string[] types)
        {
            ProxyBase.GetForeignKeysCall call; TableInfo[] result;
            if (!(Interceptor == null))
            {
                // Arguments follow the delegate's parameter order: catalog, schema, table, types.
                // The types array travels as one element, not spread out.
                call = new ProxyBase.GetForeignKeysCall(Inner.GetForeignKeys); CallInterceptor interceptor = Interceptor; ProxyBase.GetForeignKeysCall target = call; object[] args = new object[] { catalog, schema, table, types }; result = (TableInfo[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetForeignKeys(catalog, schema, table, types); }
            return result;
        }
        public ColumnDescriptor[] GetColumnPrivileges(string catalog, string schema, string table, string column)
        {
            ProxyBase.GetColumnPrivilegesCall call; ColumnDescriptor[] result;
            if (!(Interceptor == null))
            {
                // Four strings go in the order catalog, schema, table, column. A change to the
                // signature means updating the array, the delegate type and the cast together.
                call = new ProxyBase.GetColumnPrivilegesCall(Inner.GetColumnPrivileges); CallInterceptor interceptor = Interceptor; ProxyBase.GetColumnPrivilegesCall target = call; object[] args = new object[] { catalog, schema, table, column }; result = (ColumnDescriptor[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetColumnPrivileges(catalog, schema, table, column); }
            return result;
        }
        public FieldDescriptor[] GetTablePrivileges(string catalog, string schema, string table)
        {
            ProxyBase.GetTablePrivilegesCall call; FieldDescriptor[] result;
            if (!(Interceptor == null))
            {
                // GetTablePrivileges yields FieldDescriptor[] while GetColumnPrivileges yields
                // ColumnDescriptor[]; each cast has to match its own delegate's return type.
                call = new ProxyBase.GetTablePrivilegesCall(Inner.GetTablePrivileges); CallInterceptor interceptor = Interceptor; ProxyBase.GetTablePrivilegesCall target = call; object[] args = new object[] { catalog, schema, table }; result = (FieldDescriptor[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetTablePrivileges(catalog, schema, table); }
            return result;
        }
        public ServerDetails[] GetSpecialColumns(string catalog, string schema, string table, int scope)
        {
            ProxyBase.GetSpecialColumnsCall call; ServerDetails[] result;
            if (!(Interceptor == null))
            {
                // The int scope is boxed into the array, so the interceptor sees it as object and
                // must unbox it to use it as an int.
                call = new ProxyBase.GetSpecialColumnsCall(Inner.GetSpecialColumns); CallInterceptor interceptor = Interceptor; ProxyBase.GetSpecialColumnsCall target = call; object[] args = new object[] { catalog, schema, table, scope }; result = (ServerDetails[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetSpecialColumns(catalog, schema, table, scope); }
            return result;
        }
        public ConnectionSettings[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            ProxyBase.GetPrimaryKeysCall call; ConnectionSettings[] result;
            if (!(Interceptor == null))
            {
                // Three strings in the order catalog, schema, table. The cast expects
                // ConnectionSettings[], and any other non-null array type from the interceptor
                // throws InvalidCastException.
                call = new ProxyBase.GetPrimaryKeysCall(Inner.GetPrimaryKeys); CallInterceptor interceptor = Interceptor; ProxyBase.GetPrimaryKeysCall target = call; object[] args = new object[] { catalog, schema, table }; result = (ConnectionSettings[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetPrimaryKeys(catalog, schema, table); }
            return result;
        }
        public ParameterInfo2[] GetProcedureColumns(string catalog, string schema, string name)
        {
            ProxyBase.GetProcedureColumnsCall call; ParameterInfo2[] result;
            if (!(Interceptor == null))
            {
                // GetProcedureColumns and GetImportedKeys share the ParameterInfo2[] result type
                // but use separate delegate types, so an interceptor can tell them apart by the
                // delegate's type.
                call = new ProxyBase.GetProcedureColumnsCall(Inner.GetProcedureColumns); CallInterceptor interceptor = Interceptor; ProxyBase.GetProcedureColumnsCall target = call; object[] args = new object[] { catalog, schema, name }; result = (ParameterInfo2[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetProcedureColumns(catalog, schema, name); }
            return result;
        }
        public ProcedureInfo[] GetExportedKeys(string catalog, string schema, string table)
        {
            ProxyBase.GetExportedKeysCall call; ProcedureInfo[] result;
            if (!(Interceptor == null))
            {
                // GetExportedKeys and GetTableTypes likewise both return ProcedureInfo[] through
                // distinct delegate types.
                call = new ProxyBase.GetExportedKeysCall(Inner.GetExportedKeys); CallInterceptor interceptor = Interceptor; ProxyBase.GetExportedKeysCall target = call; object[] args = new object[] { catalog, schema, table }; result = (ProcedureInfo[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetExportedKeys(catalog, schema, table); }
            return result;
        }
        public ParameterInfo2[] GetImportedKeys(string catalog, string schema, string table)
        {
            ProxyBase.GetImportedKeysCall call; ParameterInfo2[] result;
            if (!(Interceptor == null))
            {
                // A null from the interceptor simply becomes a null ParameterInfo2[] result.
                call = new ProxyBase.GetImportedKeysCall(Inner.GetImportedKeys); CallInterceptor interceptor = Interceptor; ProxyBase.GetImportedKeysCall target = call; object[] args = new object[] { catalog, schema, table }; result = (ParameterInfo2[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetImportedKeys(catalog, schema, table); }
            return result;
        }
        public ProcedureInfo[] GetTableTypes(string catalog, string schema, string table)
        {
            ProxyBase.GetTableTypesCall call; ProcedureInfo[] result;
            if (!(Interceptor == null))
            {
                call = new ProxyBase.GetTableTypesCall(Inner.GetTableTypes); CallInterceptor interceptor = Interceptor; ProxyBase.GetTableTypesCall target = call; object[] args = new object[] { catalog, schema, table }; result = (ProcedureInfo[])interceptor.Invoke(target, args);
            }
            else { result = Inner.GetTableTypes(catalog, schema, table); }
            return result;
        }
        public ISqlContext ConvertParameter(IOptions options)
        {
            ProxyBase.ConvertParameterCall call; ISqlContext result;
            if (!(Interceptor == null))
            {
                // The options object is forwarded as is, and the result must be an ISqlContext or
                // null.
                call = new ProxyBase.ConvertParameterCall(Inner.ConvertParameter); CallInterceptor interceptor = Interceptor; ProxyBase.ConvertParameterCall target = call; object[] args = new object[] { options }; result = (ISqlContext)interceptor.Invoke(target, args);
            }
            else { result = Inner.ConvertParameter(options); }
            return result;
        }
        public ResultSet ConvertResult(ISqlContext context)
        {
            ProxyBase.ConvertResultCall call; ResultSet result;
            if (!(Interceptor == null))
            {
                // The context goes into the array unchanged, and a null context reaches Inner or
                // the interceptor without a check.
                call = new ProxyBase.ConvertResultCall(Inner.ConvertResult); CallInterceptor interceptor = Interceptor; ProxyBase.ConvertResultCall target = call; object[] args = new object[] { context }; result = (ResultSet)interceptor.Invoke(target, args);
            }
            else { result = Inner.ConvertResult(context); }
            return result;
        }
        public DataReaderWrapper ExecuteCommand(ISqlContext context, CommandParameters parameters, int behavior)
        {
            ProxyBase.ExecuteCommandCall call; DataReaderWrapper result;
            if (!(Interceptor == null))
            {
                // Three arguments in order: context, parameters and the boxed int behavior. The
                // interceptor must return a DataReaderWrapper or null.
                call = new ProxyBase.ExecuteCommandCall(Inner.ExecuteCommand); CallInterceptor interceptor = Interceptor; ProxyBase.ExecuteCommandCall target = call; object[] args = new object[] { context, parameters, behavior }; result = (DataReaderWrapper)interceptor.Invoke(target, args);
            }
            else { result = Inner.ExecuteCommand(context, parameters, behavior); }
            return result;
        }
        public virtual void Open()
        {
            ProxyBase.OpenCall call;
            if (!(Interceptor == null))
            {
                // Open, Close, Prepare, Cancel and Refresh follow the Commit pattern: no
                // arguments, result discarded, and virtual so a subclass can wrap the call.
                call = new ProxyBase.OpenCall(Inner.Open); Interceptor.Invoke(call, null);
            }
            else { Inner.Open(); }
        }
        public virtual void Close()
        {
            ProxyBase.CloseCall call;
            if (!(Interceptor == null))
            {
                // The delegate is bound to the Inner instance current at this moment, so a later
                // change of Inner does not redirect an interceptor that still holds it.
                call = new ProxyBase.CloseCall(Inner.Close); Interceptor.Invoke(call, null);
            }
            else { Inner.Close(); }
        }
        public virtual void Rollback()
        {
            ProxyBase.RollbackCall call;
            // Like Commit, this reads Interceptor at call time, so replacing the interceptor
            // between a commit and a rollback changes which one handles each.
            if (!(Interceptor == null)) { call = new ProxyBase.RollbackCall(Inner.Rollback); Interceptor.Invoke(call, null); } else { Inner.Rollback(); }
        }
        public void SetAutoCommit(bool enabled)
        {
            ProxyBase.SetAutoCommitCall call;
            if (!(Interceptor == null))
            {
                // The bool is boxed into a one-element array, and the interceptor's return value
                // is dropped, so it may return null.
                call = new ProxyBase.SetAutoCommitCall(Inner.SetAutoCommit); CallInterceptor interceptor = Interceptor; ProxyBase.SetAutoCommitCall target = call;
                object[] args = new object[] { enabled }; interceptor.Invoke(target, args);
            }
            else { Inner.SetAutoCommit(enabled); }
        }
        public virtual void Prepare()
        {
            ProxyBase.PrepareCall call;
            if (!(Interceptor == null))
            {
                call = new ProxyBase.PrepareCall(Inner.Prepare); Interceptor.Invoke(call, null);
            }
            else { Inner.Prepare(); }
        }
        public virtual void Cancel()
        {
            ProxyBase.CancelCall call;
            if (!(Interceptor == null)) { call = new ProxyBase.CancelCall(Inner.Cancel); Interceptor.Invoke(call, null); } else { Inner.Cancel(); }
        }
        public virtual void Refresh()
        {
            ProxyBase.RefreshCall call;
            if (!(Interceptor == null)) { call = new ProxyBase.RefreshCall(Inner.Refresh); Interceptor.Invoke(call, null); } else { Inner.Refresh(); }
        }
        public void SetTimeout(int seconds)
        {
            ProxyBase.SetTimeoutCall call;
            if (!(Interceptor == null))
            {
                // seconds goes through as given, with no range check here, so zero or negative
                // values reach Inner or the interceptor.
                call = new ProxyBase.SetTimeoutCall(Inner.SetTimeout); CallInterceptor interceptor = Interceptor; ProxyBase.SetTimeoutCall target = call;
                object[] args = new object[] { seconds }; interceptor.Invoke(target, args);
            }
            else { Inner.SetTimeout(seconds); }
        }
        public void SetParameter(ISqlContext context)
        {
            ProxyBase.SetParameterCall call;
            if (!(Interceptor == null))
            {
                // Like SetAutoCommit and SetTimeout this returns void, so whatever Invoke returns
                // is discarded.
                call = new ProxyBase.SetParameterCall(Inner.SetParameter); CallInterceptor interceptor = Interceptor; ProxyBase.SetParameterCall target = call;
                object[] args = new object[] { context }; interceptor.Invoke(target, args);
            }
            else { Inner.SetParameter(context); }
        }
        /// <summary>
        /// Private delegate types, one per forwarded method, each matching that Inner method's
        /// signature. The interceptor sees them only as Delegate, and their parameter order fixes
        /// the order of the argument arrays built above.
        /// </summary>
        private delegate ProcedureInfo[] GetExportedKeysCall(string p0, string p1, string p2);
        private delegate ParameterInfo2[] GetImportedKeysCall(string p0, string p1, string p2);
        private delegate ParameterInfo2[] GetProcedureColumnsCall(string p0, string p1, string p2);
        private delegate void CloseCall();
        private delegate TableInfo[] GetForeignKeysCall(string p0, string p1, string p2, string[] p3);
        private delegate void OpenCall();
        private delegate void PrepareCall();
        private delegate ResultSet ConvertResultCall(ISqlContext p0);
        private delegate ISqlContext ConvertParameterCall(IOptions p0);
        private delegate SchemaInfo[] GetProceduresCall(string p0);
        private delegate void SetAutoCommitCall(bool p0);
        private delegate bool IsOpenCall();
        private delegate void SetParameterCall(ISqlContext p0);
        private delegate ConnectionSettings[] GetPrimaryKeysCall(string p0, string p1, string p2);
        private delegate void RefreshCall();
        private delegate void SetTimeoutCall(int p0);
        private delegate DataReaderWrapper ExecuteCommandCall(ISqlContext p0, CommandParameters p1, int p2);
        private delegate void CancelCall();
        private delegate ServerDetails[] GetSpecialColumnsCall(string p0, string p1, string p2, int p3);
        private delegate void RollbackCall();
        private delegate void CommitCall();
        private delegate ColumnDescriptor[] GetColumnPrivilegesCall(string p0, string p1, string p2, string p3);
        private delegate FieldDescriptor[] GetTablePrivilegesCall(string p0, string p1, string p2);
        private delegate ProcedureInfo[] GetTableTypesCall(string p0, string p1, string p2);
        private delegate NamedValues[] GetTablesCall();
        private delegate int GetCommandTimeoutCall();
    }
}
