/*
 * Declares the contracts, a class of shared lookup maps and fixed-layout value structs that the
 * data-provider code builds on. None of these types has a method body, so all behavior lives in
 * the classes that implement them. Several interfaces extend others: IExtendedPacketWriter and
 * IWriterExtended extend IPacketWriter2, IChecksumStream extends IByteStreamCodec,
 * IEditableCursorInfo extends ICursorInfo, IInfoCursor extends ICursorBase and IQueryProvider
 * extends ISourceHolder. An implementer of a derived contract must therefore also supply every
 * base member. The public interfaces name other types in their signatures, and C# accessibility
 * rules require each of those types to be public too.
 */
namespace DataProviders {
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	/// <summary>
	/// Gathers connection settings, session lifecycle calls and data transfer into one contract.
	/// The interface fixes no call order, so each implementer decides whether setters must run
	/// before Connect or BeginSession and what Reset clears; check the implementer before
	/// reordering calls.
	/// </summary>
	internal interface IRemoteSession {
		string GetSessionToken(string p0);
		void SetAutoReconnect(bool p0);
		void SetTimeout(int p0);
		void SendRequest(int p0, string p1, string p2, string p3);
		void SetUserName(string p0);
		void SetErrorHandler(IErrorHandler p0);
		void SetHostName(string p0);
		void SetProgressListener(ICertValidator p0);
		void SetProxyHost(string p0);
		void SetCertificateSource(ITransportChannel p0);
		void SetCertificateStore(ISshTransportChannel p0);
		void SendBytes(byte[] p0);
		void SetPassword(string p0);
		void SetPort(int p0);
		void SetDomain(string p0);
		void SetRetryCount(int p0);
		void SetCharset(string p0);
		void SetLocalPath(string p0);
		void SetBufferSize(int p0);
		bool IsConnected();
		void SetSecure(bool p0);
		void Disconnect();
		int GetStatusCode();
		void BeginSession();
		void EndSession();
		void SetFormat(string p0);
		void SetMode(int p0);
		void Connect();
		void Reset();
		int GetResponseCode();
		void Flush();
		string GetMessage();
		NotSupportedException2 GetResult();
		void WriteChunk(byte[] p0, int p1, int p2);
	}
	internal interface IBlockWriter2 {
		void WriteHeader(byte[] p0);
		void WriteBody(byte[] p0);
		void WriteField(int p0, string p1);
	}
	/// <summary>
	/// All fifteen methods take the value first and a string second. WriteList and WriteSequence
	/// accept any IEnumerable&lt;T&gt;, so a deferred LINQ query passed in runs its side effects
	/// when the implementer enumerates it, not when the caller builds it.
	/// </summary>
	internal interface IValueWriter2 {
		void WriteByte(byte p0, string p1);
		void WriteBool(bool p0, string p1);
		void WriteInt(int p0, string p1);
		void WriteLong(long p0, string p1);
		void WriteFloat(float p0, string p1);
		void WriteDouble(double p0, string p1);
		void WriteString(string p0, string p1);
		void WriteBytes(byte[] p0, string p1);
		void WriteEnum(SerializableValue p0, string p1);
		void WriteFlags(SerializableValue p0, string p1);
		void WriteStruct(SerializableValue p0, string p1);
		void WriteList<T>(System.Collections.Generic.IEnumerable<T> p0, string p1);
		void WriteSequence<T>(System.Collections.Generic.IEnumerable<T> p0, string p1);
		/// <summary>
		/// Both map writers take a SortedDictionary, so entries enumerate in key order under that
		/// dictionary's comparer. With the default string comparer, keys added as "b" then "a" come
		/// out as "a" then "b".
		/// </summary>
		void WriteMap(System.Collections.Generic.SortedDictionary<string, string> p0, string p1);
		void WriteSortedMap(System.Collections.Generic.SortedDictionary<string, string> p0, string p1);
	}
	/// <summary>
	/// IsReady has the same signature as IReadyCheck.IsReady, so a class implementing both
	/// interfaces answers both with one public method unless it implements one of them explicitly.
	/// </summary>
	internal interface IStatusSource {
		bool IsReady();
		void Release();
	}
	/// <summary>
	/// Every method takes a string as its last argument, and the typed reads return their value
	/// directly, matching the value-then-string shape of IValueWriter2.
	/// </summary>
	internal interface IValueReader {
		byte ReadByte(string p0);
		bool ReadBool(string p0);
		int ReadInt(string p0);
		long ReadLong(string p0);
		float ReadFloat(string p0);
		double ReadDouble(string p0);
		string ReadString(string p0);
		byte[] ReadBytes(string p0);
		/// <summary>
		/// This is the one typed read that returns nothing, so any value it produces must come back
		/// through its SerializableValue argument or through implementer state.
		/// </summary>
		void ReadEnum(SerializableValue p0, string p1);
		void ReadSection(string p0);
		void ReadName(string p0);
		IStatusSource OpenReader(string p0);
		void SkipValue(string p0);
		IStatusSource OpenChildReader(string p0);
		void CloseReader(string p0);
	}
	internal interface IResourceHolder {
		object GetFirstResource();
		object GetSecondResource();
		object GetThirdResource();
	}
	/// <summary>
	/// Offers records in two ways: ReadRecordArray returns them as one array, while ReadRecords
	/// hands arrays to an IRecordSink2. Nothing in the signatures limits how often ReceiveRecords
	/// is called, so a sink should not assume a single batch.
	/// </summary>
	internal interface IRecordSource {
		void ReadRecords(string p0, HttpRequestTemplate p1, IRecordSink2 p2);
		HttpRequestTemplate[] ReadRecordArray(string p0, HttpRequestTemplate p1);
	}
	internal interface IRecordSink2 {
		void ReceiveRecords(HttpRequestTemplate[] p0);
	}
	/// <summary>
	/// Because it extends IPacketWriter2, an implementer must also provide WritePacket and
	/// WritePacketBlob. Its WriteCode(int, string) has different parameters from
	/// IWriterExtended.WriteCode(int), so a class implementing both interfaces holds both overloads
	/// without conflict.
	/// </summary>
	internal interface IExtendedPacketWriter : IPacketWriter2 {
		void WriteExtendedHeader(string p0, bool p1, long p2, string p3);
		void WriteOpcode(int p0);
		void WriteCode(int p0, string p1);
		void WriteTriple(int p0, string p1, string p2);
		void WriteRange(int p0, long p1, long p2, int p3);
		void WriteLength(int p0);
		void WriteBlock(int p0, long p1, int p2, byte[] p3);
	}
	internal interface ILogSink {
		void LogEvent(int p0, string p1);
		void LogDetail(int p0, string p1, string p2);
		void LogWarning(int p0, string p1);
	}
	internal interface IDataChunkWriter {
		void WriteChunkHeader(byte[] p0, string p1, string p2, string p3, int p4, int p5);
		void WriteChunkFlag(byte[] p0, string p1, string p2, string p3, bool p4);
		void WriteChunkId(int p0, string p1);
		void WriteChunkRef(string p0, int p1, string p2, int p3);
		void WriteChunkPair(int p0, string p1, string p2);
		void WriteChunkName(string p0);
	}
	internal interface IStreamConsumer {
		void Consume(System.IO.Stream p0);
	}
	/// <summary>
	/// Extends IByteStreamCodec, so an implementer also supplies Attach, Start, Finish, ReadByteAt,
	/// Transform and GetState alongside the three checksum members.
	/// </summary>
	internal interface IChecksumStream : IByteStreamCodec {
		void SetChecksumState(uint p0, uint p1, uint p2, uint p3);
		uint ComputeChecksum(uint[] p0);
		void UpdateChecksum(uint p0);
	}
	internal interface IParamBinder {
		void BindParams(ParamBinding[] p0, object[] p1);
	}
	internal interface IProgressListener {
		void ReportProgress(long p0, long p1);
	}
	/// <summary>
	/// Copy progress leaves through the IProgressListener argument, the only callback in the
	/// signature, and ReportProgress receives two long values.
	/// </summary>
	internal interface IStreamCopier {
		void CopyStream(System.IO.Stream p0, System.IO.Stream p1, long p2, long p3, IProgressListener p4);
	}
	internal interface IByteSink2 {
		void Accept(byte[] p0);
	}
	/// <summary>
	/// The codec works on a Stream passed to Attach. The contract declares Attach, Start and Finish
	/// but no order between them, so implementers decide what ReadByteAt, Transform or GetState do
	/// before Attach or after Finish.
	/// </summary>
	internal interface IByteStreamCodec {
		void Attach(System.IO.Stream p0);
		void Start();
		void Finish();
		byte ReadByteAt(int p0);
		uint Transform(int p0, uint p1, uint p2);
		uint GetState();
	}
	/// <summary>
	/// Lays out sequentially as three 2-byte fields, 6 bytes with no padding. Red is signed (-32768
	/// to 32767) while Green and Blue are unsigned (0 to 65535), so the bit pattern 0xFFFF reads as
	/// -1 in Red but as 65535 in the other two.
	/// </summary>
	internal struct RgbTriple {
		public short Red;
		public ushort Green;
		public ushort Blue;
	}
	/// <summary>
	/// A signed short and five ushorts fill offsets 0 to 11, so the 4-byte Checksum falls at offset
	/// 12, already aligned. The struct totals 16 bytes with default packing.
	/// </summary>
	internal struct ExtendedHeader {
		public short Version;
		public ushort Width;
		public ushort Height;
		public ushort Depth;
		public ushort Flags;
		public ushort Reserved;
		public uint Checksum;
	}
	/// <summary>
	/// Holds only static maps from string keys to integer codes, shared by all code that references
	/// them. No field has an initializer here, so each map is null until some code assigns it. A
	/// Dictionary&lt;string, int&gt; created without a comparer matches keys by exact ordinal text,
	/// so "Mode" and "mode" would be separate entries.
	/// </summary>
	internal sealed class KeywordTables {
		internal static System.Collections.Generic.Dictionary<string, int> ErrorCodes;
		internal static System.Collections.Generic.Dictionary<string, int> StatusCodes;
		internal static System.Collections.Generic.Dictionary<string, int> CommandCodes;
		internal static System.Collections.Generic.Dictionary<string, int> OptionCodes;
		internal static System.Collections.Generic.Dictionary<string, int> FlagCodes;
		internal static System.Collections.Generic.Dictionary<string, int> DirectiveCodes;
		internal static System.Collections.Generic.Dictionary<string, int> TokenCodes;
		internal static System.Collections.Generic.Dictionary<string, int> KeywordCodes;
		internal static System.Collections.Generic.Dictionary<string, int> SymbolCodes;
		internal static System.Collections.Generic.Dictionary<string, int> MarkerCodes;
		internal static System.Collections.Generic.Dictionary<string, int> AttributeCodes;
		internal static System.Collections.Generic.Dictionary<string, int> ModeCodes;
		internal static System.Collections.Generic.Dictionary<string, int> PropertyCodes;
		internal static System.Collections.Generic.Dictionary<string, int> ResultCodes;
	}
	/// <summary>
	/// When marshaled, the three bytes are followed by Data inlined as exactly 16 bytes, 19 bytes
	/// in all. In managed memory Data is a separate array reference, null in default(RecordHeader),
	/// and the MarshalAs size does not allocate it.
	/// </summary>
	internal struct RecordHeader {
		public byte Kind;
		public byte Length;
		public byte Version;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Data;
	}
	/// <summary>
	/// Three unsigned 16-bit values in sequential layout, 6 bytes in total, each ranging from 0 to
	/// 65535.
	/// </summary>
	internal struct CoordinateTriple {
		public ushort X;
		public ushort Y;
		public ushort Z;
	}
	/// <summary>
	/// Marshals as a 4-byte Size, two 2-byte fields and Payload inlined as 8 bytes, 16 bytes in
	/// total. As with RecordHeader, the MarshalAs attribute does not create the managed Payload
	/// array.
	/// </summary>
	internal struct SizedRecord {
		public uint Size;
		public ushort Kind;
		public ushort Count;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] Payload;
	}
	/// <summary>
	/// This interface is public, so IMessageBuilder, the one project type its signatures use, must
	/// stay public. Every method except GetErrorCount takes an int first and an IMessageBuilder
	/// second.
	/// </summary>
	public interface IErrorHandler {
		int GetErrorCount();
		bool ShouldReport(int p0, IMessageBuilder p1);
		/// <summary>
		/// The params array lets callers list trailing arguments directly. ReportError(1, b, "x",
		/// 2, "y") arrives with p3 holding {2, "y"}, and a call with no extra arguments receives an
		/// empty array, not null.
		/// </summary>
		void ReportError(int p0, IMessageBuilder p1, string p2, params object[] p3);
		void ReportBytes(int p0, IMessageBuilder p1, byte[] p2, int p3, int p4);
		void ReportException(int p0, IMessageBuilder p1, System.Exception p2);
	}
	internal interface IItemLookup {
		LookupItem GetItem(int p0);
		void RemoveItem(int p0);
	}
	/// <summary>
	/// ListEntries returns a non-generic ArrayList, so each entry comes back typed as object and
	/// needs a cast at the call site.
	/// </summary>
	internal interface IDirectoryReader {
		System.Collections.ArrayList ListEntries(string p0);
		string ResolvePath(string p0, string p1);
		string[] GetRoots();
		string GetCurrentPath();
	}
	internal interface IFileWriter {
		void WriteFileInfo(TableInfo p0);
		void WriteFileRecords(QualifiedName p0, ColumnInfo[] p1);
		void CloseFile();
		void FlushFile();
		void DeleteFile(QualifiedName p0);
	}
	internal interface IFileSystemAccess {
		IBlockReader OpenFileStream(string p0);
		IBlockReader OpenFileRead(string p0);
		void DeleteNamedFile(string p0);
	}
	/// <summary>
	/// Has the same Dispose shape as System.IDisposable but is a separate type, so a using
	/// statement will not accept an object that implements only this interface.
	/// </summary>
	internal interface IDisposable2 {
		void Dispose();
	}
	internal interface ITransactionManager {
		ConnectionProperties BeginTransaction(string p0, string p1);
		ConnectionProperties BeginTransactionWithOptions(string p0, string p1, RetryPolicy p2);
		void CommitTransaction(ConnectionProperties p0);
		void RollbackTransaction(string p0);
		void EndTransaction();
	}
	internal interface ILogEntryWriter {
		void WriteLogEntry(string p0, int p1, string p2, bool p3);
	}
	internal interface IResetable {
		void Reset();
	}
	internal interface IReportWriter {
		void WriteReportHeader(string p0, string p1, string p2, string p3);
		void WriteReportCount(int p0);
		void WriteReportLine(int p0, string p1);
		void WriteReportFlags(int p0, int p1, bool[] p2);
		void WriteReportPair(string p0, string p1);
		void WriteReportTriple(int p0, string p1, string p2);
		void WriteReportName(string p0, string p1);
		/// <summary>
		/// Takes eleven positional arguments: eight strings, a long and two bools in a row.
		/// Swapping two neighboring strings or the two bools still compiles, so call sites must
		/// match the implementer's order by hand.
		/// </summary>
		void WriteReportDetail(string p0, string p1, string p2, long p3, string p4, string p5, string p6, string p7, string p8, bool p9, bool p10);
		void WriteReportSummary(int p0, string p1, string p2, long p3, string p4, string p5, string p6);
		void WriteReportNote(string p0, string p1);
		void WriteReportRange(int p0, long p1, long p2, int p3);
		void WriteReportBlob(byte[] p0, string p1, string p2, string p3, bool[] p4);
		void WriteReportTitle(string p0);
		void WriteReportEnd(int p0);
		void WriteReportBlock(int p0, long p1, int p2, byte[] p3);
	}
	internal interface IFactory {
		IInvoker CreateHandler(SqlExpr p0);
	}
	internal interface IInvoker {
		object Invoke(ResolveContext p0, IBlockReader p1);
		ColumnSchema GetMember(ResolveContext p0);
		IConnection GetMethod(ResolveContext p0);
		bool IsBound();
	}
	internal interface IAttributeMapper {
		System.Attribute MapAttribute(System.Attribute p0);
	}
	/// <summary>
	/// Every Add method returns IMessageBuilder, which allows chained calls such as
	/// b.AddText("n=").AddNumber(5). Whether each call returns the same instance or a new one is up
	/// to the implementer.
	/// </summary>
	public interface IMessageBuilder {
		IMessageBuilder AddText(string p0);
		IMessageBuilder AddBold(string p0);
		IMessageBuilder AddNumber(long p0);
		IMessageBuilder AddFormat(string p0);
		IMessageBuilder AddGroup(string p0);
		string GetText();
		string GetHeader();
		string GetFooter();
		string GetBody();
		string GetTitle();
		string GetSummary();
		string GetDetail();
		/// <summary>
		/// Writes into a StringBuilder that the caller supplies instead of returning a string, so
		/// output from several builders can collect in one buffer.
		/// </summary>
		void AppendTo(StringBuilder p0);
	}
	internal interface IBufferWriter2 {
		void WriteBuffer(byte[] p0);
		void WriteBufferRange(byte[] p0, int p1, int p2);
		void BeginBuffer();
		void EndBuffer();
	}
	internal interface IRangeWriter {
		void WriteRange(byte[] p0, int p1, int p2);
	}
	internal interface ITextWriter2 {
		void WriteText(string p0);
	}
	internal interface ITextResolver {
		string ResolveText(string p0, string p1);
	}
	internal interface IWriterNamed {
		void WriteNamed(string p0, int p1);
	}
	internal interface IFileOperations {
		void CreateFolder(string p0);
		void RemoveFolder(string p0);
		void CopyFile(string p0, string p1, string p2, bool p3);
		void OpenFile(string p0);
		void SetAttribute(int p0, string p1);
		void SetMultipleValues(string p0, string[] p1);
		void LockFile(string p0);
		void UnlockFile(string p0);
		void ReadFile(string p0);
		void RenameFile(string p0, string p1);
		void MoveFile(string p0, string p1, string p2, bool p3);
		void LinkFile(string p0, string p1);
	}
	internal interface IFileListing {
		string[] GetFileNames();
		string[] GetFolderNames();
	}
	internal interface IFileCatalog {
		CatalogInfo[] GetCatalogs();
		SchemaInfo[] GetCatalogEntries(string p0);
		TableInfo[] QueryCatalog(string p0, string p1, string p2, string[] p3);
		FunctionInfo[] GetVolumes(string p0, string p1, string p2);
		FunctionInfo[] GetVolumeEntries(string p0, string p1, string p2);
		ColumnInfo[] GetNames(string p0, string p1, string p2);
		SuperTypeInfo[] GetGroups(string p0, string p1, string p2);
		SuperTypeInfo[] GetGroupEntries(string p0, string p1, string p2);
		KeyColumnInfo[] GetSegments(string p0, string p1, string p2);
		PrimaryKeyInfo[] GetSegmentEntries(string p0, string p1, string p2);
		RecordSetInfo[] GetRecordSet(string p0, string p1, string p2, int p3);
		void SetCatalogs(CatalogInfo[] p0);
		void SetCatalogEntries(string p0, SchemaInfo[] p1);
		void UpdateCatalog(string p0, string p1, string p2, string[] p3, TableInfo[] p4);
		void UpdateVolumes(string p0, string p1, string p2, FunctionInfo[] p3);
		void UpdateVolumeEntries(string p0, string p1, string p2, FunctionInfo[] p3);
		void UpdateNames(string p0, string p1, string p2, ColumnInfo[] p3);
		void UpdateGroups(string p0, string p1, string p2, SuperTypeInfo[] p3);
		void UpdateGroupEntries(string p0, string p1, string p2, SuperTypeInfo[] p3);
		void UpdateSegments(string p0, string p1, string p2, KeyColumnInfo[] p3);
		void UpdateSegmentEntries(string p0, string p1, string p2, PrimaryKeyInfo[] p3);
		void UpdateRecordSet(string p0, string p1, string p2, int p3, RecordSetInfo[] p4);
	}
	/// <summary>
	/// This interface is public, so QualifiedName, FuncCall and IConnection, which its signatures
	/// name, must be public as well. Acquire and AcquireNamed hand out IConnection objects, and
	/// Release takes them back.
	/// </summary>
	public interface IConnectionPool {
		IConnection Acquire(FuncCall p0);
		IConnection AcquireNamed(string p0, int p1, string p2);
		void Release(IConnection p0);
		bool IsAvailable(QualifiedName p0, FuncCall p1);
	}
	internal interface IObjectFactory {
		object CreateObject(string p0, string p1, string p2, string p3);
		object CreateObjectAlt(string p0, string p1, string p2, string p3);
	}
	/// <summary>
	/// This interface is public, so ColumnInfo and LiteralFactory must be public too.
	/// IConnection.BindItems takes an array of these pairs and returns one pair.
	/// </summary>
	public interface IItemPair {
		ColumnInfo GetFirst();
		LiteralFactory GetSecond();
	}
	/// <summary>
	/// Also extends IPacketWriter2. WriteBlockExtended has the same parameter list as
	/// IExtendedPacketWriter.WriteBlock and IReportWriter.WriteReportBlock, namely int, long, int
	/// and byte[].
	/// </summary>
	internal interface IWriterExtended : IPacketWriter2 {
		void WriteExtended(string p0, int p1, string p2);
		void WriteCodeText(int p0, string p1);
		void WriteLabel(int p0, string p1);
		void WriteCode(int p0);
		void WriteBlockExtended(int p0, long p1, int p2, byte[] p3);
		void WriteMarker(int p0);
	}
	internal interface IEqualityCheck {
		bool AreEqual(QualifiedName p0, QualifiedName p1);
	}
	internal interface IComparer2 {
		bool Compare(ExprNode p0, ExprNode p1);
	}
	internal interface IResolver {
		SqlExpr Resolve(ExprNode p0);
		bool CanResolve(ExprNode p0);
	}
	internal interface IErrorFilter {
		bool IsRecoverable(System.Exception p0);
		void HandleError(System.Exception p0);
	}
	internal interface IEventRouter {
		void Subscribe(string p0, IDisposableHook p1);
		IDisposableHook GetHandler(string p0);
		void Unsubscribe(string p0);
		void ClearSubscriptions();
	}
	/// <summary>
	/// Adds two query methods on top of ISourceHolder, so an implementer also keeps a
	/// ConnectionProperties source through SetSource and GetSource.
	/// </summary>
	internal interface IQueryProvider : ISourceHolder {
		TableInfo QueryOne(string p0, string p1, string p2);
		ColumnInfo[] QueryMany(string p0, string p1, string p2);
	}
	internal interface IConfigReader {
		TypeMap<string, string> GetSettings();
		ItemList<string> GetValues();
		string FormatBool(bool p0);
		string FormatValue(string p0, bool p1);
		bool HasKey(string p0);
		string GetOrDefault(string p0, string p1);
		void ResetConfig();
	}
	internal interface IPathBuilder {
		EvdeFenStatement BuildPath(DatabaseContext p0, int p1, string p2);
		EvdeFenStatement BuildPathWithRoot(DatabaseContext p0, ExecuteCommand p1);
	}
	internal interface IDocumentWriter {
		void WriteDocument(ColumnFinder p0, QualifiedName p1);
	}
	internal interface IRowWriter2 {
		void WriteRowFlags(int p0, bool[] p1);
		void WriteRowCount(int p0);
		void WriteRow(string p0, int p1, int p2, string p3, bool[] p4);
		void WriteRowNames(string[] p0, bool[] p1);
		void WriteRowBlob(byte[] p0, string p1, long p2, int p3);
	}
	internal interface ITypeResolver {
		System.Type GetType(string p0);
		object CreateInstance(string p0);
	}
	internal interface IRowReader {
		void ReadRowNames(int p0, string[] p1);
		IEditableCursorInfo GetCursor();
		void SetCursor(IEditableCursorInfo p0);
		ICursorInfo GetRow(int p0);
		bool MoveNext();
		void ResetCursor(IEditableCursorInfo p0);
		void CloseCursor();
	}
	internal interface IReadyCheck {
		bool IsReady();
	}
	internal interface IKeyedSetter<T> {
		void SetKeyed(int p0, ItemList<T> p1);
	}
	internal interface IStatementBuilder {
		ICursorBase BuildStatement(EngineContext p0, DatabaseContext p1, Certificate p2, RetryPolicy p3, IOperation p4, CommandExecution p5, object p6, int p7);
	}
	internal interface IChildLister {
		CommandExecution[] ListChildren(DatabaseContext p0, CommandExecution p1);
	}
	internal interface IScope {
		void Enter();
		void Exit();
		long GetDepth();
	}
	internal interface IValueHolder {
		object GetValue();
		void SetValue(object p0);
	}
	/// <summary>
	/// ReadBuffer follows the try pattern with four out parameters. C# requires each one to be
	/// assigned on every return path, so an implementer that returns false still hands values back
	/// to the caller.
	/// </summary>
	internal interface IBufferReader {
		bool HasBytes(int p0, int p1);
		bool ReadBuffer(int p0, out byte[] p1, out int p2, out int p3, out Encoding p4);
	}
	internal interface ICursorInfo {
		string[] GetColumnNames();
		int GetColumnCount();
		int GetRowCount();
		string GetCellText(int p0, int p1);
		void CloseInfo();
	}
	internal interface IInfoCursor : ICursorBase {
		ICursorInfo GetInfo();
	}
	internal interface IFileLocator {
		FileLocation LocateFile(QualifiedName p0);
	}
	internal interface IStreamOpener {
		ExprList<ExprNode> OpenStream(ExecutionState p0, CommandParameters p1);
	}
	internal interface IStreamFactory {
		ExprList<ExprNode> CreateStream(ExecutionState p0, CommandParameters p1);
	}
	internal interface IDocumentSaver {
		void SaveDocument(ColumnFinder p0, BinaryExpr p1);
	}
	internal interface IMemberList {
		ColumnInfo[] GetMembers();
	}
	internal interface ICursorBase {
		void Open();
		bool IsOpen();
		string GetName();
		ItemList<HttpRequestTemplate> GetRows();
		ItemList<HttpRequestTemplate> GetColumns();
		RowCollection GetStatus();
		System.Exception GetError();
	}
	internal interface IResultBuilder {
		IInfoHolder BuildResult(IOperation p0);
		IInfoHolder BuildResultFor(CommandExecution p0);
		ConnectionProperties GetResultText();
		void SetResultText(ConnectionProperties p0);
	}
	/// <summary>
	/// Extends ICursorInfo, so an editable cursor must also supply column names, counts, cell text
	/// and CloseInfo next to its setters and its change tracking.
	/// </summary>
	internal interface IEditableCursorInfo : ICursorInfo {
		void Refresh();
		void SetCell(int p0, string p1);
		void SetCellAt(int p0, int p1, string p2);
		bool HasChanges();
		void CommitChanges();
	}
	internal interface IRowSource {
		void Rewind();
		ItemList<HttpRequestTemplate> GetRowsSource();
	}
	internal interface IAttributeSet {
		void AddAttribute(string p0);
		AttributeInfo[] GetAttributes();
		string GetAttributeName(ColumnInfo p0);
		bool HasAttribute(ColumnInfo p0, int p1);
		object SetAttributeValue(object p0, ColumnInfo p1, int p2);
	}
	internal interface IStringLookup {
		LookupResult Lookup(string p0);
	}
	internal interface IKeyMapper<TResult> {
		TResult MapKey(DataContext p0);
	}
	internal interface IInfoHolder {
		ResultInfo GetInfoA();
		CommandExecution GetInfoB();
		ItemList<object> GetItems();
		TypeMap<ResultKey, ItemList<object>> GetPairs();
		TypeMap<object, object> GetMap();
	}
	internal interface ISourceHolder {
		void SetSource(ConnectionProperties p0);
		ConnectionProperties GetSource();
	}
	internal interface IVisitor {
		void Visit(VisitTarget p0);
	}
	/// <summary>
	/// This interface is public, so ConnectionCommand and IItemPair must be public as well. Execute
	/// takes its arguments as an object array and returns object, so results need a cast.
	/// </summary>
	public interface IConnection {
		object Execute(ConnectionCommand p0, object[] p1);
		IItemPair BindItems(IItemPair[] p0);
		string GetConnectionString();
		int GetTimeout();
		int GetState();
		int GetPoolSize();
		bool IsOpenConn();
		bool IsBusy();
		bool IsClosed();
	}
	internal interface ISortable {
		bool Contains(ConnectionProperties p0);
		INamedWriter GetFirstItem();
		INamedWriter GetLastItem();
	}
	internal interface IKeyValueStore {
		string GetValueText(string p0);
		void SetValueText(string p0, string p1);
		void SetValueInt(string p0, int p1);
		void DeleteValue(string p0);
		bool HasValue(string p0);
	}
	internal interface IPacketWriter2 {
		void WritePacket(string p0);
		void WritePacketBlob(byte[] p0, string p1, string p2, string p3, bool[] p4);
	}
	internal interface IObjectHolder {
		object GetObject();
	}
	internal interface IVisitorAccept {
		void Accept(IVisitorSink p0);
	}
	internal interface IInstanceProvider {
		LiteralFactory GetInstance(SqlExpr p0);
	}
	internal interface IFlagSetter {
		void SetFlag(int p0);
	}
	internal interface IRecordWriter2 {
		void WriteRecord(RecordLayout p0, RecordData p1);
	}
	internal interface IResultWriter {
		void WriteResult(CommandParameters p0, ExecutionState p1);
	}
	internal interface IListener {
		void OnEvent(ExecuteCommand p0);
		void OnClose();
	}
	internal interface IRangeSetter {
		void SetRange(int p0, int p1);
	}
	internal interface IRowSetter {
		void SetRowsFlag(bool p0);
		void ClearRows();
		ItemList<HttpRequestTemplate> GetRowsSet();
	}
	internal interface IRecordSetter {
		void SetRecord(HttpRequestTemplate p0);
	}
	internal interface IBatchRunner {
		void RunBatch();
		ConnectionProperties GetBatchResult();
		object RunBatchFor(ConfigKey p0);
	}
	internal interface IOptionStore {
		string GetOption(string p0);
		bool GetOptionBool(string p0, bool p1);
		int GetOptionInt(string p0, int p1);
		void SetOption(string p0, string p1);
		ConnectionProperties GetOptionSet();
	}
	internal interface INameLookup {
		string LookupName(string p0);
	}
	internal interface INameSource {
		ItemList<string> GetNames();
		string GetName(string p0);
	}
	/// <summary>
	/// The constraint guarantees that any TNode passed to CountVisits2 exposes
	/// Accept(IVisitorSink). A struct that implements IVisitorAccept also qualifies, and calls made
	/// through TNode do not box it.
	/// </summary>
	internal interface IDistinctChecker<TNode> where TNode : IVisitorAccept {
		int CountVisits2(TNode p0);
	}
	/// <summary>
	/// This interface is public, so QualifiedName, CommandParameters, ExprNode, ValueExpr and
	/// ColumnQualifier must be public. Each method takes a different argument type, which gives the
	/// sink one entry point per type.
	/// </summary>
	public interface IVisitorSink {
		void VisitMid(QualifiedName p0);
		void VisitWriter(CommandParameters p0);
		void VisitFileMark(ExprNode p0);
		void VisitFormat(ValueExpr p0);
		void VisitStream(ColumnQualifier p0);
	}
	internal interface IPairComparer {
		bool IsLess(SqlExpr p0, SqlExpr p1);
		SqlExpr Min(SqlExpr p0, SqlExpr p1);
	}
	/// <summary>
	/// This interface is public, so ColumnKind must be public. Both operands and the result are
	/// typed object, so value-type inputs are boxed on the way in and the result needs a cast.
	/// </summary>
	public interface IEvaluator {
		object Evaluate(object p0, object p1, ColumnKind p2);
	}
}
