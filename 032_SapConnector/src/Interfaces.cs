/*
 * Declares the internal contracts that the connector's classes are coded against. They cover row
 * and cursor handling, table access through a connection, writers and readers for text, bytes and
 * SQL, logging, a broad value store, and a family of accessor interfaces that return
 * BigIntegerBytes. Only signatures live here, so all behaviour comes from whichever class
 * implements each interface. The accessor interfaces inherit from one another, so one class can
 * satisfy several of them at once. Every interface is internal, so only code in this assembly can
 * implement or call them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace SapConnector
{
    /// <summary>
    /// Takes one XmlElement per call, and nothing in the contract links one call to the next, so
    /// any state kept across rows belongs to the implementing class.
    /// </summary>
    internal interface IRowHandler
    {
        void HandleRow(XmlElement element);
    }

    /// <summary>
    /// Naming and opening are separate calls. Opening, closing and fetching take an
    /// ExecutionContext, while naming does not.
    /// </summary>
    internal interface ITableCursor
    {
        void SetCursorName(string name);
        void SetCursorOpen(ExecutionContext context, bool open);
        dbv FetchCursor(ExecutionContext context);
    }

    internal interface ITableBinder
    {
        void BindTable(ExecutionContext context);
    }

    /// <summary>
    /// Offers table access two ways: by table name string, or by IRfcFunction reference in the
    /// ByRef members, with matching parameter lists in each pair. SyncTableRows is the one
    /// name-based operation with no ByRef counterpart.
    /// </summary>
    internal interface ITableConnection
    {
        ColumnInfo2 GetTableList();
        ColumnInfo2 GetFieldList();
        ColumnInfo2 GetKeyList();
        int GetFieldCount(string tableName);
        string GetFieldType(string fieldName);
        string GetFieldValue(string fieldName, int index);
        void SetFieldValue(string fieldName, string value);
        /// <summary>
        /// Takes the same inputs as SetFieldValue plus an explicit int length.
        /// </summary>
        void SetFieldWithLength(string fieldName, string value, int length);
        void RemoveField(string fieldName);
        ColumnInfo2 GetParameters();
        void ClearParameters();
        void SetParameter(string name, string value);
        string GetParameter(string name);
        void DeclareTable(string tableName);
        void AddTableRows(string tableName, ColumnInfo2 rows);
        /// <summary>
        /// global::IRecordSink names a type in the global namespace, not the
        /// SapConnector.IRecordSink declared below. Because the two are distinct types, an object
        /// that implements only the inner one cannot be passed here.
        /// </summary>
        void UpdateTableRows(string tableName, ColumnInfo2 rows, global::IRecordSink sink);
        /// <summary>
        /// Merge adds a keys ColumnInfo2 to the update signature, and Sync on the next line adds a
        /// filter on top of that.
        /// </summary>
        void MergeTableRows(string tableName, ColumnInfo2 rows, global::IRecordSink sink, ColumnInfo2 keys);
        void SyncTableRows(string tableName, ColumnInfo2 rows, global::IRecordSink sink, ColumnInfo2 keys, ColumnInfo2 filter);
        /// <summary>
        /// Select and Query both return ColumnInfo2 arrays. Query also takes a columns argument
        /// alongside the filter.
        /// </summary>
        ColumnInfo2[] SelectTableRows(string tableName, ColumnInfo2 filter);
        /// <summary>
        /// Returns object, so callers must cast or convert the result themselves.
        /// </summary>
        object ReadScalar(string query);
        ColumnInfo2[] QueryTableRows(string tableName, ColumnInfo2 columns, ColumnInfo2 filter);
        /// <summary>
        /// The ByRef members take an IRfcFunction in place of the table name. UpdateRowsByRef and
        /// MergeRowsByRef are subject to the same global::IRecordSink rule.
        /// </summary>
        void DeclareTableByRef(IRfcFunction function);
        void AddRowsByRef(IRfcFunction function, ColumnInfo2 rows);
        void UpdateRowsByRef(IRfcFunction function, ColumnInfo2 rows, global::IRecordSink sink);
        void MergeRowsByRef(IRfcFunction function, ColumnInfo2 rows, global::IRecordSink sink, ColumnInfo2 keys);
        ColumnInfo2[] SelectRowsByRef(IRfcFunction function, ColumnInfo2 filter);
        ColumnInfo2[] QueryRowsByRef(IRfcFunction function, ColumnInfo2 columns, ColumnInfo2 filter);
    }

    /// <summary>
    /// WriteChunk and WriteFlagged share the data, name, type and description prefix. They differ
    /// only in their tail: an int offset and count, or a single bool.
    /// </summary>
    internal interface IFileWriter
    {
        void WriteChunk(byte[] data, string name, string type, string description, int offset, int count);
        void WriteFlagged(byte[] data, string name, string type, string description, bool flag);
        void WriteIndexed(string name, int index, string value, int length);
        void WriteLine(int index, string text);
        void WriteText(string text);
    }

    /// <summary>
    /// ReadFlags takes a bool array rather than one bool, and the contract fixes no length for it.
    /// </summary>
    internal interface IFileReader
    {
        void ReadText(string text);
        void ReadFlags(byte[] data, string name, string type, string description, bool[] flags);
    }

    /// <summary>
    /// Holds cursor settings as getter and setter pairs for select text, page size, offset, limit,
    /// auto-commit and session. IsOpen and IsEof have no setter here, so callers can only read
    /// them.
    /// </summary>
    internal interface IFieldCursor
    {
        void SetSelectText(string text);
        string GetSelectText();
        void SetPageSize(int size);
        int GetPageSize();
        void SetOffset(int offset);
        int GetOffset();
        void SetLimit(int limit);
        int GetLimit();
        void SetAutoCommit(bool autoCommit);
        bool IsAutoCommit();
        bool IsOpen();
        bool IsEof();
        void SetSession(Certificate session);
        Certificate GetSession();
    }

    /// <summary>
    /// Has twelve logging members. LogEntry and LogDetail share one signature (category, message,
    /// detail, flag), so a caller choosing between them goes by name alone.
    /// </summary>
    internal interface ILogWriter
    {
        void LogInfo(string message);
        void LogWarning(string message);
        void LogEntry(string category, string message, string detail, bool flag);
        void LogError(string message);
        void LogCode(int code, string message);
        void LogList(string message, string[] values);
        void LogDebug(string message);
        void LogTrace(string message);
        void LogFatal(string message);
        void LogPair(string name, string value);
        void LogDetail(string category, string message, string detail, bool flag);
        void LogMessage(string name, string message);
    }

    /// <summary>
    /// Has the same shape as ITableImporter below: one method taking an ITableConnection. A class
    /// implementing both must give each its own body or share one.
    /// </summary>
    internal interface ITableLoader
    {
        void LoadTables(ITableConnection connection);
    }

    internal interface ITableImporter
    {
        void ImportTables(ITableConnection connection);
    }

    /// <summary>
    /// The contract does not tie HasColumns to the length of GetColumnNames; that link belongs to
    /// the implementation.
    /// </summary>
    internal interface IColumnSource
    {
        string[] GetColumnNames();
        bool HasColumns();
    }

    /// <summary>
    /// WriteBlock takes a buffer with an offset and count, while ReadBlock returns a whole byte
    /// array and GetBlockLength a long.
    /// </summary>
    internal interface IBlockStream
    {
        void WriteBlock(byte[] buffer, int offset, int count);
        byte[] ReadBlock();
        long GetBlockLength();
    }

    /// <summary>
    /// This is SapConnector.IRecordSink, separate from the global::IRecordSink taken by
    /// ITableConnection.
    /// </summary>
    internal interface IRecordSink
    {
        void PutRecord(byte[] data);
        void PutKey(string key);
        void PutIndexed(int index, string value);
        void PutName(string name);
        void PutValue(string value);
    }

    /// <summary>
    /// ReadBuffer has the buffer, offset and count shape and returns an int. CopyBuffer takes
    /// separate source and target offsets plus both a count and a length.
    /// </summary>
    internal interface IBufferStream
    {
        int ReadBuffer(byte[] buffer, int offset, int count);
        void CopyBuffer(byte[] buffer, int sourceOffset, int targetOffset, int count, int length);
        void WriteBuffer(byte[] buffer);
        /// <summary>
        /// Receives an RfcException2 as an argument, alongside the byte-writing members.
        /// </summary>
        void WriteError(RfcException2 error);
        void Flush();
        void SetFlushed(bool flushed);
        void Close();
    }

    /// <summary>
    /// Has twelve writers. WriteSqlStatement and WriteSqlOption share the (string, string, string,
    /// bool) shape, and WriteSqlPair and WriteSqlDefault both take two strings.
    /// </summary>
    internal interface ISqlWriter
    {
        void WriteSqlBytes(byte[] data);
        void WriteSqlText(string text);
        void WriteSqlStatement(string name, string statement, string detail, bool flag);
        void WriteSqlKey(string key);
        void WriteSqlIndexed(int index, string text);
        void WriteSqlList(string name, string[] values);
        void WriteSqlName(string name);
        void WriteSqlTail(string text);
        void WriteSqlEnd(string text);
        void WriteSqlPair(string name, string value);
        void WriteSqlOption(string name, string value, string detail, bool flag);
        void WriteSqlDefault(string name, string value);
    }

    /// <summary>
    /// WritePageCode and WritePageSize both take (int, string). FlushPage is the only member here
    /// without arguments.
    /// </summary>
    internal interface IPageWriter
    {
        void WritePageLine(int index, string text);
        void WritePageIndexed(string name, int index, string text);
        void WritePageBytes(byte[] data, bool flag);
        void WritePageCode(int code, string text);
        void WritePageSize(int size, string text);
        void FlushPage();
    }

    /// <summary>
    /// Exposes many typed slots in one contract: object, string and int with alternate copies,
    /// bool, long, byte arrays, flags, width, precision, scale, a handler and errors. Names do not
    /// always pair by type: SetReadOnly takes a bool beside GetReadOnlyCount returning int, and
    /// SetCount takes an int beside IsCounted. Read each getter's meaning from the implementing
    /// class.
    /// </summary>
    internal interface IValueStore
    {
        object GetObjectValue();
        void SetObjectValue(object value);
        string GetStringValue();
        void SetStringValue(string value);
        int GetIntValue();
        void SetIntValue(int value);
        string GetAltStringValue();
        void SetAltStringValue(string value);
        int GetAltIntValue();
        void SetAltIntValue(int value);
        bool GetBoolValue();
        bool IsBoolSet();
        void SetBoolValue(bool value);
        bool GetAltIntFlag();
        void SetFlagValue(bool value);
        long GetLongValue();
        void SetLongValue(long value);
        bool IsLongSet();
        void SetLongFlag(bool value);
        bool IsFlagged();
        void SetFlagged(bool value);
        bool GetFlagValue();
        void SetHidden(bool value);
        bool IsHidden();
        void SetReadOnly(bool value);
        int GetReadOnlyCount();
        void SetCount(int value);
        bool IsCounted();
        void SetCounted(bool value);
        bool IsHiddenFlag();
        void SetEnabled(bool value);
        int GetEnabledCount();
        void SetOrdinal(int value);
        bool GetOrdinalFlag();
        void SetVisible(bool value);
        bool IsVisible();
        void SetRequired(bool value);
        bool IsRequired();
        void SetEditable(bool value);
        int GetEditableCount();
        void SetWidth(int value);
        int GetWidth();
        void SetPrecision(int value);
        int GetPrecision();
        void SetScale(int value);
        int GetScale();
        /// <summary>
        /// SetLength, SetNullable and SetPrimary have no getter in this contract.
        /// </summary>
        void SetLength(int value);
        byte[] GetBytes();
        void SetBytes(byte[] value);
        int GetCounter();
        void SetCounter(int value);
        bool IsReadOnlyFlag();
        void SetNullable(bool value);
        void SetIndexed(bool value);
        bool IsIndexed();
        void SetUnique(bool value);
        bool IsUnique();
        void SetKeyed(bool value);
        bool IsKeyed();
        void SetPrimary(bool value);
        void ClearIndex();
        void SetDirty(bool value);
        void SetFlags(bool first, bool second);
        void SetRawBytes(byte[] value);
        /// <summary>
        /// SetRangeOffset takes the same buffer, offset and count as SetRange plus a position.
        /// </summary>
        void SetRange(byte[] buffer, int offset, int count);
        void SetRangeOffset(byte[] buffer, int offset, int count, int position);
        int GetStateCode();
        void SetState(byte[] state);
        void ResetKey();
        /// <summary>
        /// Stores and returns an ISecureStream. SetError, SetErrorDetail and SetPending below are
        /// three distinct members with the same RfcException2 signature.
        /// </summary>
        void SetHandler(ISecureStream handler);
        ISecureStream GetHandler();
        void ClearFlags();
        void SetError(RfcException2 error);
        void SetErrorDetail(RfcException2 error);
        void SetBytesFlag(byte[] value, bool flag);
        void SetPending(RfcException2 error);
        void ClearState();
        void SetIndexedBytes(int index, byte[] value);
    }

    /// <summary>
    /// IRowWriter, IFieldWriter and IFieldReader share four shapes: (int, string), the byte array
    /// and three strings with a bool array, a text string, and a name string. IFieldWriter adds
    /// WriteFieldBytes.
    /// </summary>
    internal interface IRowWriter
    {
        void WriteRowIndexed(int index, string text);
        void WriteRowFlags(byte[] data, string name, string type, string description, bool[] flags);
        void WriteRowText(string text);
        void WriteRowName(string name);
    }

    /// <summary>
    /// Uses the same parameter lists as IFileWriter under different names. WriteChunkPair matches
    /// WriteIndexed, and WriteChunkIndexed matches WriteLine.
    /// </summary>
    internal interface IChunkWriter
    {
        void WriteChunkRange(byte[] data, string name, string type, string description, int offset, int count);
        void WriteChunkFlag(byte[] data, string name, string type, string description, bool flag);
        void WriteChunkIndexed(int index, string text);
        void WriteChunkPair(string name, int index, string value, int length);
        void WriteChunkText(string text);
    }

    internal interface IFieldWriter
    {
        void WriteFieldIndexed(int index, string text);
        void WriteFieldFlags(byte[] data, string name, string type, string description, bool[] flags);
        void WriteFieldText(string text);
        void WriteFieldName(string name);
        void WriteFieldBytes(string name, byte[] data);
    }

    internal interface IFieldReader
    {
        void ReadFieldIndexed(int index, string text);
        void ReadFieldFlags(byte[] data, string name, string type, string description, bool[] flags);
        void ReadFieldText(string text);
        void ReadFieldName(string name);
    }

    /// <summary>
    /// Has thirteen members. ProcessIndexed, ProcessOrdered and ProcessLabeled all take (int,
    /// string), and ProcessPair and ProcessRange both take (string, int, string).
    /// </summary>
    internal interface IFieldProcessor
    {
        void ProcessIndexed(int index, string text);
        void ProcessPair(string name, int index, string value);
        void ProcessOrdered(int index, string text);
        void ProcessCode(int code);
        void ProcessLabeled(int index, string label);
        void ProcessNamed(string name, string value);
        void ProcessFlags(string name, bool[] flags);
        void ProcessFull(string name, string type, string value, string label, string description, bool flag);
        void ProcessBytes(byte[] data, string name, string type, string description, bool[] flags);
        void ProcessText(string text);
        void ProcessCount(int count);
        void ProcessRange(string name, int index, string value);
        /// <summary>
        /// The only member here with a long: a position paired with an int length and a byte array.
        /// </summary>
        void ProcessBlock(int index, long position, int length, byte[] data);
    }

    /// <summary>
    /// Maps a type name string to a System.Type. The contract does not say what an unresolvable
    /// name yields.
    /// </summary>
    internal interface ITypeResolver
    {
        Type ResolveType(string typeName);
    }

    /// <summary>
    /// Gives row data three ways: as a List of ColumnInfo2, as a single object by int index, and as
    /// a System.Data.DataTable.
    /// </summary>
    internal interface ITableData
    {
        List<ColumnInfo2> GetRows();
        object GetRowValue(int index);
        DataTable GetDataTable();
    }

    internal interface IRowCounter
    {
        void CountRows(string tableName, int count);
    }

    /// <summary>
    /// InsertTableData, ReplaceTableData and AppendTableData share one shape, a table name plus an
    /// ITableData. EditIndexed puts the index ahead of the name.
    /// </summary>
    internal interface ITableEditor
    {
        void EditTable(string tableName, CacheTarget target, bool flag);
        void EditFlag(string tableName, bool flag);
        void InsertTableData(string tableName, ITableData data);
        void ReplaceTableData(string tableName, ITableData data);
        void AppendTableData(string tableName, ITableData data);
        void EditIndexed(int index, string tableName);
    }

    /// <summary>
    /// AsymmetricKey and PrivateKey appear in interface base lists, so C# requires both to be
    /// interfaces. An implementer supplies GetAccessor, GetProvider, GetIdentifier and whatever
    /// AsymmetricKey declares.
    /// </summary>
    internal interface IFullAccessor : IAccessorProvider, AsymmetricKey, IIdentifiable
    {
        BigIntegerBytes GetAccessor();
    }

    internal interface IAccessorProvider
    {
        IAccessorSet GetProvider();
    }

    /// <summary>
    /// Implementers supply the six ordinal getters plus GetGroup, GetBasic, GetIdentifier and
    /// PrivateKey's members. PrivateKey, IIdentifiable and IBasicAccessor are listed both directly
    /// and through IGroupAccessor; the language allows this, and it adds no second copy of their
    /// members.
    /// </summary>
    internal interface IExtendedAccessor : IGroupAccessor, PrivateKey, IIdentifiable, IBasicAccessor
    {
        BigIntegerBytes GetPrimary();
        BigIntegerBytes GetSecondary();
        BigIntegerBytes GetTertiary();
        BigIntegerBytes GetQuaternary();
        BigIntegerBytes GetQuinary();
        BigIntegerBytes GetSenary();
    }

    internal interface IBasicAccessor
    {
        BigIntegerBytes GetBasic();
    }

    internal interface IGroupAccessor : PrivateKey, IIdentifiable, IBasicAccessor
    {
        BigIntegerBytes GetGroup();
    }

    /// <summary>
    /// Pairs AsymmetricKey with IBasicAccessor, so an implementer supplies GetOption, GetBasic and
    /// GetIdentifier.
    /// </summary>
    internal interface IOptionAccessor : AsymmetricKey, IIdentifiable, IBasicAccessor
    {
        BigIntegerBytes GetOption();
    }

    /// <summary>
    /// Groups three BigIntegerBytes getters and is reached through IAccessorProvider.GetProvider.
    /// </summary>
    internal interface IAccessorSet
    {
        BigIntegerBytes GetFirst();
        BigIntegerBytes GetSecond();
        BigIntegerBytes GetThird();
    }

    /// <summary>
    /// Has the same provider base as IFullAccessor but pairs it with PrivateKey instead of
    /// AsymmetricKey.
    /// </summary>
    internal interface IPrimaryAccessor : IAccessorProvider, PrivateKey, IIdentifiable
    {
        BigIntegerBytes GetPrimaryAccessor();
    }

    /// <summary>
    /// Every accessor interface here that lists AsymmetricKey or PrivateKey also inherits this, so
    /// each exposes its identifier as a byte array.
    /// </summary>
    internal interface IIdentifiable
    {
        byte[] GetIdentifier();
    }

    /// <summary>
    /// Takes names and values as two separate string arrays. GetStatement takes no arguments.
    /// </summary>
    internal interface ISqlBuilder
    {
        string BuildStatement(string[] names, string[] values);
        string GetStatement();
    }
}
