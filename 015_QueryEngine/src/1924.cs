/*
 * Declares shared contracts for the query engine and for its transport and certificate layers. It
 * holds structs that mirror native certificate and crypto-provider memory, and key interfaces
 * split by RSA, EC and DSA and by public or private side. It also holds socket and stream
 * contracts with event callbacks, output sinks for text, records and blocks, and the row, node,
 * schema and document interfaces the query code passes between stages. No member here has a body,
 * so all behavior comes from implementing classes, while this file fixes only signatures,
 * inheritance and field layout. Several pairs of interfaces carry identical members yet stay
 * separate, unrelated types.
 */
namespace QueryEngine {
    /// <summary>
    /// Groups one certificate's native context pointer, its trust status, a handle and two chain
    /// pointers in a single value. C# lays out struct fields sequentially by default, so the
    /// declared order is the memory order seen through any pointer to this struct, and moving a
    /// field shifts the offset of every field after it.
    /// </summary>
    internal struct CertificateInfo {
        public int Flags;
        /// <summary>
        /// The struct holds only the address, so copying a CertificateInfo copies the pointer and
        /// not the context, and both copies then refer to the same native object.
        /// </summary>
        public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT* CertContext;
        public nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS TrustStatus;
        /// <summary>
        /// nint is pointer-sized, 4 bytes in a 32-bit process and 8 in a 64-bit one, so the offsets
        /// of ChainFirst and the fields after it differ between the two.
        /// </summary>
        public nint Handle;
        public unsafe AU* ChainFirst;
        public unsafe AU* ChainLast;
        /// <summary>
        /// C# char is a 16-bit UTF-16 unit, so Subject addresses two-byte characters, and Subject +
        /// 3 points 6 bytes past Subject.
        /// </summary>
        public unsafe char* Subject;
    }

    /// <summary>
    /// Describes a character buffer in unmanaged memory by a pointer plus three counters. Length is
    /// a signed int while Capacity and Offset are unsigned, so by C# promotion rules a comparison
    /// between Length and either of them is done in long arithmetic rather than wrapping, and a
    /// negative Length compares below any capacity.
    /// </summary>
    internal struct NativeString {
        public int Length;
        public uint Capacity;
        public uint Offset;
        /// <summary>
        /// Arithmetic on char* steps in two-byte units, so Buffer + 5 addresses the byte 10 past
        /// Buffer.
        /// </summary>
        public unsafe char* Buffer;
    }

    /// <summary>
    /// Holds pointers to arrays of certificate contexts, handles and sizes beside plain counters
    /// and status words. Nothing in the struct ties a counter to an array, so the length of each
    /// array depends on the code that fills the struct.
    /// </summary>
    internal struct CertificateStore {
        public uint StoreFlags;
        public uint CertCount;
        /// <summary>
        /// CertList is a pointer to pointers, so CertList[i] reads the i-th address and needs one
        /// more dereference to reach a CERT_CONTEXT.
        /// </summary>
        public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT** CertList;
        /// <summary>
        /// A void* can't be dereferenced or indexed until it is cast to a typed pointer.
        /// </summary>
        public unsafe void* Provider;
        public uint EncodingType;
        /// <summary>
        /// Like CertList, Handles is a double pointer, and each element read from it is itself an
        /// untyped address.
        /// </summary>
        public unsafe void** Handles;
        public uint HandleCount;
        public unsafe uint* Sizes;
        public int ErrorCode;
        public int StatusCode;
        public int Reserved;
        public uint OpenFlags;
        public uint Version;
        public uint ItemCount;
    }

    /// <summary>
    /// Its fields are internal rather than public, which leaves the layout unchanged but limits
    /// direct field access to this assembly. With sequential layout Size sits at offset 0 and
    /// Version at 4, and Handle follows at offset 8 in both 32-bit and 64-bit processes, but it
    /// takes 4 bytes in the first and 8 in the second, which shifts Algorithm and everything after
    /// it.
    /// </summary>
    internal struct AlgorithmInfo {
        internal int Size;
        internal int Version;
        internal nint Handle;
        internal nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER Algorithm;
        internal unsafe void* Parameters;
        internal int KeyLength;
        internal int Flags;
    }

    /// <summary>
    /// Pairs an unsigned size word, placed first, with a Certificate field declared directly as a
    /// member rather than through a pointer as in CertificateInfo.
    /// </summary>
    internal struct ChainElement {
        public uint Size;
        public AU Certificate;
    }

    /// <summary>
    /// Carries three character pointers, each followed by an int length, plus a flags word. A char*
    /// carries no bounds of its own, so the paired length is the only size information this struct
    /// keeps for each pointer.
    /// </summary>
    internal struct ParsedFields {
        public unsafe char* Name;
        public int NameLength;
        public unsafe char* Value;
        public int ValueLength;
        public unsafe char* Extra;
        public int ExtraLength;
        public int Flags;
    }

    /// <summary>
    /// GetLength returns long while Write takes an int count, so a sink can report a running total
    /// larger than any single Write could pass. ToArray returns one byte[], and a .NET array is
    /// limited to about int.MaxValue elements.
    /// </summary>
    internal interface IBufferSink {
        void Write(byte[] buffer, int offset, int count);

        byte[] ToArray();

        long GetLength();
    }

    /// <summary>
    /// ReportError carries a code together with a message and SetErrorCode carries a code alone.
    /// The contract doesn't say whether one calls the other, so callers that need both effects call
    /// both.
    /// </summary>
    internal interface IErrorSink {
        void ReportError(int code, string message);

        void SetErrorCode(int code);
    }

    /// <summary>
    /// HasItems and GetItems are separate members, so the type itself doesn't guarantee that
    /// HasItems matches GetItems().Length being non-zero.
    /// </summary>
    internal interface IStringListSource {
        string[] GetItems();

        bool HasItems();
    }

    /// <summary>
    /// Has the same five members as ILogWriter further down, but the two are distinct types: an
    /// object implementing one converts to the other only if its class declares both.
    /// </summary>
    internal interface ILogSink {
        void LogInfo(string message);

        void LogWarning(string message);

        void Log(int level, string message);

        void LogError(string message);

        void LogDebug(string message);
    }

    /// <summary>
    /// Extends RsaPublicPart, so a full RSA key also satisfies the public contract and KeyMaterial,
    /// and adds the private exponent, the two primes and the exponent and coefficient values of
    /// RSA's Chinese-remainder form. It doesn't extend RsaPrivatePart or KeyPairHandle, so a full
    /// key is accepted where those are required only if its class declares them too.
    /// </summary>
    internal interface RsaFullKey : RsaPublicPart, KeyMaterial, IKeyProvider, IModulusSource {
        /// <summary>
        /// RsaPrivatePart declares the same signature, so a class implementing both interfaces can
        /// satisfy both declarations with one public method.
        /// </summary>
        BigNumber GetPrivateExponent();
        BigNumber GetPrimeP();
        BigNumber GetPrimeQ();
        BigNumber GetExponentP();
        BigNumber GetExponentQ();
        BigNumber GetCoefficient();
    }

    /// <summary>
    /// The public RSA side: the modulus comes through IModulusSource, the exponent from here, and
    /// the encoded bytes through IKeyProvider.
    /// </summary>
    internal interface RsaPublicPart : KeyMaterial, IKeyProvider, IModulusSource {
        BigNumber GetPublicExponent();
    }

    internal interface IEcParamsSource {
        EcKeyParams GetCurveParams();
    }

    /// <summary>
    /// GetDomainParams returns an ICertReader, so DSA keys expose prime, subprime and generator
    /// through that interface rather than as members of their own.
    /// </summary>
    internal interface IDomainParamsSource {
        ICertReader GetDomainParams();
    }

    internal interface IModulusSource {
        BigNumber GetModulus();
    }

    /// <summary>
    /// The private RSA side extends KeyPairHandle where the public side extends KeyMaterial, and it
    /// exposes only the modulus and the private exponent, without the Chinese-remainder values
    /// RsaFullKey adds.
    /// </summary>
    internal interface RsaPrivatePart : KeyPairHandle, IKeyProvider, IModulusSource {
        BigNumber GetPrivateExponent();
    }

    /// <summary>
    /// GetPublicValue returns one BigNumber, while EcPrivateValue.GetPublicPoint returns an
    /// EcPoint, so the two EC sides hand out the public key in different types.
    /// </summary>
    internal interface EcPublicPoint : KeyMaterial, IKeyProvider, IEcParamsSource {
        BigNumber GetPublicValue();
    }

    /// <summary>
    /// Public DSA side: a KeyMaterial with one public BigNumber and domain parameters from
    /// IDomainParamsSource.
    /// </summary>
    internal interface DsaPublicValue : IDomainParamsSource, KeyMaterial, IKeyProvider {
        BigNumber GetPublicValue();
    }

    internal interface EcPrivateValue : KeyPairHandle, IKeyProvider, IEcParamsSource {
        EcPoint GetPublicPoint();
    }

    /// <summary>
    /// Private DSA side: like DsaPrivateValue's RSA and EC counterparts it extends KeyPairHandle
    /// rather than KeyMaterial.
    /// </summary>
    internal interface DsaPrivateValue : IDomainParamsSource, KeyPairHandle, IKeyProvider {
        BigNumber GetPrivateValue();
    }

    /// <summary>
    /// Returned by IDomainParamsSource.GetDomainParams; all three members return BigNumber values.
    /// </summary>
    internal interface ICertReader {
        BigNumber GetPrime();
        BigNumber GetSubprime();
        BigNumber GetGenerator();
    }

    /// <summary>
    /// Every key interface in this file extends IKeyProvider directly or through a base, so any of
    /// them can be asked for an encoded byte form.
    /// </summary>
    internal interface IKeyProvider {
        byte[] GetEncoded();
    }

    internal interface IPositionSource {
        long GetPosition();
    }

    /// <summary>
    /// ICryptoTransform already extends IDisposable, so listing IDisposable again adds no member.
    /// Implementers supply the transform members, Dispose, GetVector and SetVector.
    /// </summary>
    internal interface ICryptoBlockTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable {
        byte[] GetVector();

        void SetVector(byte[] vector);
    }

    /// <summary>
    /// A name-keyed string store, where GetNames lists the keys that GetValue and SetValue take.
    /// </summary>
    internal interface IAttributeStore {
        string[] GetNames();

        string GetValue(string name);

        void SetValue(string name, string value);
    }

    /// <summary>
    /// Gives one named entry four views through separate getters: a reader, writable settings, an
    /// attribute store and the path, plus validity and name lookups.
    /// </summary>
    internal interface IEntryContainer {
        string GetName();

        IEntryReader GetReader();

        IWritableSettings GetSettings();

        IAttributeStore GetAttributes();

        string GetPath();

        bool IsValid();

        bool Contains(string name);

        string GetProperty(string name);
    }

    /// <summary>
    /// Mixes name-keyed writes (SetValue, AddValue, Remove) with index-keyed ones (SetIndexed,
    /// SetCount, GetCount), raw byte writes and single-string getters, so one implementation backs
    /// both styles of access.
    /// </summary>
    internal interface IWritableSettings {
        void SetValue(string name, string value);

        void AddValue(string name, string value);

        void Clear();

        void SetIndexed(int index, string value);

        bool IsDirty();

        void SetCount(int count);

        int GetCount();

        void Remove(string name);

        void SetName(string name);

        void SetPath(string path);

        void WriteBytes(byte[] buffer, int offset, int count);

        void SetEnabled(bool enabled);

        string GetText();
    }

    /// <summary>
    /// Offers foreach enumeration through IEnumerable&lt;IEntry&gt; and its own cursor members
    /// (MoveNext, MoveTo, GetCurrent, Reset). These are separate from the enumerator that
    /// GetEnumerator returns, so the contract doesn't tie a foreach loop's position to the
    /// cursor's.
    /// </summary>
    internal interface IEntryCollection : System.Collections.Generic.IEnumerable<IEntry>, System.Collections.IEnumerable {
        bool MoveNext();
        bool MoveTo(int index);
        IEntry GetCurrent();
        IEntry GetFirst();
        void Attach(IDocumentNode node);
        void Reset();
        void SetError(ConnectionException error);
        IEntry GetNext();
        bool HasMore();

        /// <summary>
        /// Page size, offset and total are plain int getter and setter pairs, so the paging window
        /// is whatever was last stored, and nothing here checks them against one another.
        /// </summary>
        int GetPageSize();
        void SetPageSize(int size);

        int GetOffset();
        void SetOffset(int offset);

        int GetTotal();
        void SetTotal(int total);
    }

    /// <summary>
    /// Addresses values by name, by position, or by either plus a value index, so one name can hold
    /// several values (GetCount, GetValues, AddValue, SetValues). GetTable and GetList expose a
    /// non-generic Hashtable and ArrayList, whose items come back as object and need casts.
    /// </summary>
    internal interface IEntry {
        string GetAttribute(string name);
        void SetAttribute(string name, string value);

        string GetValue(string name);

        string GetValue(string name, int index);

        int GetCount(string name);
        string[] GetNames();

        string[] GetValues(string name);
        void SetValue(string name, string value);

        /// <summary>
        /// Overloads differ by parameter type: SetValue(2, "x") binds to SetValue(int, string) by
        /// position, while SetValue("a", "x", 2) binds to the name-and-index form.
        /// </summary>
        void SetValue(string name, string value, int index);
        void SetValue(int position, string value);

        void SetValue(int position, string value, int index);
        void Remove(string name);

        void CopyFrom(IEntry source);

        void SetModified(bool modified);

        bool IsModified();

        /// <summary>
        /// SetTable and SetList take whole collections, so an implementation may keep the caller's
        /// instance, and later changes by the caller would then show through.
        /// </summary>
        System.Collections.Hashtable GetTable();
        void SetTable(System.Collections.Hashtable table);

        System.Collections.ArrayList GetList();
        void SetList(System.Collections.ArrayList list);

        int IndexOf(string name);

        void AddValue(string name, string value);

        void SetValues(string name, System.Collections.ArrayList values);

        string GetValue(int position);

        string GetValue(int position, int index);

        int GetCount(int position);
    }

    /// <summary>
    /// Read-only access except SetText; every getter returns a string, a string array, an int, a
    /// bool or, for GetByteSource, a ByteStreamBase.
    /// </summary>
    internal interface IEntryReader {
        bool IsEmpty();
        bool Has(string name);

        string GetName();

        string[] GetNames();

        string GetValue(string name);

        string GetKind();

        string[] GetKeys();
        string GetText(string name);
        string GetPath();

        string GetVersion();

        string GetId();

        string GetKey(string name);

        string[] GetGroups();

        int GetCount();

        string GetTitle();
        string GetCategory();

        string GetMode();

        string[] GetList(string name);
        string GetSource();

        ByteStreamBase GetByteSource();

        string GetById(string id);

        string[] GetOptions();

        string[] GetOptionValues(string name);
        string GetOption(string name);
        string GetDefault(string name);
        string[] GetRequired();
        string[] GetOptional();

        string GetDescription();
        string GetUrl();
        void SetText(string text);
    }

    /// <summary>
    /// The one public type in this file, since every other type here is internal, so IValueHolder
    /// is the only contract here that code outside this assembly can implement or consume. GetValue
    /// returns object, so callers cast the result.
    /// </summary>
    public interface IValueHolder {
        object GetValue();

        bool HasValue();
    }

    /// <summary>
    /// Write returns an int, unlike WriteAll, WriteRange and the other members, which return
    /// nothing.
    /// </summary>
    internal interface IStreamWriter {
        int Write(byte[] buffer, int offset, int count);

        void WriteRange(byte[] buffer, int offset, int count, int start, int length);

        void WriteAll(byte[] buffer);
        void SetError(CryptoException error);

        void Flush();
        void SetAutoFlush(bool enabled);

        void Close();
    }

    /// <summary>
    /// A socket-style contract: endpoints, option getter and setter pairs, connection control
    /// (Connect, Disconnect, Shutdown, Send, Interrupt) and On* callbacks for connection events.
    /// Errors come in as CryptoException, and received data is handed to the IStreamProcessor set
    /// through SetProcessor.
    /// </summary>
    internal interface IFieldAccessor {
        object GetTag();
        void SetTag(object tag);

        string GetLocalHost();

        void SetLocalHost(string host);

        int GetLocalPort();
        void SetLocalPort(int port);

        string GetRemoteHost();
        void SetRemoteHost(string host);

        int GetRemotePort();
        void SetRemotePort(int port);

        bool IsReady();

        bool IsConnected();

        void SetConnected(bool connected);

        bool GetBlocking();

        void SetBlocking(bool enabled);

        /// <summary>
        /// Timeout is a long while ConnectTimeout, LingerTime and the keep-alive values are ints,
        /// so moving a timeout value from the first into one of the others needs an explicit
        /// narrowing cast.
        /// </summary>
        long GetTimeout();
        void SetTimeout(long timeout);

        bool GetReuseAddress();
        void SetReuseAddress(bool enabled);

        bool GetNoDelay();

        void SetNoDelay(bool enabled);

        bool GetUseIPv6();

        void SetUseIPv6(bool enabled);

        int GetIPVersion();
        void SetIPVersion(int version);

        bool GetDontRoute();

        void SetDontRoute(bool enabled);

        int GetConnectTimeout();
        void SetConnectTimeout(int timeout);

        bool GetBroadcast();

        void SetBroadcast(bool enabled);

        bool GetLingerEnabled();

        void SetLingerEnabled(bool enabled);

        int GetLingerTime();
        void SetLingerTime(int time);

        bool GetOutOfBandInline();

        void SetOutOfBandInline(bool enabled);

        bool GetDebug();

        void SetDebug(bool enabled);

        bool GetKeepAliveEnabled();

        void SetKeepAliveEnabled(bool enabled);

        int GetKeepAliveTime();
        void SetKeepAliveTime(int time);

        int GetKeepAliveInterval();
        void SetKeepAliveInterval(int interval);

        int GetReceiveBufferSize();
        void SetReceiveBufferOption(int size);

        int GetSendBufferSize();
        void SetSendBufferSize(int size);

        byte[] GetBuffer();
        void SetBuffer(byte[] buffer);

        int GetBufferLength();
        void SetBufferLength(int length);

        bool GetSsl();

        void SetSsl(bool enabled);

        bool GetAcceptData();

        void SetAcceptData(bool enabled);

        bool GetUseProxy();

        void SetUseProxy(bool enabled);

        bool GetSingleLine();

        void SetSingleLine(bool enabled);

        bool GetOverlapped();

        void SetOverlapped(bool enabled);
        void Connect();

        void Disconnect(bool force);
        void Shutdown(bool send, bool receive);

        void SendUrgentData(byte[] data);
        void Send(byte[] buffer, int offset, int count);

        void SendRange(byte[] buffer, int offset, int count, int flags);
        int GetBytesAvailable();
        void QueueData(byte[] data);

        void Interrupt();

        void SetProcessor(IStreamProcessor processor);

        IStreamProcessor GetProcessor();
        void ContinueReceive();

        void OnError(CryptoException error);
        void OnDisconnected(CryptoException error);

        void OnDataIn(byte[] data, bool endOfLine);

        void OnConnected(CryptoException error);

        void OnReadyToSend();

        void OnOutOfBand(int code, byte[] data);
    }

    internal interface IChunkWriter {
        void Write(byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// Configured through setters for writer, sink, host, name, certificate, validator, mode and
    /// timeout, and driven by Start and Stop(force). The type sets no order of calls, so whether a
    /// setter called after Start takes effect depends on the implementation.
    /// </summary>
    internal interface IStreamProcessor {
        bool IsActive();

        int Read(byte[] buffer, int offset, int count);
        void Write(byte[] buffer, int offset, int count);

        void WriteRange(byte[] buffer, int offset, int count, int flags);

        object GetState();
        object GetOwner();
        void SetWriter(IStreamWriter writer);
        void SetHost(string host);
        void SetName(string name);
        void SetSecure(bool secure);
        void SetCertificate(EncodedCertificate certificate);
        void SetState(object state);
        void SetTimeout(int timeout);
        void SetValidator(CwO validator);
        void SetActive(bool active);
        void SetClientMode(bool clientMode);
        void SetSink(IDataSink sink);

        void Start();
        void Stop(bool force);
    }

    /// <summary>
    /// Has the same members as IRawSink further down, but the two are unrelated types, and an
    /// object passes as both only if its class declares both.
    /// </summary>
    internal interface IRecordWriter {
        void WriteRecord(byte[] data, string name, string type, string value, int code, int flags);
        void WriteRecordFlagged(byte[] data, string name, string type, string value, bool flag);

        void WriteHeader(string name, int code, string value, int flags);

        void WriteStatus(int code, string message);

        void WriteLine(string text);
    }

    internal interface ICounter {
        int GetCount();
    }

    /// <summary>
    /// Same two members as IDataWriter, but a separate type. WriteData takes a bool[] of flags, so
    /// the count and meaning of the flags are agreed between caller and implementer, not fixed by
    /// the type.
    /// </summary>
    internal interface IDataSink {
        void WriteText(string text);

        void WriteData(byte[] data, string name, string type, string value, bool[] flags);
    }

    internal interface IPropertyAccessor {
        void SetName(string name);

        string GetName();

        void SetPort(int port);

        int GetPort();
        void SetTimeout(int timeout);

        int GetTimeout();

        void SetFlags(int flags);

        int GetFlags();

        void SetEnabled(bool enabled);

        bool IsEnabled();

        bool IsOpen();

        bool IsSecure();
        void SetCertificate(EncodedCertificate certificate);

        EncodedCertificate GetCertificate();
    }

    /// <summary>
    /// Adds one array-valued write, a code plus a string[], to the members inherited from
    /// IBulkWriter.
    /// </summary>
    internal interface IBulkListWriter : IBulkWriter {
        void WriteBulkArray(int code, string[] values);
    }

    /// <summary>
    /// Begin and End bracket Write calls, and the setters for code, final, masked, length, text and
    /// offset sit beside them. The interface enforces no order among these calls.
    /// </summary>
    internal interface IPacketSink {
        void SetCode(int code);
        void SetFinal(bool final);

        void SetPacket(CkP packet);

        void Begin();
        void SetMasked(bool masked);

        void Write(byte[] buffer, int offset, int count);

        void SetLength(int length);

        void End();

        void Reset();

        void SetText(string text);

        void SetOffset(long offset);
    }

    /// <summary>
    /// Reading counterpart with the same Begin, End, Reset and length members, plus a name match
    /// test and an enabled switch.
    /// </summary>
    internal interface IPacketReader {
        void SetEnabled(bool enabled);
        void Read(byte[] buffer, int offset, int count);

        void SetLength(int length);

        void Begin();

        void End();

        void SetName(string name);

        bool Matches(string name);

        void Reset();
        bool IsEnabled();
    }

    /// <summary>
    /// SaveCertificate and ImportCertificate take the same ten parameters in the same order. Keys
    /// can be fetched as raw bytes, as strings from the Export methods or as KeyMaterial, and
    /// GetNativeHandle and SetNativeHandle expose a pointer-sized handle.
    /// </summary>
    internal interface ICertificateStore {
        void SaveCertificate(string store, int storeType, int flags, int format, EncodedCertificate certificate, CertificateDetails details, NodeList chain, string password, int keyType, string subject);

        void ExportCertificates(CertificateSink sink);

        void ClearStore(string store);

        CertificateDetails FindCertificateByHash(string store, byte[] hash);
        CertificateDetails FindCertificate(string store, string subject);

        byte[] GetPrivateKeyBytes(string subject);

        EncodedCertificate[] GetCertificateChain(string subject);

        nint GetNativeHandle();

        int GetKeyType();
        string ExportPrivateKeyPem(string subject, string password);
        bool HasPrivateKey(string subject);

        string GetKeyLocation(string subject);

        KeyMaterial GetKeyMaterial(string subject, string password);

        string ExportPublicKeyPem(string subject, byte[] data);

        KeyPairHandle FindPublicKeyInfo(string subject, byte[] data);
        void ImportKeyPair(string publicKey, string privateKey, string password, int format);
        void ImportKeyData(byte[] data, string password, string subject, int format);
        void ImportCertificate(string store, int storeType, int flags, int format, EncodedCertificate certificate, CertificateDetails details, NodeList chain, string password, int keyType, string subject);

        void LoadKeyData(int format, byte[] data, string password);

        void ClearSource();

        void SetNativeHandle(nint handle);
        /// <summary>
        /// length is a long although data is a byte[], whose length is an int, and the result comes
        /// back as a string.
        /// </summary>
        string SignData(byte[] data, long length, int algorithm, int flags, string subject);
    }

    internal interface IBlockWriter {
        void Write(byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// Extends IDataSink, so anything taking an IDataSink also accepts an IRecordSink.
    /// WriteLongBlob pairs a long position with an int length.
    /// </summary>
    internal interface IRecordSink : IDataSink {
        void WriteCode(int code, string value);
        void WriteNamedValue(string name, int code, string value);
        void WriteNumbered(int number, string value);
        void WriteCount(int count);
        void WriteIndexed(int index, string value);
        void WritePair(string name, string value);
        void WriteTriple(int code, string name, string value);
        void WriteFlags(string name, bool[] flags);
        void WriteFullEntry(string name, string type, string value, string extra, string description, bool flag);
        void WriteOrdered(string name, int order, string value);
        void WriteLength(int length);
        void WriteLongBlob(int code, long position, int length, byte[] data);
    }

    /// <summary>
    /// Adds SetNext to IChunkWriter so that writers can be linked. The next link is typed as a
    /// plain IChunkWriter, so the last writer in a chain needn't implement SetNext.
    /// </summary>
    internal interface IChainedChunkWriter : IChunkWriter {
        void SetNext(IChunkWriter next);
    }

    /// <summary>
    /// Same members as IEncodedSink, but this one extends IDataSink and that one extends
    /// IDataWriter, so the two aren't interchangeable.
    /// </summary>
    internal interface IMessageSink : IDataSink {
        void WriteCode(int code, string value);
        void WriteNamedValue(string name, int code, string value);

        void WriteBytes(byte[] data, bool final);
        void WriteNumbered(int number, string value);
        void WriteIndexed(int index, string value);
        void Complete();
    }

    internal interface IProfileSource {
        void SetProfile(string name, string key, string value);

        Cyw GetProfile(string name, int index);
    }

    /// <summary>
    /// GetChild returns IProfileNode, so navigation from an IProfileRoot continues through the node
    /// contract, and only the root adds GetRoot.
    /// </summary>
    internal interface IProfileNode {
        IProfileNode GetChild(string name);

        Cyw GetProfile(string name, int index);
    }

    internal interface IProfileRoot : IProfileNode {
        OJN GetRoot();
    }

    /// <summary>
    /// Each string field is marshaled as a pointer to a null-terminated UTF-16 string (LPWStr).
    /// When the marshaler copies this struct to native memory, it allocates a native string for
    /// each non-null field and writes a null pointer for a null one. Because of these strings the
    /// struct isn't blittable, so it crosses to native code by copying, not by pinning.
    /// </summary>
    internal struct CryptProviderInfo {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string ProviderName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string ContainerName;
        public uint ProviderType;

        /// <summary>
        /// System.Guid sits inline as 16 bytes between the two uint and string fields.
        /// </summary>
        public System.Guid ProviderGuid;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string ReaderName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string CardName;
        public uint Flags;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string Pin;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string Description;
    }

    /// <summary>
    /// Two pointer-sized values, 8 bytes in total in a 32-bit process and 16 in a 64-bit one.
    /// </summary>
    internal struct HandlePair {
        public nint First;
        public nint Second;
    }

    /// <summary>
    /// Wraps a single nint, so its size equals a handle's, 4 or 8 bytes depending on process
    /// bitness.
    /// </summary>
    internal struct HandleHolder {
        public nint Handle;
    }

    /// <summary>
    /// Mirrors IFieldAccessor member for member in purpose, but reports errors as ServiceException
    /// and hands data to an IDataStream2, so an implementation of one doesn't satisfy the other.
    /// </summary>
    internal interface IObjectBag {
        object GetTag();
        void SetTag(object tag);

        string GetLocalHost();
        void SetLocalHost(string host);

        int GetLocalPort();
        void SetLocalPort(int port);

        string GetRemoteHost();
        void SetRemoteHost(string host);

        int GetRemotePort();
        void SetRemotePort(int port);

        bool IsReady();
        bool IsConnected();
        void SetConnected(bool connected);

        bool GetBlocking();
        void SetBlocking(bool enabled);

        long GetTimeout();
        void SetTimeout(long timeout);

        bool GetReuseAddress();
        void SetReuseAddress(bool enabled);

        bool GetNoDelay();
        void SetNoDelay(bool enabled);

        bool GetUseIPv6();
        void SetUseIPv6(bool enabled);

        int GetIPVersion();
        void SetIPVersion(int version);

        bool GetDontRoute();
        void SetDontRoute(bool enabled);

        int GetConnectTimeout();
        void SetConnectTimeout(int timeout);

        bool GetBroadcast();
        void SetBroadcast(bool enabled);

        bool GetLingerEnabled();
        void SetLingerEnabled(bool enabled);

        int GetLingerTime();
        void SetLingerTime(int time);

        bool GetOutOfBandInline();
        void SetOutOfBandInline(bool enabled);

        bool GetDebug();
        void SetDebug(bool enabled);

        bool GetKeepAliveEnabled();
        void SetKeepAliveEnabled(bool enabled);

        int GetKeepAliveTime();
        void SetKeepAliveTime(int time);

        int GetKeepAliveInterval();
        void SetKeepAliveInterval(int interval);

        int GetReceiveBufferSize();
        void SetReceiveBufferSize(int size);

        int GetSendBufferSize();
        void SetSendBufferSize(int size);

        byte[] GetBuffer();
        void SetBuffer(byte[] buffer);

        int GetBufferLength();
        void SetBufferLength(int length);

        bool GetSsl();
        void SetSsl(bool enabled);

        bool GetAcceptData();
        void SetAcceptData(bool enabled);

        bool GetUseProxy();
        void SetUseProxy(bool enabled);

        bool GetSingleLine();
        void SetSingleLine(bool enabled);

        bool GetOverlapped();
        void SetOverlapped(bool enabled);

        void Connect();
        void Disconnect(bool force);

        void Shutdown(bool send, bool receive);
        void SendUrgentData(byte[] data);

        void Send(byte[] buffer, int offset, int count);

        void SendRange(byte[] buffer, int offset, int count, int flags);
        int GetBytesAvailable();
        void QueueData(byte[] data);

        void Interrupt();
        void SetStream(IDataStream2 stream);

        IDataStream2 GetStream();

        void ContinueReceive();
        void OnError(ServiceException error);
        void OnDisconnected(ServiceException error);

        void OnDataIn(byte[] data, bool endOfLine);

        void OnConnected(ServiceException error);

        void OnReadyToSend();
        void OnOutOfBand(int code, byte[] data);
    }

    internal interface IDataWriter {
        void WriteText(string text);

        void WriteData(byte[] data, string name, string type, string value, bool[] flags);
    }

    /// <summary>
    /// Path, mode, buffer, timeout and overwrite settings as getter and setter pairs, with
    /// SigningParameters held alongside them.
    /// </summary>
    internal interface IFileSettings {
        void SetPath(string path);
        string GetPath();

        void SetMode(int mode);
        int GetMode();

        void SetBufferSize(int size);
        int GetBufferSize();

        void SetTimeout(int timeout);
        int GetTimeout();

        void SetOverwrite(bool overwrite);
        bool GetOverwrite();

        bool IsOpen();

        bool Exists();
        void SetSigning(SigningParameters parameters);
        SigningParameters GetSigning();
    }

    /// <summary>
    /// OnChange receives node, connection context and entry together, and Complete takes no
    /// arguments.
    /// </summary>
    internal interface IChangeListener {
        void OnChange(IDocumentNode node, IConnectionContext context, IEntry entry);

        void Complete();
    }

    /// <summary>
    /// Parallels IUpdateHandler: both have a Prepare method taking an IDocumentNode, a Perform
    /// method and ResolveTargets. The delete side adds batch and single-entry deletion and a
    /// skipped-record callback.
    /// </summary>
    internal interface IDeleteHandler {
        void PrepareDelete(IDocumentNode node);

        void PerformDelete();
        void ResolveTargets();

        void DeleteBatch(IEntry[] entries);

        void DeleteItem(IEntry entry);
        void OnRecordSkipped(IEntry entry);
    }

    internal interface IUpdateHandler {
        void PrepareUpdate(IDocumentNode node);

        void PerformUpdate();
        void ResolveTargets();
        /// <summary>
        /// value is typed object, so any value, boxed for value types, is formatted with the given
        /// format string.
        /// </summary>
        string FormatValue(object value, string format);
    }

    /// <summary>
    /// Matches the (sender, RowUpdatingEventArgs) shape used by ADO.NET data adapters for their
    /// row-updating event, where a handler can set e.Status to skip the current row or stop the
    /// update.
    /// </summary>
    internal delegate void RowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);

    /// <summary>
    /// Seven static string-to-int lookup tables declared without initializers. A static reference
    /// field starts as null, so a table read before it is assigned throws NullReferenceException.
    /// The fields aren't readonly, so any code in the assembly can replace a whole table, and a
    /// Dictionary isn't safe for writes concurrent with other access.
    /// </summary>
    internal sealed class QueryTables {
        internal static System.Collections.Generic.Dictionary<string, int> KeywordMap;
        internal static System.Collections.Generic.Dictionary<string, int> OperatorMap;
        internal static System.Collections.Generic.Dictionary<string, int> FunctionMap;
        internal static System.Collections.Generic.Dictionary<string, int> TypeMap;
        internal static System.Collections.Generic.Dictionary<string, int> CollationMap;
        internal static System.Collections.Generic.Dictionary<string, int> HintMap;
        internal static System.Collections.Generic.Dictionary<string, int> ErrorMap;
    }

    internal delegate void RowUpdatedHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);

    internal interface IPagedFetcher {
        void ConfigurePaging(IDocumentNode node);
        void ExecuteFetch();

        void FetchPage();
    }

    /// <summary>
    /// A value type holding string and Type references, so copies share those objects.
    /// default(IndexDescriptor) has null strings, a null ValueType and Ordinal 0.
    /// </summary>
    internal struct IndexDescriptor {
        public string Name;
        public string Table;
        public string Column;
        public int Ordinal;
        public System.Type ValueType;
        public string Collation;
    }

    /// <summary>
    /// Initialize and BeginRows both take an IDocumentNode, ObserveRow and ProcessRow both take an
    /// IEntry, and three bool queries report the processor's state.
    /// </summary>
    internal interface IRowProcessor {
        void Initialize(IDocumentNode node);
        void ObserveRow(IEntry entry);
        void ProcessRow(IEntry entry);
        bool IsEnabled();
        bool HasPendingOutput();
        bool IsEmptyOutput();
        void BeginRows(IDocumentNode node);
    }

    /// <summary>
    /// Seek takes a long offset with a SeekPosition origin, while SeekTo takes an int, so SeekTo
    /// can't reach positions past 2,147,483,647 bytes. Advance and Rewind take long counts.
    /// </summary>
    internal interface IDataStream : ICloseable {
        bool CanSeek();
        bool CanRead();
        bool CanWrite();
        bool IsOpen();
        bool SupportsPosition();

        void Seek(long offset, SeekPosition origin);

        int ReadBuffer(byte[] buffer);
        int ReadBlock(byte[] buffer, int offset, int count);
        void WriteAll(byte[] buffer);
        void WriteBlock(byte[] buffer, int offset, int count);
        void Advance(long count);

        void Rewind(long count);

        void SeekTo(int position);

        void Reset();
        void Close();
        void Flush();

        long Remaining();
    }

    internal interface IExtendedPairWriter : Jy, IExtendedFileWriter {
        void WritePair(string name, string value);
    }

    /// <summary>
    /// QueryAsync returns nothing and delivers its results through IQueryCallback.OnResults, while
    /// Query returns the IEntry array directly.
    /// </summary>
    internal interface IAsyncQuery {
        void QueryAsync(string query, IEntry parameters, IQueryCallback callback);

        IEntry[] Query(string query, IEntry parameters);
    }

    internal interface IQueryCallback {
        void OnResults(IEntry[] results);
    }

    internal interface ITripleSource {
        object GetFirst();
        object GetSecond();
        object GetThird();
    }

    internal interface IDocumentHandler {
        void Begin(IDocumentNode node);
        void End(IDocumentNode node);
    }

    /// <summary>
    /// Same members as TableSinkBase further down, but unrelated to it by inheritance.
    /// </summary>
    internal interface ITableSink {
        void AddRow(IDocumentNode node);
        void AddRows(Off<IEntry> rows);
    }

    internal interface IFieldWriter {
        void WriteIndexed(int index, string value);

        void WriteNamed(string name, int code, string value);

        void WriteNumbered(int number, string value);

        void WriteEntry(int code, string value);
        void WritePair(string name, string value);

        void WriteTriple(int code, string name, string value);
        void WriteFlags(string name, bool[] flags);
        void WriteFullEntry(string name, string type, string value, string extra, string description, bool flag);

        void WriteEntryData(byte[] data, string name, string type, string value, bool[] flags);

        void WriteTag(string tag);
        void WriteLength(int length);
        void WriteCount(int count);

        void WriteOrdered(string name, int order, string value);

        void WriteBlob(int code, byte[] data, int offset, int count);
    }

    /// <summary>
    /// Writes into a caller-supplied TextBuilder instead of returning a string, so several
    /// appenders can add to one builder in turn.
    /// </summary>
    internal interface ISqlAppender {
        void Append(TextBuilder builder);
        void AppendWithAlias(TextBuilder builder, string alias);
    }

    internal interface IRowCounter {
        void CountRow(IDocumentNode node);
    }

    internal interface TableSinkBase {
        void AddRow(IDocumentNode node);
        void AddRows(Off<IEntry> rows);
    }

    /// <summary>
    /// Both members take an INode, so a caller can call CanExtract before Extract.
    /// </summary>
    internal interface ITermExtractor {
        ITerm Extract(INode node);
        bool CanExtract(INode node);
    }

    internal interface IClauseComparer {
        bool AreEqual(IQueryClause left, IQueryClause right);
    }

    internal interface INodeComparer {
        bool AreEqual(INode left, INode right);
    }

    /// <summary>
    /// Locate takes a row and NextMatch returns one row per call.
    /// </summary>
    internal interface IRowBuffer {
        void Insert(ValueKey row);
        void Locate(ValueKey row);

        ValueKey NextMatch();
        int GetEntryCount();

        void ClearAll();
    }

    internal interface INameMapper {
        string Map(string name);

        string[] GetNames();
    }

    internal interface IPlanSource {
        Off<OPI> GetPlans();

        void Clear();
    }

    internal interface ICellSource {
        object GetCell(int row, int column);
    }

    internal delegate void CertificateHandler(ExecutionContext context);

    internal interface FeedSource {
        void SetPathSuffix(string suffix);

        void ReadFeed(ExecutionContext context, bool metadataOnly);

        OperationInfo GetInfo(ExecutionContext context);
    }

    internal delegate bool CertificateFilter(ConnectionException error, ExecutionContext context);

    internal interface ICompilable {
        void AttachElseBlock(NavigatorNode node);
    }

    /// <summary>
    /// Execute, Submit and Query grow by one argument per overload (input, runner, output, extra),
    /// and Execute, Query and OpenCursor also have IStatementBuilder forms. A call such as
    /// Execute(null) or Query(null, entry) doesn't compile, because both the string and the
    /// IStatementBuilder overloads accept null, so a null must be cast to pick one.
    /// </summary>
    internal interface IDocumentNode {
        IEntry GetRoot();

        IEntry GetCurrent();
        IEntry GetParentEntry();

        int GetCount(string name);

        string GetValue(string name);

        string GetValue(string name, int index);

        void SetValue(string name, string value);

        void SetValue(string name, string value, int index);
        void Remove(string name);

        IEntry CreateEntry();

        void Clear();
        void AddValue(string name, string value);

        string GetAttribute(string name);
        void Execute(string command);

        void Execute(string command, IEntry input);

        void Execute(string command, IEntry input, IScriptRunner runner);

        void Execute(string command, IEntry input, IScriptRunner runner, IEntry output);

        void Execute(string command, IEntry input, IScriptRunner runner, IEntry output, IEntry extra);
        void Submit(string command);

        void Submit(string command, IEntry input);

        void Submit(string command, IEntry input, IScriptRunner runner);

        void Submit(string command, IEntry input, IScriptRunner runner, IEntry output);

        void Submit(string command, IEntry input, IScriptRunner runner, IEntry output, IEntry extra);

        IEntry[] Query(string command, IEntry input);

        IEntry[] Query(string command, IEntry input, IEntry output);
        object GetObject(string name);

        void Execute(IStatementBuilder statement);
        void Execute(IStatementBuilder statement, IEntry input);

        void Execute(IStatementBuilder statement, IEntry input, IScriptRunner runner);

        void Execute(IStatementBuilder statement, IEntry input, IScriptRunner runner, IEntry output);

        IEntry[] Query(IStatementBuilder statement, IEntry input);

        IEntry[] Query(IStatementBuilder statement, IEntry input, IEntry output);

        object GetProperty(string name);
        void SetProperty(string name, object value);

        /// <summary>
        /// OpenCursor returns an IEntryCollection, which can be walked or paged, while Query
        /// returns a finished IEntry array.
        /// </summary>
        IEntryCollection OpenCursor(IStatementBuilder statement, IEntry input);

        IEntryCollection OpenCursor(string command, IEntry input);
    }

    internal interface ExpressionRewriterBase {
        bool MatchesReference(ITerm term, ITerm reference);
        ITerm ReplaceReferences(ITerm term, ITerm replacement);
    }

    internal interface ISpecAnalyzer {
        void Analyze(ColumnSpec spec, IQueryResolver resolver);
    }

    /// <summary>
    /// GetColumns takes catalog, schema and table as three separate strings.
    /// </summary>
    internal interface IQueryResolver {
        ColumnDefinition[] GetColumns(string catalog, string schema, string table);
    }

    /// <summary>
    /// IRowGroup, IRowBucket and IRowCursor each extend ValueKey, so each is a list of INodeItem
    /// with ValueKey's members. IRowGroup's CompareTo is its own method, not IComparable&lt;T&gt;,
    /// so default sorting won't use it without an explicit comparer.
    /// </summary>
    internal interface IRowGroup : ValueKey, System.Collections.Generic.IList<INodeItem>, System.Collections.Generic.ICollection<INodeItem>, System.Collections.Generic.IEnumerable<INodeItem>, System.Collections.IEnumerable {
        int CompareTo(IRowGroup other);

        IRowGroup Clone();

        void Merge(IRowGroup other);
    }

    /// <summary>
    /// Inherits Put and Lookup from IMultiMap and declares Add and Get as well, so an implementer
    /// supplies both pairs.
    /// </summary>
    internal interface ITreeIndex : IMultiMap<INodeList, IRowBucket> {
        void Add(INodeList key, IRowBucket bucket);
        IRowBucket Get(INodeList key);

        bool IsEmpty();
        void RemoveAll(Off<INodeList> keys);
    }

    internal interface IIndexSlot {
        int GetGroupOrdinal();
        void SetGroupOrdinal(int ordinal);

        void AddColumn(IAttributeNode column);
        Off<IAttributeNode> AsColumnList();
    }

    internal interface IRowBucket : ValueKey, System.Collections.Generic.IList<INodeItem>, System.Collections.Generic.ICollection<INodeItem>, System.Collections.Generic.IEnumerable<INodeItem>, System.Collections.IEnumerable {
        bool IsFull();
        void Reset();

        INodeList GetKey();
    }

    internal interface ExpressionContext {
        ParameterList GetParameters();

        ConditionAnalyzer GetContext();

        int GetOrdinal();

        QueryParameter2 FindParameter(string name);

        IQueryClause GetRowSchema();

        Emitter GetMetadata();

        CacheSettings GetCatalog();
    }

    /// <summary>
    /// Put takes one value and Lookup returns one TValue, and GetKeys and GetValues expose the
    /// contents as ICollection views.
    /// </summary>
    internal interface IMultiMap<TKey, TValue> {
        void Put(TKey key, TValue value);
        TValue Lookup(TKey key);

        System.Collections.Generic.ICollection<TValue> GetValues();

        System.Collections.Generic.ICollection<TKey> GetKeys();
        void Clear();
    }

    /// <summary>
    /// Paired with ChildItem&lt;T&gt;: ChildItem.Accept passes itself to a visitor typed on the
    /// same T.
    /// </summary>
    internal interface NodeVisitor<TResult, TItem> {
        TResult Visit(ChildItem<TItem> item, TItem value);
    }

    /// <summary>
    /// Ranked tree node: GetChild indexes children, and IsLeaf tells whether any exist.
    /// </summary>
    internal interface IRankedItem : INodeItem {
        IRankedItem GetChild(int index);

        int GetRank();

        bool IsLeaf();
    }

    internal interface IRowCursor : ValueKey, System.Collections.Generic.IList<INodeItem>, System.Collections.Generic.ICollection<INodeItem>, System.Collections.Generic.IEnumerable<INodeItem>, System.Collections.IEnumerable {
        void ResetCursor();

        ValueKey MoveNextItem();
        void AddItem(ValueKey row);

        /// <summary>
        /// object.GetHashCode already satisfies this member for every class, so declaring it here
        /// only puts the hash into the contract. An override should stay consistent with Equals, as
        /// hashed collections require.
        /// </summary>
        int GetHashCode();
    }

    /// <summary>
    /// GetValueFromRow and GetValueAt both read from a ValueKey row, while GetValueOrNull and
    /// SetValueCore work without one. The many Is* flags are independent bool members.
    /// </summary>
    internal interface IElementNode : IValueNode {
        string GetKey();

        IElementNode GetParent();
        void Link(ChainLink first, ChainLink second);

        Off<ChainLink> GetDependencies();

        bool HasExpression();
        bool IsRequired();
        bool IsKey();
        bool IsWritable();
        bool IsUnique();
        bool IsNullableFlag();
        bool IsAutoIncrement();
        bool IsReadOnly();
        void SetIndex(ITreeIndex index);
        string GetColumnName();

        string GetQualifiedName();

        int GetSortOrdinal();
        void SetSortOrdinal(int ordinal);

        int GetLength();
        void SetLength(int length);

        ColumnDefinition CreateColumnRef(int table, int column);
        void Resolve(ISchemaTable table);

        INodeItem GetValueFromRow(ValueKey row);

        INodeItem GetValueAt(ValueKey row);

        IElementNode[] AsArray();

        bool IsEquivalentTo(IElementNode other);
        void SetValueCore(INodeItem value);

        INodeItem GetValueOrNull();
    }

    internal interface IValueNode {
        void Visit(object value);

        bool MatchesKey(object key);

        bool MatchesAny(Off<object> keys);
    }

    /// <summary>
    /// INodeArray is both a list of INodeItem and itself an INodeItem, so arrays can hold other
    /// arrays as items.
    /// </summary>
    internal interface INodeArray : System.Collections.Generic.IList<INodeItem>, System.Collections.Generic.ICollection<INodeItem>, System.Collections.Generic.IEnumerable<INodeItem>, System.Collections.IEnumerable, INodeItem {
        int GetCount();

        INodeItem GetAt(int index);
        void Append(INodeItem item);

        int CompareTo(INodeArray other);
    }

    internal interface INodeItem {
        object GetPayload();

        void SetPayload(object payload);
        void ClearPayload(object payload);

        bool IsEmpty();

        int CompareWith(INodeItem other);
        int GetDefaultRank();

        int GetSentinel();
    }

    internal interface AliasedNode : ChainLink, IElementNode, IValueNode, INodeItem {
        void Bind(ValueKey row, int index, bool alias);

        bool IsBound();
        bool IsAliased();

        ValueKey GetBoundRow();
    }

    /// <summary>
    /// AliasedNode, IConditionNode and IAttributeNode all extend ChainLink, so each is also an
    /// IElementNode, an IValueNode and an INodeItem.
    /// </summary>
    internal interface ChainLink : IElementNode, IValueNode, INodeItem {
        bool IsPseudoColumn();
        bool IsPseudoCore();
    }

    /// <summary>
    /// GetCount and GetWidth are separate from ICollection.Count, so an implementation provides all
    /// three. Copy returns a new key, while CopyFrom fills this one from a source.
    /// </summary>
    internal interface ValueKey : System.Collections.Generic.IList<INodeItem>, System.Collections.Generic.ICollection<INodeItem>, System.Collections.Generic.IEnumerable<INodeItem>, System.Collections.IEnumerable {
        int GetCount();
        int GetWidth();
        int GetKeyHash();

        INodeItem GetAt(int index);
        void Append(INodeItem item);
        void Detach(INodeItem item);

        ValueKey Copy();

        int GetVersion();
        void CopyFrom(ValueKey source);
    }

    internal interface ReporterBase : IStatementVisitor {
        void WriteColumnMetadata(ExecutionContext context);

        void WritePayload(ExecutionContext context, ConnectionException error);
        void WriteHeader(ExecutionContext context);
    }

    internal interface ScriptElement {
        void ApplyTo(ExecutionContext context);

        void WriteTo(ICodeWriter writer);
        string GetDisplayName();
    }

    /// <summary>
    /// Render's three overloads differ only in the second parameter (string[], IEntry, string), so
    /// Render(name, null, values) doesn't compile until the null is cast to one of those types.
    /// </summary>
    internal interface ITemplateStore {
        void Load(string path);

        void Register(string name, string key, string value);

        string Render(string name, string[] keys, string[] values);

        string Render(string name, IEntry entry, string[] values);

        string Render(string name, string text, string[] values);

        IEntry GetEntry(string name);
        void SetEntry(string name, IEntry entry);
    }

    /// <summary>
    /// Report(null) with one argument doesn't compile, since it matches both the Exception and the
    /// string overload.
    /// </summary>
    internal interface IErrorReporter {
        void Report(System.Exception error);
        void Report(string message);
        void Report(string code, string message);
    }

    internal interface IEntryFormatter {
        string Format(IEntry entry, string[] columns);

        string GetContentType();
    }

    /// <summary>
    /// Clause lists are stored and read per level number through GetClauses and SetClauses. Offset
    /// and limit are plain int getter and setter pairs.
    /// </summary>
    internal interface ISchemaTable {
        bool IsResolved();

        Off<IQueryClause> GetClauses(int level);
        Off<IElementNode> GetColumns();
        Off<IElementNode> GetKeyColumns();
        Off<IElementNode> GetComputedColumns();
        int GetColumnCount();

        ExpressionContext GetContext();

        Off<IAttributeNode> FindColumns(string name);
        void SetRange(int start, int end);

        FilterEntry GetFilter(IQueryClause clause, int index);

        ColumnCheck[] GetChecks(bool strict, IQueryClause clause, bool includeKeys, IConnectionContext context);

        ParameterList GetParameters(IQueryClause clause);
        void SetClauses(int level, Off<IQueryClause> clauses);
        void SetResolved(bool resolved);

        void Initialize(ExpressionContext context, IRecordLoader loader);

        void SetGroups(GroupedColumnMap<string, IIndexSlot> groups, bool distinct);

        void Configure(bool distinct, bool grouped, Off<IQueryClause> clauses, AliasMap<string, Off<ColumnDefinition>> aliases, ColumnDefinition[] columns, int count);
        void SetOffset(int offset);
        int GetOffset();
        void SetLimit(int limit);
        int GetLimit();

        bool Contains(IQueryClause clause);

        IRecordLoader GetLoader();
    }

    internal interface IStatementContext {
        /// <summary>
        /// Takes offset, limit, page size and page count in one call, all as ints.
        /// </summary>
        void SetPaging(int offset, int limit, int pageSize, int pageCount);

        IRowSource AsOperator();

        int GetRowsCount();

        void Open(ISchemaTable table, int mode, ColumnDefinition[] columns);

        void ReleaseCursor(bool force);

        void SetParent(IStatementContext parent);

        bool EnablePrefetch(bool enabled);

        Off<ValueKey> ExecuteBatch(Off<ValueKey> rows);

        Off<ValueKey> CollectRows();

        int GetColumnCount();

        ColumnDefinition[] GetColumns();

        bool TryAdvance(bool wait);
        bool CanSuspend();

        void ApplyPolicy(IValueSink sink);

        ValueKey PadRow(ValueKey row);
    }

    /// <summary>
    /// Sort returns an INodeList rather than void, so callers use the returned list, and whether
    /// that is the same object is left to the implementation.
    /// </summary>
    internal interface INodeList : INodeArray, System.Collections.Generic.IList<INodeItem>, System.Collections.Generic.ICollection<INodeItem>, System.Collections.Generic.IEnumerable<INodeItem>, System.Collections.IEnumerable, INodeItem {
        bool IsSorted();
        INodeList Sort(bool descending);
    }

    internal interface IConditionNode : ChainLink, IElementNode, IValueNode, INodeItem {
        OrderSpec GetOrder();

        IReferenceCondition GetCondition();
    }

    internal interface IRowSource {
        Off<ValueKey> GetRows();
    }

    /// <summary>
    /// Build takes parallel key and value arrays, so the two arrays are expected to match index for
    /// index.
    /// </summary>
    internal interface ISearchPattern {
        string Build(string[] keys, string[] values);

        string GetPattern();
    }

    /// <summary>
    /// Shares Format(entry, columns) and GetContentType with IEntryFormatter but doesn't extend it,
    /// and adds a one-argument Format and GetExtension.
    /// </summary>
    internal interface FeedFormatter {
        string Format(IEntry entry, string[] columns);

        string Format(IEntry entry);

        string GetContentType();

        string GetExtension();
    }

    /// <summary>
    /// Addresses files by folder plus name, and IFileStore below adds copy, move, rename, listing
    /// and path helpers.
    /// </summary>
    internal interface IStreamStore {
        System.IO.Stream OpenRead(string folder, string name, bool binary);

        System.IO.Stream OpenWrite(string folder, string name, bool append);

        void Delete(string folder, string name);

        void CreateFolder(string folder);

        void DeleteFolder(string folder);

        string GetFullPath(string path);

        long GetSize(string path);
    }

    internal interface IFileFilter {
        bool Accept(ConfigFile file, string pattern);
    }

    internal interface IFileStore : IStreamStore {
        void Copy(string source, string target, string name);
        void Move(string source, string target);
        void Rename(string path, string name);

        Otb[] List(string folder, string pattern, string options);

        bool Exists(string folder, string name);
        string Combine(string folder, string name);
        string GetParent(string path);
        void CopyFolder(string source, string target, string name);
    }

    /// <summary>
    /// OnEnd(context, element, null) binds to the three-parameter overload, since only that one
    /// takes three arguments.
    /// </summary>
    internal interface IScriptListener {
        void OnStart(ExecutionContext context, ScriptElement element);

        void OnEnd(ExecutionContext context, ScriptElement element);

        void OnEnd(ExecutionContext context, ScriptElement element, ConnectionException error);
    }

    /// <summary>
    /// Extends ITransaction and also returns one from GetExecutor, so the model and its executor
    /// share that contract.
    /// </summary>
    internal interface ExecModelBase : ITransaction {
        IStatementContext BuildNode(ColumnSpec spec, IQueryClause clause, FeatureKind2 kind);

        IResultSet ExecuteQuery(ColumnDef definition, ParameterList parameters, int mode, IRecordLoader loader, IQueryClause clause);

        IConnectionContext GetConnection();

        ITransaction GetExecutor();
        void LogQuery(string query);

        CacheSettings GetCacheSettings();
    }

    internal interface ChildItem<T> {
        void Accept<TResult>(NodeVisitor<TResult, T> visitor);

        ChildItem<T> GetNext();
    }

    internal interface IAttributeNode : ChainLink, IElementNode, IValueNode, INodeItem {
        IQueryClause GetOrdering();
        void SetOrdering(IQueryClause ordering);

        string GetAlias();

        ITerm GetSourceType();

        ITerm GetExpression();

        bool IsComputed();
        void SetOrdinal(int ordinal);

        int GetOrdinal();

        void Rebind(int index, ColumnDefinition column);
        void SetParent(IElementNode parent);
        void Accept(IAttributeNode other);

        IAttributeNode Clone();

        IAttributeNode CloneWith(int index, SelectPlanner.ProjectionIndex.ColumnEntry entry);

        int GetBindIndex();

        SelectPlanner.ProjectionIndex.ColumnEntry GetPositionBinding();

        TextBuilder AppendSql(TextBuilder builder);
    }

    internal interface CompiledScript {
        RootElement GetResult();

        void Run(ExecutionContext context);
    }

    internal interface ILogWriter {
        void LogInfo(string message);
        void LogWarning(string message);

        void Log(int level, string message);
        void LogError(string message);

        void LogDebug(string message);
    }

    /// <summary>
    /// Same members as IProgressReporter, but unrelated types; ReportProgress pairs a long position
    /// with an int percent.
    /// </summary>
    internal interface IProgressSink {
        void ReportStatus(int code, string message);

        void ReportProgress(long position, int percent);
    }

    /// <summary>
    /// Every write carries a final flag, and the header, data, trailer and raw writes all take
    /// buffer, offset and count.
    /// </summary>
    internal interface IBlockSink {
        void WriteHeader(byte[] buffer, int offset, int count, bool final);
        void WriteData(byte[] buffer, int offset, int count, bool final);

        void WriteTrailer(byte[] buffer, int offset, int count, bool final);

        void WriteRaw(byte[] buffer, int offset, int count, bool final);

        void WriteText(string text);
    }

    internal interface IProgressReporter {
        void ReportStatus(int code, string message);

        void ReportProgress(long position, int percent);
    }

    internal interface IStatusSink {
        void WriteStatus(int code, string message);

        void WriteTriple(string name, string type, string value);

        void WritePair(string name, string value);
    }

    internal interface IEncodedSink : IDataWriter {
        void WriteCode(int code, string value);
        void WriteNamedValue(string name, int code, string value);
        void WriteBytes(byte[] data, bool final);

        void WriteNumbered(int number, string value);

        void WriteIndexed(int index, string value);

        void Complete();
    }

    /// <summary>
    /// WriteStart and WriteEnd take a name each; the type doesn't enforce that they pair up.
    /// </summary>
    internal interface ITextSink {
        void WriteStart(string name);

        void WriteEnd(string name);
        void WriteEntry(string name, string type, string value, bool flag);

        void WriteComment(string text);
        void WriteStatus(int code, string message);

        void WriteList(string name, string[] values);
        void WriteText(string text);
        void WriteLine(string text);
        void WriteRaw(string text);

        void WritePair(string name, string value);

        void WriteEntryFlagged(string name, string type, string value, bool flag);

        void WriteNamed(string name, string value);
    }

    internal interface IRawSink {
        void WriteRecord(byte[] data, string name, string type, string value, int code, int flags);

        void WriteRecordFlagged(byte[] data, string name, string type, string value, bool flag);
        void WriteHeader(string name, int code, string value, int flags);

        void WriteStatus(int code, string message);

        void WriteLine(string text);
    }
}
