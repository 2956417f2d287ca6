/*
 * Declares structs laid out for native interop and a set of internal interfaces used elsewhere in
 * fn220P. The structs have no methods, and with C#'s default sequential layout their field order
 * is their memory order, so code that passes them to native calls or reads them through pointers
 * depends on that order. Several structs hold only pointers and integers and are reached through
 * one another, as in CertChainContext to CertSimpleChain to CertChainElement. The interfaces pair
 * reading with writing, split synchronous from callback fetching, and build key types out of small
 * single-getter interfaces.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using nsoftware.Sys.Internal.Public;

namespace fn220P
{
	#region Struct definitions

	internal struct FieldDescriptor
	{
		public string Name;
		public string Label;
		public string Source;
		public int Size;
		public Type ClrType;
		public string Extra;
	}

	/// <summary>
	/// Each string pointer is followed at once by its own length field, so the three strings travel
	/// as pointer-plus-count pairs and not as managed strings; Flags comes after all three pairs.
	/// </summary>
	internal struct AuthIdentity
	{
		public unsafe char* User;
		public int UserLength;
		public unsafe char* Domain;
		public int DomainLength;
		public unsafe char* Password;
		public int PasswordLength;
		public int Flags;
	}

	/// <summary>
	/// Every member is a pointer, handle or struct value. Because CertSimpleChain declares a
	/// CertChainElement**, this struct is unmanaged and can be read in place through a pointer
	/// taken from Elements.
	/// </summary>
	internal struct CertChainElement
	{
		public int Size;
		public unsafe CERT_CONTEXT* CertContext;
		public CERT_TRUST_STATUS TrustStatus;
		public IntPtr RevocationInfo;
		public unsafe EnhancedKeyUsage* IssuanceUsage;
		public unsafe EnhancedKeyUsage* ApplicationUsage;
		public unsafe char* ExtendedErrorInfo;
	}

	/// <summary>
	/// Elements points to an array of pointers, so reaching one element takes two dereferences:
	/// Elements[i] yields a CertChainElement*, which is then followed.
	/// </summary>
	internal struct CertSimpleChain
	{
		public int Size;
		public CERT_TRUST_STATUS TrustStatus;
		public int ElementCount;
		public unsafe CertChainElement** Elements;
		public unsafe void* TrustListInfo;
	}

	/// <summary>
	/// Top of the pointer tree. Chains[i] gives a CertSimpleChain*, that chain's Elements[j] gives
	/// a CertChainElement*, and that element's CertContext points at a CERT_CONTEXT.
	/// </summary>
	internal struct CertChainContext
	{
		public int Size;
		public CERT_TRUST_STATUS TrustStatus;
		public int ChainCount;
		public unsafe CertSimpleChain** Chains;
	}

	/// <summary>
	/// Every string field is marked LPWStr, so the marshaller converts each one to or from a
	/// pointer to a null-terminated UTF-16 string. Because of these managed strings the struct is
	/// copied through marshalling and is not read through a raw pointer.
	/// </summary>
	internal struct ProviderDescriptor
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Name;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string DisplayName;
		public uint Flags;
		public Guid Id;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Path;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Location;
		public uint Type;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Vendor;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Description;
	}

	internal struct CertSelectionParams
	{
		public uint Size;
		public uint Flags;
		public unsafe CERT_CONTEXT** Certificates;
		public unsafe void* Context;
		public uint StoreCount;
		public unsafe void** Stores;
		public uint UsageCount;
		public unsafe uint* Usages;
		public int Option1;
		public int Option2;
		public int Option3;
		public uint Value1;
		public uint Value2;
		public uint Value3;
	}

	/// <summary>
	/// Oid is an 8-bit string pointer (sbyte*) while Name is a UTF-16 pointer (char*), so the two
	/// need different string conversions when read.
	/// </summary>
	internal struct OidInfo
	{
		public int Size;
		public unsafe sbyte* Oid;
		public unsafe char* Name;
		public int GroupId;
		public int Value;
		public CRYPT_BLOB ExtraInfo;
	}

	internal struct HandleHolder
	{
		public IntPtr Handle;
	}

	/// <summary>
	/// The explicit Size makes the marshalled size 512 bytes however few bytes the seven fields
	/// need. The fields keep their sequential offsets at the start, and the remainder is padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 512)]
	internal struct KeyProvInfo
	{
		public unsafe char* ContainerName;
		public unsafe char* ProviderName;
		public uint ProviderType;
		public uint Flags;
		public uint ParamCount;
		public unsafe void* Params;
		public uint KeySpec;
	}

	internal struct HandlePair
	{
		public IntPtr First;
		public IntPtr Second;
	}

	/// <summary>
	/// Data is an untyped pointer, so only Type and Size tell a reader how to interpret the buffer.
	/// </summary>
	internal struct SecurityBuffer
	{
		public int Size;
		public int Type;
		public unsafe void* Data;
	}

	internal struct StoreOpenInfo
	{
		public int Version;
		public uint Flags;
		public uint Count;
		public unsafe char* Name;
	}

	internal struct CertUsageMatch
	{
		public uint Type;
		public EnhancedKeyUsage Usage;
	}

	/// <summary>
	/// These fields are internal rather than public, which limits access to this assembly without
	/// changing the layout.
	/// </summary>
	internal struct SignMessageParams
	{
		internal int Size;
		internal int EncodingType;
		internal IntPtr Provider;
		internal CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
		internal unsafe void* HashAuxInfo;
		internal int CertCount;
		internal int Flags;
	}

	internal struct CryptAttribute
	{
		internal unsafe byte* ObjectId;
		internal int ValueCount;
		internal unsafe CRYPT_BLOB* Values;
	}

	internal struct ContextList
	{
		internal int Size;
		internal int Flags;
		internal int Count;
		internal unsafe void** Contexts;
	}

	internal struct PolicyParams
	{
		internal int Size;
		internal int Flags;
	}

	internal struct CertChainParams
	{
		public int Size;
		public CertUsageMatch RequestedUsage;
	}

	/// <summary>
	/// Identifiers points to an array of 8-bit string pointers. CertUsageMatch embeds this struct
	/// by value, so its two fields sit inline there and inside CertChainParams.
	/// </summary>
	internal struct EnhancedKeyUsage
	{
		public uint Count;
		public unsafe sbyte** Identifiers;
	}

	#endregion

	#region Interface definitions

	/// <summary>
	/// Every 8- and 16-bit write takes an int, so callers pass widened values and the
	/// implementation decides how the extra bits are dropped. Each multi-byte write has a BigEndian
	/// counterpart.
	/// </summary>
	internal interface IBinaryOutput
	{
		void WriteByte(int value);
		void WriteInt16(int value);
		void WriteUInt16(int value);
		void WriteInt32(int value);
		void WriteInt64(long value);
		void WriteSingle(float value);
		void WriteDouble(double value);
		void WriteInt16BigEndian(int value);
		void WriteUInt16BigEndian(int value);
		void WriteInt32BigEndian(int value);
		void WriteInt64BigEndian(long value);
		void WriteSingleBigEndian(float value);
		void WriteDoubleBigEndian(double value);
		void WriteBytes(byte[] data);
		/// <summary>
		/// Unlike the other writes this returns an int. The encoding is chosen per call rather than
		/// fixed by the writer.
		/// </summary>
		int WriteString(string value, Encoding encoding);
	}

	/// <summary>
	/// Mirrors IBinaryOutput. Narrow reads return int, and ReadInt64 returns long, so ReadByte and
	/// ReadUInt16 results come back widened.
	/// </summary>
	internal interface IBinaryInput
	{
		bool ReadBoolean();
		int ReadByte();
		int ReadInt16();
		int ReadUInt16();
		int ReadInt32();
		long ReadInt64();
		float ReadSingle();
		double ReadDouble();
		int ReadInt16BigEndian();
		int ReadUInt16BigEndian();
		int ReadInt32BigEndian();
		long ReadInt64BigEndian();
		float ReadSingleBigEndian();
		double ReadDoubleBigEndian();
		byte[] ReadBytes(int count);
		string ReadString(int length, Encoding encoding);
	}

	internal interface INamedValueBag
	{
		string GetName();
		void SetName(string name);
		kuf<string, object> GetProperties();
		void SetProperty(string name, object value);
		string GetValue();
		void SetValue(string value);
	}

	internal interface IResultReceiver
	{
		void OnResults(kbh[] results);
	}

	/// <summary>
	/// Offers two paths for a query. Fetch returns the kbh rows directly, while FetchAsync hands
	/// them to the given IResultReceiver through OnResults.
	/// </summary>
	internal interface IResultSource
	{
		void FetchAsync(string query, kbh parameters, IResultReceiver receiver);
		kbh[] Fetch(string query, kbh parameters);
	}

	/// <summary>
	/// Adds IV access to a standard ICryptoTransform, so the same transform object can report or
	/// replace its IV. Dispose is reached through both ICryptoTransform and IDisposable.
	/// </summary>
	internal interface IIvCryptoTransform : ICryptoTransform, IDisposable
	{
		byte[] GetIV();
		void SetIV(byte[] iv);
	}

	internal interface IValueTriple
	{
		object GetFirst();
		object GetSecond();
		object GetThird();
	}

	internal interface ISchemaItem
	{
		string GetName();
		void SetName(string name);
		string GetCatalog();
		void SetCatalog(string catalog);
		string GetSchema();
		void SetSchema(string schema);
		string GetDescription();
		void SetDescription(string description);
		bool GetIsReadOnly();
		void SetIsReadOnly(bool readOnly);
		string GetAlias();
		void SetAlias(string alias);
		kuf<string, object> GetProperties();
		bool GetIsHidden();
		void SetIsHidden(bool hidden);
		bool GetIsKey();
		void SetIsKey(bool key);
	}

	internal interface IColumnSchemaItem : ISchemaItem
	{
		string GetDataTypeName();
		void SetDataTypeName(string typeName);
		IColumnInfo GetColumn();
		void SetColumn(IColumnInfo column);
		string GetDefaultValue();
		void SetDefaultValue(string value);
		string GetFormat();
		void SetFormat(string format);
		kty<string> GetAllowedValues();
		void SetAllowedValues(kty<string> values);
		kty<object> GetAllowedObjects();
		void SetAllowedObjects(ktf values);
		int GetSize();
		void SetSize(int size);
		int GetPrecision();
		void SetPrecision(int precision);
		string GetAlias();
		void SetAlias(string alias);
		bool GetIsNullable();
		void SetIsNullable(bool nullable);
		bool GetIsUnique();
		void SetIsUnique(bool unique);
		bool GetIsAutoIncrement();
		void SetIsAutoIncrement(bool autoIncrement);
		decimal GetMinimum();
		void SetMinimum(decimal minimum);
		decimal GetMaximum();
		void SetMaximum(decimal maximum);
		int GetScale();
		void SetScale(int scale);
		int GetOrdinal();
		void SetOrdinal(int ordinal);
	}

	internal interface IStatementBuilder
	{
		void BeginStatement(string text);
		void EndStatement(string text);
		void AddJoin(string table, string alias, string condition, bool outer);
		void AddTable(string table);
		void AddLimit(int count, string text);
		void AddGroupBy(string expression, string[] columns);
		void AddOrderBy(string expression);
		void AddFilter(string expression);
		void AddColumn(string column);
		void AddAlias(string name, string alias);
		void AddCondition(string left, string op, string right, bool negate);
		void AddParameter(string name, string value);
	}

	internal interface IStringListSource
	{
		string[] GetItems();
		bool HasItems();
	}

	internal interface IMessageHandler
	{
		void Handle(Iuw request, Iue response);
	}

	internal interface ITableInfo
	{
		string GetName();
		void SetName(string name);
		string GetSchema();
		void SetSchema(string schema);
		kuf<string, IColumnInfo> GetColumns();
		void SetColumns(kuf<string, IColumnInfo> columns);
		object GetTag();
		void SetTag(object tag);
		Iod GetOwner();
		string GetDescription();
		void SetDescription(string description);
		object GetState();
		kuf<string, object> GetProperties();
	}

	internal interface IKeyValueTarget : ko, ku
	{
		void Put(string key, string value);
	}

	/// <summary>
	/// WithName and WithTypeName return an IColumnInfo, which lets calls be chained. SetValue has
	/// object and string overloads, and a string argument binds to the string one at compile time.
	/// </summary>
	internal interface IColumnInfo
	{
		IColumnInfo WithName(string name);
		IColumnInfo WithTypeName(string typeName);
		string GetName();
		string GetFullName();
		string GetTypeName();
		void SetTypeName(string typeName);
		string GetLabel();
		void SetLabel(string label);
		bool GetIsKey();
		void SetIsKey(bool key);
		string GetDescription();
		void SetDescription(string description);
		bool GetIsNullable();
		void SetIsNullable(bool nullable);
		object GetValue();
		void SetValue(object value);
		void SetValue(string value);
		bool GetIsReadOnly();
		void SetIsReadOnly(bool readOnly);
		int GetSize();
		void SetSize(int size);
		Igc GetConverter();
		void SetConverter(Igc converter);
		void SetFormat(string format);
		string GetAlias();
		void SetAlias(string alias);
		kuf<string, object> GetProperties();
		IColumnInfo Find(string name);
	}

	/// <summary>
	/// The five composite key interfaces share IEncodedKey.GetEncoded. The parameterized ones add
	/// IKeyParametersHolder.GetParameters, and each adds exactly one accessor of its own.
	/// </summary>
	internal interface IPrivateComponentKey : Iwz, Iwj, IEncodedKey
	{
		Idq GetPrivateComponent();
	}

	internal interface IParameterizedPrivateKey : Iwj, IEncodedKey, IKeyParametersHolder
	{
		Ivy GetPrivateData();
	}

	/// <summary>
	/// Each callback receives plain values (byte arrays, strings, ints, a bool) rather than
	/// event-argument objects.
	/// </summary>
	internal interface ITransportEvents
	{
		void OnCertificate(byte[] certificate, string subject, string issuer, string keyUsage, int status, int flags);
		void OnServerAuthentication(byte[] certificate, string fingerprint, string issuer, string status, bool accept);
		void OnConnected(string host, int port, string protocol, int status);
		void OnError(int code, string description);
		void OnLog(string message);
		void OnStatus(int code, string message, string details);
	}

	internal interface IParameterizedPublicKey : Iwl, IEncodedKey, IKeyParametersHolder
	{
		Idq GetPublicValue();
	}

	internal interface IKeyLength
	{
		int GetKeyLength();
	}

	internal interface IKeyParametersHolder
	{
		Ivu GetParameters();
	}

	/// <summary>
	/// Getter and setter pairs, plus IsConnected and IsSecure, which are read-only and have no
	/// setters.
	/// </summary>
	internal interface IEndpointSettings
	{
		void SetHost(string host);
		string GetHost();
		void SetPort(int port);
		int GetPort();
		void SetTimeout(int timeout);
		int GetTimeout();
		void SetRetryCount(int count);
		int GetRetryCount();
		void SetEnabled(bool enabled);
		bool IsEnabled();
		bool IsConnected();
		bool IsSecure();
		void SetProxy(Ity proxy);
		Ity GetProxy();
	}

	internal interface IPublicComponentKey : Iwz, Iwl, IEncodedKey
	{
		Idq GetPublicComponent();
	}

	/// <summary>
	/// Through IPublicValueHolder this interface exposes both the private and the public value.
	/// </summary>
	internal interface IPrivateValueKey : Iwj, IEncodedKey, IPublicValueHolder
	{
		Idq GetPrivateValue();
	}

	internal interface IPublicValueHolder
	{
		Idq GetPublicValue();
	}

	internal interface IEncodedKey
	{
		byte[] GetEncoded();
	}

	internal interface IDomainParameters
	{
		Idq GetP();
		Idq GetQ();
		Idq GetG();
	}

	#endregion
}
