/*
 * Presents one SSH engine's settings, host-key entries, per-key options, server certificate and
 * control calls as a flat set of get and set methods, and relays callbacks to an optional event
 * handler. The constructor builds one SshEngine and applies defaults, and every other method goes
 * through that single instance. Setters and control calls catch PgpException and rethrow it
 * wrapped in WrappedResolverException, while plain getters let engine exceptions pass unchanged.
 * Each On method hands its arguments to the ISessionEvents handler given at construction, or does
 * nothing when there is none. Dispose releases the engine and clears the field.
 */
using QueryRewriting;

#pragma warning disable 1591

namespace QueryRewriting
{
	
	
	/// <summary>
	/// Holds one engine for its whole lifetime. The session is the owner passed to the engine
	/// unless a caller supplies another owner object.
	/// </summary>
	internal class SshSession : global::SshSessionBase , System.IDisposable {
		
		// member data
		private SshEngine engine = null;
	/// <summary>
	/// Target for the On callbacks below. It is set once in the constructor, and null is allowed:
	/// it turns every On method into a no-op.
	/// </summary>
	private ISessionEvents events = null;
		/// <summary>
		/// Both short constructors chain to the three-argument one with null for what they omit. A
		/// null owner there makes the session itself the engine's owner.
		/// </summary>
		public SshSession() : this((ISessionEvents) null)
{}public SshSession(ISessionEvents handler) : this(handler, (object)null)
{
}
	/// <summary>
	/// Creates the engine with the session as its first argument, then applies defaults in order:
	/// auth methods password and publickey, timeout 60, server banner, local port 22, the username
	/// call, compression none and zlib, and the cipher list. A PgpException from any step ends
	/// setup at that step and is not rethrown, so the later defaults are not applied. If the
	/// SshEngine constructor itself throws, engine stays null.
	/// </summary>
	public SshSession(ISessionEvents handler, object owner)
		{
events = handler;
try {
this.engine = new SshEngine(this, (owner == null) ? this : owner);
this.engine.SetAuthMethods("password,publickey");
this.engine.SetDefaultTimeout(60);
this.engine.SetServerBanner("");
this.engine.SetLocalPort(22);
// This is the same engine call SetUsername makes, here given an empty string.
this.engine.b("");
((SshServer)this.engine).SetCompressionAlgorithms("none,zlib");
// The whole cipher list travels as one comma-separated string. SetEncryptionAlgorithms replaces
// it, and GetEncryption reads back the engine's text form.
this.engine.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
} catch (PgpException) {
} // End of try
		}
		
		/// <summary>
		/// A second call finds engine null and returns without doing anything. No other member
		/// checks engine for null, so calling them after Dispose throws NullReferenceException.
		/// </summary>
		public void Dispose()
	{
bool isNull = this.engine == null;
if (!isNull) {
this.engine.Dispose();
this.engine = null;
} // End of if
		}
		
		/// <summary>
		/// Reads the engine's listen backlog through its ListenerBase view. SetBufferLimit writes
		/// the same value.
		/// </summary>
		public virtual int GetBufferLimit()
	{
int result = ((ListenerBase)this.engine).GetBacklog();
return result;
		}
		
		/// <summary>
		/// Every setter and control call below follows this pattern. A PgpException is rethrown as
		/// WrappedResolverException with the original attached, so callers catch a single type.
		/// Exceptions of any other type pass through unwrapped.
		/// </summary>
		public virtual void SetBufferLimit(int value)
	{
try {
((ListenerBase)this.engine).SetBacklog(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Every option accessor looks up key in the collection returned by R() on the engine's
		/// IConnectionHost2 view and casts the entry to ISshOption. What happens for an unknown key
		/// depends on that collection, not on this class.
		/// </summary>
		public virtual bool IsOptionSet(object key)
	{
bool result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).Bj();
return result;
		}
		
		/// <summary>
		/// Unlike the other option getters, this one also casts the entry to ServerConnection and
		/// returns its connection id. It therefore throws InvalidCastException for any entry that
		/// is not a ServerConnection.
		/// </summary>
		public virtual string GetOptionText(object key)
	{
string result = ((ServerConnection)((ISshOption)((IConnectionHost2)this.engine).R()[key])).GetConnectionId();
return result;
		}
		
		public virtual string GetOptionValue(object key)
	{
string result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).E();
return result;
		}
		
		public virtual void SetOptionValue(object key, string value)
	{
try {
((ISshOption)((IConnectionHost2)this.engine).R()[key]).A(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// No Clone is applied to the returned array here, unlike in SetOptionBytes.
		/// </summary>
		public virtual byte[] GetOptionBytes(object key)
	{
byte[] result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).Y();
return result;
		}
		
		/// <summary>
		/// Clones the array before storing it, so later changes to the caller's array do not reach
		/// the option. A null array is passed on as null instead of being cloned.
		/// </summary>
		public virtual void SetOptionBytes(object key, byte[] value)
	{
try {
((ISshOption)((IConnectionHost2)this.engine).R()[key]).b(((value != null) ? (byte[])value.Clone() : null));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Passes value, offset and length through StringHelper2.W, then stores the result with the
		/// same entry call b that SetOptionBytes uses.
		/// </summary>
		public virtual void SetOptionSegment(object key, byte[] value, int offset, int length)
	{
try {
((ISshOption)((IConnectionHost2)this.engine).R()[key]).b(StringHelper2.W(value, offset, length));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Converts the string with StringHelper2.aG, then makes the same b call on the entry as
		/// the two byte-array setters.
		/// </summary>
		public virtual void SetOptionText(object key, string value)
	{
try {
((ISshOption)((IConnectionHost2)this.engine).R()[key]).b(StringHelper2.aG(value));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual string GetOptionName(object key)
	{
string result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).k();
return result;
		}
		
		public virtual int GetOptionInt(object key)
	{
int result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).W();
return result;
		}
		
		public virtual string GetOptionDescription(object key)
	{
string result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).az();
return result;
		}
		
		public virtual int GetOptionLength(object key)
	{
int result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).ac();
return result;
		}
		
		public virtual int GetOptionCount(object key)
	{
int result = ((ISshOption)((IConnectionHost2)this.engine).R()[key]).ay();
return result;
		}
		
		public virtual void SetOptionInt(object key, int value)
	{
try {
((ISshOption)((IConnectionHost2)this.engine).R()[key]).djf(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns the engine's auth-method list. This is the value SetAuthMethods writes and the
		/// constructor sets to password,publickey.
		/// </summary>
		public virtual string GetServerBanner()
	{
string result = this.engine.GetAuthMethods();
return result;
		}
		
		public virtual void SetAuthMethods(string value)
	{
try {
this.engine.SetAuthMethods(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual int GetRetryCount()
	{
int result = ((IConnectionHost2)this.engine).X();
return result;
		}
		
		/// <summary>
		/// Replaces the default timeout of 60 that the constructor sets.
		/// </summary>
		public virtual void SetTimeout(int value)
	{
try {
this.engine.SetDefaultTimeout(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns the engine's server banner. The constructor sets it, and
		/// SetKeyExchangeAlgorithms writes it later.
		/// </summary>
		public virtual string GetHostName()
	{
string result = this.engine.GetServerBanner();
return result;
		}
		
		/// <summary>
		/// Writes the engine's server banner, the value GetHostName returns.
		/// </summary>
		public virtual void SetKeyExchangeAlgorithms(string value)
	{
try {
this.engine.SetServerBanner(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Each channel accessor indexes the list returned by the engine's GetHostKeys and casts
		/// the entry to PathSetting. The index goes straight to that list's indexer with no range
		/// check here.
		/// </summary>
		public virtual bool GetChannelFlag(int index)
	{
bool result = ((PathSetting)this.engine.GetHostKeys()[index]).GetFlag();
return result;
		}
		
		public virtual void SetChannelFlag(int index, bool value)
	{
try {
((PathSetting)this.engine.GetHostKeys()[index]).SetFlag(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual string GetChannelName(int index)
	{
string result = ((PathSetting)this.engine.GetHostKeys()[index]).GetValue();
return result;
		}
		
		public virtual void SetChannelName(int index, string value)
	{
try {
((PathSetting)this.engine.GetHostKeys()[index]).SetValue(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns true while the engine reports, through ListenerBase.IsListening, that it is
		/// listening.
		/// </summary>
		public virtual bool IsConnected()
	{
bool result = ((ListenerBase)this.engine).IsListening();
return result;
		}
		
		/// <summary>
		/// Returns the engine's local host, the value SetVersionString writes.
		/// </summary>
		public virtual string GetVersionString()
	{
string result = this.engine.GetLocalHost();
return result;
		}
		
		public virtual void SetVersionString(string value)
	{
try {
this.engine.SetLocalHost(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns the engine's local port, which the constructor sets to 22 and SetMaxPacket
		/// writes.
		/// </summary>
		public virtual int GetMaxPacket()
	{
int result = this.engine.GetLocalPort();
return result;
		}
		
		public virtual void SetMaxPacket(int value)
	{
try {
this.engine.SetLocalPort(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual string GetUsername()
	{
string result = this.engine.Y();
return result;
		}
		
		public virtual void SetUsername(string value)
	{
try {
this.engine.b(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Each AddKey overload builds a new Certificate from its arguments and passes it to the
		/// engine's SetServerCertificate. This overload uses the parameterless Certificate
		/// constructor.
		/// </summary>
		public virtual void AddKey()
	{
try {
this.engine.SetServerCertificate(new Certificate());
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void AddKeyText(string value)
	{
try {
this.engine.SetServerCertificate(new Certificate(value));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// A null array passes through as null. Any other array is cloned, so the certificate does
		/// not share the caller's buffer.
		/// </summary>
		public virtual void AddKeyBytes(byte[] value)
	{
try {
this.engine.SetServerCertificate(new Certificate(((value != null) ? (byte[])value.Clone() : null)));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// All four arguments go to the Certificate constructor unchanged.
		/// </summary>
		public virtual void AddKeyRecord(int storeType, string store, string password, string subject)
	{
try {
this.engine.SetServerCertificate(new Certificate(storeType, store, password, subject));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void AddKeyRecordWithSecret(int storeType, string store, string password, string subject, string secret)
	{
try {
this.engine.SetServerCertificate(new Certificate(storeType, store, password, subject, secret));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Only encoded is cloned here. The store string is passed as given.
		/// </summary>
		public virtual void AddKeyRecordBlob(int storeType, string store, string password, byte[] encoded)
	{
try {
this.engine.SetServerCertificate(new Certificate(storeType, store, password, (encoded != null) ? (byte[])encoded.Clone() : null));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// In this overload the store arrives as bytes and is cloned, or passed on as null.
		/// </summary>
		public virtual void AddKeyRecordData(int storeType, byte[] store, string password, string subject)
	{
try {
this.engine.SetServerCertificate(new Certificate(storeType, (store != null) ? (byte[])store.Clone() : null, password, subject));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void AddKeyRecordDataWithSecret(int storeType, byte[] store, string password, string subject, string secret)
	{
try {
this.engine.SetServerCertificate(new Certificate(storeType, (store != null) ? (byte[])store.Clone() : null, password, subject, secret));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Each of the two arrays is cloned on its own, and each null stays null without affecting
		/// the other.
		/// </summary>
		public virtual void AddKeyRecordDataBlob(int storeType, byte[] store, string password, byte[] encoded)
	{
try {
this.engine.SetServerCertificate(new Certificate(storeType, (store != null) ? (byte[])store.Clone() : null, password, (encoded != null) ? (byte[])encoded.Clone() : null));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns true when the engine has no server certificate. The key getters below use
		/// GetServerCertificate() without a null check and throw NullReferenceException in that
		/// case, so call this first when a certificate may be absent.
		/// </summary>
		public virtual bool HasNoSession()
	{
try {
return this.engine.GetServerCertificate() == null;
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// From here on, each key getter calls GetServerCertificate() again, returns one member's
		/// result unchanged and does no exception wrapping.
		/// </summary>
		public virtual string GetKeyAlgorithm()
	{
string result = this.engine.GetServerCertificate().jf();
return result;
		}
		
		public virtual string GetKeyComment()
	{
string result = this.engine.GetServerCertificate().jg();
return result;
		}
		
		public virtual string GetKeyPath()
	{
string result = this.engine.GetServerCertificate().jk();
return result;
		}
		
		public virtual string GetKeyPassphrase()
	{
string result = this.engine.GetServerCertificate().kC();
return result;
		}
		
		public virtual string GetKeyFormat()
	{
string result = this.engine.GetServerCertificate().kN();
return result;
		}
		
		public virtual string GetKeyStore()
	{
string result = this.engine.GetServerCertificate().ks();
return result;
		}
		
		public virtual string GetKeyData()
	{
string result = this.engine.GetServerCertificate().js();
return result;
		}
		
		public virtual string GetKeySubject()
	{
string result = this.engine.GetServerCertificate().jW();
return result;
		}
		
		public virtual bool IsKeyExportable()
	{
bool result = this.engine.GetServerCertificate().jB();
return result;
		}
		
		public virtual string GetKeyIssuer()
	{
string result = this.engine.GetServerCertificate().jP();
return result;
		}
		
		public virtual string GetKeyAlias()
	{
string result = this.engine.GetServerCertificate().ju();
return result;
		}
		
		public virtual string GetKeyUsage()
	{
string result = this.engine.GetServerCertificate().jx();
return result;
		}
		
		public virtual int GetKeyBits()
	{
int result = this.engine.GetServerCertificate().jQ();
return result;
		}
		
		public virtual string GetKeyCurve()
	{
string result = this.engine.GetServerCertificate().jR();
return result;
		}
		
		public virtual string GetKeyHash()
	{
string result = this.engine.GetServerCertificate().jY();
return result;
		}
		
		/// <summary>
		/// Returns the certificate's array as is, without the Clone that SetKeyBytes applies.
		/// </summary>
		public virtual byte[] GetKeyBytes()
	{
byte[] result = this.engine.GetServerCertificate().V();
return result;
		}
		
		/// <summary>
		/// SetKeyBytes, SetKeySegment and SetKeyText all write through the certificate's A call.
		/// They differ only in how the argument is prepared.
		/// </summary>
		public virtual void SetKeyBytes(byte[] value)
	{
try {
this.engine.GetServerCertificate().A((value != null) ? (byte[])value.Clone() : null);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void SetKeySegment(byte[] value, int offset, int length)
	{
try {
this.engine.GetServerCertificate().A(StringHelper2.W(value, offset, length));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void SetKeyText(string value)
	{
try {
this.engine.GetServerCertificate().A(StringHelper2.aG(value));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Reads the value that SetKeyFileName writes through the certificate's b call.
		/// </summary>
		public virtual string GetKeyFileName()
	{
string result = this.engine.GetServerCertificate().E();
return result;
		}
		
		public virtual void SetKeyFileName(string value)
	{
try {
this.engine.GetServerCertificate().b(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns the raw store-type code. GetKeyStoreTypeName turns it into its name.
		/// </summary>
		public virtual int GetKeyStoreType()
	{
int result = this.engine.GetServerCertificate().R();
return result;
		}
		
		/// <summary>
		/// Maps the numeric store type to its name: codes 0 to 23 in the order below, plus 99 for
		/// AUTO. For example, a stored 14 returns PPKFILE. Any other code, such as 24 or -1, throws
		/// PgpException, which the catch rewraps as WrappedResolverException. SetKeyStoreTypeName
		/// holds the reverse table, so a new type must be added to both switches.
		/// </summary>
		public virtual string GetKeyStoreTypeName()
	{
int storeType;
string name;
try {
// A NullReferenceException when no certificate is set is not a PgpException, so the catch below
// lets it through.
storeType = this.GetKeyStoreType();
switch (storeType) {
case 0:
{
name = "USER";
break;
} // End of case 0
case 1:
{
name = "MACHINE";
break;
} // End of case 1
case 2:
{
name = "PFXFILE";
break;
} // End of case 2
case 3:
{
name = "PFXBLOB";
break;
} // End of case 3
case 4:
{
name = "JKSFILE";
break;
} // End of case 4
case 5:
{
name = "JKSBLOB";
break;
} // End of case 5
case 6:
{
name = "PEMKEY_FILE";
break;
} // End of case 6
case 7:
{
name = "PEMKEY_BLOB";
break;
} // End of case 7
case 8:
{
name = "PUBLIC_KEY_FILE";
break;
} // End of case 8
case 9:
{
name = "PUBLIC_KEY_BLOB";
break;
} // End of case 9
case 10:
{
name = "SSHPUBLIC_KEY_BLOB";
break;
} // End of case 10
case 11:
{
name = "P7BFILE";
break;
} // End of case 11
case 12:
{
name = "P7BBLOB";
break;
} // End of case 12
// 13 belongs to SSHPUBLIC_KEY_FILE, while 10 is SSHPUBLIC_KEY_BLOB. Codes are not grouped in file
// and blob pairs, so none can be worked out from its neighbours.
case 13:
{
name = "SSHPUBLIC_KEY_FILE";
break;
} // End of case 13
case 14:
{
name = "PPKFILE";
break;
} // End of case 14
case 15:
{
name = "PPKBLOB";
break;
} // End of case 15
case 16:
{
name = "XMLFILE";
break;
} // End of case 16
case 17:
{
name = "XMLBLOB";
break;
} // End of case 17
case 18:
{
name = "JWKFILE";
break;
} // End of case 18
case 19:
{
name = "JWKBLOB";
break;
} // End of case 19
case 20:
{
name = "SECURITY_KEY";
break;
} // End of case 20
case 21:
{
name = "BCFKSFILE";
break;
} // End of case 21
case 22:
{
name = "BCFKSBLOB";
break;
} // End of case 22
case 23:
{
name = "PKCS11";
break;
} // End of case 23
// 99 stands apart from the run 0 to 23. Codes between the two fall to the default case.
case 99:
{
name = "AUTO";
break;
} // End of case 99
default:
{
throw new PgpException("The Enum value '" + storeType + "' is invalid.");
} // End of default
} // End of switch
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
return name;
		}
		
		/// <summary>
		/// Stores the code as given, with no range check. Only the name setter limits input to the
		/// listed codes.
		/// </summary>
		public virtual void SetKeyStoreType(int value)
	{
try {
this.engine.GetServerCertificate().I(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Accepts names in any letter case: ToUpper turns "Pkcs11" into PKCS11, which stores 23.
		/// Null is rejected with a PgpException before ToUpper is reached, and unknown names throw
		/// the same type. The outer catch rewraps both. Each case goes through SetKeyStoreType,
		/// which does its own wrapping.
		/// </summary>
		public virtual void SetKeyStoreTypeName(string value)
	{
try {
bool isNull = value == null;
if (isNull) {
throw new PgpException("The Enum string value can't be null.");
} // End of if
switch (value.ToUpper()) {
case "USER":
{
this.SetKeyStoreType(0);
break;
} // End of case "USER"
case "MACHINE":
{
this.SetKeyStoreType(1);
break;
} // End of case "MACHINE"
case "PFXFILE":
{
this.SetKeyStoreType(2);
break;
} // End of case "PFXFILE"
case "PFXBLOB":
{
this.SetKeyStoreType(3);
break;
} // End of case "PFXBLOB"
case "JKSFILE":
{
this.SetKeyStoreType(4);
break;
} // End of case "JKSFILE"
case "JKSBLOB":
{
this.SetKeyStoreType(5);
break;
} // End of case "JKSBLOB"
case "PEMKEY_FILE":
{
this.SetKeyStoreType(6);
break;
} // End of case "PEMKEY_FILE"
case "PEMKEY_BLOB":
{
this.SetKeyStoreType(7);
break;
} // End of case "PEMKEY_BLOB"
case "PUBLIC_KEY_FILE":
{
this.SetKeyStoreType(8);
break;
} // End of case "PUBLIC_KEY_FILE"
case "PUBLIC_KEY_BLOB":
{
this.SetKeyStoreType(9);
break;
} // End of case "PUBLIC_KEY_BLOB"
case "SSHPUBLIC_KEY_BLOB":
{
this.SetKeyStoreType(10);
break;
} // End of case "SSHPUBLIC_KEY_BLOB"
case "P7BFILE":
{
this.SetKeyStoreType(11);
break;
} // End of case "P7BFILE"
case "P7BBLOB":
{
this.SetKeyStoreType(12);
break;
} // End of case "P7BBLOB"
case "SSHPUBLIC_KEY_FILE":
{
this.SetKeyStoreType(13);
break;
} // End of case "SSHPUBLIC_KEY_FILE"
case "PPKFILE":
{
this.SetKeyStoreType(14);
break;
} // End of case "PPKFILE"
case "PPKBLOB":
{
this.SetKeyStoreType(15);
break;
} // End of case "PPKBLOB"
case "XMLFILE":
{
this.SetKeyStoreType(16);
break;
} // End of case "XMLFILE"
case "XMLBLOB":
{
this.SetKeyStoreType(17);
break;
} // End of case "XMLBLOB"
case "JWKFILE":
{
this.SetKeyStoreType(18);
break;
} // End of case "JWKFILE"
case "JWKBLOB":
{
this.SetKeyStoreType(19);
break;
} // End of case "JWKBLOB"
case "SECURITY_KEY":
{
this.SetKeyStoreType(20);
break;
} // End of case "SECURITY_KEY"
case "BCFKSFILE":
{
this.SetKeyStoreType(21);
break;
} // End of case "BCFKSFILE"
case "BCFKSBLOB":
{
this.SetKeyStoreType(22);
break;
} // End of case "BCFKSBLOB"
case "PKCS11":
{
this.SetKeyStoreType(23);
break;
} // End of case "PKCS11"
case "AUTO":
{
this.SetKeyStoreType(99);
break;
} // End of case "AUTO"
default:
{
throw new PgpException("The Enum string value '" + value + "' is invalid.");
} // End of default
} // End of switch
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual string GetKeyProtection()
	{
string result = this.engine.GetServerCertificate().LH();
return result;
		}
		
		public virtual string GetKeyLabel()
	{
string result = this.engine.GetServerCertificate().jZ();
return result;
		}
		
		public virtual string GetKeyOwner()
	{
string result = this.engine.GetServerCertificate().kA();
return result;
		}
		
		public virtual string GetKeyLocation()
	{
string result = this.engine.GetServerCertificate().kL();
return result;
		}
		
		public virtual string GetKeyVersion()
	{
string result = this.engine.GetServerCertificate().kj();
return result;
		}
		
		public virtual int GetKeyCount()
	{
int result = this.engine.GetServerCertificate().kk();
return result;
		}
		
		public virtual string GetKeyPrefix()
	{
string result = this.engine.GetServerCertificate().ki();
return result;
		}
		
		public virtual string GetKeyKind()
	{
string result = this.engine.GetServerCertificate().jC();
return result;
		}
		
		public virtual void SetKeyKind(string value)
	{
try {
this.engine.GetServerCertificate().U(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns the certificate's payload array without cloning it.
		/// </summary>
		public virtual byte[] GetKeyPayload()
	{
byte[] result = this.engine.GetServerCertificate().LA();
return result;
		}
		
		/// <summary>
		/// SetKeyPayload, SetKeyPayloadSegment and SetKeyPayloadText all write through the
		/// certificate's Y call. Only this one clones a plain array first.
		/// </summary>
		public virtual void SetKeyPayload(byte[] value)
	{
try {
this.engine.GetServerCertificate().Y((value != null) ? (byte[])value.Clone() : null);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void SetKeyPayloadSegment(byte[] value, int offset, int length)
	{
try {
this.engine.GetServerCertificate().Y(StringHelper2.W(value, offset, length));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void SetKeyPayloadText(string value)
	{
try {
this.engine.GetServerCertificate().Y(StringHelper2.aG(value));
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Returns the engine's compression-algorithm text. SetCompressionAlgorithms writes it, and
		/// the constructor sets it to none,zlib.
		/// </summary>
		public virtual string GetSessionId()
	{
string result = this.engine.GetCompressionAlgorithmsText();
return result;
		}
		
		/// <summary>
		/// Casts the engine to SshServer for this call, as the constructor does.
		/// </summary>
		public virtual void SetCompressionAlgorithms(string value)
	{
try {
((SshServer)this.engine).SetCompressionAlgorithms(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual string GetEncryption()
	{
string result = this.engine.GetEncryptionAlgorithmsText();
return result;
		}
		
		public virtual void SetEncryptionAlgorithms(string value)
	{
try {
this.engine.SetEncryptionAlgorithms(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Unlike the plain getters, this lookup wraps a PgpException from the engine's dji call.
		/// </summary>
		public virtual string ResolveAlgorithm(string value)
	{
try {
return this.engine.dji(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// The object cast makes overload resolution pick a W whose parameter is of type object.
		/// </summary>
		public virtual void SetSessionValue(string value)
	{
try {
this.engine.W((object) value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void Reset()
	{
try {
this.engine.ar();
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Hands value to the engine's DisconnectClient.
		/// </summary>
		public virtual void SetHostKeyCheck(string value)
	{
try {
this.engine.DisconnectClient(value);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Makes a single call to the engine's OnReinitialize.
		/// </summary>
		public virtual void Disconnect()
	{
try {
this.engine.OnReinitialize();
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Passes name and the values array on as they are. Unlike the byte arrays elsewhere,
		/// values is not cloned.
		/// </summary>
		public virtual void SendRequest(string name, string[] values)
	{
try {
this.engine.D(name, values);
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Open, Close and Flush each make one call through the engine's IConnectionHost2 view and
		/// wrap PgpException the same way the setters do.
		/// </summary>
		public virtual void Open()
	{
try {
((IConnectionHost2)this.engine).I();
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void Close()
	{
try {
((IConnectionHost2)this.engine).A();
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		public virtual void Flush()
	{
try {
((IConnectionHost2)this.engine).b();
} catch (PgpException ex) {
throw new WrappedResolverException(ex);
} // End try-catch
		}
		
		/// <summary>
		/// Every callback relay checks for a handler, then passes each argument unchanged to one
		/// ISessionEvents method. Exceptions thrown by the handler are not caught. Arrays are
		/// passed by reference, so anything the handler writes into them is visible to the caller.
		/// </summary>
		public virtual void OnFileListed(string connectionId, int status, string path, int[] codes, string[] names, string[] longNames, string[] attributes)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.V(connectionId, status, path, codes, names, longNames, attributes);
} // End of if
		}
		
		/// <summary>
		/// The accept array is shared with the caller, so elements the handler sets can be read
		/// back after this returns.
		/// </summary>
		public virtual void OnPermissionsChanged(string connectionId, int mode, bool[] accept)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.U(connectionId, mode, accept);
} // End of if
		}
		
		public virtual void OnFileTransferred(string connectionId, string user, string path, int flags, long size, string owner, string group, int permissions, long accessTime, long createTime, long modifyTime, int fileType, int linkCount, string extension, bool isDirectory, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.x(connectionId, user, path, flags, size, owner, group, permissions, accessTime, createTime, modifyTime, fileType, linkCount, extension, isDirectory, statusCode);
} // End of if
		}
		
		/// <summary>
		/// events.x here takes five arguments, so it resolves to a different overload than the
		/// sixteen-argument x that OnFileTransferred calls.
		/// </summary>
		public virtual void OnRequestReceived(string connectionId, string user, string path, bool isDirectory, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.x(connectionId, user, path, isDirectory, statusCode);
} // End of if
		}
		
		/// <summary>
		/// The five-argument K here is a different overload from the one OnFileRenamed calls with
		/// sixteen arguments.
		/// </summary>
		public virtual void OnRequestSent(string connectionId, string user, string path, bool isDirectory, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.K(connectionId, user, path, isDirectory, statusCode);
} // End of if
		}
		
		public virtual void OnStatusChanged(string connectionId, int code, string message)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.C(connectionId, code, message);
} // End of if
		}
		
		public virtual void OnErrorReported(string connectionId, int code, string message)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.v(connectionId, code, message);
} // End of if
		}
		
		/// <summary>
		/// The five-argument h here is a different overload from the sixteen-argument h that
		/// OnFileUploaded uses.
		/// </summary>
		public virtual void OnChannelOpened(string connectionId, string user, string path, string newPath, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.h(connectionId, user, path, newPath, statusCode);
} // End of if
		}
		
		public virtual void OnFileMetadata(string connectionId, string user, string path, int flags, int accessMask, int attributeFlags, long size, string owner, string group, int permissions, long accessTime, long createTime, long modifyTime, int fileType, int linkCount, string extension, string[] extensionData, bool handled, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.w(connectionId, user, path, flags, accessMask, attributeFlags, size, owner, group, permissions, accessTime, createTime, modifyTime, fileType, linkCount, extension, extensionData, handled, statusCode);
} // End of if
		}
		
		public virtual void OnDataReceived(string connectionId, string user, string path, long offset, int length, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.d(connectionId, user, path, offset, length, statusCode);
} // End of if
		}
		
		/// <summary>
		/// The five-argument U here is a different overload from the three-argument U that
		/// OnPermissionsChanged calls.
		/// </summary>
		public virtual void OnOperationCompleted(string connectionId, string user, string path, bool isDirectory, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.U(connectionId, user, path, isDirectory, statusCode);
} // End of if
		}
		
		public virtual void OnProgress(string connectionId, string user, string path, string handle, int flags, bool isDirectory, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.c(connectionId, user, path, handle, flags, isDirectory, statusCode);
} // End of if
		}
		
		public virtual void OnDirectoryCreated(string connectionId, string user, string path, long offset, bool handled, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.B(connectionId, user, path, offset, handled, statusCode);
} // End of if
		}
		
		/// <summary>
		/// Hands on count together with the parallel per-entry arrays. The arrays' lengths are not
		/// checked against count here.
		/// </summary>
		public virtual void OnFileRenamed(string connectionId, string user, string path, int count, int[] flags, long[] sizes, string[] owners, string[] groups, int[] permissions, long[] accessTimes, long[] createTimes, long[] modifyTimes, int[] fileTypes, int[] linkCounts, string[] names, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.K(connectionId, user, path, count, flags, sizes, owners, groups, permissions, accessTimes, createTimes, modifyTimes, fileTypes, linkCounts, names, statusCode);
} // End of if
		}
		
		public virtual void OnFileDeleted(string connectionId, int code, string description, string message)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.W(connectionId, code, description, message);
} // End of if
		}
		
		public virtual void OnDirectoryListed(string connectionId, string user, string path, int flags, string[] names, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.R(connectionId, user, path, flags, names, statusCode);
} // End of if
		}
		
		public virtual void OnFileUploaded(string connectionId, string user, string path, int flags, long size, string owner, string group, int permissions, long accessTime, long createTime, long modifyTime, int fileType, int linkCount, string extension, bool isDirectory, int[] statusCode)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.h(connectionId, user, path, flags, size, owner, group, permissions, accessTime, createTime, modifyTime, fileType, linkCount, extension, isDirectory, statusCode);
} // End of if
		}
		
		public virtual void OnMessage(string connectionId, string message)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.A(connectionId, message);
} // End of if
		}
		
		/// <summary>
		/// The accept, partialSuccess, availableMethods and homeDirectory arrays are shared with
		/// the caller. Values the handler stores in them are visible once this method returns.
		/// </summary>
		public virtual void OnAuthenticated(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDirectory, string keyAlgorithm)
	{
bool noHandler = this.events == null;
if (!noHandler) {
this.events.i(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
} // End of if
		}
	} // End of class
} // End of namespace
