/*
 * Checks whether this product may run on the current machine and turns the result into either a
 * descriptive string or a thrown license error. The static constructor decodes a table of
 * per-application patterns and builds a SchemaDescriptor from the node id and serial number.
 * BuildLicenseMessage is the hub: it reads a license through ReadVersionedLicense, first from the
 * machine registry and then from a license file found by FindLicenseFile, and maps failure codes
 * to messages. The check-byte helpers fill 16-byte key buffers in place, so callers must allocate
 * at least that much. IsApplicationLicensed separately matches the host application name against
 * decoded wildcard patterns.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;
namespace QueryEngine
{
internal sealed class LicenseManager : GAP
{
static private string serialNumber = "";
static private string loadedLicense = "";
static private Hashtable appLicenses;
/// <summary>
/// Fixed key used only by DecryptAppPatterns.
/// </summary>
static private readonly byte[] appLicenseKey = {0, 0, 0, 0, 0, 0, 0, 0, 0};
/// <summary>
/// Even-length list of pairs: entry 2k is a lookup key compared against a hashed application name,
/// and entry 2k+1 is the encrypted pattern list for it.
/// </summary>
static private readonly string[] appLicenseData = {"JLkhg24yurY0jaArYx5qBhDXJTTDzRrs7In1B9sBC0HvoJirfr9OMuPvO/ZWmqI7F76uAQxUv01MPsPkIlqvYw==", "eJqh+nLVmkPNnDMoJROoBUVMOOumJ6Yy2wO6yObcKLAntyIwqivlgR2nE52aSLod", "xvo70m2VqooKYTon/4UCCwKNpAIqSiszC2/TE6cCKX9WKixZWbQN5nahw1Jiluzuxj1KslAX5TU8kjpEi4oHrg==", "CcuZMJ1RtrDm83uHJuqmE2+HoW+sJfaa5M7XdJ8IER0="};
static private SchemaDescriptor descriptor;
/// <summary>
/// Writes 16 bytes starting at index 0, so the buffer must hold at least 16 entries; the GAP.M pass
/// runs only when b is nonzero.
/// </summary>
static private void WriteLicenseKey(byte[] a, int b)
{
int h = 0;
a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0;
if (b != 0) GAP.M(a, (byte)70, (byte)65);
} // WriteLicenseKey
static private void FillLicenseKey(byte[] a) {
WriteLicenseKey(a, 1); } // FillLicenseKey
/// <summary>
/// Same layout as WriteLicenseKey: 16 bytes written from index 0, with the extra pass only when b
/// is nonzero.
/// </summary>
static private void WriteCheckKey(byte[] a, int b)
{
int h = 0;
a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0; a[h++] = (byte)0;
if (b != 0) GAP.M(a, (byte)70, (byte)65);
} // WriteCheckKey
static private void FillCheckKey(byte[] a) {
WriteCheckKey(a, 1); } // FillCheckKey
static LicenseManager()
{
appLicenses = new Hashtable();
// Steps by two over the pairs; a duplicate key makes Hashtable.Add throw, which fails the type
// initializer.
for (int a = 0; a < appLicenseData.Length; a += 2)
appLicenses.Add(appLicenseData[a], DecryptAppPatterns(appLicenseData[a + 1]));
string b; // node id
// One-element arrays act as out slots for GetSerialNumber; q starts at -1 so an untouched slot
// reaches SchemaDescriptor as -1.
bool[] m = new bool[1];
bool[] o = new bool[1];
int[] q = new int[1]; q[0] = -1;
try {
b = GAP.F(); }
catch (Exception h) {
b = "UnknownNodeId";
}
string i; // serial number string
try {
i = GetSerialNumber(m, o, q); }
catch (Exception h) {
i = "UnknownSerialNumber";
} // try
descriptor = new SchemaDescriptor(b, i, m[0], q[0], "DDFJA", "8570");
// IsSerialVerified always returns false, so Q is never called here.
if (IsSerialVerified(i)) descriptor.Q(false);
} // LicenseManager
static private bool VerifyWorkstationOs(out string a)
{
WindowsNative.OsVersionInfo b; // system version information
b = new WindowsNative.OsVersionInfo();
b.U = Marshal.SizeOf(typeof(WindowsNative.OsVersionInfo));
b.czd = WindowsNative.czc;
ulong h = 0x8000000000200000; // condition mask
bool i = WindowsNative.ll(ref b, WindowsNative.o, h);
uint m;
if(!i) {
m = WindowsNative.U();
if(m != WindowsNative.X)
a = "Failed to get system version information. [code: {0} nodeid: {1}]";
} // if
a = "";
return i;
} // VerifyWorkstationOs
/// <summary>
/// Returns false for empty names, unknown hashes, versions above 1, or any exception, such as a
/// non-numeric version suffix.
/// </summary>
static internal bool IsApplicationLicensed(string a)
{
try {
if(StringUtil.wF(a)) return false;
string b = StringUtil.wx(SHA512.Create().ComputeHash(StringUtil.jb(a)));
if(!appLicenses.ContainsKey(b)) return false;
double h = 1; // version
if(a.LastIndexOf("_") > -1) {
int i = a.LastIndexOf("_");
// The version text starts two characters after the last underscore, e.g. "Tool_v2" gives "2",
// which is 2.0 and fails the h <= 1 test.
h = Convert.ToDouble(a.Substring(i + 2, a.Length - (i + 2)));
} // if
string[] m = StringUtil.EK((string) appLicenses[b], true, ",", true);
// An empty pattern list becomes "*", which matches every application name.
if(m == null || m.Length == 0) m = new string[] {"*"};
if(h <= 1) {
int?[] o = new int?[m.Length];
string q = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
int r;
for (r = 0; r < m.Length; r++) {
string s = m[r];
if (o[r] == null) o[r] = s.IndexOf("*");
// With one "*", the name must start with the text before it and end with the text after it; e.g.
// "My*.exe" accepts "MyTool.exe".
if (o[r].Value > -1) {
if (!q.StartsWith(s.Substring(0, o[r].Value)))
continue;
if (!q.EndsWith(s.Substring(o[r].Value + 1, s.Length - o[r].Value - 1)))
continue;
return true;
}
if(q.Equals(s)) return true;
}
} // if
return false;
}
catch {
return false;
} // try
} // IsApplicationLicensed
static internal int ComputeStringCheck(string a) {
int i = ComputeCheckValue(74, a);
return i;
} // ComputeStringCheck
static internal int ComputeCheckValue(int a, string b) {
int i = ComputeByteCheck(a, b == null ? null : GAP.S(b + "\0"));
return i;
} // ComputeCheckValue
/// <summary>
/// A null input yields status 18; otherwise the first nonzero status from GAP.p and then GAP.C is
/// returned, and 0 means the bytes passed.
/// </summary>
static internal int ComputeByteCheck(int a, byte[] b)
{
int i;
if(b == null)
i = 18;
else {
byte[] h = new byte[17];
FillCheckKey(h);
i = GAP.p(b, h, a);
if(i == 0) i = GAP.C(b, 'J');
} // if
return i;
} // ComputeByteCheck
static internal bool TryLoadLicense(int a, string b)
{
int i = 18;
byte[] h = b == null ? null : GAP.S(b + "\0");
if(h != null)
i = ComputeByteCheck(a, h);
if(i == 0) {
// Runs only after a zero status, so loadedLicense changes only for input that passed the check.
string h1 = GAP.U(b);
loadedLicense = GAP.k(h1);
return true;
} // if
return false;
} // TryLoadLicense
/// <summary>
/// Null slot arrays are replaced with local ones, so callers may pass null and simply lose those
/// results.
/// </summary>
static internal string GetSerialNumber(bool[] a, bool[] b, int[] h)
{
string i = serialNumber; // serial number
if(a == null) a = new bool[1];
if(b == null) b = new bool[1];
if(h == null) h = new int[1];
if(i == null || i.Length == 0 || a == null || b == null || h == null) {
string m; // serial number string
int o;
m = null; o = -1;
a[0] = false;
// The returned message is discarded; the value wanted is the license string that
// BuildLicenseMessage writes back through its ref parameter. Any license failure propagates as an
// exception.
BuildLicenseMessage(74, null, ref h[0], ref m, true, false, ref o, out b[0]);
i = m;
} // if
return i;
} // GetSerialNumber
/// <summary>
/// Looks for the license file first under the user profile folder and then beside the executing
/// assembly; returns null when neither exists.
/// </summary>
static private string FindLicenseFile()
{
string a = null; // license file
if(a == null) {
string b = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile); // user directory
a = Path.Combine(b, String.Format(".evdefen/{0}", "EvdeFen.FireDAC.AmazonDynamoDB.lic")); // license file
if(!File.Exists(a))
a = null;
}
if(a == null) {
string h = Assembly.GetExecutingAssembly().CodeBase; // assembly
string i = Uri.UnescapeDataString(new Uri(h).LocalPath); // assembly path
a = Path.Combine(Path.GetDirectoryName(i), "EvdeFen.FireDAC.AmazonDynamoDB.lic"); // license file
if(!File.Exists(a))
a = null;
} // if
return a;
} // FindLicenseFile
/// <summary>
/// Returns 0 on success, or 6 (no key or entry), 7, 10 or 8 (value lookup or check failed). When h
/// names a file, that file is parsed instead of the registry.
/// </summary>
static private int ReadLicense(string a, byte[] b, string h, ref string i, ref byte[] m)
{
byte[] o = null; // license
Hashtable q = null; // registry entries
byte[] r = new byte[20]; // salt
r[0] = 42; r[1] = 0;
int s = 0; // status
if(h != null) {
// Read the registry file
q = new Hashtable();
StreamReader t = File.OpenText(h);
string v; // line
char[] w; // char to trim
try {
// Matches the bracketed HKEY_LOCAL_MACHINE section header exactly, then reads key=value lines
// until a blank line, trimming quotes from both sides.
a = "[HKEY_LOCAL_MACHINE\\" + a + "]";
while((v = t.ReadLine()) != null && !v.Equals(a))
;
if(v == null) return 6;
w = new char[]{ '"'}; // char to trim
while((v = t.ReadLine()) != null && v.Length != 0) {
int y = v.IndexOf("="); // split
string z = v.Substring(0, y); // key
string aa = v.Substring(y + 1); // value
q.Add(z.Trim(w), aa.Trim(w));
}
} finally {
t.Close();
} // try
// In the file form "@" holds the key's default value, which the registry branch reads with the
// empty value name.
if(!q.ContainsKey("@")) return 6;
i = (string) q["@"];
m = ByteEncoder.M(i + "\0");
}
else {
try {
Microsoft.Win32.RegistryKey ba = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(a);
if(null == ba) return 6;
object bb = ba.GetValue("");
if(bb == null) return 6;
i = (string) bb;
m = ByteEncoder.M((string) bb + "\0");
} catch(System.Security.SecurityException bc) {
throw ErrorFactory2.g("LicenseException", "Error reading registry: {0}", bc.Message);
} catch(System.Exception bd) {
return 6;
} // try
} // if
GAP.S(m, 0);
if(m[0] == 0) return 7;
if(!GAP.g(m[5])) return 10;
// Leaving 42 in r[0] marks "no salt", so GAP.O below receives null instead of r.
if(GAP.V(m[5])) {
r[0] = 42; r[1] = 0;
}
else
r = ByteEncoder.M(GAP.F());
try {
string be = GAP.L(r, 0, 8);
// Any name beginning with '*' is looked up as just "*".
if(be[0] == '*') be = "*";
object bf = null;
if(q != null) bf = q[be];
else bf = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(a).GetValue(be);
if(bf == null) return 8;
o = ByteEncoder.M((string) bf + "\0");
} catch(System.Exception bd) {
return 8;
} // try
if(r[0] == 42)
s = GAP.O(m, (byte[]) null, o, b);
else
s = GAP.O(m, r, o, b);
if(s == 0) s = GAP.j(m, 'J');
if(s != 0) return 8;
return GAP.W(m);
} // ReadLicense
/// <summary>
/// Versions are two ASCII digits at o[6] and o[7]; e.g. '0','3' gives 3. On a mismatch it retries
/// under the subkey a\h. If that retry returns 5, the first status is reported instead.
/// </summary>
static private int ReadVersionedLicense(string a, byte[] b, int h, string i, ref string m, ref byte[] o)
{
int q = ReadLicense(a, b, i, ref m, ref o);
if(q != 0) return q;
if(o == null) return q;
if(!GAP.R(o[5])) return q;
if(h == (10 * (o[6] - '0') + (o[7] - '0'))) return 0;
int r = q;
a = a + "\\" + h;
q = ReadLicense(a, b, i, ref m, ref o);
if(q != 0) return q == 5 ? r : q;
if(!GAP.R(o[5])) return 10;
if(h != (10 * (o[6] - '0') + (o[7] - '0'))) return 11;
return 0;
} // ReadVersionedLicense
static internal string GetLicenseText(int a, Type b, ref int h){
string i = null; // buffer
string m = GetLicenseTextWithKey(a, b, ref h, ref i, true);
return m;
} // GetLicenseText
static internal string GetLicenseTextWithKey(int a, Type b, ref int h, ref string i, bool m){
string o = BuildLicenseText(a, b, ref h, ref i, m, false);
return o;
} // GetLicenseTextWithKey
static internal string BuildLicenseText(int a, Type b, ref int h, ref string i, bool m, bool o){
int q = -1; // days until trial expires
string r = BuildLicenseTextChecked(a, b, ref h, ref i, m, o, ref q);
return r;
} // BuildLicenseText
static internal string BuildLicenseTextChecked(int a, Type b, ref int h, ref string i, bool m, bool o, ref int q) {
bool r;
string s = BuildLicenseMessage(a, b, ref h, ref i, m, o, ref q, out r);
return s;
} // BuildLicenseTextChecked
/// <summary>
/// A nonzero status h always throws. The code letter is 65 + h, e.g. status 8 gives 'I' with the
/// "not activated" text, and status 6 gives 'G' with the default text.
/// </summary>
static internal string BuildLicenseMessage(int a, Type b, ref int h, ref string i, bool m, bool o, ref int q, out bool r)
{
string s = ""; // buffer
byte[] t = new byte[16];
FillLicenseKey(t);
q = -1;
byte[] v = null; // license form
string w = FindLicenseFile(); // licenseFile
h = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\DDFJA", t, a, null, ref i, ref v);
// The file is tried only when the registry read failed and a file was found.
if(0 != h && w != null)
h = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\DDFJA", t, a, w, ref i, ref v);
if(v != null && v.Length > 5) r = GAP.p(v[5]); else r = false;
if(h != 0) {
char y = (char) (65 + h);
string z = GAP.F();
string aa = "EvdeFen FireDAC Components for AmazonDynamoDB";
string ba = "www.vendor.example";
string bb = "support@vendor.example";
switch(h) {
case 8:
s = "This system contains a license for {0} that has been installed but not activated.  You must run setup in order to activate the license on this system [code: {3} nodeid: {4}].";
break;
case 9:
s = "This system contains a trial license for {0} that has expired.  Please visit {1} or email {2} for information on purchasing a license or extending your trial [code: {3} nodeid: {4}].";
break;
default:
s = "Could not find a valid license for using {0} on this system.  To obtain a trial license, please visit {1} or email {2} [code: {3} nodeid: {4}].";
break;
}
throw ErrorFactory2.g("LicenseException:" + y, s, aa, ba, bb, y, z);
} // if
// The license string i must have at least 10 characters, or Substring throws. Licenses with this
// tag are rejected when VerifyWorkstationOs fails.
if(i.Substring(5, 5).Equals("S1MAC")) {
string bc;
if(!VerifyWorkstationOs(out bc)) {
h = 2;
char y = (char) (65 + h);
if(!string.IsNullOrEmpty(bc)) {
s += bc;
throw new System.Exception(string.Format(s, y, GAP.F()));
} else {
throw ErrorFactory2.g("LicenseException:" + y, "This license can not be used in a Server Operating System [code: {1} nodeid: {2}]", "", y, GAP.F());
}
}
} // if
// q is updated before any return, so callers see the remaining-days value even when the result is
// null.
q = GAP.C(v); // days until trial expires
// m false: trial licenses show remaining days and others return the license string; m true on
// WinCE always returns null.
if(!m) {
if(GAP.p(v[5]))
return "EXPIRING TRIAL [" + q + " DAYS LEFT]";
else
return i;
} else if(Environment.OSVersion.Platform == PlatformID.WinCE) return null;
else {
// o true: h becomes the connection limit, 10 for trials (the embedded assignment also prints 10),
// or three ASCII digits at v[7..9], e.g. '0','2','5' gives 25. Any malformed byte yields the
// single-connection text.
if(o) {
h = 0;
if(GAP.p(v[5]))
return "[30 DAY TRIAL VERSION - " + (h = 10) + " CONNECTION LIMIT]";
else {
if(v[6] != 'N') return "[FREE SINGLE CONNECTION VERSION]";
if(v[7] < '0' || '9' < v[7]) return "[FREE SINGLE CONNECTION VERSION]";
if(v[8] < '0' || '9' < v[8]) return "[FREE SINGLE CONNECTION VERSION]";
if(v[9] < '0' || '9' < v[9]) return "[FREE SINGLE CONNECTION VERSION]";
h = 100 * (v[7] - '0') + 10 * (v[8] - '0') + (v[9] - '0');
return i;
} // if
} else if(GAP.p(v[5])) return null;
else if(!GAP.A(v[5])) return null;
byte[] up = new byte[16];
FillCheckKey(up);
byte[] p1 = new byte[129]; // product
// The license string is padded with spaces and null-terminated before encoding into the 129-byte
// buffer, and only the first 128 bytes are returned.
string p2 = i + "                                           \0";
GAP.V(p1, ByteEncoder.M(p2), up);
return GAP.L(p1, 0, 128);
} // if
} // BuildLicenseMessage
static private bool IsSerialVerified(string a) {
bool b = false; // serial number verified
return b;
} // IsSerialVerified
/// <summary>
/// Any decode failure yields an empty string, which IsApplicationLicensed treats as the catch-all
/// "*".
/// </summary>
static private string DecryptAppPatterns(string a)
{
try {
return StringUtil.jU(SymmetricCipher.j(StringUtil.jU(appLicenseKey), a));
} catch {
return "";
}
} // DecryptAppPatterns
} // QueryEngine.LicenseManager
}
