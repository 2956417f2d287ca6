/*
 * Declares the internal interfaces that the query engine's parts program against: sessions over
 * named records and blobs, byte and character streams and sinks, file, record, text and blob
 * writers, connection and provider contexts, transactions, result sets, metadata lookups, visitors
 * and option readers. Only two concrete classes sit among them. The schema provider derived from
 * BaseSchemaProvider overrides base hooks to do several jobs: name the connection parts, read
 * column metadata with a SQL query over a field catalog table, append OFFSET and FETCH paging, map
 * type names to integer codes, read binary columns in chunks and adjust identifier options.
 * CommandKind assigns three static members, reachable through its base Gr, in its static
 * constructor.
 */
using QueryEngine;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using Xfavls;

namespace QueryEngine
{
    /// <summary>
    /// A session over named entries. Records and blobs are written under a name and read back by
    /// name. Names can be resolved within a scope, tested for existence or deleted. The session
    /// also exposes a native handle and a Hashtable.
    /// </summary>
    internal interface IDatabaseSession
    {
        /// <summary>
        /// This overload ends with a comment string. The overload further down repeats the same ten
        /// leading parameters without it, so an implementer has to supply both.
        /// </summary>
        void WriteRecordFull(string name, int kind, int flags, int size, SigningParameters parameters, rb record, Gt group, string label, int version, string owner, string comment);
        void SetContext(EE context);
        void DeleteEntry(string name);
        rb WriteBlob(string name, byte[] data);
        rb WriteRecord(string name, string value);
        byte[] ReadBlob(string name);
        SigningParameters[] ReadRecords(string name);
        /// <summary>
        /// GetHandle and SetHandle exchange the session's handle as a raw IntPtr.
        /// </summary>
        IntPtr GetHandle();
        int GetCount();
        string ResolveName(string name, string scope);
        bool Exists(string name);
        string GetValue(string name);
        hh FindEntry(string name, string scope);
        string ComputeToken(string name, byte[] data);
        hP OpenStream(string name, byte[] data);
        void UpdateEntry(string name, string key, string value, int flags);
        void StoreBlock(byte[] data, string name, string key, int flags);
        void WriteRecordFull(string name, int kind, int flags, int size, SigningParameters parameters, rb record, Gt group, string label, int version, string owner);
        void ApplyBlock(int index, byte[] data, string name);
        void Reset();
        void SetHandle(IntPtr handle);
        /// <summary>
        /// Encode takes a buffer together with a long offset, a start index, a count and a format
        /// string, so only a slice of the buffer is described by the arguments.
        /// </summary>
        string Encode(byte[] data, long offset, int start, int count, string format);
        Hashtable GetTable();
    }

    /// <summary>
    /// A byte container. Write receives a slice given as buffer, offset and count. ReadAll returns
    /// the whole contents as an array, and GetLength reports the size as a long.
    /// </summary>
    internal interface IByteStream
    {
        void Write(byte[] buffer, int offset, int count);
        byte[] ReadAll();
        long GetLength();
    }

    /// <summary>
    /// A sink over byte buffers. Read takes a single offset, while Copy takes separate source and
    /// target offsets plus flags. SetOptions receives a ServiceException, and SetAsync switches a
    /// mode flag.
    /// </summary>
    internal interface IBufferSink2
    {
        int Read(byte[] buffer, int offset, int count);
        void Copy(byte[] buffer, int sourceOffset, int targetOffset, int count, int flags);
        void Append(byte[] data);
        void SetOptions(ServiceException error);
        void Flush();
        void SetAsync(bool isAsync);
        void Close();
    }

    /// <summary>
    /// A chunked data stream with many configuration setters. AttachSink connects it to an
    /// IBufferSink2. WriteRange differs from WriteChunk only by a trailing flags argument.
    /// </summary>
    internal interface IDataStream2
    {
        bool IsEnd();
        int ReadChunk(byte[] buffer, int offset, int count);
        void WriteChunk(byte[] buffer, int offset, int count);
        void WriteRange(byte[] buffer, int offset, int count, int flags);
        object GetValue();
        object GetState();
        void AttachSink(IBufferSink2 sink);
        void SetName(string name);
        void SetPath(string path);
        void SetEnabled(bool enabled);
        void SetField(SigningParameters parameters);
        void SetData(object data);
        void SetLimit(int limit);
        void SetFilter(fN filter);
        void SetFlag(bool flag);
        void SetSorted(bool sorted);
        void SetSchema(GN schema);
        void Finish();
        void SetVerbose(bool verbose);
    }

    internal interface IRecordSource
    {
        Pz GetPrimary();
    }

    /// <summary>
    /// Combines IIndexedRecords, hP and IBinaryValue. An implementer therefore supplies GetIndex
    /// and GetBytes as well as GetSetPrimary.
    /// </summary>
    internal interface IRecordSet : IIndexedRecords, hP, IBinaryValue
    {
        Pz GetSetPrimary();
    }

    /// <summary>
    /// Brings in IRecordSource, so GetPrimary must be implemented alongside GetGroupPrimary and
    /// GetBytes.
    /// </summary>
    internal interface IRecordGroup : hP, IBinaryValue, IRecordSource
    {
        Pz GetGroupPrimary();
    }

    internal interface IBinaryValue
    {
        byte[] GetBytes();
    }

    internal interface ITableSource
    {
        lO GetTable();
    }

    internal interface IIndexedRecords
    {
        IFieldCollection GetIndex();
    }

    /// <summary>
    /// A cursor whose six moves each return a Pz. Its base IRowSource already brings hh,
    /// IBinaryValue and IRecordSource, so one implementation serves GetRow, GetPrimary, GetBytes
    /// and the moves together.
    /// </summary>
    internal interface IRecordCursor : IRowSource, hh, IBinaryValue, IRecordSource
    {
        Pz First();
        Pz Next();
        Pz Previous();
        Pz Last();
        Pz Current();
        Pz Peek();
    }

    /// <summary>
    /// Differs from IRecordSet in deriving from hh rather than hP, while sharing IIndexedRecords
    /// and IBinaryValue.
    /// </summary>
    internal interface IRecordReader : IIndexedRecords, hh, IBinaryValue
    {
        Pz GetIndexedReader();
    }

    internal interface IRowSource : hh, IBinaryValue, IRecordSource
    {
        Pz GetRow();
    }

    internal interface IFieldCollection
    {
        Pz GetNames();
        Pz GetTypes();
        Pz GetValues();
    }

    /// <summary>
    /// Joins hP, IBinaryValue and ITableSource, so implementers return both an lO table and an ly
    /// query.
    /// </summary>
    internal interface IQueryTable : hP, IBinaryValue, ITableSource
    {
        ly GetQuery();
    }

    internal interface ICountable
    {
        int Count();
    }

    /// <summary>
    /// Like IQueryTable it includes ITableSource, but it derives from hh and returns a Pz through
    /// GetJoined.
    /// </summary>
    internal interface IJoinSource : hh, IBinaryValue, ITableSource
    {
        Pz GetJoined();
    }

    /// <summary>
    /// Extends the platform ICryptoTransform, so an implementation can be passed wherever that
    /// interface is expected, for example to a CryptoStream. It adds key access through GetKey and
    /// SetKey.
    /// </summary>
    internal interface ICipherTransform : System.Security.Cryptography.ICryptoTransform, IDisposable
    {
        byte[] GetKey();
        void SetKey(byte[] key);
    }

    /// <summary>
    /// A writer whose members pair integer codes or names with text values. WriteEntry takes a byte
    /// payload plus name, type and owner strings and a bool array of flags. Commit is the only
    /// member that takes no arguments.
    /// </summary>
    internal interface IFileWriter
    {
        void WriteTextLine(int code, string text);
        void WriteNamedValue(string name, int code, string value);
        void WriteFlagged(byte[] data, bool flag);
        void WriteCoded(int code, string text);
        void WriteTagged(int code, string text);
        void Commit();
        void WriteEntry(byte[] data, string name, string type, string owner, bool[] flags);
        void WriteComment(string comment);
    }

    /// <summary>
    /// Operations keyed by file names. CopyFile and MoveFile share the source, target, owner and
    /// overwrite shape, while RenameFile and LinkFile take only a source and a target.
    /// </summary>
    internal interface IFileNameWriter
    {
        void CreateFile(string name);
        void CreateFolder(string name);
        void CopyFile(string source, string target, string owner, bool overwrite);
        void RemoveFile(string name);
        void WriteIndexedName(int index, string name);
        void WriteNameList(string name, string[] names);
        void OpenFile(string name);
        void ReadFileName(string name);
        void ValidateName(string name);
        void RenameFile(string source, string target);
        void MoveFile(string source, string target, string owner, bool overwrite);
        void LinkFile(string source, string target);
    }

    /// <summary>
    /// Removal operations. Every member takes a name, and DeleteIndexed adds an integer index.
    /// </summary>
    internal interface IFileDeleter
    {
        void DeleteFile(string name);
        void DeleteFolder(string name);
        void DeleteIndexed(int index, string name);
        void PurgeFile(string name);
        void ClearFile(string name);
        void UnlinkFile(string name);
    }

    internal interface IFileSizeWriter
    {
        void SetSize(string name, int size);
    }

    internal interface IPathResolver
    {
        string ResolvePath(string basePath, string relativePath);
    }

    /// <summary>
    /// Further file operations. TransferFile and QueueTransfer share the four-argument source,
    /// target, owner and overwrite shape used by IFileNameWriter's copy and move.
    /// </summary>
    internal interface IFileOperations
    {
        void EnsureFile(string name);
        void ReadText(string name);
        void TransferFile(string source, string target, string owner, bool overwrite);
        void QueryFile(string name);
        void WriteNumbered(int number, string text);
        void WriteLines(string name, string[] lines);
        void FlushFile(string name);
        void OpenForRead(string name);
        void LockFile(string name);
        void JoinPaths(string first, string second);
        void QueueTransfer(string source, string target, string owner, bool overwrite);
        void SwapFiles(string first, string second);
        void BackupFile(string name);
    }

    internal interface IFileMetadataWriter
    {
        void WriteMetadata(OPh metadata);
        void ReadMetadata(OPh metadata);
    }

    internal interface IFileContentWriter
    {
        void WriteFieldText(string name, int code, string text);
        void WriteFieldFlags(string name, int code, bool[] flags);
        void WriteFieldBytes(string name, byte[] data, bool flag);
        void WriteFieldIndexed(string name, int index, string value);
        void WriteFieldNamed(string name, int code, string value);
        void WriteFieldTag(string tag);
        /// <summary>
        /// The fullest field write: a name, a byte payload, type, owner and label strings, and a
        /// bool array of flags.
        /// </summary>
        void WriteFieldEntry(string name, byte[] data, string type, string owner, string label, bool[] flags);
        void WriteFieldPair(string name, string value);
    }

    internal interface IRecordWriter2
    {
        void WriteRecordNumber(int number);
        void WriteRecordField(int index, string value);
        void WriteRecordBlob(int index, string name, byte[] data);
    }

    internal interface IDirectoryOperations
    {
        void SetDirectoryEntry(int index, string name);
        void CreateDirectory(string path);
        void RemoveDirectory(string path);
        void OpenDirectory(string path);
        void ListDirectory(string path);
        void ValidateDirectory(string path);
    }

    internal interface IIntegerWriter
    {
        void WriteIndex(int index, string label);
    }

    internal interface IRecordRemover
    {
        void RemoveRecord(int index, string name);
        void RemoveIndex(int index);
    }

    /// <summary>
    /// Extends GN, the same type IDataStream2.SetSchema accepts. Its members mix integer codes,
    /// names and values. WriteLongBlob takes a long offset with a count into a byte array.
    /// </summary>
    internal interface IExtendedWriter : GN
    {
        void WriteExtended(int code, string text);
        void WriteHeader(string name, int code, string value);
        void WriteMarker(int code, string text);
        void WriteCount(int count);
        void WriteTrailer(int code, string text);
        void WritePair(string name, string value);
        void WriteTriple(int code, string name, string value);
        void WriteFlags(string name, bool[] flags);
        void WriteFullEntry(string name, string type, string owner, string group, string label, bool flag);
        void WriteOrdered(string name, int order, string value);
        void WriteLength(int length);
        void WriteLongBlob(int code, long offset, int count, byte[] data);
    }

    internal interface IAttributeWriter
    {
        void WriteAttribute(int code, string name);
        void WriteAttributeValue(int code, string value);
    }

    /// <summary>
    /// Entry-level counterparts of the file operations. CopyEntry and TransferEntry keep the
    /// source, target, owner and overwrite shape.
    /// </summary>
    internal interface IFileTransfer
    {
        void CreateFolderEntry(string name);
        void DeleteFolderEntry(string name);
        void CopyEntry(string source, string target, string owner, bool overwrite);
        void OpenEntry(string name);
        void SetEntryName(int index, string name);
        void SetEntryNames(string name, string[] names);
        void ReadEntry(string name);
        void RenameEntry(string name);
        void ValidateEntry(string name);
        void MoveEntry(string source, string target);
        void TransferEntry(string source, string target, string owner, bool overwrite);
        void LinkEntry(string source, string target);
        void UnlinkEntry(string name);
    }

    internal interface IBlobWriter
    {
        void WriteBlobEntry(string name, byte[] data, string type, string owner, string label, bool[] flags);
        void WriteBlobPair(string name, string value);
    }

    internal interface IStreamFlusher
    {
        void WriteStreamPart(byte[] data, string name, int count);
        void WriteStreamName(int code, string name);
        void FlushStream();
    }

    /// <summary>
    /// Inherits WriteBlobEntry and WriteBlobPair from IBlobWriter and adds the field-style writes,
    /// following the same parameter shapes as IFileContentWriter.
    /// </summary>
    internal interface IBlobFieldWriter : IBlobWriter
    {
        void WriteBlobField(string name, int code, string value);
        void WriteBlobFlags(string name, int code, bool[] flags);
        void WriteBlobBytes(string name, byte[] data, bool flag);
        void WriteBlobIndexed(string name, int index, string value);
        void WriteBlobNamed(string name, int code, string value);
        void WriteBlobTag(string tag);
    }

    internal interface IBlockWriter2
    {
        void WriteBlock(byte[] buffer, int offset, int count);
    }

    internal interface ISchemaNames
    {
        string[] GetNameArray();
        bool HasNames();
    }

    /// <summary>
    /// Chunks are written either under a name or under a tag. IsDone reports completion as a bool.
    /// </summary>
    internal interface IChunkTransfer
    {
        void WriteChunkNamed(string name, byte[] buffer, int offset, int count);
        bool IsDone();
        void WriteChunkTagged(string tag, byte[] buffer, int offset, int count);
    }

    internal interface IStringWriter
    {
        void WriteStringIndexed(int index, string value);
        void WriteStringTriple(string first, string second, string third);
        void WriteStringPair(string name, string value);
    }

    internal interface IInt64Writer
    {
        void WriteInt64Named(int code, string name);
        void WriteInt64Value(long value, int code);
    }

    internal interface IBatchWriter
    {
        void WriteBatch(byte[] data, string name, string type, string owner, int offset, int count);
        void WriteBatchFlag(byte[] data, string name, string type, string owner, bool flag);
        void WriteBatchIndexed(int index, string value);
        void WriteBatchRange(string name, int start, string label, int end);
        void FlushBatch(string name);
    }

    internal interface IIntLongWriter
    {
        void WriteIntLabel(int code, string label);
        void WriteLongValue(long value, int code);
    }

    /// <summary>
    /// Mirrors IExtendedWriter's write members under WriteExt names and adds WriteExtEntryData for
    /// byte payloads. It does not derive from GN.
    /// </summary>
    internal interface IExtendedFileWriter
    {
        void WriteExtIndexed(int index, string value);
        void WriteExtNamed(string name, int code, string value);
        void WriteExtNumbered(int number, string value);
        void WriteExtCount(int count);
        void WriteExtEntry(int code, string value);
        void WriteExtPair(string name, string value);
        void WriteExtTriple(int code, string name, string value);
        void WriteExtFlags(string name, bool[] flags);
        void WriteExtFullEntry(string name, string type, string owner, string group, string label, bool flag);
        void WriteExtEntryData(byte[] data, string name, string type, string owner, bool[] flags);
        void WriteExtTag(string tag);
        void WriteExtLength(int length);
        void WriteExtOrdered(string name, int order, string value);
        void WriteExtLongBlob(int code, long offset, int count, byte[] data);
    }

    internal interface IFileEntryWriter
    {
        void WriteEntryName(string name);
    }

    internal interface IDataSourceVisitor
    {
        void Visit(yIA source);
    }

    /// <summary>
    /// Each member receives a clause and a RewriteKind. Combine yields a new IQueryClause, while
    /// IsEqual and IsLess answer with a bool.
    /// </summary>
    internal interface IRecordComparer
    {
        IQueryClause Combine(IQueryClause clause, RewriteKind kind);
        bool IsEqual(IQueryClause clause, RewriteKind kind);
        bool IsLess(IQueryClause clause, RewriteKind kind);
    }

    /// <summary>
    /// Describes a column by its source check, its position, its size and a ParameterList type.
    /// </summary>
    internal interface IColumnInfo
    {
        ColumnCheck GetSourceColumn();
        int GetPosition();
        int GetSize();
        ParameterList GetColumnType();
    }

    internal interface IRecordLookup
    {
        ByteStreamBase LookupRecord(ConnectionBase connection, ColumnDefinition column, IEntry entry);
    }

    internal interface IObjectLookup
    {
        IValueProvider FindObject(string name);
        ColumnSchema FindObjectType(string name);
    }

    /// <summary>
    /// Queries are created from an IGroupTerm or from a name and kind, and handed back through
    /// ReleaseQuery. TryCreateQuery reports success as a bool rather than returning the query.
    /// </summary>
    internal interface IQueryProvider
    {
        IValueConverter CreateQuery(IGroupTerm term);
        IValueConverter CreateQueryFor(string name, int kind);
        void ReleaseQuery(IValueConverter query);
        bool TryCreateQuery(string name, IGroupTerm term);
    }

    /// <summary>
    /// A set of bits addressed by integer index. Unlike most reset operations here, Reset returns a
    /// bool.
    /// </summary>
    internal interface IBitSet
    {
        bool IsSet(int index);
        int GetSetCount();
        void SetBit(int index);
        int GetFirstSet();
        bool IsEmpty();
        bool IsFull();
        bool Reset();
    }

    /// <summary>
    /// Every member takes an integer level and a message. The members differ in the extra payload:
    /// a detail string, bytes, a byte slice, a string list or an exception.
    /// </summary>
    internal interface IErrorLogger
    {
        void LogText(int level, string message, string detail);
        void LogBytes(int level, string message, byte[] data);
        void LogSegment(int level, string message, byte[] data, int offset, int count);
        void LogList(int level, string message, string detail, string[] items);
        void LogException(int level, string message, Exception exception);
    }

    internal interface IStatementBuilder
    {
        string GetStatement();
        void SetStatement(IDocumentNode node);
    }

    /// <summary>
    /// Connection-level context. The metadata queries take catalog, schema and table, or catalog,
    /// schema and name for procedures. It also hands out an IQueryProvider for a ColumnSpec and an
    /// IErrorLogger.
    /// </summary>
    internal interface IConnectionContext
    {
        string GetConnectionName();
        string GetDatabaseName();
        Off<string> GetOptions();
        string ResolveConnection(string name);
        void SetDefault(string name, string value);
        MetadataRecord[] GetRelations(string catalog, string schema, string table);
        MetadataRecord[] GetTriggers(string catalog, string schema, string table);
        ColumnDefinition[] GetLayouts(string catalog, string schema, string table);
        ProcedureInfo[] GetFieldsList(string catalog, string schema, string name);
        ProcedureParameterInfo[] GetValueLists(string catalog, string schema, string name);
        object GetSetting(SettingKey key);
        void SetOptionsValue(IValueConverter converter);
        IQueryProvider CreateProvider(ColumnSpec spec);
        IErrorLogger CreateLogger();
    }

    internal interface IFlagProvider
    {
        bool IsReadOnly();
        bool IsEnabled();
    }

    internal interface IParameterSet
    {
        ProcedureParameterInfo[] GetParameters();
        object GetParameterByName(string name, int direction);
        object GetParameterByIndex(int index);
    }

    /// <summary>
    /// A result set. Rows are probed through HasRows and HasRowAt, and values are read by index or
    /// range. CloseInto receives an IValueSink.
    /// </summary>
    internal interface IResultSet
    {
        bool HasRows();
        bool IsClosed();
        bool HasRowAt(int index);
        void Close();
        ColumnDefinition[] GetColumns();
        object GetValueAt(int index);
        object GetValueRange(int start, int count);
        int GetRowCount();
        int GetFieldCount();
        void CloseInto(IValueSink sink);
    }

    internal interface ISessionScope
    {
        void BeginScope();
        IConnectionContext GetContext();
        object GetScopedValue(SettingKey key);
    }

    /// <summary>
    /// Begin returns another ITransaction. The metadata lists follow the catalog, schema and table
    /// argument pattern of IConnectionContext. CreateCommandWith adds a ParameterList and an
    /// integer timeout to the request.
    /// </summary>
    internal interface ITransaction
    {
        TypeMap GetTransactionInfo();
        ITransaction Begin();
        int GetIsolationLevel();
        bool IsActive();
        CatalogInfo[] GetLocks();
        CatalogItem[] GetProcedureList(string catalog);
        MetadataRecord[] GetIndexList(string catalog, string schema, string table);
        MetadataRecord[] GetKeyList(string catalog, string schema, string table);
        ColumnDefinition[] GetColumnList(string catalog, string schema, string table);
        IndexSchemaRow[] GetConstraintList(string catalog, string schema, string table);
        ProcedureInfo[] GetPrivilegeList(string catalog, string schema, string name);
        ProcedureParameterInfo[] GetSequenceList(string catalog, string schema, string name);
        IResultSet CreateCommand(DbCommandRequest request);
        IResultSet CreateCommandWith(DbCommandRequest request, ParameterList parameters, int timeout);
        void Commit();
        void Rollback();
        void Savepoint();
        void ReleaseSavepoint();
        void SetReadOnly(bool readOnly);
        void Detach();
        void Suspend();
        void Resume();
        void SetTimeout(int timeout);
        void Dispose2();
    }

    internal interface INameResolver
    {
        string ResolveName(string name);
    }

    internal interface IFilterWriter
    {
        void WriteFilter(string filter);
        void ClearFilter();
    }

    internal interface IExecutionPlanner
    {
        AlterColumnResult PlanExecution(IResultSet results, IQueryClause clause, AlterColumnRequest request);
    }

    internal interface IValueStore
    {
        void Store(ColumnCheck check);
        void StoreWith(ColumnCheck check, ParameterList parameters);
        void Clear2();
        int[] GetKeys();
        int GetValueAt(int index);
        Exception GetError(int index);
        int GetSize();
    }

    internal interface ISchemaProvider
    {
        ConnectionOptions GetTables();
        ConnectionParams GetViews();
        yCX GetSchemaInfo();
    }

    internal interface IAttributeMapper
    {
        Attribute MapAttribute(Attribute attribute);
    }

    /// <summary>
    /// The visitor side of a double dispatch. IVisitable.Accept receives this interface, and the
    /// visited object chooses which of the four Visit overloads to call.
    /// </summary>
    internal interface IVisitorOverloads
    {
        void VisitExpression(IQueryClause clause);
        void VisitSource(ColumnSpec spec);
        void VisitCommand(INode node);
        void VisitResult(OrderSpec order);
    }

    internal interface IParameterBinder
    {
        object BindParameter(ybz parameter, IResultSet results);
        RetryDefaults CreateBinding(ybz parameter);
    }

    internal interface IFieldMetadata
    {
        int[] GetFieldIndexes();
        string GetFieldName(ColumnDefinition column);
        bool IsFieldAt(ColumnDefinition column, int index);
        object SetFieldValue(object value, ColumnDefinition column, int index);
    }

    /// <summary>
    /// TItem is constrained to IVisitable, so any item passed to GetKey2 can also accept an
    /// IVisitorOverloads.
    /// </summary>
    internal interface IKeyed<TItem> where TItem : IVisitable
    {
        int GetKey2(TItem item);
    }

    internal interface IContextHolder
    {
        void SetContextHolder(IConnectionContext context);
        IConnectionContext GetContextHolder();
    }

    internal interface IPairSource
    {
        ColumnDefinition GetFirstPair();
        ColumnSchema GetSecondPair();
    }

    internal interface IColumnNames
    {
        string[] GetNamesA();
        string[] GetNamesB();
    }

    internal interface ITextWriter
    {
        void WriteLineText(string text);
        void WriteHeaderText(string text);
        void WriteTextEntry(string name, string type, string value, bool flag);
        void WriteFooterText(string text);
        void WriteTextIndexed(int index, string text);
        void WriteTextList(string name, string[] items);
        void WriteTextRaw(string text);
        void WriteTextBlock(string text);
        void WriteTextTag(string tag);
        void WriteTextPair(string name, string value);
        void WriteTextFlagged(string name, string type, string value, bool flag);
        void WriteTextNamed(string name, string value);
    }

    internal interface IScriptRunner
    {
        void RunScript(IEntry entry);
    }

    internal interface IValueBox
    {
        object GetValue();
        void SetValue(object value);
    }

    internal interface IReaderFactory
    {
        SymbolTable CreateReader(IQueryClause clause);
    }

    internal interface ITypeResolver
    {
        Type ResolveType(string name);
        object CreateInstance(string name);
    }

    internal interface ICloseable
    {
        void Close();
    }

    internal interface IFlag
    {
        bool IsSet();
    }

    internal interface IBulkWriter
    {
        void WriteBulkBlock(byte[] data, string name, long offset, int count);
        void WriteBulkList(string[] names, bool[] flags);
        void WriteBulkRow(string name, int start, int count, string label, bool[] flags);
        void WriteBulkFlags(int code, bool[] flags);
        void WriteBulkCount(int count);
    }

    internal interface IRowWriter
    {
        void WriteRow(ColumnCheck check);
        void FlushRows();
        void SetRowMode(bool mode);
        Off<IEntry> GetRowBox();
    }

    internal interface IPositionSetter
    {
        void SetPosition(int line, int column);
    }

    internal interface IEventRegistry
    {
        void RegisterEvent(string name, ICloseable handler);
        ICloseable GetEvent(string name);
        void RemoveEvent(string name);
        void ClearEvents();
    }

    internal interface IErrorWriter
    {
        void LogErrorText(string message, int level);
        void LogErrorException(Exception exception, int level);
    }

    internal interface IMetadataLookup
    {
        IResultSet LookupTable(string name);
        IResultSet LookupView(string name);
        ForeignKeyRow[] LookupIndexes(string catalog, string schema, string table, int kind);
    }

    internal interface IValueProvider
    {
        IValueConverter GetValueBox();
        object ConvertObject(object value);
    }

    /// <summary>
    /// Redeclares ResolveConnection and CreateProvider with the same signatures as
    /// IConnectionContext. Under C# rules these hide the inherited members, so one public method
    /// satisfies both, while explicit implementations need one per interface.
    /// </summary>
    internal interface IProviderContext : IConnectionContext
    {
        ITransaction BeginTransaction();
        ITransaction BeginTransactionWith(bool readOnly);
        string ResolveConnection(string name);
        /// <summary>
        /// Each typed setting getter takes a default of its own type alongside the SettingKey.
        /// </summary>
        bool HasOption(string name, bool defaultValue);
        string GetStringSetting(SettingKey key, string defaultValue);
        string[] GetListSetting(SettingKey key, string[] defaultValue);
        bool GetBoolSetting(SettingKey key, bool defaultValue);
        ValueFormatter GetPrimaryCommand();
        ValueFormatter GetSecondaryCommand();
        IQueryProvider CreateProvider(ColumnSpec spec);
        ITransactionFactory GetSchemaOptions();
        BatchRequest GetAttributes();
        object CreateTyped(Type type);
        void ResetContext();
        void SetContextValue(string name, string key, string value);
    }

    internal interface IQueryBuilder : ITransaction
    {
        MetadataRecord[] BuildQuery(string catalog, string schema, string table, string[] types);
    }

    internal interface IDisposer
    {
        void Release();
    }

    /// <summary>
    /// Connections are opened by name and connection string, optionally with ConnectionParams. They
    /// are closed by name or all at once.
    /// </summary>
    internal interface IConnectionFactory
    {
        IConnectionContext OpenConnection(string name, string connectionString);
        IConnectionContext OpenConnectionWith(string name, string connectionString, ConnectionParams parameters);
        void RegisterContext(IConnectionContext context);
        void CloseConnection(string name);
        void CloseAllConnections();
    }

    internal interface IValueConverter
    {
        object ConvertArgs(object[] args);
        IPairSource ConvertPairs(IPairSource[] pairs);
        string GetTypeName();
        int GetRank();
        int GetElementCount();
        int GetMaxLength();
        bool IsNullable();
        bool IsConvertible();
    }

    internal interface INameLookup
    {
        string LookupName(string name);
        string LookupNamePair(string name, string scope);
        string[] GetAllNames();
        string GetDefaultName();
    }

    internal interface IColumnBinder
    {
        CommandBase BindColumn(ConnectionBase connection, int index, string name);
    }

    internal interface IPathProvider
    {
        string ProvidePath(string name);
    }

    /// <summary>
    /// Get and set pairs for four command properties: text, mode, target and options.
    /// </summary>
    internal interface ICommandContext
    {
        string GetCommandText();
        ConnectionHelper.Mb GetCommandMode();
        ColumnDefinition GetCommandTarget();
        Off<string> GetCommandOptions();
        void SetCommandText(string text);
        void SetCommandMode(ConnectionHelper.Mb mode);
        void SetCommandTarget(ColumnDefinition target);
        void SetCommandOptions(Off<string> options);
    }

    internal interface ITransactionFactory
    {
        IRecordInfo CreateTransaction(DbCommandRequest request);
        IRecordInfo CreateTransactionFor(DbCommandRequest request);
        IConnectionContext GetConnection();
        void SetConnection(IConnectionContext context);
    }

    internal interface IParameterReader
    {
        bool HasNext();
        object ReadParameter(IResultSet results, int index);
        string ReadName(IResultSet results);
        ColumnDefinition GetTarget();
    }

    internal interface IValueSink
    {
        void WriteValue(object value);
        void WriteTyped(OIt value);
    }

    internal interface IOptionsProvider
    {
        void SetFlagOption(bool flag);
        bool IsAvailable();
        bool IsCaseSensitive();
        string GetOption(string name);
        global::ColumnDefinition GetCommandOptionsFor(INode node);
        bool IsSupported(ExpressionTail expression);
    }

    internal interface ISplitter
    {
        string[] SplitValues(string text, string separator, string quote);
    }

    internal interface IExpressionCompiler
    {
        ColumnSchema CompileExpression(Annotation annotation);
    }

    internal interface IValueHolder2
    {
        object GetHeldValue();
    }

    internal interface IVisitable
    {
        void Accept(IVisitorOverloads visitor);
    }

    internal interface IIndexSetter
    {
        void SetIndex(int index);
    }

    internal interface IStatementVisitor
    {
        void VisitStatement(ExecutionContext context, ResultRecord record);
    }

    internal interface IRowSource2
    {
        NativeConnection GetRowSource();
    }

    /// <summary>
    /// Every callback receives the IValueBox concerned. The error and warning callbacks add an
    /// IErrorSource, and OnException also carries the Exception.
    /// </summary>
    internal interface IReaderEvents
    {
        void OnOpened(IValueBox box);
        void OnClosed(IValueBox box);
        void OnChanged(IValueBox box);
        void OnError(IValueBox box, IErrorSource source);
        void OnWarning(IValueBox box, IErrorSource source);
        void OnException(IValueBox box, IErrorSource source, Exception exception);
    }

    internal interface IOptionReader
    {
        AliasMap<string, string> GetOptionPairs();
        Off<string> GetOptionNames();
        string GetOptionValue(bool includeDefaults);
        string FormatOption(string name, bool quote);
        void ResetOptions();
    }

    internal interface IRowFetcher
    {
        void Fetch();
        Off<IEntry> GetFetched();
    }

    internal interface IOrdinal
    {
        int GetOrdinal();
    }

    internal interface IDataSetSource
    {
        void Open();
        bool IsOpen();
        string GetSourceName();
        Off<IEntry> GetRows();
        Off<IEntry> GetRowsCopy();
        ColumnSet GetCursor();
    }

    internal interface IStatementHost
    {
        bool IsBound(IConnectionContext context);
        IStatementBuilder GetPrimaryStatement();
        IStatementBuilder GetSecondaryStatement();
    }

    internal interface IRowSetter
    {
        void SetRows(int index, Off<IEntry> rows);
    }

    internal interface IColumnSource
    {
        ColumnDefinition[] GetColumnList();
    }

    internal interface IStringSetter
    {
        void SetText(string text);
    }

    internal interface IErrorSource
    {
        string GetMessage();
        void SetValueBox(IValueBox box);
    }

    /// <summary>
    /// A Try-style read. As C# requires of out parameters, buffer, offset, count and encoding are
    /// all assigned on every return, and the bool result says whether they hold a buffer.
    /// </summary>
    internal interface IBufferReader
    {
        bool TryReadBuffer(int index, out byte[] buffer, out int offset, out int count, out Encoding encoding);
    }

    internal interface IKeyResolver
    {
        DbCommandRequest[] ResolveKeys(ConnectionBase connection, DbCommandRequest request);
    }

    internal interface IRecordInfo
    {
        Mode GetRecordKind();
        DbCommandRequest GetRecordCommand();
        Off<object> GetRecordValues();
        AliasMap<Level, Off<object>> GetRecordPairs();
        AliasMap<object, object> GetRecordMap();
    }

    internal interface INameSource
    {
        Off<string> GetNameList();
        string GetNameFor(string name);
    }

    internal interface ICharWriter
    {
        void WriteChars(char[] buffer, int offset, int count);
    }

    internal interface IByteWriter
    {
        void WriteBytesRange(byte[] buffer, int offset, int count);
    }

    internal interface ICharSink
    {
        void WriteCharArray(char[] buffer);
        void WriteCharRange(char[] buffer, int offset, int count);
        void FlushChars();
        void CloseChars();
    }

    /// <summary>
    /// A schema provider that keeps BaseSchemaProvider's behaviour except in the overrides below.
    /// It reports no catalogs or procedures and reads columns from a field catalog table.
    /// </summary>
    internal class FileMakerProvider : BaseSchemaProvider
    {
        /// <summary>
        /// K, the inherited field, holds the base result, and its M is replaced with a two-element
        /// array. "Database,Server".Split(',') yields "Database" and "Server". The returned object
        /// is K itself, so later reads of K see the same names.
        /// </summary>
        public override ConnectionOptions BuildConnectionParts()
        {
            K = base.BuildConnectionParts();

            K.M = "Database,Server".Split(',');

            return K;
        }
        /// <summary>
        /// A new empty array is returned rather than null, so callers can loop over it and find no
        /// catalogs.
        /// </summary>
        public override CatalogInfo[] GetIndexes()
        {
            var catalogs = new CatalogInfo[0];

            return catalogs;
        }
        /// <summary>
        /// The catalog argument has no effect. Every call returns an empty array, never null.
        /// </summary>
        public override CatalogItem[] GetProcedures(string catalog)
        {
            var items = new CatalogItem[0];

            return items;
        }
        /// <summary>
        /// Column metadata comes from one query over the field catalog table. The rows pass through
        /// j to run the query, and the reader goes to Y to build ColumnDefinition objects. Only
        /// table narrows the query. Catalog and schema are just forwarded to Y.
        /// </summary>
        public override ColumnDefinition[] GetColumns(string catalog, string schema, string table)
        {
            // The CASE yields ISREADONLY 1 only when FieldClass is 'Summary' or 'Calculated'. Any
            // other class, including a NULL one that matches no WHEN, falls to ELSE 0.
            var sql = "SELECT ROWID, TableName as TABLE_NAME, FieldName as COLUMN_NAME, FieldType as DATA_TYPE, CASE FieldClass WHEN 'Summary' THEN 1 WHEN 'Calculated' THEN 1 ELSE 0 END AS ISREADONLY FROM FileMaker_Fields";
            // A null table leaves out the WHERE clause, so fields of every table come back. An
            // empty string still adds the clause with an empty literal.
            if (!object.ReferenceEquals(table, null))
            {
                // Doubling each single quote keeps the name inside the SQL literal. For example,
                // a'b becomes 'a''b'.
                sql = (sql + " WHERE TableName = '" + table.Replace("'", "''") + "'");
            }
            // The ParameterList is empty because the table name is placed in the SQL text rather
            // than bound.
            var reader = j(sql, new ParameterList());
            var columns = Y(reader, new Off<string>(), catalog, schema, table);
            return columns;
        }
        /// <summary>
        /// Only IReferenceGroup specs get paging built here. Every other spec, and a group with
        /// neither C() nor M() set, is handed to the base implementation.
        /// </summary>
        public override string WrapPaging(ColumnSpec spec)
        {
            string sql;
            if (spec is IReferenceGroup)
            {
                IReferenceGroup select = (IReferenceGroup)spec;
                // The formatter comes from ProviderSettings.NR(). It is given ciz and then the
                // select, and x() afterwards returns the rendered base SQL.
                var formatter = ErrorFormatter2.i(ProviderSettings.NR());
                formatter.x(ciz);
                formatter.d(select);
                string baseSql = formatter.x();
                // Nullness of C() and M() picks the suffix. With both set, U() 20 and d() 10 give
                // "<base> OFFSET 20 ROWS FETCH FIRST 10 ROWS ONLY". U() is read only when M() is
                // set, and d() only when C() is set.
                if (select.C() != null && select.M() != null)
                {
                    sql = StringHelper.gC("{0} OFFSET {1} ROWS FETCH FIRST {2} ROWS ONLY", new[] { baseSql, select.U().ToString(), select.d().ToString() });
                }
                else if (select.C() != null)
                {
                    // C() alone adds FETCH FIRST with d() rows and no OFFSET. With d() 10 the text
                    // ends "FETCH FIRST 10 ROWS ONLY".
                    sql = StringHelper.gC("{0} FETCH FIRST {1} ROWS ONLY", new[] { baseSql, select.d().ToString() });
                }
                else if (select.M() != null)
                {
                    // M() alone skips U() rows with no row limit. With U() 20 the text ends
                    // "OFFSET 20 ROWS".
                    sql = StringHelper.gC("{0} OFFSET {1} ROWS", new[] { baseSql, select.U().ToString() });
                }
                else
                {
                    sql = base.WrapPaging(spec);
                }
            }
            else
            {
                sql = base.WrapPaging(spec);
            }

            return sql;
        }
        /// <summary>
        /// Works on the object U() returns rather than on request. When t(1) and G(32) both hold,
        /// the bit worth 32 is cleared from V and a message goes through L before the base
        /// alteration runs.
        /// </summary>
        public override AlterColumnResult AlterColumnType(IResultSet results, IQueryClause clause, AlterColumnRequest request)
        {
            AlterColumnRequest options = request.U();
            if (options.t(1))
            {
                if (options.G(32))
                {
                    // Clearing with &= ~32 leaves the other bits as they were. For example, 48
                    // becomes 16.
                    options.V &= ~32;
                    // L receives BaseSchemaProvider.cig, an empty string, the message text and a
                    // null string array.
                    L(BaseSchemaProvider.cig, "", "The column data type alteration is disabled.", default(string[]));
                }
            }
            // The base call receives options, so it sees V without the cleared bit. Whether
            // request itself changes depends on what U() returns.
            var result = base.AlterColumnType(results, clause, options);

            return result;
        }
        /// <summary>
        /// Builds one ColumnInfo2 per reader field in ordinal order. The reader's name fills both
        /// name arguments, and the remaining arguments are fixed values, such as -1 first and 2000
        /// tenth.
        /// </summary>
        protected internal override Off<ColumnInfo2> ReadSchemaColumns(IDataReader reader, ColumnSpec spec)
        {
            var fieldCount = reader.FieldCount;
            var columns = new Off<ColumnInfo2>();
            for (var index = 0; index < fieldCount; index++)
            {
                var ordinal = index;
                string sourceCatalog = null;
                string sourceSchema = null;
                string sourceTable = null;
                string baseTable = null;
                // Source details are taken from spec only when spec.vv().H() equals the reader's
                // field count, so positions line up one to one. A spec reporting 3 against a
                // 4-field reader leaves every table null. BaseSchemaProvider.r can still return
                // null for a single index.
                if ((spec != null) && (spec.vv() != null) && (spec.vv().H() == fieldCount))
                {
                    var source = BaseSchemaProvider.r(spec, index);
                    if (source != null)
                    {
                        sourceCatalog = source.t();
                        sourceSchema = source.L();
                        sourceTable = source.a();
                        // baseTable copies sourceTable, so both table arguments receive the same
                        // value.
                        baseTable = sourceTable;
                    }
                }
                var name = reader.GetName(ordinal);
                int dataType;
                // If GetFieldType or ConnectionHelper.x throws, that column gets code 1. The loop
                // then moves on to the next field instead of failing the whole read.
                try
                {
                    var fieldType = reader.GetFieldType(ordinal);
                    dataType = (int)ConnectionHelper.x(fieldType);
                }
                catch (Exception)
                {
                    dataType = 1;
                }

                columns.Add(new ColumnInfo2(-1, "", "", sourceTable, baseTable, name, name, dataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
            }
            var result = columns;
            return result;
        }
        /// <summary>
        /// Tests run in a fixed order and the first match wins. Only the varchar test uses SE, with
        /// true as its third argument. The others call mK with the literal first. A name that
        /// matches no test gets 16, the same code as the varchar branch.
        /// </summary>
        protected internal override int MapDataType(string typeName)
        {
            int dataType;
            if (StringHelper.SE(typeName, "varchar", true))
            {
                dataType = 16;
            }
            else if (StringHelper.mK("decimal", typeName))
            {
                dataType = 8;
            }
            else if (StringHelper.mK("date", typeName))
            {
                dataType = 5;
            }
            else if (StringHelper.mK("time", typeName))
            {
                dataType = 17;
            }
            else if (StringHelper.mK("timestamp", typeName))
            {
                dataType = 6;
            }
            else if (StringHelper.mK("binary", typeName) || StringHelper.mK("container", typeName))
            {
                dataType = 1;
            }
            else
            {
                dataType = 16;
            }
            return dataType;
        }
        protected internal override string GetProviderName()
        {
            // A constant name is returned on every call.
            var name = "FileMaker";
            return name;
        }
        protected internal override ConnectionBuilder CreateDataSource(string name, string connectionString, AliasMap<string, string> properties)
        {
            // The builder comes from ConnectionBuilder.p applied to BaseSchemaProvider.I alone.
            // The name, connection string and properties arguments do not enter the result.
            var builder = ConnectionBuilder.p(BaseSchemaProvider.I);
            return builder;
        }
        protected internal override NameMapperBase CreateSyntaxHelper()
        {
            // The helper is built around this provider with two false flags.
            var helper = new NameMapperBase(this, false, false);
            return helper;
        }
        /// <summary>
        /// Only columnType 1 is read here. Every other type goes to the base implementation.
        /// </summary>
        protected internal override object ReadBinaryValue(IDataReader reader, int ordinal, int columnType)
        {
            object value;
            if (columnType == 1)
            {
                try
                {
                    var stream = new System.IO.MemoryStream();
                    var buffer = new byte[4096];
                    long position = 0L;
                    var read = (long)0;
                    // GetBytes is called in 4096-byte chunks from a growing position until it
                    // returns 0. For a 10000-byte value, calls return 4096 at 0, 4096 at 4096,
                    // 1808 at 8192, then 0 at 10000. That makes three writes and an array of
                    // length 10000. A non-null empty value returns 0 at once and gives an empty
                    // array.
                    read = reader.GetBytes(ordinal, position, buffer, 0, 4096);
                    while (read > 0L)
                    {
                        // read never exceeds the 4096 requested, so the cast to int keeps its
                        // value.
                        stream.Write(buffer, 0, (int)read);
                        // Advancing by the count actually returned lets the next call resume right
                        // after the last byte copied, even after a short read.
                        position += read;
                        read = reader.GetBytes(ordinal, position, buffer, 0, 4096);
                    }
                    value = stream.ToArray();
                }
                catch (Exception)
                {
                    if (!reader.IsDBNull(ordinal))
                    {
                        value = base.ReadBinaryValue(reader, ordinal, columnType);
                    }
                    else
                    {
                        value = default(object);
                    }
                }
            }
            else
            {
                value = base.ReadBinaryValue(reader, ordinal, columnType);
            }
            return value;
        }
        protected internal override string GetConnectionSuffix(AliasMap<string, string> properties)
        {
            // Always null, whatever properties hold.
            string suffix = default(string);
            return suffix;
        }
        protected internal override object ConvertValue(object value, int sourceType, int targetType)
        {
            // The value is returned unchanged for every sourceType and targetType pair.
            object result = value;
            return result;
        }
        protected internal override IdentifierCaseSettings CreateOptions()
        {
            // Starts from the base options and applies i("?"), x(false) and W(false) to that same
            // object before returning it.
            var options = base.CreateOptions();
            options.i("?");
            options.x(false);
            options.W(false);
            return options;
        }
    }

    /// <summary>
    /// A sealed subclass of Gr with no instance members. Its only code is the static constructor
    /// below.
    /// </summary>
    internal sealed class CommandKind : Gr
    {
        /// <summary>
        /// The static constructor runs once, before the first instance is created or a static
        /// member is referenced through CommandKind. That puts the values 0, 1 and 2 in B, Q and e
        /// before any such use.
        /// </summary>
        static CommandKind()
        {
            B = 0;
            Q = 1;
            e = 2;
        }
    }
}
