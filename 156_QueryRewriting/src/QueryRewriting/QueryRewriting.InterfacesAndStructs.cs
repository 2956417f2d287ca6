/*
 * Declares the contracts and native memory layouts that other QueryRewriting code is written
 * against. Nothing here has a body, so all behaviour belongs to implementers. The interfaces form
 * families: record and session plumbing, audit, journal, event and statement writers built on
 * IBoxRequestHandler and IStreamWriter2, sources returning BigNumber values, and cipher, hash, RSA
 * and DSA engines. The structs mirror unmanaged memory through raw pointers, nint handles and
 * MarshalAs attributes, so reading their pointer fields needs an unsafe context. The declarations
 * keep no shared state and fix no call order; any order an engine needs, such as Configure before
 * Encrypt, comes from its implementation.
 */
namespace QueryRewriting{
 /// <summary>
 /// Resolve, TryMatch and Transform all take the same ColumnInfo2, and the last two add an int
 /// index, so an implementer handles one column at a given position; Transform passes values as
 /// object, so value types arrive boxed and null inputs are the implementer's to handle.
 /// </summary>
 internal interface IRecordResolver{   void Report(string message);
 QueryRewriting.RecordItem[] GetItems();
 string Resolve(QueryRewriting.ColumnInfo2 column);
bool TryMatch(QueryRewriting.ColumnInfo2 column,int index);
object Transform(object value,QueryRewriting.ColumnInfo2 column,int index);
 }
 /// <summary>
 /// Because this interface is public, C# requires ResultKind, ConnectionSource,
 /// ResultList&lt;T&gt;, PropertyDictionary&lt;K,V&gt; and ContextKey to be at least as accessible,
 /// so making any of them internal breaks the build.
 /// </summary>
 public interface IKeyStoreSource{   QueryRewriting.ResultKind GetKeyInfo();
 QueryRewriting.ConnectionSource GetPolicy();
 /// <summary>
 /// Certificates and chain entries come back typed as object, so callers must cast each element
 /// themselves.
 /// </summary>
 QueryRewriting.ResultList<object> GetCertificates();
QueryRewriting.PropertyDictionary<ContextKey,QueryRewriting.ResultList<object>> GetChains();
QueryRewriting.PropertyDictionary<object,object> GetTokens();
 }
 internal interface IRecordVisitor{   void Visit(DataRow3 row,QueryRewriting.BinaryExpression expression);
 }
 /// <summary>
 /// Every member takes the ConnectionPool3 as its first argument, so a writer need hold no pool of
 /// its own; Open, Close, Reset and Flush take nothing else.
 /// </summary>
 internal interface ILogEventWriter{   void Open(QueryRewriting.ConnectionPool3 pool);
 void WriteName(QueryRewriting.ConnectionPool3 pool,string text);
void WriteValue(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void WriteInt64(QueryRewriting.ConnectionPool3 pool,long value,string text);
void WriteCount(QueryRewriting.ConnectionPool3 pool,long value,string text);
void WriteNull(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection);
void WriteRaw(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void WriteKey(QueryRewriting.ConnectionPool3 pool,string text);
/// <summary>
/// WriteEntry is overloaded: this form adds text, the other takes only pool and connection, and
/// calls bind by argument count.
/// </summary>
void WriteEntry(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void WriteText(QueryRewriting.ConnectionPool3 pool,string text);
void Append(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void WriteFlag(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void WriteFormat(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void WriteWide(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void WriteNumber(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection,string text);
void Close(QueryRewriting.ConnectionPool3 pool);
void WriteEntry(QueryRewriting.ConnectionPool3 pool,QueryRewriting.ProviderConnection connection);
void WriteMarker(QueryRewriting.ConnectionPool3 pool,int marker,string text);
void Reset(QueryRewriting.ConnectionPool3 pool);
void WriteTag(QueryRewriting.ConnectionPool3 pool,string text);
void Flush(QueryRewriting.ConnectionPool3 pool);
void WriteLabel(QueryRewriting.ConnectionPool3 pool,string text);
void WriteSection(QueryRewriting.ConnectionPool3 pool,string text);
void WriteComment(QueryRewriting.ConnectionPool3 pool,string text);
} internal interface ISessionFactory{
   /// <summary>
   /// The session comes back as an ExpressionList of Expression2 built from one connection, one
   /// data source and one query node.
   /// </summary>
   QueryRewriting.ExpressionList<QueryRewriting.Expression2> CreateSession(QueryRewriting.ConnectionBase connection,QueryRewriting.IDataSource source,QueryRewriting.QueryNode query);
 }
 internal interface IPropertySource{   QueryRewriting.PropertyDictionary<string,AuthScheme> GetProperties();
 }
 /// <summary>
 /// TResult has no out modifier and no constraint, so IBuilder&lt;Derived&gt; is not assignable to
 /// IBuilder&lt;Base&gt;.
 /// </summary>
 internal interface IBuilder<TResult>{   TResult Build(QueryRewriting.ConnectionBase connection);
 }
 /// <summary>
 /// An interface may only inherit interfaces, so AsymmetricKeyHandle is one too; an implementer
 /// supplies GetDetails, GetBytes, its members and GetSummary.
 /// </summary>
 internal interface IReportSource: QueryRewriting.IDetailSource,QueryRewriting.AsymmetricKeyHandle,QueryRewriting.IByteSource{   QueryRewriting.BigNumber GetSummary();
 }
 internal interface IStatusSource: QueryRewriting.AsymmetricKeyHandle,QueryRewriting.IByteSource,QueryRewriting.IHeaderSource{   QueryRewriting.BigNumber GetState();
 }
 internal interface IHeaderSource{   QueryRewriting.BigNumber GetHeader();
 }
 /// <summary>
 /// IStatusSource already brings in AsymmetricKeyHandle, IByteSource and IHeaderSource, so naming
 /// them again adds no members: GetHeader and GetBytes are implemented once, then GetState and the
 /// six getters below.
 /// </summary>
 internal interface IDocumentSource: QueryRewriting.IStatusSource,QueryRewriting.AsymmetricKeyHandle,QueryRewriting.IByteSource,QueryRewriting.IHeaderSource{   QueryRewriting.BigNumber GetTitle();
QueryRewriting.BigNumber GetFooter();
QueryRewriting.BigNumber GetBody();
QueryRewriting.BigNumber GetNotes();
QueryRewriting.BigNumber GetRows();
QueryRewriting.BigNumber GetColumns();
 }
 internal interface IDetailSource{   QueryRewriting.IPartSource GetDetails();
 }
 /// <summary>
 /// Unlike the BigNumber sources, this one returns an EcPoint and gains GetSegment's
 /// AlgorithmIdentifier through ISegmentSource.
 /// </summary>
 internal interface IBlockSource: QueryRewriting.CertificateHandle,QueryRewriting.IByteSource,QueryRewriting.ISegmentSource{   EcPoint GetBlock();
 }
 internal interface IPartSource{   QueryRewriting.BigNumber GetFirst();
QueryRewriting.BigNumber GetSecond();
QueryRewriting.BigNumber GetAlternate();
 } internal interface ITrailerSource: QueryRewriting.CertificateHandle,QueryRewriting.IByteSource,QueryRewriting.IHeaderSource{   QueryRewriting.BigNumber GetTrailer();
 }
 internal interface ISegmentSource{   AlgorithmIdentifier GetSegment();
 }
 /// <summary>
 /// GetEntries is direct, but the other numbers take two calls: GetDetails yields an IPartSource,
 /// whose GetFirst, GetSecond and GetAlternate return the BigNumber values.
 /// </summary>
 internal interface IEntrySource: QueryRewriting.IDetailSource,QueryRewriting.CertificateHandle,QueryRewriting.IByteSource{   QueryRewriting.BigNumber GetEntries();
 }
 internal interface IReferenceSource: QueryRewriting.AsymmetricKeyHandle,QueryRewriting.IByteSource,QueryRewriting.ISegmentSource{   QueryRewriting.BigNumber GetReference();
 }
 internal interface IVersionSource{   int GetVersion();
 } internal interface IAuditWriter: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void WriteCounters(int start,int count,bool[] flags);
/// <summary>
/// WriteSummary and WriteDetail take long runs of same-typed strings; C# checks only types, so
/// swapping source and target at a call site still compiles, and named arguments guard against
/// that.
/// </summary>
void WriteSummary(string name,string source,int code,string target,string detail,string message);
void WriteDetail(string name,string source,string target,int code,string owner,string path,long size,string created,string modified,string kind,bool flag,string message);
} internal interface IAuditReader: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void ReadHeader(string name,string source,bool flag,string detail,int code);
void ReadCounters(int start,int count,bool[] flags);
void ReadSummary(string name,int code,int count,string detail,string message,bool flag);
/// <summary>
/// ReadDetail puts owner before code and size after the two dates, unlike WriteDetail; the int and
/// string swap fails to compile if mixed up, but path, created and modified are all strings, so
/// misordering those would not.
/// </summary>
void ReadDetail(string name,string source,string target,string owner,int code,string path,string created,string modified,long size,bool flag);
void ReadTrailer(string name,string source,string target,bool flag,int code,int count);
} internal interface IAuditLogger: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void LogStart(string name,string source,string target,string owner,string detail,long size);
void LogFinish(string name,string source,string target,long size);
void LogDetail(string name,string source,string target,long size,string owner,long created,long modified,string detail,string message);
void LogCounters(int start,int count,bool[] flags);
void LogMessage(string name,string source,string target,string message);
/// <summary>
/// Position and total are long, so progress can exceed the int range.
/// </summary>
void LogProgress(int code,string name,long position,long total,string message);
} internal interface IAuditNotifier: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void NotifyCounters(int start,int count,bool[] flags);
void NotifyDetail(string name,string source,string target,int code,string owner,long size,int count,string detail,string message,bool flag);
void NotifySummary(string name,string source,string target,string owner,int code,int count,string message);
} internal interface IEventSink{   void OnOpen(QueryRewriting.IObjectHolder holder);
/// <summary>
/// OnStart, OnStop and OnError also get an IErrorSink, and OnError the exception; OnMessage
/// receives only text and no holder.
/// </summary>
void OnClose(QueryRewriting.IObjectHolder holder);
void OnFlush(QueryRewriting.IObjectHolder holder);
void OnStart(QueryRewriting.IObjectHolder holder,QueryRewriting.IErrorSink errorSink);
void OnStop(QueryRewriting.IObjectHolder holder,QueryRewriting.IErrorSink errorSink);
void OnError(QueryRewriting.IObjectHolder holder,QueryRewriting.IErrorSink errorSink,System.Exception exception);
void OnMessage(string message);
} internal interface ICryptoStream: System.Security.Cryptography.ICryptoTransform,System.IDisposable{   byte[] GetTransformKey();
/// <summary>
/// Through ICryptoTransform an implementer must also supply TransformBlock, TransformFinalBlock,
/// InputBlockSize, OutputBlockSize, CanTransformMultipleBlocks and CanReuseTransform, plus Dispose
/// from IDisposable; the key passes in and out as a byte array.
/// </summary>
void SetTransformKey(byte[] key);
 }
 /// <summary>
 /// Only IsEmpty returns a value; the other five change state, so callers can observe the buffer
 /// only through IsEmpty.
 /// </summary>
 internal interface IBufferState{   bool IsEmpty();
void SetFinal(bool isFinal);
void Advance();
void Rewind();
void Append(byte[] data);
void Reset();
}
internal interface IJournalWriter: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void LogEntry(string name,string source,string target,int code,string detail,string message);
/// <summary>
/// IAuditWriter and IEventWriter declare WriteCounters with the same signature, so one class
/// implementing several of them satisfies all with a single public method unless it implements each
/// explicitly.
/// </summary>
void WriteCounters(int start,int count,bool[] flags);
void WriteRecord(string name,string source,string target,string owner,int code,string path,string detail,long size,string message,bool flag);
} internal interface IJournalReader: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void ReadEntry(string name,string source,string target,string detail,string message);
void WriteCounters(int start,int count,bool[] flags);
void ReadRecord(string name,string source,string target,int code,string path,string detail,long size,string message,bool flag);
void ReadPair(string name,string source,string target);
} internal interface IJournalFlusher: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void FlushRecords(string name,string source,int code,long size,long position,long total,string detail,string owner,string message,int count);
} internal interface IErrorSink{   string GetName();
/// <summary>
/// Consume takes the same IObjectHolder type that IEventSink passes around.
/// </summary>
void Consume(QueryRewriting.IObjectHolder holder);
}
/// <summary>
/// Mode and padding use the System.Security.Cryptography enums, while the algorithm and extra
/// options travel as strings.
/// </summary>
internal interface ICipherEngine{   void Configure(string algorithm,byte[] key,byte[] iv,bool encrypt,System.Security.Cryptography.CipherMode mode,System.Security.Cryptography.PaddingMode padding,string options);
/// <summary>
/// Encrypt, Decrypt, Pad and Unpad each read the window from offset for count bytes and return a
/// new array; Transform instead returns nothing and takes a caller-supplied output array.
/// </summary>
byte[] Encrypt(byte[] buffer,int offset,int count,bool isFinal);
byte[] Decrypt(byte[] buffer,int offset,int count,bool isFinal);
void Transform(byte[] input,int offset,byte[] output,bool isFinal);
byte[] Pad(byte[] buffer,int offset,int count,bool isFinal);
byte[] Unpad(byte[] buffer,int offset,int count,bool isFinal);
} internal struct ChainNode{   public uint Size;
/// <summary>
/// Chain holds a raw address, so copying a ChainNode copies only that address: both copies point at
/// the same ChainEntry, and nothing here frees it.
/// </summary>
public unsafe QueryRewriting.ChainEntry* Chain;
public uint Flags;
public uint Count;
/// <summary>
/// nint is pointer-sized, 4 bytes in a 32-bit process and 8 in a 64-bit one, so this struct's size
/// differs by platform.
/// </summary>
public nint Handle;
public uint Reserved;
} internal struct ByteBufferRef{   public uint Size;
/// <summary>
/// sbyte** points at pointers, each to 8-bit signed units; the struct itself carries only Size
/// besides that address.
/// </summary>
public unsafe sbyte** Buffer;
} internal struct CertStoreInfo{   public uint Size;
public uint Flags;
public uint Reserved;
public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT** Certificates;
public unsafe void* Context;
public uint Count;
public unsafe void** Handles;
public uint HandleCount;
public uint Capacity;
public uint Options;
/// <summary>
/// Parent links to a ChainNode, which links on to a ChainEntry, so these layouts form a chain of
/// raw pointers.
/// </summary>
public unsafe QueryRewriting.ChainNode* Parent;
} internal struct NestedHeader{   public int Tag;
/// <summary>
/// HeaderInfo is embedded by value and itself embeds ByteBufferRef by value, so copying a
/// NestedHeader duplicates all three levels inline while the inner sbyte** address stays shared.
/// </summary>
public QueryRewriting.HeaderInfo Payload;
} internal struct HeaderInfo{   public uint Size;
public QueryRewriting.ByteBufferRef Info;
} internal struct Dimensions{   internal int Width;
/// <summary>
/// Two ints and no pointers make this struct 8 bytes; its fields are internal rather than public.
/// </summary>
internal int Height;
} internal struct AlgorithmInfo{   internal int Size;
internal int Flags;
internal nint Pointer;
/// <summary>
/// The algorithm identifier is held by value, not through a pointer, so it sits inline between
/// Pointer and Data.
/// </summary>
internal nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER Algorithm;
internal unsafe void* Data;
internal int Length;
internal int Options;
} internal struct CertListInfo{   public uint Size;
public uint Count;
public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT** Certificates;
public unsafe void* Context;
public uint Length;
public unsafe void** Handles;
public uint Capacity;
public unsafe uint* Indices;
public int First;
public int Second;
public int Third;
public uint Low;
public uint High;
public uint Total;
} internal struct TextBlob{   public int Kind;
/// <summary>
/// Text points at 8-bit units while WideText points at C# chars, which are 16-bit UTF-16 code
/// units.
/// </summary>
public unsafe sbyte* Text;
public unsafe char* WideText;
public int Length;
public int Capacity;
public nsoftware.Sys.Internal.Public.CRYPT_BLOB Blob;
} internal struct ItemList{   internal int Size;
internal int Count;
internal int Extra;
internal unsafe void** Items;
} internal struct ByteSpan{   internal unsafe byte* Bytes;
internal int Length;
internal unsafe nsoftware.Sys.Internal.Public.CRYPT_BLOB* Blob;
} internal struct SizedData{   public int Size;
/// <summary>
/// Data is untyped, so a reader must cast it to a concrete pointer type before dereferencing.
/// </summary>
public int Count;
public unsafe void* Data;
} internal struct NamedFlags{   public int Code;
public uint Flags;
public uint Mask;
public unsafe char* Name;
} internal interface IDispatcher{   void Dispatch();
/// <summary>
/// The three overloads differ in parameter count: Dispatch(5, null) binds to the exception form
/// because the byte[] form needs three arguments.
/// </summary>
void Dispatch(int code,byte[] data,bool isFinal);
void Dispatch(int code,System.Exception exception);
} internal interface IStreamCopier{   void CopyStream(System.IO.Stream source,System.IO.Stream target,long offset,long length,QueryRewriting.IProgressSink progress);
}
internal interface IStreamReader{   void ReadStream(System.IO.Stream stream);
}
internal interface IAttributeApplier{   void ApplyAttributes(QueryRewriting.AttributeInfo[] attributes,object[] values);
}
/// <summary>
/// Both values are long, so streams larger than the int range can still be reported.
/// </summary>
internal interface IProgressSink{   void ReportProgress(long position,long total);
}
internal interface IStreamWriter{   void WriteStream(byte[] data);
} internal interface IByteSource{   byte[] GetBytes();
}
internal interface ICharWriter{   void WriteChars(char[] buffer,int offset,int count);
} internal interface IDecoder{   void Decode(QueryRewriting.IOutputSink sink,byte[] data,object state,bool[] flags);
bool IsReady();
} internal interface ILogSink{   void LogInfo(string message);
void FlushLog();
void LogWarning(string message);
void LogError(string message);
} internal interface INameSource{   string[] GetNames();
bool HasNames();
} internal interface INotifier: QueryRewriting.IStreamWriter2{   void Notify(string name,bool flag,long size,string message);
/// <summary>
/// INotifier inherits only IStreamWriter2, not IBoxRequestHandler like the audit and journal
/// writers.
/// </summary>
void SetLevel(int level);
void SendMessage(int code,string message);
void EmitEvent(int code,string name,string message);
void TrackMetric(int code,long position,long total,int count);
void ResetNotifier(int code);
void PushData(int code,long position,int count,byte[] data);
} internal interface IItemStore{   void Delete(int index,string name);
/// <summary>
/// Add is the only member taking a value; Delete and Drop take just the same index and name.
/// </summary>
void Add(int index,string name,string value);
void Drop(int index,string name);
} internal interface IMessageComposer{   void ComposeMessage(QueryRewriting.Certificate signer,QueryRewriting.Certificate recipient,string subject,string contentType,System.Collections.Generic.List<string> headers,byte[] body,System.Collections.Generic.List<byte[]> attachments);
}
internal interface IPacker{   void PackBlock(byte[] data,string name,string source,string target,int offset,int count);
void AddCertificate(byte[] data,string name,string source,string target,bool flag);
void DefineField(int index,string name);
void AddLogEntry(string name,int code,string message,int level);
void Extract(int index,string name,string target);
void Unprotect(string name);
} internal interface IDsaKeyHolder{   void SetParameters(System.Security.Cryptography.DSAParameters parameters);
/// <summary>
/// DSAParameters is a struct holding byte arrays, so copying it copies the array references, not
/// their contents.
/// </summary>
void ClearKey();
System.Security.Cryptography.DSAParameters GetParameters();
System.Security.Cryptography.DSAParameters GetParametersFor(int keySize);
byte[] SignData(byte[] data,string hashAlgorithm,int options);
bool VerifyData(byte[] data,byte[] signature,string hashAlgorithm);
} internal interface ICipherStream{   void SetKey(string key);
void ProcessBlock(byte[] buffer,int offset,int count,bool isFinal);
void FinishCipher();
byte[] GetOutput();
/// <summary>
/// CloneStream returns the interface type, so callers never see the concrete cipher class.
/// </summary>
QueryRewriting.ICipherStream CloneStream();
} internal interface IRsaKeyHolder{   void SetRsaParameters(System.Security.Cryptography.RSAParameters parameters);
/// <summary>
/// EncryptOaep and DecryptOaep take identical parameter lists, and SignRsa and VerifyRsa share the
/// same trailing hash, PSS, mask, salt-length and isHash parameters in the same order.
/// </summary>
void ClearRsaKey();
System.Security.Cryptography.RSAParameters GetRsaParameters();
System.Security.Cryptography.RSAParameters GetRsaParametersFor(int keySize);
byte[] EncryptOaep(byte[] data,bool useOaep,byte[] label,string hashAlgorithm,string maskAlgorithm);
byte[] DecryptOaep(byte[] data,bool useOaep,byte[] label,string hashAlgorithm,string maskAlgorithm);
byte[] SignRsa(byte[] data,string hashAlgorithm,bool usePss,string maskAlgorithm,int saltLength,bool isHash);
bool VerifyRsa(byte[] data,byte[] signature,string hashAlgorithm,bool usePss,string maskAlgorithm,int saltLength,bool isHash);
} internal interface IRsaEngine{   void SetRsaKey(QueryRewriting.EcKey key);
/// <summary>
/// The key is held as an EcKey; WrapKey and UnwrapKey also take one as an argument, and their
/// remaining parameter lists differ, with UnwrapKey adding an algorithm name, ephemeral and tag
/// arrays.
/// </summary>
void ResetRsa();
QueryRewriting.EcKey GetRsaKey();
QueryRewriting.EcKey GetKeyFor(int keySize);
void SelectKey(int keySize);
byte[] EncryptBlock(byte[] data);
bool VerifyBlock(byte[] data,byte[] signature);
byte[] SignBlock(byte[] data,bool isHash,byte[] extra);
bool CheckSignature(byte[] data,byte[] signature,bool isHash,byte[] extra);
byte[] WrapKey(QueryRewriting.EcKey key,int keySize,byte[] data,byte[] info,byte[] extra);
byte[] UnwrapKey(QueryRewriting.EcKey key,string algorithm,byte[] data,byte[] ephemeral,byte[] info,byte[] tag,byte[] extra);
} internal interface IHashEngine{   void Initialize(string algorithm,byte[] key);
/// <summary>
/// Input arrives as a window from offset for count bytes with an isFinal flag, and the digest is
/// read back from GetHash as a byte array.
/// </summary>
void HashBlock(byte[] buffer,int offset,int count,bool isFinal);
void FinishHash();
byte[] GetHash();
} internal struct TrustInfo{   public int Size;
/// <summary>
/// Elements is a pointer to pointers of ChainElementInfo, one level deeper than the flat fields
/// around it.
/// </summary>
public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS Status;
public int Flags;
public unsafe QueryRewriting.ChainElementInfo** Elements;
public unsafe void* Reserved;
} internal struct PropertyStruct{   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
public string Name;
/// <summary>
/// LPWStr makes the marshaler pass each string as a pointer to null-terminated UTF-16 text, so the
/// managed struct holds string references and is not blittable.
/// </summary>
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
public string Description;
public uint Flags;
public System.Guid Identifier;
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
public string Provider;
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
public string Container;
public uint Type;
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
public string Issuer;
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
public string Subject;
} internal struct HandleInfo{   public uint Size;
/// <summary>
/// Sequential layout puts Size at offset 0; in a 64-bit process Handle is aligned to offset 8,
/// giving 16 bytes, and in a 32-bit one 8 bytes.
/// </summary>
public nint Handle;
} internal struct PointerHolder{   public nint Pointer;
} internal struct SingleHandle{   public nint Handle;
}[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,Size=512)]
 internal struct StartupInfo{   public unsafe char* Title;
/// <summary>
/// Size=512 fixes the marshaled size at 512 bytes even though the fields need only 48 in a 64-bit
/// process: the pointers sit at 0 and 8, X, Y and Width at 16 to 27, Reserved is aligned to 32, and
/// Height ends at 44, rounded up to 48.
/// </summary>
public unsafe char* Desktop;
public uint X;
public uint Y;
public uint Width;
public unsafe void* Reserved;
public uint Height;
} internal struct ChainElementInfo{   public int Size;
/// <summary>
/// Usage and Policy reuse ByteBufferRef through pointers, so each element points into separately
/// held memory.
/// </summary>
public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT* Context;
public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS Status;
public nint Handle;
public unsafe QueryRewriting.ByteBufferRef* Usage;
public unsafe QueryRewriting.ByteBufferRef* Policy;
public unsafe char* Name;
} internal struct PairHandle{   public nint First;
/// <summary>
/// Two pointer-sized handles take 16 bytes in a 64-bit process and 8 in a 32-bit one.
/// </summary>
public nint Second;
} internal struct StringTable{   public unsafe char* Key;
/// <summary>
/// Key, Value and Label each pair a char* with their own int length field.
/// </summary>
public int KeyLength;
public unsafe char* Value;
public int ValueLength;
public unsafe char* Label;
public int LabelLength;
public int Count;
} internal struct TrustListInfo{   public int Size;
public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS Status;
public int Flags;
/// <summary>
/// Entries leads to TrustInfo, whose Elements lead to ChainElementInfo and then to a CERT_CONTEXT,
/// making three levels of pointer-to-pointer indirection.
/// </summary>
public unsafe QueryRewriting.TrustInfo** Entries;
} internal interface IEventWriter: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void WriteCounters(int start,int count,bool[] flags);
void WriteEntry(string name,string source,string target,int code,string owner,long size,string message);
void WriteSummary(string name,string source,string target,int code);
} internal interface IStatementWriter: QueryRewriting.IBoxRequestHandler,QueryRewriting.IStreamWriter2{   void WriteStatement(string name,string source,int code,string owner,long size,string created,string modified,string detail,string message,bool flag,bool isFinal,int count);
void WriteCounters(int start,int count,bool[] flags);
void WriteProgress(string name,int position,int total);
void WriteOption(string name,string source,string target,bool flag,int code);
void WriteLink(string name,string source,string target,string detail,string message);
void WriteFooter(string message);
} internal interface IFileOperator{   void CreateFolder(string path);
void DeleteFolder(string path);
void CopyFile(string source,string target,string options,bool overwrite);
void OpenFile(string path);
void SetAttribute(int attribute,string path);
void ListFiles(string path,string[] names);
void RenameFile(string path);
void MoveFile(string path);
void LockFile(string path);
void LinkFile(string source,string target);
void MoveTree(string source,string target,string options,bool overwrite);
void CompareFiles(string source,string target);
} internal interface IPathFilter{   bool Matches(string path);
} public interface IOutputSink{   int GetCount();
/// <summary>
/// IChainBuilder appears in this public interface's signatures, so it must be public as well.
/// </summary>
bool IsSupported(int level,QueryRewriting.IChainBuilder builder);
/// <summary>
/// Log(level, builder, "text") binds here with an empty args array, while passing an Exception as
/// the third argument picks the exact-match exception overload instead.
/// </summary>
void Log(int level,QueryRewriting.IChainBuilder builder,string format,params object[] args);
void WriteBlock(int level,QueryRewriting.IChainBuilder builder,byte[] data,int offset,int count);
void Log(int level,QueryRewriting.IChainBuilder builder,System.Exception exception);
} internal interface IHandleTable{   QueryRewriting.ColumnBinding GetHandleAt(int index);
void ReleaseHandle(int index);
} internal struct SecurityHeader{   public uint Size;
/// <summary>
/// The marshaled layout is Size at 0 to 3, Flags at 4 and 5, Reserved at 6 and 7, and the array at
/// 8 to 15, for 16 bytes.
/// </summary>
public ushort Flags;
public ushort Reserved;
/// <summary>
/// ByValArray with SizeConst=8 marshals the array inline as 8 bytes rather than as a pointer.
/// </summary>
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray,SizeConst=8)]
public byte[] Data;
} internal struct ShortTriple{   public short Offset;
/// <summary>
/// A short and two ushorts give 6 bytes with 2-byte alignment.
/// </summary>
public ushort Width;
public ushort Height;
} internal struct ExtendedHeader{   public short Bias;
/// <summary>
/// Six 2-byte fields fill offsets 0 to 11, so Bottom lands 4-aligned at 12, for 16 bytes in total.
/// </summary>
public ushort Flags;
public ushort Reserved;
public ushort Left;
public ushort Top;
public ushort Right;
public uint Bottom;
} internal struct ColorBlock{   public byte Red;
/// <summary>
/// Three bytes plus a 16-byte inline array give a 19-byte marshaled size, since nothing needs more
/// than 1-byte alignment.
/// </summary>
public byte Green;
public byte Blue;
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray,SizeConst=16)]
public byte[] Padding;
} internal struct WordTriple{   public ushort Hours;
/// <summary>
/// Three ushorts make 6 bytes, with no padding.
/// </summary>
public ushort Minutes;
public ushort Seconds;
}
}
