 /*
  * Base for text stream classes, holding process-wide constants and settings plus per-instance
  * charset settings and error state. A static constructor fills the CR/LF byte arrays and newline
  * values, and checks for the Mono runtime, which turns UseManagedSecurity off. Each instance
  * needs a non-null lock object: SetError records an error under that lock and ThrowPending later
  * rethrows and clears it, so an error raised in one place surfaces on a later call. ApplyConfig
  * reads or sets named options, and the compare methods are overridable string comparisons.
  */
 namespace QueryEngine {
using System;
internal class TextStreamBase {
protected static bool RunningOnMono = ( false);
public static System.Byte[] EmptyBytes = ( new System.Byte[0] );
public static char[] EmptyChars = ( new char[0] );
public static System.Byte[] CarriageReturn = ( new System.Byte[1] );
public static System.Byte[] LineFeed = ( new System.Byte[1] );
public static System.Byte[] CrLf = ( new System.Byte[2] );
public static System.Byte[] CrLfTwice = ( new System.Byte[4] );
/// <summary>
/// Set below to CRLF and a backslash, whatever the platform.
/// </summary>
public static string NewLine;
public static System.Byte[] NewLineBytes;
public static string PathSeparator;
public static bool UseManagedSecurity = ( true);
public static bool LegacyMode = ( false);
static TextStreamBase() {
CarriageReturn[0] = 13;
LineFeed[0] = 10;
CrLf[0] = 13;
CrLf[1] = 10;
CrLfTwice[0] = 13;
CrLfTwice[1] = 10;
CrLfTwice[2] = 13;
CrLfTwice[3] = 10;
NewLine = "\r\n";
NewLineBytes = ByteConverter.lX(NewLine);
PathSeparator = "\\";
try
{
System.Configuration.ConfigurationSettings.GetConfig("");
}
catch ( Exception)
{
}
try
{
// Type.GetType returns null when no type of that name loads, so on other runtimes the defaults
// stay.
if ( System.Type.GetType("Mono.Runtime") != null)
{
RunningOnMono = true;
UseManagedSecurity = false;
}
}
catch ( System.TypeLoadException)
{
}
}
public bool IsDirty =  ( false);
protected internal CharsetSettings Settings =  ( new CharsetSettings( false));
protected internal CryptoException PendingError = null;
protected internal CryptoException DeferredError = null;
protected internal bool IsDisposed =  ( false);
protected internal System.Object syncRoot = null;
protected internal
TextStreamBase( System.Object syncObject) {
SetSyncRoot( syncObject);
// GetCharacterSize is virtual and called from this constructor, so an override runs before the
// derived class's constructor body.
SetCharSize( GetCharacterSize());
}

public  void
SetSyncRoot( System.Object syncObject) {
if ( syncObject == null)
{
throw new CryptoException( 202, "Synchronization object cannot be null.");
}
syncRoot = syncObject;
}
protected internal virtual int GetCharacterSize() {
int size;
// Code page 932 gives 1; any other code page gives 0.
if ( ByteConverter.t().CodePage == 932)
{
size = 1;
}
else
{
size = 0;
}
return size;
}
public virtual  void
SetChecked( bool value) {
}
public virtual  void
SetCharSize( int size) {
Settings.t( size);
}
public virtual int GetCharSize() {
int size =  Settings.W();
return size;
}
public virtual  void
SetCharset( string charset) {
Settings.L( charset);
}
public virtual string GetCharset() {
string charset =  Settings.y();
return charset;
}
public virtual  void
SetError( Exception error) {
bool lockTaken = (false);
try
{
System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
// Only the first error is kept until it is cleared or thrown. A null argument clears it, and other
// exception types are wrapped in CryptoException.
if ( error == null) PendingError = null;
else if ( PendingError == null) PendingError = error is CryptoException ? (CryptoException)error : new CryptoException(error);
}
finally
{
if ( lockTaken) System.Threading.Monitor.Exit(syncRoot);
}
}
 protected internal void
ThrowPending() {
bool lockTaken = (false);
try
{
System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
// The pending error wins: throwing it leaves the method, so a deferred error stays for a later
// call. Each is cleared in its finally as it is thrown, and the outer finally releases the lock.
if ( PendingError != null)
{
try
{
throw PendingError;
}
finally
{
PendingError = null;
}
}
if ( DeferredError != null)
{
try
{
throw DeferredError;
}
finally
{
DeferredError = null;
}
}
}
finally
{
if ( lockTaken) System.Threading.Monitor.Exit(syncRoot);
}
}
protected internal virtual string ApplyConfig( ConfigProperty property) {
// Each branch returns the current value as text when property.V() is true; otherwise it stores the
// new value and returns an empty string.
if ( property.p( "UsePlatformSecurityAPI"))
{
if ( property.V())
{
return "" + UseManagedSecurity;
}
UseManagedSecurity = property.M();
}
else if ( property.p( "UseManagedSecurityAPI"))
{
if ( property.V())
{
return "" + !( UseManagedSecurity);
}
// Stores into the same static flag as the branch above, but inverted; being static, the change
// affects every instance.
UseManagedSecurity = !( property.M());
}
else if ( property.p( "charset") || property.p( "encoding"))
{
if ( property.V())
{
return GetCharset();
}
SetCharset( property.C());
}
else if ( property.p( "charsetmode"))
{
if ( property.V())
{
return "" + GetCharSize();
}
SetCharSize( property.k());
}
else
{
// Unknown names throw, so callers must pass one of the names handled above.
throw new CryptoException( 202, "Unknown config property name \"" + property.L() + "\".");
}
return "";
}
/// <summary>
/// Returns whatever ApplyConfig yields for a property built from the name alone.
/// </summary>
public string GetConfig( string name) {
string result;
result = ApplyConfig( new ConfigProperty( name));
return result;
}
public  void
ReportError( CryptoException error) {
// A null error reports code 0 and "OK"; OnStatus is an empty hook for subclasses.
if ( error != null)
{
OnStatus( error.W(), error.F());
}
else
{
OnStatus( 0, "OK");
}
}
public virtual  void
OnStatus( int code, string message) {
}
public virtual int Compare( string first, string second) {
int result;
result =  first.CompareTo( second);
return result;
}
public virtual int CompareIgnoreCase( string first, string second) {
int result;
// Both strings are lowercased before comparing, and a null first argument throws
// NullReferenceException.
result =  first.ToLower().CompareTo( second.ToLower());
return result;
}
public virtual int CompareUpTo( string first, string second, int length) {
int firstLength, secondLength;
int result;
firstLength = System.Math.Min(  first.Length, length);
secondLength = System.Math.Min(  second.Length, length);
result = ByteConverter.k(  first, 0, firstLength).CompareTo( ByteConverter.k(  second, 0, secondLength));
return result;
}


}
}
