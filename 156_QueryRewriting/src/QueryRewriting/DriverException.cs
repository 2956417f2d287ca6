using System;

using EvdeFen.Sql;

namespace QueryRewriting {

internal class ExceptionConverter {

/// <summary>
/// Looks for a code in three places, in order: the record's exception.code property, then the
/// driver exception's own exception.code, then the LogException's GetCode. A later source is tried
/// only while StringUtil2.CZ holds for the value found so far, and the result goes through
/// StringUtil2.uX with an empty-string fallback, so a null record and a null exception are both
/// accepted.
/// </summary>
public static string GetErrorCode( ErrorRecord r, Exception ex ) {
string ret = null;

if ( r != null ) ret = r.GetProperty( "exception.code" );
if ( StringUtil2.CZ( ret ) && ex is DriverException ) ret = ((DriverException)ex).A( "exception.code" );
if ( StringUtil2.CZ( ret ) && ex is LogException ) ret = ((LogException)ex).GetCode();

return StringUtil2.uX( ret, "" );
}

/// <summary>
/// Uses the same fallback chain for the message: the record's message first, then StringUtil2.xq of
/// the exception; r and ex may both be null.
/// </summary>
public static string GetErrorMessage( ErrorRecord r, Exception ex ) {
string ret = null;

if ( r != null ) ret = r.GetMessage();
if ( StringUtil2.CZ( ret ) && ex != null ) ret = StringUtil2.xq( ex );
return StringUtil2.uX( ret, "" );
}

/// <summary>
/// Builds an ErrorInfo2 from a marker, an SQL state, a vendor code and the formatted message, or
/// returns null when no SQL state can be found for the code. r must be non-null, because GetCode is
/// read from it for both the type and the switch.
/// </summary>
public static ErrorInfo2 CreateErrorInfo( ErrorRecord r, Exception ex ) {

int type = r.GetCode();
int code = r.GetVendorCode();
// A vendor code of 0 falls back to the record's own code, so GetCode 131073 with vendor code 0
// gives code 131073.
if ( code == 0 ) code = type;

string sqlState;
int marker;

switch ( r.GetCode() ) {
case 65539:
case 196612:
case 196613:
case 262147:
sqlState = "42506";
marker = 2;
break;
case 393218:
// If StringUtil2.CZ is false for exception.required_columns, the state is fixed at 07007;
// otherwise the record must carry its own exception.sqlstate, or null is returned.
string c = r.GetProperty( "exception.required_columns" );
if ( !StringUtil2.CZ( c ) ) {
sqlState = "07007";
} else {
sqlState = r.GetProperty( "exception.sqlstate" );
if ( StringUtil2.CZ( sqlState ) ) return null;
}
marker = 8;
break;
case 131073:
sqlState = "08001";
marker = 7;
break;
case 196609:
case 196610:
case 196611:
case 196614:
case 327683:
sqlState = "08001";
marker = 1;
break;
default:
sqlState = r.GetProperty( "exception.sqlstate" );
marker = 10;
if ( StringUtil2.CZ( sqlState ) ) {
sqlState = r.GetProperty( "exception.server_sqlstate" );
marker = 9;
}
if ( StringUtil2.CZ( sqlState ) ) return null;
break;
}

string message = r.Format( false );
return new ErrorInfo2( marker, sqlState, code, message );
}

	/**
	* Returns a new {@link DriverException} using the given {@link ErrorRecord}.
	* @param r the error record
	* @return the exception
	*/
public static DriverException WrapRecord( ErrorRecord r ) {
return new DriverException( r );
}

/// <summary>
/// The Create* overloads below all reach CreateWithHandlerAndCause, passing null for the spec or
/// cause they lack.
/// </summary>
public static DriverException CreateDriverException( ErrorRecord r ) { return CreateWithHandlerAndCause( r, null, null ); }

public static DriverException CreateDriverExceptionFrom( ErrorRecord r, Exception e ) {
return CreateWithHandlerAndCause( r, null, e ); }

public static DriverException CreateWithHandler( ErrorRecord r, ConnectionSpec s ) {
return CreateWithHandlerAndCause( r, s, null );
}
/// <summary>
/// Wraps the cause together with the record and applies D with a fresh ErrorInfoKind. When a spec
/// is given, AttachHandler then copies its handler and codes onto that kind. A null cause is
/// accepted, and WrapWithRecord then builds a new DriverException from the record alone.
/// </summary>
public static DriverException CreateWithHandlerAndCause( ErrorRecord r, ConnectionSpec s, Exception e ) {
DriverException ret = WrapWithRecord( e, r ).D( new ExceptionKind2.ErrorInfoKind() );

	if ( s != null ) AttachHandler( ret, s );
	return ret;
}

public static DriverException CreateFromRecord( ErrorRecord r ) {
return CreateConfigurationError( r, null );
}
public static DriverException CreateConfigurationError( ErrorRecord r, Exception e ) {
// Uses the same wrapping as above, but tags the result with ConfigurationKind and has no spec to
// attach.
return WrapWithRecord( e, r ).D( new ExceptionKind2.ConfigurationKind() );
}

[Obsolete]
public static DriverException WrapLegacy( ErrorRecord r, Exception e ) {
return WrapWithRecord( e, r );
}

public static DriverException CreateProtocolError( ErrorRecord r, Exception e ) {
return WrapWithRecord( e, r ).D( new ExceptionKind2.ProtocolKind() );
}

[Obsolete]
public static DriverException WrapRecordLegacy( ErrorRecord r ) {
return WrapRecord( r );
}

[Obsolete]
public static DriverException WrapExceptionLegacy( ErrorRecord r, Exception e ) {
return WrapWithRecord( e, r );
}

/// <summary>
/// Any LogException, including a DriverException, comes back unchanged; any other exception is
/// built into one by DriverException.I from e and r.
/// </summary>
public static LogException AsBaseException( Exception e, ErrorRecord r ) {
if ( e is LogException ) return (LogException)e;
return DriverException.I( e, r );
}

public static LogException ConvertToBase( Exception e ) {
// The record is built from e itself through FromException and Complete before the conversion.
return AsBaseException( e, ErrorRecord.FromException( e ).Complete() );
}

public static LogException ConvertWithContext( Exception e, ErrorCode op ) {
// Works like ConvertToBase, except that the record also carries op as its source.
return AsBaseException( e, ErrorRecord.FromException( e ).WithSource( op ).BuildRecord() );
}

public static DriverException ToDriverException( Exception e, ErrorRecord r ) {
// Only a DriverException passes through unchanged; any other exception, including a plain
// LogException, is rebuilt by DriverException.I.
if ( e is DriverException ) return (DriverException)e;
return DriverException.I( e, r );
}
public static DriverException ConvertToDriver( Exception e ) {
return ToDriverException( e, ErrorRecord.FromException( e ).Complete() );
}

public static Exception ToSystemException( LogException e ) {
// The message comes from GetErrorMessage with no record, so StringUtil2.xq of e supplies it; e is
// kept as the inner exception.
return new Exception( GetErrorMessage( null, e ), e );
}

public static DriverException ThrowError( string key ) {
// Never returns normally: the built exception is always thrown, so the declared return type is
// never used.
throw WrapRecord( new ErrorRecord.ErrorRecordBuilder().WithMessage( key ).Complete() );
}

/// <summary>
/// There are three cases. An existing DriverException is combined with er through
/// DriverException.Y. Any other exception is first turned into a DriverException holding a record
/// built from itself, and that is then combined with er. A null exception gives a new
/// DriverException holding only er.
/// </summary>
public static DriverException WrapWithRecord( Exception e, ErrorRecord er ) {
if ( e is DriverException ) return DriverException.Y( (DriverException)e, er );

if ( e != null ) {
DriverException drE = DriverException.A( e, ErrorRecord.FromException( e ) );
return DriverException.Y( drE, er );
}
return new DriverException( er );
}

/// <summary>
/// For a DriverException, the answer depends only on whether its k() kind is an instance of et, and
/// a null et always gives null. For other exceptions, at is checked: with ac set the search is
/// handed to StringUtil2.gm, and otherwise e itself must be an instance of at.
/// </summary>
public static LogException FindMatching( Exception e, Type et, Type at, bool ac ) {
if ( e is DriverException ) {
if ( et == null ) return null;
DriverException dE = (DriverException)e;
bool t = et.IsInstanceOfType( dE.k() );
return t ? dE : null;
}
if ( ac ) return (LogException)StringUtil2.gm( e, at );
return at.IsInstanceOfType( e ) ? (LogException)e : null;
}

/// <summary>
/// The Is* checks pass false for ac, so only e itself is tested; the Find* methods below pass true
/// and return the match.
/// </summary>
public static bool IsTimeoutError( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.ErrorInfoKind ), typeof( IncompleteResponseException ), false ) != null; }

public static bool IsCancelError( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.ConnectionKind ), typeof( rS ), false ) != null; }

public static bool IsProtocolError( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.ConfigurationKind ), typeof( QQa ), false ) != null; }

public static bool IsDriverFailure( Exception e ) {
// A DriverException answers with its own c() result; other exceptions match by the type tc alone,
// since et is null.
if ( e is DriverException ) return ((DriverException)e).c();
return ( FindMatching( e, null, typeof( tc ), false ) != null );
}

public static LogException FindTimeoutError( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.ErrorInfoKind ), typeof( IncompleteResponseException ), true ); }

/// <summary>
/// ErrorKindBase is the parent of TimeoutKind and ConnectionKind, so driver exceptions tagged with
/// either kind also match here.
/// </summary>
public static LogException FindLookupError( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.ErrorKindBase ), typeof( Lb ), true ); }

public static LogException FindConnectionError( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.ConnectionKind ), typeof( rS ), true ); }

public static LogException FindExpiredError( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.TimeoutKind ), typeof( LY ), true ); }

public static LogException FindProtocolErrorKind( Exception e ) { return FindMatching( e, typeof( ExceptionKind2.ProtocolKind ), typeof( QUQ ), true ); }

/// <summary>
/// Only a driver exception tagged ErrorInfoKind or an IncompleteResponseException has a primary
/// code; every other exception gives -1, which is also the field's starting value.
/// </summary>
public static int GetPrimaryCode( LogException e ) {

if ( e is DriverException ) {
ExceptionKind2 f = ((DriverException)e).k();
if ( f is ExceptionKind2.ErrorInfoKind ) return ((ExceptionKind2.ErrorInfoKind)f).PrimaryCode;
return -1;
}

if ( e is IncompleteResponseException ) return ((IncompleteResponseException)e).D();
return -1;
}

public static int GetSecondaryCode( LogException e ) {

if ( e is DriverException ) {
ExceptionKind2 f = ((DriverException)e).k();
if ( f is ExceptionKind2.ErrorInfoKind ) return ((ExceptionKind2.ErrorInfoKind)f).SecondaryCode;
return -1;
}

if ( e is IncompleteResponseException ) return ((IncompleteResponseException)e).I();
return -1;
}

/// <summary>
/// Writes column as the secondary code on the same two kinds of exception; any other exception, or
/// a driver exception with a different kind, is left unchanged.
/// </summary>
public static void SetErrorCode( LogException e, int column ) {
if ( e is DriverException ) {
ExceptionKind2 f = ((DriverException)e).k();
if ( f is ExceptionKind2.ErrorInfoKind ) ((ExceptionKind2.ErrorInfoKind)f).SecondaryCode = column;
return;
}

if ( e is IncompleteResponseException ) {
((IncompleteResponseException)e).I( column );
return;
}
}

/// <summary>
/// For an ErrorInfoKind-tagged driver exception, stores s as the handler and copies s.D() and s.A()
/// into the secondary and primary codes, each only when it is not -1, so -1 keeps the existing
/// code. For an IncompleteResponseException, s.I receives the exception instead. s must be non-null
/// on both paths.
/// </summary>
public static void AttachHandler( LogException e, ConnectionSpec s ) {

if ( e is DriverException && ((DriverException)e).k() is ExceptionKind2.ErrorInfoKind ) {
ExceptionKind2.ErrorInfoKind dest = (ExceptionKind2.ErrorInfoKind)((DriverException)e).k();
dest.Handler = s;

if ( s.D() != -1 ) {
dest.SecondaryCode = s.D();
}

if ( s.A() != -1 ) {
dest.PrimaryCode = s.A();
}
return;
}

if ( e is IncompleteResponseException ) {
s.I( (IncompleteResponseException)e );
return;
}
}

/// <summary>
/// A driver exception whose kind matches et has D applied with null, and that same object is
/// returned; a non-matching driver exception is returned as it is. Any other LogException is
/// replaced by a new LogException built from its code and message, so its original type is lost.
/// </summary>
public static LogException CastOrWrap( LogException e, Type et ) {

if ( e is DriverException ) {
DriverException dE = (DriverException)e;
bool t = et.IsInstanceOfType( dE.k() );
if ( t ) dE.D( null );
return dE;
}

return new LogException( e.GetCode(), e.GetMessage() );
}

public static LogException AsErrorInfo( LogException e ) { return CastOrWrap( e, typeof( ExceptionKind2.ErrorInfoKind ) ); }

public static LogException AsConnectionError( LogException e ) { return CastOrWrap( e, typeof( ExceptionKind2.ConnectionKind ) ); }

public static string GetErrorCodeText( LogException e ) {
if ( e is DriverException ) {
return ((DriverException)e).A( "exception.code" );
}

return e.GetCode();
}

}

internal class DefaultExceptionConverter : ExceptionConverter {}

/// <summary>
/// Marker types stored as a DriverException's kind. They are tested with IsInstanceOfType, so a
/// subclass also satisfies a check for its parent.
/// </summary>
internal abstract class ExceptionKind2 {
protected ExceptionKind2(){}
public sealed class ErrorInfoKind : ExceptionKind2 {
	/// <summary>
	/// Both codes start at -1, which the readers above return when no code is present.
	/// </summary>
	public int PrimaryCode = -1, SecondaryCode = -1; public ConnectionSpec Handler = null;
public ErrorInfoKind(){}}
public class ErrorKindBase : ExceptionKind2 {
public ErrorKindBase(){}
	} public sealed class TimeoutKind : ExceptionKind2.ErrorKindBase { public TimeoutKind() : base() {} } public sealed class ConnectionKind : ExceptionKind2.ErrorKindBase { public ConnectionKind() : base() {} }
public sealed class ConfigurationKind : ExceptionKind2 { public ConfigurationKind(){} }
public sealed class ProtocolKind : ExceptionKind2 {

	public ProtocolKind(){}} }

/// <summary>
/// Most getters read back from the builder, and connected stays false until MarkConnected is
/// called.
/// </summary>
internal class ConnectionProfile {

private string connectionString;

private long transferredBytes;

private int sessionNumber;

private bool connected;

private ConnectionStringBuilder connection;
private bool persistentAuth = false;

/// <summary>
/// The two option strings are added only when tok is non-null and non-empty; shr is stored as the
/// session number.
/// </summary>
public ConnectionProfile( string tok, int shr ) {
connectionString = tok;
connection = new ConnectionStringBuilder( null );
sessionNumber = shr;
if ( connectionString != null && connectionString.Length > 0 ) {
        connection.WM("KeepAlive=True");
        connection.WM("PreserveConnection=true");
}
connected = false;
}

public bool IsConnected () {
bool ret = connected;

return ret;
}

public string GetConnectionString () {

string ret = connectionString;

return ret;
}

public long GetTransferredBytes () {
long ret = transferredBytes;

return ret;
}

public bool HasValidSettings () {
bool ret = connection.S() && connection.Lf();

return ret;
}

public bool IsPersistentAuth () {
// Is true only after ResetTransfer has found a Persistent-Auth entry matching true, and only while
// HasValidSettings still holds.
bool ret = HasValidSettings() && persistentAuth;

return ret;
}

public string GetDataSource () {

string ret = connection.PB();

return ret;
}

public string GetDatabase () {

string ret = connection.Pd();

return ret;
}

public string GetUserName () {

string ret = connection.LO();

return ret;
}

public void SetConnectionString ( string t ) {
// ApplyUri runs first and builds a System.Uri, so a value that is not an absolute URI throws
// before Wg is called, and the host and scheme are left unchanged.
ApplyUri( t );

connection.Wg( t );
}

public void AddOption ( string t ) {
connection.Wf( t );
}

public void AddFlag ( string t ) {
connection.vt( t );
}

public ConnectionStringBuilder BindOptions ( ConnectionContext s ) {
connection.H( s );

ConnectionStringBuilder ret = connection;

return ret;
}

/// <summary>
/// A negative t leaves the byte count as it was. The builder then has its context and two values
/// cleared, receives ResetTransferredData, and is scanned for Persistent-Auth entries, where the
/// last matching entry decides. persistentAuth is only ever set to true here and is never cleared.
/// </summary>
public void ResetTransfer ( long t ) {

if ( t >= 0 ) transferredBytes = t;

connection.H( null );

connection.WA( null );
connection.Wk( null );
connection.WM("ResetTransferredData");
bool auth=false;
for(int i=0;i<connection.LS();i++){
	string k=connection.vf(i);
	if(k.Equals("Persistent-Auth")){
		string v=connection.vM(i);
		auth=StringHelper.F(v, "true");
	}
}
connection.q();

connection.IP();

// The flag and the extra option are applied only after q and IP have run.
if(auth){
    connection.WM("PostDataAfterNegotiate=false");
    persistentAuth=true;
}
}

internal void ClearTransfer () {
ResetTransfer( 0 );
}

internal void MarkConnected () {
  connected = true;
}

/// <summary>
/// Only WrappedResolverException is caught and passed to DisposableGuard.Observe; any other
/// exception propagates to the caller.
/// </summary>
internal void TryDisconnect () {
try {
connection.H( null );
connection.IL();
} catch ( WrappedResolverException e ) {
DisposableGuard.Observe( e );
}
}

private void ApplyUri ( string uri ) {

System.Uri u = new System.Uri( uri );

connection.Wc( u.Host );
connection.Wu( u.Scheme );
}

}

/// <summary>
/// Decode ignores its arguments and leaves acceptSocket untouched, and IsReady is always false; the
/// private constructor leaves Instance as the only object.
/// </summary>
internal class AcceptingCertificateValidator : IDecoder {
 private AcceptingCertificateValidator(){}

public void Decode ( IOutputSink c, byte[] b, object context, bool[] acceptSocket ) { }
public bool IsReady() { bool ret = false; return ret; } public static AcceptingCertificateValidator Instance = new AcceptingCertificateValidator(); }

/// <summary>
/// The helpers are static. The instance fields hold request and response buffers, a session, and a
/// validator that defaults to AcceptingCertificateValidator.Instance.
/// </summary>
internal class CertificateValidation {
protected internal RowValues RequestBuffer = new RowValues();
protected internal RequestContext Session = null;
protected internal byte[] certificateData = null;
protected internal RowValues ResponseBuffer = new RowValues();
protected internal bool IsEnabled = true;

public static void LogAccepted( string context, IOutputSink sink, string certificate, bool accepted ) {
// Logging exceptions are swallowed, so they never reach the validation caller. Level 2 is written
// whenever sink is non-null, whereas the other helpers first check IsSupported.
try {
if ( sink != null ) sink.Log( 2, LogCategory.SslCertificate.ChainText( context ), "Certificate validation complete. Server Certificate: [{0}] Accepted: {1}", new object[]{ certificate, StringUtil2.CD( accepted ) } );
} catch ( Exception ) {}
}

public static void LogAuthorizedCert( IOutputSink sink, string certificate, string status, byte[] serverCert, bool accepted ) { LogUserAuthorizedCert( null, sink, certificate, status, serverCert, accepted ); }
public static void LogUserAuthorizedCert( string context, IOutputSink sink, string certificate, string status, byte[] serverCert, bool accepted ) {
try {
if ( sink != null && sink.IsSupported( 4, LogCategory.SslCertificate ) ) sink.Log( 4, LogCategory.SslCertificate.ChainText( context ), "Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}, Status: {3}", new object[]{ certificate, StringUtil2.vq( serverCert ), StringUtil2.CD( accepted ), status } );
} catch ( Exception ) {}
}

/// <summary>
/// Builds one block listing each certificate with its index, such as "Server Cert0: [...]" for the
/// first server entry, and logs it at level 5 only when that level is supported.
/// </summary>
public static void LogCertificateChain( IOutputSink sink, ResultList<byte[]> certificates, bool server ) {
try {
if ( sink != null && sink.IsSupported( 5, LogCategory.SslCertificate ) && certificates != null ) {
TextBuilder s = new TextBuilder();
if ( server ) s.Md( "Server Certs:\r\n" );
else s.Md( "Client Certs:\r\n" );
for ( int i = 0; i < certificates.ra(); i++ ) {
if ( server ) s.Md( "Server Cert" );
else s.Md( "Client Cert" );
s.Md( StringUtil2.gB( "{0}: [{1}]\r\n", new string[]{ ( i + "" ), StringUtil2.vq( certificates.LB( i ) ) } ) );
}
sink.Log( 5, LogCategory.SslCertificate, s.ToString(), new object[0] );
}
} catch ( Exception ) {}

}

/// <summary>
/// A null or empty trust string, or one equal to trusted ignoring case, returns systemValid, after
/// first logging the parsed chain when systemValid is false. The value * accepts any certificate.
/// Otherwise each semicolon-separated entry is compared through StringHelper.F with two values read
/// from every certificate in the chain, and the first match accepts. A trust string that starts
/// with an RSA public key header is then parsed into keys, and a byte match between a chain element
/// and a key accepts.
/// </summary>
public static bool ValidateServerCertificate( string context, string trustedCerts, IOutputSink sink, string uri, byte[] certificate, bool systemValid ) {
bool valid = false;
string trust = trustedCerts;
ResultList<byte[]> certs = null;
try {

// Trusted mode is the default
if ( trust == null || trust.Length < 1 || trust.ToLower().Equals( "trusted" ) ) {
if ( !systemValid ) {
CertificateCollector collector = new CertificateCollector();
CertificateReader reader = new CertificateReader( collector );
reader.dMe( 9 );
reader.dzd( certificate );
reader.UK();
certs = collector.GetCertificates();
for ( int i = 0; i < certs.ra(); i++ ) {
reader.dMi( certs.LB( i ) );
string info = FormatCertificateInfo( reader );
LogAccepted( context, sink, info, systemValid );
}
}
LogUserAuthorizedCert( context, sink, trust, uri, certificate, systemValid );
return systemValid;
}
// Any certificate is accepted
if ( trust.Equals( "*" ) ) {
LogUserAuthorizedCert( context, sink, trust, "OK", certificate, true );
return true;
}
// Compare the certificate names
CertificateCollector serverCollector = new CertificateCollector();
CertificateReader serverReader = new CertificateReader( serverCollector );
serverReader.dMe( 9 );
serverReader.dzd( certificate );
serverReader.UK();
certs = serverCollector.GetCertificates();
string r = "";
// Spaces and colons are removed before the split, so "AB: CD" becomes "ABCD".
r = trust.Replace( " ", "" ).Replace( ":", "" );
CertificateReader tmpReader = new CertificateReader();
string[] entries;
if ( r.IndexOf( ";" ) > -1 ) entries = StringHelper.U( r, ";" );
else entries = new string[]{ r };
foreach ( string entry in entries ) {
for ( int i = 0; i < certs.ra(); i++ ) {
tmpReader.Uh();
tmpReader.dMi( certs.LB( i ) );
string info = FormatCertificateInfo( tmpReader );
// Each certificate is logged once per entry when systemValid is false, so two entries and three
// certificates give up to six lines.
if ( !systemValid ) LogAccepted( context, sink, info, systemValid );
if ( StringHelper.F( entry, tmpReader.KI() ) ) {
LogUserAuthorizedCert( context, sink, trust, "OK", certificate, true );
return true;
}
if ( StringHelper.F( entry, tmpReader.KO() ) ) {
LogUserAuthorizedCert( context, sink, trust, "OK", certificate, true );
return true;
}
}}

// Compare against a trusted public key
if ( trust.StartsWith( "-----BEGIN RSA PUBLIC KEY-----" ) ) {
CertificateCollector keyCollector = new CertificateCollector();
tmpReader.Uh();
tmpReader.dMx( keyCollector );
tmpReader.dMe( 9 );
tmpReader.dzn( trust );
tmpReader.UK();
ResultList<byte[]> keys = keyCollector.GetCertificates();
for ( int i = 0; i < certs.ra(); i++ ) {
for ( int j = 0; j < keys.ra(); j++ ) {
if ( StringUtil2.gE( certs.LB( i ), keys.LB( j ) ) ) {
LogAuthorizedCert( sink, trust, "OK", certificate, true );
return true;
}
}}
}
} catch ( Exception ) {
// valid is never set to true, because every accepting path returns early.
valid = false;
}
// The chain is logged only after a failed match or an exception that occurred once certs was set.
if ( certs != null ) LogCertificateChain( sink, certs, true );
return valid;
}
public static void LogSslStatus( IOutputSink sink, IChainBuilder category, string context, string status ) {
if ( sink == null ) return;
// The context is chained onto the category only when StringUtil2.CZ is false for it.
if ( !StringUtil2.CZ( context ) ) {
   category = category.ChainText( context );
}
sink.Log( 4, category, "SSLStatus: " + status, new object[0] );
}

public CertificateValidation () {}
public static string FormatCertificateInfo( CertificateReader reader ) {
// Produces one line in the form "Subject: … SubjectAltNames: … Issuer: … Expires: …" filled from
// four reader values.
return StringUtil2.gB( "Subject: {0} SubjectAltNames: {1} Issuer: {2} Expires: {3}", new string[]{ reader.hU(), reader.Km(), reader.I(), reader.F() } );
}

public IDecoder validator = AcceptingCertificateValidator.Instance;
public object state = null;

protected virtual void OnValidate( RequestContext context ) { }

/// <summary>
/// Takes parsed items from a CertificateReader and keeps only the certificate data; certificates
/// stays null until the first AddCertificate call.
/// </summary>
private sealed class CertificateCollector : IPacker {
private ResultList<byte[]> certificates;
public ResultList<byte[]> GetCertificates(){
return certificates;
}

public void PackBlock( byte[] k, string name, string oid, string algo, int ki, int ai ) { }

public void AddCertificate( byte[] data, string name, string oid, string algo, bool localized ) {
 if ( certificates == null ) certificates = new ResultList<byte[]>();
 certificates.Add( data );
}

public void DefineField( int of, string name ) { }

public void AddLogEntry( string alt, int aty, string name, int oid ) { }

public void Unprotect( string oid ) { }

public void Extract( int lid, string locale, string display ) { }}
}

internal abstract class SslProtocolBase {
protected SslProtocolBase () { }
}

internal class RejectingCertificateValidator : IDecoder {
   private RejectingCertificateValidator() {}

/// <summary>
/// Always sets r[0] to false and logs at level 1, so r needs at least one element and l must be
/// non-null; IsReady is always true.
/// </summary>
public void Decode ( IOutputSink l, byte[] n, object ob, bool[] r ) {
r[0] = false;
l.Log( 1, LogCategory.SslCertificate, "Cannot validate SSL connection due to configuration error. See the log for details.", new object[0] );
}
public bool IsReady() { bool ret = true; return ret; } public static RejectingCertificateValidator Instance = new RejectingCertificateValidator();
}
}
