namespace eo160G
{
    internal interface IValueList : BAK, System.Collections.Generic.IList<IValue>, System.Collections.Generic.ICollection<IValue>, System.Collections.Generic.IEnumerable<IValue>, System.Collections.IEnumerable
    {
        int CompareTo(IValueList other);
        IValueList Clone();
        void CopyFrom(IValueList source);
    }

    internal interface IColumnContainer
    {
        int GetCount();
        void SetCount(int count);
        void AddColumn(IColumn column);
        BAF<IColumn> GetColumns();
    }

    internal interface IQueryResult
    {
        BUI GetSchema();
        BFg GetContext();
        BAF<object> GetValues();
    }

    internal interface IQueryFormatter
    {
        BMt GetModel();
        BMA Translate(BUd node);
        Boj TranslateExpression(BUd node);
        string Format(BMA statement);
        string FormatExpression(Boj expression);
        string FormatNode(BUd node);
    }

    internal interface ITableVisitor
    {
        void Visit(BIQ table);
    }

    internal interface IObjectCache
    {
        nM Get(string key);
        nM Create(string key);
        void Release(nM item);
        bool Matches(string first, string second);
    }

    internal interface IExecutionProvider
    {
        IQueryResult Execute(BFg context);
        En GetOptions();
        void SetOptions(En options);
    }

    internal interface IInitializable
    {
        void Initialize();
    }

    internal interface IBatchResult
    {
        void Begin(BHQ batch);
        void Add(BHQ batch, BAF<BUn> rows);
        void Clear();
        int[] GetRowCounts();
        int GetRowCount(int index);
        System.Exception GetError(int index);
        BAF<BUn> GetRows(int index);
        int GetCount();
    }

    internal interface ISchemaResolver
    {
        EF ResolveTable(string name);
        BHn ResolveProcedure(string name);
    }

    internal interface IRequestWriter
    {
        void WriteStart(string name, bool flag);
        void WriteEnd(string name, bool flag);
        void WriteValue(string name, IU value);
        void WriteAttribute(string name, IU value);
        void WriteElement(string name, IU value);
        void WriteError(int code, string message);
    }

    internal interface IColumn : BAM, BAg, BAB, IValue
    {
        BHp GetTable();
        void SetTable(BHp table);
        string GetName();
        Boj GetExpression();
        Boj GetSourceExpression();
        bool IsAggregate();
        void SetOrdinal(int ordinal);
        int GetOrdinal();
        void Bind(int index, BUp binding);
        void CopyFrom(IColumn source);
        IColumn Derive(int index, BpH.ar.am kind);
        bool Equals(IColumn other);
        int GetSize();
        BpH.ar.am GetKind();
        string GetAlias();
    }

    internal interface IVisitable<TNode>
    {
        void Accept<TResult>(BXM<TResult, TNode> visitor);
        IVisitable<TNode> Clone();
    }

    internal interface ISqlDialect : zL, IS
    {
        BAn CreateStatement(BMA statement, bool flag, int first, int second, int third, int fourth, BHp table, int fifth, BMQ options);
        IU CreateCommand(BHv command, BAF<BUn> rows, int index, BXX context);
    }

    internal interface ICapabilities
    {
        bool IsSupported();
        bool IsRequired();
    }

    internal interface IErrorHandler
    {
        void Handle(BIM source, BEd error);
    }

    internal interface ILogWriter
    {
        void Info(string message);
        void Warn(string message);
        void LogRequest(string first, string second, string third, bool flag);
        void Debug(string message);
        void Log(int level, string message);
        void LogList(string message, string[] items);
        void Trace(string message);
        void Verbose(string message);
        void Error(string message);
        void LogPair(string name, string value);
        void LogResponse(string first, string second, string third, bool flag);
        void LogDetail(string name, string value);
    }

    internal interface ISettingsStore
    {
        string[] GetKeys();
        string Get(string key);
        void Set(string key, string value);
    }

    internal interface IConnectionSource
    {
        BzS GetConnection();
        void Release(BIM connection);
    }

    internal interface IProviderInfo
    {
        bool IsValid();
        bool HasProperty(string name);
        string GetName();
        string[] GetNames();
        string GetValue(string name);
        string GetVersion();
        string[] GetKeywords();
        string GetDescription(string name);
        string GetProductName();
        string GetVendor();
        string GetDataSourceName();
        string GetDefault(string name);
        string[] GetTables();
        int GetMaxLength();
        string GetSchema();
        string GetCatalog();
        string GetQuoteChar();
        string GetSeparator();
        BLC GetSettings();
        string GetTypeName(string name);
        string[] GetFunctions();
        string[] GetFunctionArguments(string name);
        string GetFunctionType(string name);
        string GetFunctionDescription(string name);
        string[] GetSystemTables();
        string[] GetReservedWords();
        string GetEscapeChar();
        string GetIdentifierQuote();
        void SetName(string name);
    }

    internal interface IDriverContext
    {
        string GetId();
        IProviderInfo GetProviderInfo();
        IOutputChannel GetOutput();
        ISettingsStore GetSettings();
        string GetVersion();
        bool IsInitialized();
        bool HasFeature(string name);
        string GetProperty(string name);
    }

    internal interface IOutputChannel
    {
        void Write(string name, string value);
        void WriteLine(string name, string value);
        void Flush();
        void Report(int code, string message);
        bool IsOpen();
        void SetLevel(int level);
        int GetLevel();
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void WriteBytes(byte[] buffer, int offset, int count);
        void SetEnabled(bool enabled);
        string GetText();
    }

    internal interface IValue
    {
        object GetValue();
        void SetValue(object value);
        void AssignValue(object value);
        bool IsNull();
        int CompareTo(IValue other);
        int GetHash();
    }

    internal interface IProviderHost : BIz
    {
        BEQ GetEngine();
    }

    internal delegate void RowUpdatedHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);

    internal struct ColumnInfo
    {
        public string Name;
        public string TableName;
        public string TypeName;
        public int Size;
        public System.Type DataType;
        public string Description;
    }

    internal static class OdbcInstallerNativeMethods
    {
        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetPrivateProfileStringW")]
        public static extern int SQLGetPrivateProfileString(System.IntPtr section, System.IntPtr entry, System.IntPtr defaultValue, System.IntPtr returnBuffer, int bufferSize, System.IntPtr fileName);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLWritePrivateProfileStringW")]
        public static extern bool SQLWritePrivateProfileString(System.IntPtr section, System.IntPtr entry, System.IntPtr value, System.IntPtr fileName);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLReadFileDSNW")]
        public static extern bool SQLReadFileDSN(System.IntPtr fileName, System.IntPtr appName, System.IntPtr keyName, System.IntPtr buffer, int bufferSize, System.IntPtr length);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLSetConfigMode")]
        public static extern bool SQLSetConfigMode(short mode);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLGetConfigMode")]
        public static extern bool SQLGetConfigMode(ref short mode);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLWriteDSNToIniW")]
        public static extern bool SQLWriteDSNToIni(System.IntPtr dataSourceName, System.IntPtr driver);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLWriteFileDSNW")]
        public static extern bool SQLWriteFileDSN(System.IntPtr fileName, System.IntPtr appName, System.IntPtr keyName, System.IntPtr value);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLValidDSNW")]
        public static extern bool SQLValidDSN(System.IntPtr dataSourceName);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLRemoveDSNFromIniW")]
        public static extern bool SQLRemoveDSNFromIni(System.IntPtr dataSourceName);

        [System.Runtime.InteropServices.DllImport("ODBCCP32.DLL", EntryPoint = "SQLInstallerErrorW")]
        public static extern int SQLInstallerError(int errorIndex, ref int errorCode, System.IntPtr message, int messageMax, ref int messageLength);
    }

    internal interface IChecksum
    {
        void Update(byte[] buffer, int offset, int count);
        byte[] Finish();
        long GetLength();
    }

    internal delegate void RowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);

    internal interface IMessageSink
    {
        void Info(string message);
        void Warning(string message);
        void Error(int code, string message);
        void Debug(string message);
        void Trace(string message);
    }

    internal interface IProgressReporter
    {
        void Report(int code, string message);
        void SetProgress(int value);
    }

    internal struct TimestampStruct
    {
        public short Year;
        public ushort Month;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public uint Fraction;
    }

    internal interface IFieldDescriptor
    {
        string Name { get; }
        string Caption { get; }
        string Description { get; }
    }

    internal interface ITableBrowser
    {
        void Register(string name, BIQ table, gvj handler);
        BIQ[] GetChildren(string name, BIQ table);
    }

    internal interface ISettingsPage
    {
        string Title { get; }
        bool Validate(gvv context);
        void Bind(IFieldDescriptor field);
        System.Windows.Forms.Control GetControl();
        string GetValue();
        void SetValue(string value);
    }

    internal sealed class ValueKinds : FC
    {
        static ValueKinds()
        {
            Y = 0;
            V = 1;
            d = 2;
        }
    }
}
