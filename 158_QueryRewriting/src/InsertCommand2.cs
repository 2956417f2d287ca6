/*
 * Runs an INSERT or UPSERT statement through one of four execution paths and reports the
 * affected-row count as a new result set. CaptureTarget reads connection flags.
 * PrepareForExecution binds parameters, rewrites the query, validates the target and its columns,
 * and stores the chosen path in mode. CreateStatement then dispatches on that mode to a single
 * prepared statement, a staging-table bulk load, one parameterized statement per row, or a batch
 * handler. When the connection setting "UpdateLastResultInfo" is on, the outcome is written as
 * rows of the shared results table; ExecuteBatch reads that table back. Release drops the managed
 * batch table and closes any reader kept open by WrapStatement.
 */
using System ;
using System . Text ;
using System . Collections ;
namespace QueryRewriting
{
using ErrorRecord = EvdeFen . Sql . ErrorRecord ;
internal class InsertCommand2 : QueryCommandBase
{
    /// <summary>
    /// Execution path chosen by ResolveBatchMode: 0 single statement, 1 bulk staging load, 2 one
    /// statement per row, 3 batch handler. CreateStatement sends any value other than 0, 1 or 3 to
    /// the per-row path.
    /// </summary>
    protected internal int mode ;
    /// <summary>
    /// Connection property whose string value (NONE, BULK, MULTIPLE or BATCH_MANAGER) overrides the
    /// path that ResolveBatchStrategy works out.
    /// </summary>
    protected internal ConnectionFlag batchSetting ;
    /// <summary>
    /// Target column metadata, fetched lazily by BuildColumnDefinitions on first use. Nothing in
    /// this class clears it afterwards.
    /// </summary>
    protected internal ColumnDescriptor [ ] columns ;
    /// <summary>
    /// Result reader kept open by WrapStatement when bit 32 of RowLimit is set. Release closes it
    /// and sets it to null.
    /// </summary>
    protected internal DataReaderWrapper reader ;
    /// <summary>
    /// Set by CaptureTarget when ExtendedOptions contains "PreBuildBatchParameters". It makes
    /// ExecuteBatchManager clear each row's parameter list once the row is queued.
    /// </summary>
    protected internal bool preBuildBatchParameters = false ;
    /// <summary>
    /// Zero means not yet computed. GetCachedBatchMode parses it on demand, so a parsed result of 0
    /// is parsed again on every call.
    /// </summary>
    protected internal int cachedBatchMode = 0 ;
    /// <summary>
    /// When true, a failed metadata lookup in any of the three multi-row paths falls back to
    /// descriptors built from the supplied values instead of rethrowing.
    /// </summary>
    protected internal bool allowFallback = false ;
    public InsertCommand2 ( ) : base ( )
    {
        mode = 0 ;
        batchSetting = ConnectionFlag . BatchInsertMode ;
    }
    public override void CaptureTarget ( )
    {
        base . CaptureTarget ( ) ;
        allowFallback = this . ActiveConnection . GetBoolProperty ( ConnectionFlag . AllowColumnFallback , false ) ;
        string [ ] a = this . ActiveConnection . GetStringArrayOrDefault ( ConnectionFlag . ExtendedOptions , null ) ;
        // The flag can only be switched on here. If ExtendedOptions is absent, the lookup is made
        // on a null array.
        bool b = ! StringUtil . ContainsIgnoreCase ( a , "PreBuildBatchParameters" ) ;
        if ( ! b )
        {
            preBuildBatchParameters = true ;
        }
    }
    public override void Release ( )
    {
        BulkRowsTable a ;
        MappingSpec b ;
        // The batch table is dropped only for batch-managed or deferred commands that have the
        // statement cache on and an existing table. With this class's default hooks (false, false,
        // null), nothing is dropped unless a subclass overrides them.
        bool m = ! this . IsBatchManaged ( ) && ! this . IsBatchDeferred ( ) ;
        if ( ! m )
        {
            m = ! UseStatementCache ;
            if ( ! m )
            {
                a = this . ActiveConnection . GetRowSetter ( ) ;
                b = this . GetBatchTable ( ) ;
                m = b == null || ! a . TableExists ( b ) ;
                if ( ! m )
                {
                    a . DropTable ( b ) ;
                }
            }
        }
        m = this . reader == null ;
        if ( ! m )
        {
            // Errors from closing are swallowed so that the reader field is still reset and
            // base.Release still runs.
            try
            {
                this . reader . Close ( ) ;
            }
            catch ( System . Exception )
            {
            }
            this . reader = null ;
        }
        base . Release ( ) ;
    }
    public override DataReaderWrapper CreateStatement ( )
    {
        DataReaderWrapper a ;
        // Dispatch on the mode fixed during PrepareForExecution, which must run first. If
        // preparation was skipped, mode keeps its constructor value of 0.
        bool b = ! ( mode == 0 ) ;
        if ( ! b )
        {
            a = ExecuteSingleRow ( ) ;
        }
        else
        {
            b = ! ( mode == 1 ) ;
            if ( ! b )
            {
                a = ExecuteBulk ( ) ;
            }
            else
            {
                b = ! ( mode == 3 ) ;
                if ( ! b )
                {
                    a = ExecuteBatchManager ( ) ;
                }
                else
                {
                    a = ExecuteMultiple ( ) ;
                }
            }
        }
        return a ;
    }
    protected internal DataReaderWrapper ExecuteSingleRow ( )
    {
        IDataSource a = this . GetStatementFactory ( ) ;
        DataReaderWrapper b ;
        IOptions d ;
        System . Exception m ;
        BulkRowsTable n ;
        int u ;
        StringList2 y ;
        MappingSpec z ;
        DataReaderWrapper ad ;
        bool ah ;
        try
        {
            // A prepared statement is reused only when both CurrentStatement and Cursor exist.
            // Otherwise Target is resolved again and a new statement is prepared from
            // CurrentQuery.
            ah = CurrentStatement == null || Cursor == null ;
            if ( ! ah )
            {
                b = a . Execute ( CurrentStatement , this . Parameters , RowLimit ) ;
            }
            else
            {
                Target = this . GetObjectName ( ) ;
                d = new IOptions ( CurrentQuery , this . Timeout , null , GetErrorText ( ) ) ;
                CurrentStatement = CreatePreparedStatement ( a , d ) ;
                b = a . Execute ( CurrentStatement , this . Parameters , RowLimit ) ;
            }
        }
        catch ( System . Exception am )
        {
            m = am ;
            // On failure, with "UpdateLastResultInfo" on and outside batch mode, the results table
            // is rebuilt holding a single failure row before the exception is rethrown.
            ah = ! this . ActiveConnection . GetBoolSetting ( "UpdateLastResultInfo" , false ) ;
            if ( ! ah )
            {
                ah = this . IsBatchManaged ( ) || this . IsBatchDeferred ( ) ;
                if ( ! ah )
                {
                    n = this . ActiveConnection . GetRowSetter ( ) ;
                    this . ClearBatchResult ( ) ;
                    u = n . GetResultColumns ( ) . GetCount ( ) ;
                    y = new StringList2 ( ) ;
                    y . Add ( "false" ) ;
                    y . Add ( null ) ;
                    y . Add ( StringUtil . GetMessage ( m ) ) ;
                    y . Add ( null ) ;
                    // The five leading slots match the success rows that WrapStatement writes:
                    // "false" where that writes "true", the error message in the third slot, and
                    // "0" where it writes the affected count. Nulls then pad the row to the
                    // table's column count.
                    y . Add ( "0" ) ;
                    while ( y . GetCount ( ) < u )
                    {
                        y . Add ( null ) ;
                    }
                    n . SaveRecord ( BulkRowsTable . ResultTableName , y ) ;
                }
            }
            throw ;
        }
        finally
        {
            // Runs on success and on failure. A batch-managed or deferred command with the
            // statement cache on loses its batch table whether or not the execute succeeded.
            ah = ! UseStatementCache || ! this . IsBatchManaged ( ) && ! this . IsBatchDeferred ( ) ;
            if ( ! ah )
            {
                n = this . ActiveConnection . GetRowSetter ( ) ;
                z = this . GetBatchTable ( ) ;
                ah = z == null || ! n . TableExists ( z ) ;
                if ( ! ah )
                {
                    n . DropTable ( z ) ;
                }
            }
        }
        // InvalidateCache logs its own errors. If anything still throws here, the fresh reader is
        // closed before the exception is rethrown, so it is not left open.
        try
        {
            InvalidateCache ( ) ;
            ad = b ;
        }
        catch ( System . Exception at )
        {
            m = at ;
            ah = b == null ;
            if ( ! ah )
            {
                try
                {
                    b . Close ( ) ;
                }
                catch ( System . Exception )
                {
                }
            }
            throw ;
        }
        return ad ;
    }
    protected internal override void ApplyExecutionPolicy ( )
    {
        // The results table is reset before the base policy runs, but only when the result cache
        // is on and the command is batch-managed or deferred.
        bool a = ! UseResultCache || ( ! this . IsBatchManaged ( ) && ! this . IsBatchDeferred ( ) ) ;
        if ( ! a )
        {
            this . ClearBatchResult ( ) ;
        }
        base . ApplyExecutionPolicy ( ) ;
    }
    protected internal override void OnPrepareStatement ( )
    {
        // In query-passthrough mode, parameters are not bound here.
        bool a = this . ActiveConnection . IsQueryPassthrough ( ) ;
        if ( ! a )
        {
            this . BindParameters ( ) ;
        }
    }
    public override void PrepareForExecution ( )
    {
        string [ ] a ;
        // In passthrough mode, all of the preparation is skipped: no rewrite, no validation, and
        // mode is not reassigned.
        bool b = this . ActiveConnection . IsQueryPassthrough ( ) ;
        if ( ! b )
        {
            this . BindParameters ( ) ;
            // Target is re-read only when RewriteQuery reports a change, because the rewrite may
            // have changed the statement's object.
            b = ! this . RewriteQuery ( ) ;
            if ( ! b )
            {
                Target = this . GetObjectName ( ) ;
            }
            // Target checks need live metadata, so they are skipped when the connection is offline
            // or the parameter cache is off.
            b = this . ActiveConnection . GetConnectionProperties ( ) . IsOffline ( ) || ! UseParameterCache ;
            if ( ! b )
            {
                ValidateTarget ( ) ;
            }
            // ColumnValidation names the rules that ValidateColumns enforces (ReadOnly, Nullable,
            // NotExists, IsInsertable). A null or empty list skips column checks.
            a = this . ActiveConnection . GetStringArrayOrDefault ( ConnectionFlag . ColumnValidation , null ) ;
            b = this . ActiveConnection . GetConnectionProperties ( ) . IsOffline ( ) || a == null || ! ( a . Length > 0 ) ;
            if ( ! b )
            {
                ValidateColumns ( CurrentQuery . GetInsertStatement ( ) , BuildColumnDefinitions ( this . GetStatementBuilder ( ) ) , a ) ;
            }
            // The mode is chosen last because ResolveBatchStrategy inspects the rows of the
            // already rewritten statement.
            mode = this . ResolveBatchMode ( ) ;
        }
    }
    public override void CheckCapabilities ( )
    {
        base . CheckCapabilities ( ) ;
        // The read-only restriction is checked with the "INSERT" label only when passthrough is
        // enabled and the query has an insert statement.
        bool a = ! PassthroughEnabled || CurrentQuery . GetInsertStatement ( ) == null ;
        if ( ! a )
        {
            CheckReadOnlyRestriction ( TraceOptions . FlagTwo , "INSERT" ) ;
        }
        a = this . ActiveConnection . IsQueryPassthrough ( ) ;
        if ( ! a )
        {
            this . ApplySchemaRestrictions ( ) ;
            // A batch-managed command is rejected unless UsesBulkInsert holds.
            a = ! this . IsBatchManaged ( ) || UsesBulkInsert ( ) ;
            if ( ! a )
            {
                throw CacheErrorFactory . Create ( ErrorCode . NotSupported , "Batch operations are not supported." ) ;
            }
        }
    }
    protected internal override DataReaderWrapper WrapStatement ( DataReaderWrapper a )
    {
        a = base . WrapStatement ( a ) ;
        // The result is recorded in the descriptor cache before any reader is closed below.
        ISqlDialect b = this . ActiveConnection . GetDescriptorCache ( ) ;
        b . RecordResult ( Target , CurrentQuery , a ) ;
        BulkRowsTable d ;
        ValueList < IStringList > m ;
        int n ;
        IStringList u ;
        StringList2 y ;
        ValueList < ColumnDescriptor > z ;
        int ab , ad ;
        DataReaderWrapper ah ;
        // With "UpdateLastResultInfo" on and outside batch mode, the results table is rebuilt with
        // one row per generated row. Each row holds "true", three nulls and the affected count,
        // then one value for each result column from index 5 on. For example, a seven-column
        // results table gives five fixed values plus two generated values per row.
        bool ak = ! this . ActiveConnection . GetBoolSetting ( "UpdateLastResultInfo" , false ) ;
        if ( ! ak )
        {
            ak = this . IsBatchManaged ( ) || this . IsBatchDeferred ( ) ;
            if ( ! ak )
            {
                this . ClearBatchResult ( ) ;
                d = this . ActiveConnection . GetRowSetter ( ) ;
                m = b . GetGeneratedRows ( ) ;
                n = 0 ;
                while ( n < m . GetCount ( ) )
                {
                    u = m . GetItem ( n ) ;
                    y = new StringList2 ( ) ;
                    y . Add ( "true" ) ;
                    y . Add ( null ) ;
                    y . Add ( null ) ;
                    y . Add ( null ) ;
                    // Every row carries the same statement-wide affected count, not a per-row
                    // count.
                    y . Add ( "" + b . GetAffectedRowCount ( ) ) ;
                    z = d . GetResultColumns ( ) ;
                    ab = 5 ;
                    while ( ab < z . GetCount ( ) )
                    {
                        // Values are looked up by the result column's native type name, the same
                        // key that FilterColumns and ValidateColumns use for column names.
                        y . Add ( u . GetValue ( z . GetItem ( ab ) . GetNativeTypeName ( ) ) ) ;
                        ab ++ ;
                    }
                    d . SaveRecord ( BulkRowsTable . ResultTableName , y ) ;
                    n ++ ;
                }
            }
        }
        // The count is read before the reader may be closed just below.
        ad = a . GetRecordsAffected ( ) ;
        // Bit 32 of RowLimit keeps a result reader for later use. For example, RowLimit 33 gives
        // 33 & 32 = 32, so the reader is kept; RowLimit 1 closes it.
        ak = ( RowLimit & 32 ) > 0 ;
        if ( ! ak )
        {
            a . Close ( ) ;
        }
        else
        {
            this . reader = b . GetResultReader ( ) ;
        }
        // The caller gets a new result set carrying only the affected count, not the statement's
        // own reader.
        ah = new ResultSetBuilder ( this . ActiveConnection , null ) . WithRowLimit ( ad ) . GetCurrent ( ) ;
        return ah ;
    }
    public override bool RewriteQuery ( )
    {
        TypeCoercionRewriter a ;
        bool b ;
        string [ ] d ;
        ColumnSet m ;
        PlainInsertStatement n ;
        bool u ;
        // Type coercion runs only outside passthrough. Target column metadata is supplied to it
        // only when "AllowNormalizeBitAsBool" is set.
        bool y = this . ActiveConnection . IsQueryPassthrough ( ) ;
        if ( ! y )
        {
            a = new TypeCoercionRewriter ( this . ActiveConnection ) ;
            y = ! this . ActiveConnection . GetBoolSetting ( "AllowNormalizeBitAsBool" , false ) ;
            if ( ! y )
            {
                a . SetColumnMetadata ( BuildColumnDefinitions ( this . GetStatementBuilder ( ) ) ) ;
            }
            y = ! a . Visit ( CurrentQuery ) ;
            if ( ! y )
            {
                this . ReplaceQuery ( CurrentQuery ) ;
            }
        }
        // The returned flag starts from the subquery rewrite, then collects the column formatting
        // and the base rewrite.
        b = ResolveSubquery ( ) ;
        // A column filter stored in the context wins; otherwise the default column set is used.
        d = HasColumnFilter ( ) ? ( string [ ] ) Context . GetRawProperty ( ConnectionFlag . ColumnFilter ) : ColumnSet . DefaultColumns ;
        m = ColumnSet . Create ( d ) ;
        ApplyFormatting ( CurrentQuery , m ) ;
        b |= m . IsModified ( ) ;
        b |= base . RewriteQuery ( ) ;
        y = ! ( CurrentQuery . GetOperationType ( ) == OperationType . Insert ) ;
        if ( ! y )
        {
            n = CurrentQuery . GetInsertStatement ( ) ;
            // Values are matched to table columns only for an online INSERT with no column list
            // and no SELECT source, such as INSERT INTO t VALUES (...).
            y = this . ActiveConnection . GetConnectionProperties ( ) . IsOffline ( ) || n . GetDefinitionColumns ( ) . GetCount ( ) != 0 || n . GetSource ( ) != null ;
            if ( ! y )
            {
                b |= BindColumnValues ( n , this . GetStatementBuilder ( ) , Target ) ;
            }
        }
        u = b ;
        return u ;
    }
    /// <summary>
    /// Hook that defaults to false. Overrides change which paths Release, ExecuteSingleRow,
    /// ResolveBatchMode and CheckCapabilities take.
    /// </summary>
    protected internal virtual bool IsBatchManaged ( )
    {
        bool a = false ;
        return a ;
    }
    /// <summary>
    /// Hook that defaults to null, meaning there is no batch table to drop.
    /// </summary>
    protected internal virtual MappingSpec GetBatchTable ( )
    {
        MappingSpec a = null ;
        return a ;
    }
    protected internal virtual bool UsesBulkInsert ( )
    {
        // True when the BulkProvider property is "General" (ignoring case) or the statement's bulk
        // keywords include BULK_INSERT.
        bool a = StringUtil . EqualsIgnoreCase ( "General" , this . ActiveConnection . GetPropertyValue ( ConnectionFlag . BulkProvider ) ) || StringUtil . ContainsIgnoreCase ( this . ActiveConnection . GetBulkOperationKeywords ( CurrentQuery . GetStatement ( ) ) , "BULK_INSERT" ) ;
        return a ;
    }
    /// <summary>
    /// Hook that defaults to false; it is checked alongside IsBatchManaged.
    /// </summary>
    protected internal virtual bool IsBatchDeferred ( )
    {
        bool a = false ;
        return a ;
    }
    protected internal virtual string BuildInsertSelect ( ColumnCollection < NamedReference > a , ColumnDescriptor [ ] b , MappingSpec d )
    {
        CodeContext m = CodeContext . GetDefault ( ) ;
        string n = m . FormatColumnList ( a ) ;
        TextBuilder u = new TextBuilder ( ) ;
        // The same formatted column list is used on both sides. For target T, columns A and B, and
        // staging table X, this yields INSERT INTO T (A, B) SELECT A, B FROM X, in the default
        // context's formatting.
        u . Append ( "INSERT INTO " ) . Append ( m . FormatTableName ( Target ) ) . Append ( " (" ) . Append ( n ) . Append ( ") " ) . Append ( "SELECT " ) . Append ( n ) . Append ( " FROM " + m . FormatTableName ( d ) ) ;
        string y = u . ToString ( ) ;
        return y ;
    }
    protected internal virtual int ResolveBatchMode ( )
    {
        int a ;
        string b ;
        int d ;
        // A batch-managed command always gets mode 0. Only other commands have a strategy
        // computed.
        bool m = ! this . IsBatchManaged ( ) ;
        if ( ! m )
        {
            d = 0 ;
        }
        else
        {
            a = ResolveBatchStrategy ( this . GetStatementBuilder ( ) , CurrentQuery . GetStatement ( ) ) ;
            b = this . ActiveConnection . GetPropertyValue ( batchSetting ) ;
            // A null or empty setting keeps the computed strategy. Recognized words replace it
            // (NONE 0, BULK 1, MULTIPLE 2, BATCH_MANAGER 3), and any other word also keeps it.
            m = StringUtil . IsNullOrEmpty ( b ) ;
            if ( ! m )
            {
                m = ! StringUtil . EqualsIgnoreCase ( b , "NONE" ) ;
                if ( ! m )
                {
                    a = 0 ;
                }
                else
                {
                    m = ! StringUtil . EqualsIgnoreCase ( b , "BULK" ) ;
                    if ( ! m )
                    {
                        a = 1 ;
                    }
                    else
                    {
                        m = ! StringUtil . EqualsIgnoreCase ( b , "MULTIPLE" ) ;
                        if ( ! m )
                        {
                            a = 2 ;
                        }
                        else
                        {
                            m = ! StringUtil . EqualsIgnoreCase ( b , "BATCH_MANAGER" ) ;
                            if ( ! m )
                            {
                                a = 3 ;
                            }
                        }
                    }
                }
            }
            d = a ;
        }
        return d ;
    }
    protected internal virtual int ResolveBatchStrategy ( QueryContext a , DbObject b )
    {
        PlainInsertStatement d ;
        ColumnCollection < SchemaNode [ ] > m ;
        EvaluationContext n ;
        int u ;
        // Anything but a plain insert, or one with at most one row, uses the single-statement
        // path.
        bool y = ! ( b is PlainInsertStatement ) ;
        if ( ! y )
        {
            d = ( PlainInsertStatement ) b ;
            m = d . GetRows ( ) ;
            y = m . GetCount ( ) > 1 ;
            if ( ! y )
            {
                u = 0 ;
            }
            else
            {
                n = this . ActiveConnection . GetEncryptionHandler ( ) . Evaluate ( new IOptions ( CurrentQuery , this . Timeout , null , null ) ) ;
                // A multi-row insert whose evaluation returns ResultCode.None still uses mode 0.
                // Otherwise the provider decides: "General" gives 3, a BULK_INSERT keyword gives
                // 1, and anything else gives 2. For example, a three-row insert with provider
                // "General" and a non-None code gives 3.
                y = ! ( ResultCode . None == n . GetResultCode ( ) ) ;
                if ( ! y )
                {
                    u = 0 ;
                }
                else
                {
                    y = ! StringUtil . EqualsIgnoreCase ( "General" , this . ActiveConnection . GetPropertyValue ( ConnectionFlag . BulkProvider ) ) ;
                    if ( ! y )
                    {
                        u = 3 ;
                    }
                    else
                    {
                        y = ! UsesBulkInsert ( ) ;
                        if ( ! y )
                        {
                            u = 1 ;
                        }
                        else
                        {
                            u = 2 ;
                        }
                    }
                }
            }
        }
        else
        {
            u = 0 ;
        }
        return u ;
    }
    protected internal void ValidateTarget ( )
    {
        TableInfo [ ] a ;
        ISqlBuilder b ;
        string d , m , n ;
        // With no Target, no checks are made.
        bool u = Target == null ;
        if ( ! u )
        {
            b = ( ISqlBuilder ) this . ActiveConnection . GetRawProperty ( ConnectionFlag . ErrorDetailBuilder ) ;
            // The optional ErrorDetailBuilder supplies text that is appended to each error raised
            // below.
            d = b == null ? null : b . GetErrorDetail ( this . ActiveConnection , CurrentQuery , CurrentQuery . GetOperationType ( ) ) ;
            // Unless view writes are allowed, any view matching Target causes rejection.
            u = this . ActiveConnection . GetBoolPropertyDefault ( ConnectionFlag . AllowViewWrites ) ;
            if ( ! u )
            {
                a = this . GetTableColumns ( this . GetStatementBuilder ( ) , "VIEW" ) ;
                u = a == null || ! ( a . Length > 0 ) ;
                if ( ! u )
                {
                    throw CacheErrorFactory . Create ( ErrorCode . NotSupported , this . AppendDetail ( "Views cannot be inserted, updated or deleted." , d ) ) ;
                }
            }
            a = this . GetTableColumns ( this . GetStatementBuilder ( ) , "TABLE" ) ;
            // The per-operation permission is checked only when exactly one table matches. Zero or
            // several matches skip the check.
            u = a == null || ! ( a . Length == 1 ) ;
            if ( ! u )
            {
                m = null ;
                n = null ;
                u = ! ( CurrentQuery . GetOperationType ( ) == OperationType . Insert ) ;
                if ( ! u )
                {
                    n = "IsInsertable" ;
                    m = "INSERT" ;
                }
                else
                {
                    u = ! ( CurrentQuery . GetOperationType ( ) == OperationType . Update ) ;
                    if ( ! u )
                    {
                        n = "IsUpdateable" ;
                        m = "UPDATE" ;
                    }
                    else
                    {
                        u = ! ( CurrentQuery . GetOperationType ( ) == OperationType . Delete ) ;
                        if ( ! u )
                        {
                            n = "IsDeletable" ;
                            m = "DELETE" ;
                        }
                        else
                        {
                            u = ! ( CurrentQuery . GetOperationType ( ) == OperationType . Upsert ) ;
                            if ( ! u )
                            {
                                n = "IsUpsertable" ;
                                m = "UPSERT" ;
                            }
                        }
                    }
                }
                // A missing property counts as allowed because ToBool defaults to true here.
                // Operation types other than the four listed skip the check.
                u = n == null || StringUtil . ToBool ( a [ 0 ] . GetStringProperty ( n ) , true ) ;
                if ( ! u )
                {
                    throw CacheErrorFactory . Create ( ErrorCode . NotSupported , this . AppendDetail ( StringUtil . Format ( "Unable to perform '{0}' operation on '{1}' table." , m , Target . GetName ( ) ) , d ) ) ;
                }
            }
        }
    }
    private string AppendDetail ( string a , string b )
    {
        string d ;
        // An empty message is replaced by a generic one. Both parts are trimmed and joined with
        // one space; for example, "Failed. " and " Detail" give "Failed. Detail".
        bool m = ! StringUtil . IsNullOrEmpty ( a ) ;
        if ( ! m )
        {
            a = "An unknown exception occurred." ;
        }
        a = a . Trim ( ) ;
        m = ! StringUtil . IsNullOrEmpty ( b ) ;
        if ( ! m )
        {
            d = a ;
        }
        else
        {
            b = b . Trim ( ) ;
            d = a + " " + b ;
        }
        return d ;
    }
    protected internal virtual int GetCachedBatchMode ( )
    {
        int a ;
        // The flags are parsed from the connection on first use and then returned from the field.
        bool b = ! ( cachedBatchMode == 0 ) ;
        if ( ! b )
        {
            cachedBatchMode = QueryHelper . ParseColumnFlags ( this . ActiveConnection , 1 ) ;
        }
        a = cachedBatchMode ;
        return a ;
    }
    protected internal override ColumnDescriptor [ ] BuildColumnDefinitions ( QueryContext a )
    {
        ColumnDescriptor [ ] b ;
        // Metadata is fetched once, using the QueryContext and Target of the first call. Later
        // calls return the cached array even if the context differs.
        bool d = ! ( columns == null ) ;
        if ( ! d )
        {
            columns = a . GetColumns ( Target . GetCatalog ( ) , Target . GetSchema ( ) , Target . GetName ( ) ) ;
        }
        b = columns ;
        return b ;
    }
    protected internal DataReaderWrapper ExecuteParameterized ( QueryDefinition a , CommandParameters b )
    {
        DbObject d = a . GetStatement ( ) ;
        // The statement is formatted and re-parsed so that the column selection and parameter
        // values apply to a fresh copy, leaving the caller's definition untouched.
        a = QueryDefinition . Parse ( CodeContext . GetDefault ( ) . Format ( d ) ) ;
        ApplyColumnSelection ( a ) ;
        IDataSource m ;
        IOptions n ;
        DataReaderWrapper u ;
        // Values are bound only when there is at least one parameter.
        bool y = b == null || ! ( b . GetCount ( ) > 0 ) ;
        if ( ! y )
        {
            BindParameterValues ( a , b , Context . GetParameterOptions ( ) ) ;
        }
        m = this . GetStatementFactory ( ) ;
        n = new IOptions ( a , this . GetTimeout ( ) , null , null ) ;
        // CurrentStatement is replaced by this newly prepared statement, so ExecuteSingleRow will
        // not reuse the earlier one.
        CurrentStatement = CreatePreparedStatement ( m , n ) ;
        u = m . Execute ( CurrentStatement , b , this . GetRowLimit ( ) ) ;
        return u ;
    }
    protected internal void ClearBatchResult ( )
    {
        this . SetBatchParameters ( null ) ;
    }
    protected internal void SetBatchParameters ( ColumnDescriptor [ ] a )
    {
        // Any existing results table is dropped first. With null, the default layout is created;
        // with descriptors, the table is recreated with those columns.
        BulkRowsTable b = this . ActiveConnection . GetRowSetter ( ) ;
        bool d = ! b . TableExists ( BulkRowsTable . ResultTableName ) ;
        if ( ! d )
        {
            b . DropTable ( BulkRowsTable . ResultTableName ) ;
        }
        d = ! ( a == null ) ;
        if ( ! d )
        {
            b . CreateResultsTable ( ) ;
        }
        else
        {
            b . RecreateResultTable ( a ) ;
        }
    }
    protected internal DataReaderWrapper ExecuteBatch ( QueryDefinition a , CommandParameters b )
    {
        // The results table is emptied first so that only rows written by this execution are read
        // back.
        this . ClearBatchResult ( ) ;
        this . ExecuteParameterized ( a , b ) . Close ( ) ;
        BulkRowsTable d = this . ActiveConnection . GetRowSetter ( ) ;
        RecordReaderBase m = d . OpenTableReader ( BulkRowsTable . ResultTableName ) ;
        try
        {
        int n = 0 ;
        int u = m . GetOrdinal ( "Success" ) ;
        int y = m . GetOrdinal ( "AffectedRows" ) ;
        int z = m . GetOrdinal ( "ErrorMessage" ) ;
        int ab = m . GetOrdinal ( "ErrorStatusCode" ) ;
        DataReaderWrapper ao ;
        while ( m . MoveNext ( ) )
        {
            // An unparsable AffectedRows counts as 1, and so does a negative value. For example,
            // success rows with 3 and -1 give a total of 4.
            int ad = StringUtil . ToInt ( m . GetString ( y ) , 1 ) ;
            bool ah = StringUtil . ToBool ( m . GetString ( u ) , false ) ;
            string ak , am ;
            bool aq = ! ah ;
            // The first failure row throws. Its status code defaults to "BatchException" and an
            // empty message becomes the generic one, so later rows are not read.
            if ( ! aq )
            {
                n += ad >= 0 ? ad : 1 ;
            }
            else
            {
                ak = StringUtil . DefaultIfEmpty ( m . GetString ( ab ) , "BatchException" ) ;
                am = m . GetString ( z ) ;
                throw ExceptionFactory . Create ( new ErrorRecord . ErrorRecordBuilder ( ) . SetSource ( ErrorCode . BatchFailure ) . SetMessage ( StringUtil . IsNullOrEmpty ( am ) ? "An unknown exception occurred." : am ) . SetPropertyIfValid ( "exception.code" , ak ) . BuildWithSource ( ) ) ;
            }
        }
        ao = new ResultSetBuilder ( this . ActiveConnection , null ) . WithRowLimit ( n ) . GetCurrent ( ) ;
        return ao ;
        }
        finally
        {
            // The reader's records are cleared whether the loop finished or threw.
            m . ClearRecords ( ) ;
        }
    }
    protected internal TableInfo [ ] GetTableColumns ( QueryContext a , string b )
    {
        string d , m ;
        TableInfo [ ] n ;
        // Returns null when there is no Target.
        bool u = ! ( Target == null ) ;
        if ( ! u )
        {
            n = null ;
        }
        else
        {
            // The Target's own catalog and schema win. Otherwise the context values are used, with
            // an empty string turned into null while null stays null.
            u = StringUtil . IsNullOrEmpty ( Target . GetCatalog ( ) ) ;
            if ( ! u )
            {
                d = Target . GetCatalog ( ) ;
            }
            else
            {
                d = Context . GetCatalogName ( ) ;
                u = d == null || d . Length != 0 ;
                if ( ! u )
                {
                    d = null ;
                }
            }
            u = StringUtil . IsNullOrEmpty ( Target . GetSchema ( ) ) ;
            if ( ! u )
            {
                m = Target . GetSchema ( ) ;
            }
            else
            {
                m = Context . GetSchemaName ( ) ;
                u = m == null || m . Length != 0 ;
                if ( ! u )
                {
                    m = null ;
                }
            }
            // "TABLE" (ignoring case) queries tables; any other kind string queries views.
            u = ! StringUtil . EqualsIgnoreCase ( b , "TABLE" ) ;
            if ( ! u )
            {
                n = a . GetTables ( d , m , Target . GetName ( ) ) ;
            }
            else
            {
                n = a . GetViews ( d , m , Target . GetName ( ) ) ;
            }
        }
        return n ;
    }
    protected internal bool ResolveSubquery ( )
    {
        bool a = false ;
        DbObject b = CurrentQuery . GetStatement ( ) ;
        QueryDefinition d , m ;
        bool n ;
        // Only a plain insert whose source is a subquery is considered.
        bool u = ! ( b is PlainInsertStatement ) || ( ( PlainInsertStatement ) b ) . GetSource ( ) == null ;
        if ( ! u )
        {
            u = ! ( ( PlainInsertStatement ) b ) . GetSource ( ) . IsSubquery ( ) ;
            if ( ! u )
            {
                d = new QueryDefinition ( ( DbObject ) ( ( PlainInsertStatement ) b ) . GetSource ( ) ) ;
                m = PlanRewriter . Rewrite ( d , this ) ;
                // The source is replaced, and true returned, only when the planner turned the
                // subquery into something that is no longer a subquery.
                a = ! m . GetRootNode ( ) . IsSubquery ( ) ;
                u = ! a ;
                if ( ! u )
                {
                    ( ( PlainInsertStatement ) CurrentQuery . GetStatement ( ) ) . SetSource ( m . GetRootNode ( ) ) ;
                }
            }
        }
        n = a ;
        return n ;
    }
    protected internal MappingSpec GetTempTable ( )
    {
        // The source is taken from whichever of the four statement kinds this is; other kinds
        // leave it null.
        DbObject a = this . GetQuery ( ) . GetStatement ( ) ;
        SourceItem b = null ;
        MappingSpec d ;
        string m , n ;
        MappingSpec u ;
        bool y = ! ( a is PlainInsertStatement ) ;
        if ( ! y )
        {
            b = ( ( PlainInsertStatement ) a ) . GetSource ( ) ;
        }
        else
        {
            y = ! ( a is UpdateStatement ) ;
            if ( ! y )
            {
                b = ( ( UpdateStatement ) a ) . GetSource ( ) ;
            }
            else
            {
                y = ! ( a is QueryBlock ) ;
                if ( ! y )
                {
                    b = ( ( QueryBlock ) a ) . GetSource ( ) ;
                }
                else
                {
                    y = ! ( a is DeleteStatement3 ) ;
                    if ( ! y )
                    {
                        b = ( ( DeleteStatement3 ) a ) . GetSource ( ) ;
                    }
                }
            }
        }
        d = b != null ? b . GetIdentifier ( ) : null ;
        m = d != null ? d . GetName ( ) : null ;
        n = Target . GetName ( ) ;
        // When the source is itself the temp copy of Target, "_bak" is appended. The staging
        // table's name then differs from the source's; for example, a target named Orders gives
        // Orders_bak.
        y = m == null || ! SqlHelpers . IsTempTable ( m ) || ! StringUtil . EqualsIgnoreCase ( SqlHelpers . CreateTempCopy ( Target ) . GetName ( ) , m ) ;
        if ( ! y )
        {
            n += "_bak" ;
        }
        u = MappingSpec . Create ( Target . GetCatalog ( ) , Target . GetSchema ( ) , n ) . Resolve ( ) ;
        return u ;
    }
    private DataReaderWrapper ExecuteBatchManager ( )
    {
        BulkWriter a = this . ActiveConnection . GetCommandHandler ( CurrentQuery . GetStatement ( ) ) ;
        InsertStatement2 bc ;
        if ( CurrentQuery . GetOperationType ( ) != OperationType . Insert )
        {
            bc = CurrentQuery . GetUpsertStatement ( ) ;
        }
        else
        {
            bc = CurrentQuery . GetInsertStatement ( ) ;
        }
        InsertStatement2 b = bc ;
        ColumnCollection < NamedReference > d = b . GetDefinitionColumns ( ) ;
        ColumnDescriptor [ ] m = null ;
        System . Exception n ;
        ColumnDescriptor [ ] y ;
        ColumnCollection < SchemaNode [ ] > z ;
        TextBuilder ab ;
        CodeContext ad ;
        int ah ;
        QueryDefinition ak ;
        int am , ao ;
        CommandParameters aq ;
        SchemaNode [ ] ar ;
        int at ;
        LiteralValue au ;
        QueryCommandBase ax ;
        int [ ] ay ;
        DataReaderWrapper ba ;
        bool bb ;
        try
        {
            // Descriptors come from table metadata, or from the literal values when allowFallback
            // is set.
            m = BuildColumnDefinitions ( this . GetStatementBuilder ( ) ) ;
        }
        catch ( System . Exception bd )
        {
            n = bd ;
            bb = ! allowFallback ;
            if ( ! bb )
            {
                try
                {
                    m = BuildColumnsFromValues ( b . GetDefinitionColumns ( ) ) ;
                }
                catch ( System . Exception )
                {
                    throw ;
                }
            }
            else
            {
                throw ;
            }
        }
        // The filtered descriptors are indexed by value position below, so each row's i-th value
        // takes its size from the i-th matched column.
        y = this . FilterColumns ( d , m ) ;
        z = b . GetRows ( ) ;
        ab = new TextBuilder ( ) ;
        ad = CodeContext . GetDefault ( ) ;
        // One placeholder is written per listed column. Three columns give VALUES (@p0, @p1, @p2).
        ab . Append ( DataTypeConverter . GetOperationKeyword ( CurrentQuery . GetOperationType ( ) ) ) . Append ( " INTO " ) . Append ( ad . FormatTableName ( Target ) ) . Append ( " (" ) . Append ( ad . FormatColumnList ( d ) ) . Append ( ") VALUES (" ) ;
        ah = 0 ;
        while ( ah < d . GetCount ( ) )
        {
            bb = ah == 0 ;
            if ( ! bb )
            {
                ab . Append ( ", " ) ;
            }
            ab . Append ( "@p" + ah ) ;
            ah ++ ;
        }
        ab . Append ( ")" ) ;
        ak = QueryDefinition . Parse ( ab . ToString ( ) ) ;
        am = 0 ;
        ao = z . GetCount ( ) ;
        for ( ah = 0 ;
        ah < ao ;
        ah ++ )
        {
            // Each row gets its own parameter list. A NULL literal is sent as a null value but
            // still carries the column size.
            aq = new CommandParameters ( ao ) ;
            ar = z . GetItem ( ah ) ;
            for ( at = 0 ;
            at < ar . Length ;
            at ++ )
            {
                au = ar [ at ] . GetSqlValue ( ) ;
                bb = ! ( au . GetKind ( ) == LiteralKind . Null ) ;
                if ( ! bb )
                {
                    aq . Add ( new DbParameter2 ( "@p" + at , y [ at ] . GetColumnSize ( ) , null ) ) ;
                }
                else
                {
                    aq . Add ( new DbParameter2 ( "@p" + at , y [ at ] . GetColumnSize ( ) , au . GetValue ( ) ) ) ;
                }
            }
            // The statement is prepared once, on the first row, and reused for every later row.
            bb = ! ( CurrentStatement == null ) ;
            if ( ! bb )
            {
                ax = GetConnection ( ) . GetCommandFactory ( ) . CreateCommand ( this . ActiveConnection , ak ) ;
                CurrentStatement = ax . Prepare ( ) ;
            }
            a . AddBatch ( CurrentStatement , ak , aq ) ;
            // Each row's slot is released once the row is queued, and the whole row list is
            // cleared after the loop.
            z . SetItem ( ah , null ) ;
            bb = ! preBuildBatchParameters ;
            if ( ! bb )
            {
                aq . Clear ( ) ;
            }
        }
        z . Clear ( ) ;
        try
        {
            // ExecuteAll returns one count per queued entry. A null result leaves the total at 0,
            // and the first entry with an error is rethrown. The handler is closed either way.
            ay = a . ExecuteAll ( ) ;
            bb = ay != null ;
            if ( ! bb )
            {
            }
            else
            {
                for ( ah = 0 ;
                ah < ay . Length ;
                ah ++ )
                {
                    n = a . GetError ( ah ) ;
                    bb = ! ( n == null ) ;
                    if ( ! bb )
                    {
                        am += ay [ ah ] ;
                    }
                    else
                    {
                        throw n ;
                    }
                }
            }
        }
        finally
        {
            a . Close ( ) ;
        }
        ba = new ResultSetBuilder ( this . ActiveConnection , null ) . WithRowLimit ( am ) . GetCurrent ( ) ;
        return ba ;
    }
    private DataReaderWrapper ExecuteBulk ( )
    {
        InsertStatement2 aq ;
        if ( CurrentQuery . GetOperationType ( ) != OperationType . Insert )
        {
            aq = CurrentQuery . GetUpsertStatement ( ) ;
        }
        else
        {
            aq = CurrentQuery . GetInsertStatement ( ) ;
        }
        InsertStatement2 a = aq ;
        MappingSpec b = Target ;
        ColumnCollection < NamedReference > d = a . GetDefinitionColumns ( ) ;
        BulkRowsTable m = this . ActiveConnection . GetRowSetter ( ) ;
        ColumnDescriptor [ ] n ;
        MappingSpec z , ab ;
        BulkStore ad ;
        ReaderSource ah ;
        BulkRowLoader ak ;
        DataReaderWrapper am ;
        bool ao ;
        try
        {
            n = BuildColumnDefinitions ( this . GetStatementBuilder ( ) ) ;
        }
        catch ( System . Exception )
        {
            ao = ! allowFallback ;
            if ( ! ao )
            {
                try
                {
                    n = BuildColumnsFromValues ( d ) ;
                }
                catch ( System . Exception )
                {
                    throw ;
                }
            }
            else
            {
                throw ;
            }
        }
        // z is null until the staging table is named, so the finally block drops it only if it was
        // created.
        z = null ;
        try
        {
            // The rows are loaded into a staging table with the filtered columns, then moved with
            // INSERT ... SELECT from the staging table's temp copy. ExecuteBatch runs that
            // statement and totals its affected rows.
            z = GetTempTable ( ) ;
            ab = SqlHelpers . CreateTempCopy ( z ) ;
            m . CreateTable ( z , this . FilterColumns ( d , n ) ) ;
            ad = this . ActiveConnection . GetCacheConfig ( ) . GetBulkStore ( ) ;
            ah = ad . OpenReader ( z , false ) ;
            ak = new BulkRowLoader ( this . ActiveConnection , ah ) ;
            ak . MapColumns ( d , n ) ;
            ak . LoadRows ( d , a . GetRows ( ) , this . Parameters ) ;
            am = ExecuteBatch ( QueryDefinition . Parse ( BuildInsertSelect ( d , null , ab ) ) , null ) ;
        }
        finally
        {
            ao = z == null ;
            if ( ! ao )
            {
                m . DropTable ( z ) ;
            }
            // The row setter is emptied whether or not the load succeeded.
            m . Empty ( ) ;
        }
        return am ;
    }
    private DataReaderWrapper ExecuteMultiple ( )
    {
        InsertStatement2 au ;
        if ( CurrentQuery . GetOperationType ( ) != OperationType . Insert )
        {
            au = CurrentQuery . GetUpsertStatement ( ) ;
        }
        else
        {
            au = CurrentQuery . GetInsertStatement ( ) ;
        }
        InsertStatement2 a = au ;
        ColumnCollection < NamedReference > b = a . GetDefinitionColumns ( ) ;
        ColumnDescriptor [ ] d = null ;
        ColumnCollection < SchemaNode [ ] > u ;
        TextBuilder y ;
        CodeContext z ;
        int ab , ad ;
        SchemaNode [ ] ah ;
        CommandParameters ak ;
        int am ;
        LiteralValue ao ;
        DataReaderWrapper aq , ar ;
        bool at ;
        try
        {
            // Unlike the other paths, the fallback here is not filtered, so positions follow the
            // value columns directly.
            d = this . FilterColumns ( b , BuildColumnDefinitions ( this . GetStatementBuilder ( ) ) ) ;
        }
        catch ( System . Exception )
        {
            at = ! allowFallback ;
            if ( ! at )
            {
                try
                {
                    d = BuildColumnsFromValues ( b ) ;
                }
                catch ( System . Exception )
                {
                    throw ;
                }
            }
            else
            {
                throw ;
            }
        }
        u = a . GetRows ( ) ;
        y = new TextBuilder ( ) ;
        z = CodeContext . GetDefault ( ) ;
        y . Append ( DataTypeConverter . GetOperationKeyword ( CurrentQuery . GetOperationType ( ) ) ) . Append ( " INTO " ) . Append ( z . FormatTableName ( Target ) ) . Append ( " (" ) . Append ( z . FormatColumnList ( b ) ) . Append ( ") VALUES (" ) ;
        ab = 0 ;
        while ( ab < b . GetCount ( ) )
        {
            at = ab == 0 ;
            if ( ! at )
            {
                y . Append ( ", " ) ;
            }
            // The same placeholder text as the batch-handler path; it is parsed again for each row
            // below.
            y . Append ( "@p" + ab ) ;
            ab ++ ;
        }
        y . Append ( ")" ) ;
        ad = 0 ;
        for ( ab = 0 ;
        ab < u . GetCount ( ) ;
        ab ++ )
        {
            ah = u . GetItem ( ab ) ;
            ak = new CommandParameters ( ) ;
            for ( am = 0 ;
            am < ah . Length ;
            am ++ )
            {
                ao = ah [ am ] . GetSqlValue ( ) ;
                at = ! ( ao . GetKind ( ) == LiteralKind . Null ) ;
                if ( ! at )
                {
                    ak . Add ( new DbParameter2 ( "@p" + am , d [ am ] . GetColumnSize ( ) , null ) ) ;
                }
                else
                {
                    ak . Add ( new DbParameter2 ( "@p" + am , d [ am ] . GetColumnSize ( ) , ao . GetValue ( ) ) ) ;
                }
            }
            aq = null ;
            try
            {
                // Each row runs as its own statement and the affected counts are summed. A failing
                // row stops the loop, and this method does nothing to undo rows already run.
                aq = this . ExecuteParameterized ( QueryDefinition . Parse ( y . ToString ( ) ) , ak ) ;
                ad += aq . GetRecordsAffected ( ) ;
            }
            finally
            {
                // The row's reader is closed even when reading its count throws.
                at = aq == null ;
                if ( ! at )
                {
                    aq . Close ( ) ;
                }
            }
        }
        ar = new ResultSetBuilder ( this . ActiveConnection , null ) . WithRowLimit ( ad ) . GetCurrent ( ) ;
        return ar ;
    }
    protected internal virtual ColumnDescriptor [ ] FilterColumns ( ColumnCollection < NamedReference > a , ColumnDescriptor [ ] b )
    {
        // With IgnoreColumnMetadata, descriptors are built from the statement's names and aliases
        // alone.
        bool d = this . ActiveConnection . GetBoolProperty ( ConnectionFlag . IgnoreColumnMetadata , false ) ;
        ColumnMapping m = new ColumnMapping ( ) ;
        NamedReference n ;
        ColumnDescriptor u ;
        ColumnDescriptor [ ] y ;
        ListEnumerator < NamedReference > z = a . CreateEnumerator ( ) ;
        bool ab ;
        try
        {
            while ( z . MoveNext ( ) )
            {
                n = z . Current ;
                ab = d ;
                if ( ! ab )
                {
                    ColumnDescriptor [ ] ad = b ;
                    int ah = 0 ;
                    while ( ah < ad . Length )
                    {
                        u = ad [ ah ] ;
                        // For each listed column, every metadata entry whose native type name
                        // matches it (ignoring case) is added. Unmatched names add nothing, so the
                        // result follows the statement's order and can be shorter. For example,
                        // columns (B, A) against metadata [A, B, C] give [B, A].
                        ab = ! StringUtil . EqualsIgnoreCase ( n . GetName ( ) , u . GetNativeTypeName ( ) ) ;
                        if ( ! ab )
                        {
                            m . AddColumn ( u ) ;
                        }
                        ah ++ ;
                    }
                }
                else
                {
                    m . AddColumn ( new ColumnDescriptor ( n . GetName ( ) , n . GetAlias ( ) ) ) ;
                }
            }
        }
        finally
        {
            ab = z == null ;
            if ( ! ab )
            {
                z . Dispose ( ) ;
            }
        }
        y = m . ToArray ( ) ;
        return y ;
    }
    private ColumnDescriptor [ ] BuildColumnsFromValues ( ColumnCollection < NamedReference > a )
    {
        ColumnMapping b = new ColumnMapping ( ) ;
        GetLogFilePath d = this . ActiveConnection . GetOAuthProviderOrDefault ( ) ;
        int m = 0 ;
        while ( m < a . GetCount ( ) )
        {
            NamedReference n = a . GetItem ( m ) ;
            // Each descriptor's type code comes from the column's literal value. The type name is
            // resolved through the object returned by GetOAuthProviderOrDefault.
            LiteralValue u = n . GetReferencedNode ( ) . GetSqlValue ( ) ;
            string y = n . GetOwnerName ( ) ;
            string z = n . GetName ( ) ;
            b . AddColumn ( new ColumnDescriptor ( y , y , z , z , u . GetTypeCode ( ) , d . GetTypeName ( u . GetTypeCode ( ) ) ) ) ;
            m ++ ;
        }
        ColumnDescriptor [ ] ab ;
        ab = b . ToArray ( ) ;
        return ab ;
    }
    private void InvalidateCache ( )
    {
        try
        {
            // GetTableCache(false) may return null, in which case nothing is invalidated.
            TableCache a = this . ActiveConnection . GetCacheConfig ( ) . GetTableCache ( false ) ;
            bool d = a == null ;
            if ( ! d )
            {
                a . Invalidate ( StringUtil . NormalizeName ( Target . GetName ( ) ) ) ;
            }
        }
        catch ( System . Exception b )
        {
            // Failures are logged at level 4 under MetaCache and not rethrown, so a cache problem
            // does not fail the insert.
            DataConnection u = this . ActiveConnection ;
            int y = 4 ;
            LogCategory z = LogCategory . MetaCache ;
            string ab = "Cache failed: {0}" ;
            object [ ] m = new object [ 1 ] ;
            m [ 0 ] = StringUtil . GetMessage ( b ) ;
            u . WriteLog ( y , z , StringFormatter . Format ( ab , m ) ) ;
        }
    }
    protected internal static void ValidateColumns ( PlainInsertStatement a , ColumnDescriptor [ ] b , string [ ] d )
    {
        bool m , n , u , y ;
        NamedReference z ;
        bool ab ;
        ColumnDescriptor ad ;
        string ah ;
        // When the statement or the metadata is null, no checks run.
        bool ak = a != null && b != null ;
        if ( ! ak )
        {
        }
        else
        {
            // Each rule is active only when its name appears in the ColumnValidation list.
            m = StringUtil . IndexOfIgnoreCase ( d , "ReadOnly" ) > - 1 ;
            n = StringUtil . IndexOfIgnoreCase ( d , "Nullable" ) > - 1 ;
            u = StringUtil . IndexOfIgnoreCase ( d , "NotExists" ) > - 1 ;
            y = StringUtil . IndexOfIgnoreCase ( d , "IsInsertable" ) > - 1 ;
            ListEnumerator < NamedReference > am = a . GetDefinitionColumns ( ) . CreateEnumerator ( ) ;
            try
            {
                while ( am . MoveNext ( ) )
                {
                    z = am . Current ;
                    ab = false ;
                    ColumnDescriptor [ ] ao = b ;
                    int aq = 0 ;
                    while ( aq < ao . Length )
                    {
                        ad = ao [ aq ] ;
                        ak = ! StringUtil . EqualsIgnoreCase ( z . GetName ( ) , ad . GetNativeTypeName ( ) ) ;
                        if ( ! ak )
                        {
                            ab = true ;
                            // The ReadOnly rule rejects any column that matches an expression
                            // descriptor.
                            ak = ! m || ! ad . IsExpression ( ) ;
                            if ( ! ak )
                            {
                                throw CacheErrorFactory . Create ( ErrorCode . NotSupported , StringUtil . Format ( "Column [{0}] could not be inserted. This column is read-only." , z . GetName ( ) ) ) ;
                            }
                            ak = ! n || ad . IsHidden ( ) || ad . IsNullable ( ) ;
                            if ( ! ak )
                            {
                                // Under the Nullable rule, an explicit NULL literal is rejected
                                // for a column that is neither hidden nor nullable. A column
                                // with no value given passes.
                                ak = z . GetReferencedNode ( ) == null || ! z . GetReferencedNode ( ) . HasValue ( ) || ! ( z . GetReferencedNode ( ) . GetSqlValue ( ) == LiteralValue . GetNull ( ) ) ;
                                if ( ! ak )
                                {
                                    throw CacheErrorFactory . Create ( ErrorCode . NotSupported , StringUtil . Format ( "Column [{0}] could not be inserted. This column can`t be null." , z . GetName ( ) ) ) ;
                                }
                            }
                            ak = ! y ;
                            if ( ! ak )
                            {
                                ah = ad . GetStringProperty ( "IsInsertable" ) ;
                                // An empty IsInsertable property counts as insertable; otherwise
                                // the value must parse as true.
                                ak = StringUtil . IsNullOrEmpty ( ah ) || StringUtil . ToBool ( ah , false ) ;
                                if ( ! ak )
                                {
                                    throw CacheErrorFactory . Create ( ErrorCode . NotSupported , StringUtil . Format ( "Column [{0}] could not be {1}. This column is not {2}." , z . GetName ( ) , "inserted" , "Insertable" ) ) ;
                                }
                            }
                        }
                        aq ++ ;
                    }
                    // The NotExists rule rejects a listed column that matched no metadata entry.
                    ak = ! u ? true : ab ;
                    if ( ! ak )
                    {
                        throw CacheErrorFactory . Create ( ErrorCode . NotSupported , StringUtil . Format ( "Column [{0}] could not be inserted. This column doesn`t exist." , z . GetName ( ) ) ) ;
                    }
                }
            }
            finally
            {
                ak = am == null ;
                if ( ! ak )
                {
                    am . Dispose ( ) ;
                }
            }
        }
    }
    protected internal static bool IsWritable ( ColumnDescriptor a )
    {
        // Only columns that are neither nullable nor expressions count. BindColumnValues generates
        // entries for just these columns.
        bool b = ! a . IsNullable ( ) && ! a . IsExpression ( ) ;
        return b ;
    }
    protected internal virtual bool HasRowSource ( PlainInsertStatement a )
    {
        bool b = BindColumnValues ( a , this . GetStatementBuilder ( ) , Target ) ;
        return b ;
    }
    public static bool BindColumnValues ( PlainInsertStatement a , QueryContext b , MappingSpec d )
    {
        bool m = true ;
        ColumnCollection < SchemaNode [ ] > n = a . GetRows ( ) ;
        int u , y ;
        SchemaNode [ ] z ;
        ColumnCollection < NamedReference > ab ;
        ColumnDescriptor [ ] ad ;
        int ah ;
        RowMatch am ;
        bool ao ;
        // With more than one row, every row must have as many values as the first. Values are then
        // not paired with columns, so the generated column entries carry null expressions.
        bool aq = n . GetCount ( ) <= 1 ;
        if ( ! aq )
        {
            u = n . GetItem ( 0 ) . Length ;
            y = 0 ;
            while ( y < n . GetCount ( ) )
            {
                z = n . GetItem ( y ) ;
                aq = z . Length == u ;
                if ( ! aq )
                {
                    throw CacheErrorFactory . Create ( ErrorCode . NotSupported , "The number of columns for each row in a table value constructor must be the same." ) ;
                }
                y ++ ;
            }
            m = false ;
        }
        // A first row with no values leaves the statement unchanged and returns false.
        aq = n . GetItem ( 0 ) . Length <= 0 ;
        if ( ! aq )
        {
            ab = a . GetDefinitionColumns ( ) ;
            z = a . GetRows ( ) . GetItem ( 0 ) ;
            // Metadata is fetched fresh here rather than taken from the command's cache.
            ad = b . GetColumns ( d . GetCatalog ( ) , d . GetSchema ( ) , d . GetName ( ) ) ;
            ah = 0 ;
            foreach ( ColumnDescriptor ak in ad )
            {
                aq = IsWritable ( ak ) ;
                if ( ! aq )
                {
                    continue ;
                }
                am = null ;
                // With a single row, the values are assigned to writable columns in order.
                aq = ! m || ! ( ah < z . Length ) ;
                if ( ! aq )
                {
                    am = ( RowMatch ) z [ ah ++ ] ;
                }
                ab . Add ( new NamedExpression ( ak . GetNativeTypeName ( ) , ( SchemaNode ) am ) ) ;
            }
            // The generated column count must equal the number of values. For example, 2 values
            // against 3 writable columns throws.
            aq = z . Length == ab . GetCount ( ) ;
            if ( ! aq )
            {
                throw CacheErrorFactory . Create ( ErrorCode . NotSupported , "Column name or number of supplied values does not match table definition." ) ;
            }
            ao = true ;
        }
        else
        {
            ao = false ;
        }
        return ao ;
    }
}
}
