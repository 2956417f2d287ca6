/*
 * Static glue between a parsed connection string and the Cassandra connection objects. P(mV, CXt)
 * parses the server list and adds one registry entry for each host and port not yet registered. E
 * builds the CXy options from the row-scan and flattening settings. P(ud, object, int, int)
 * converts a raw column value to the requested target type, counting timestamps, dates and times
 * from the Unix epoch kept in the static field.
 */
using System;
namespace rcp240Y {
internal class COK {
private static GJa converter;
private static System.DateTime epoch;
static COK() {
converter = new GJa();
epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
}
internal static void P(mV settings, CXt registry) {
string server;
int port;
server = settings.wp("server");
// 9042 is used when no port setting is given, and it then serves as the default for any server
// entry without its own port.
port = HG.Fn(settings.wp("port"), 9042);
COC parser;
parser = new COC(server,port);
parser.R();
ServerAddress[] hosts;
hosts = parser.O();
int index;
for(index = 0; index < hosts.Length; index++) {
ServerAddress host;
host = hosts[index];
CXd details;
details = CXd.W(settings, host.m, host.dfj);
string key;
key = CXm.S(host.m, host.dfj);
CXm entry;
entry = registry.u(key);
// A host whose key is already registered is skipped, so listing the same host and port twice
// creates one connection.
if(null == entry) {
string tag;
tag = "";
if ((object)settings is Ow) {
tag = ((Ow)(object)settings).Os();
}
CXb connection;
connection = new CXb(settings.wr(), details.x, tag);
connection.M(details);
connection.I(settings);
entry = new CXm();
entry.X = key;
entry.U = connection;
registry.dfc.Add(entry);
}}
}
// This function does all the property process for Cassandra connecting, then
// passes it to the cassandra connector.
// 
// @param settings
// The parsed connection string
public static CXy E(mV settings) {
int rowScanDepth;
bool flattenObjects;
bool flattenOption2;
bool flattenOption3;
bool flattenOption4;
string flattenArrays;
string[] entries;
KJV<string> columns;
Csl indexFormat;
int index;
string entry;
string[] parts;
string name;
int count;
int position;
CXy options;
rowScanDepth = HG.Fn(settings.wp("RowScanDepth"), 100);
flattenObjects = HG.Ft(settings.wp("FlattenObjects"), false);
flattenOption2 = HG.Ft(settings.wp("FlattenObjects"), false);
flattenOption3 = HG.Ft(settings.wp("FlattenObjects"), false);
flattenOption4 = HG.Ft(settings.wp("FlattenObjects"), false);
flattenArrays = HG.Fs(settings.wp("FlattenArrays"), "-1");
columns = new KJV<string>();
indexFormat = Csl.m;
// FlattenArrays is a comma list of name=count pairs. For example, "tags=2" adds two column names:
// tags plus indexFormat.M(0), and tags plus M(1). An entry without '=' is skipped, and a
// non-numeric count makes int.Parse throw.
if (!flattenArrays.Equals("-1"))
{
entries = HG.um(flattenArrays, ",");
for (index = 0; index < entries.Length; index++)
{
entry = entries[index];
if(!HG.WU(entry))
{
parts = HG.um(entry,"=");
if(parts.Length> 1)
{
name = parts[0];
count = int.Parse(parts[1]);
for (position = 0; position < count; position++)
{
columns.Add(name + indexFormat.M(position));
}
}
}
}
}
options = new CXy(rowScanDepth,flattenObjects,flattenOption2,flattenOption3,flattenOption4,columns.j(typeof(string)),Csl.m);
return options;
}
public static KyG C(bool a, bool b) {
COy resolver;
KyG result;
resolver = new COy(a, b);
result = resolver;
return result;
}
public static object P(ud formatter, object value, int nativeType, int targetType) {
object converted;
System.DateTime date;
object result;
if (value == null) {
result = null;
}
else
{
converted = value;
if (nativeType == 11) {
// Native 11 is a long count of milliseconds since the epoch, shifted to local time.
date = epoch.AddMilliseconds((double)(long)value);
converted = date.ToLocalTime();
}
else if (nativeType == 17) {
date = epoch.AddDays((double)((int)value - int.MinValue));
converted = new System.DateTime(date.Year,
date.Month,date.Day,0,0,0,System.DateTimeKind.Local);
}
else if (nativeType == 18) {
converted = epoch.AddMilliseconds((double)(int)value);
}
if (targetType == 6 || targetType == 5 || targetType == 17) {
result = new aN((System.DateTime)converted);
}
else if (targetType == 1) {
result = converted;
}
else if (targetType == 16) {
if (nativeType == 17) {
result = ((System.DateTime)converted).ToString("yyyy-MM-dd");
}
else if (nativeType == 18) {
result = ((System.DateTime)converted).ToString("HH:mm:ss");
}
else if (nativeType == 11) {
result = formatter.ep(new aN((System.DateTime)converted));
}
else if (nativeType == 6) {
result = formatter.ep(converted);
}
else {
result = formatter.ep(converted);
}
}
else if (targetType == 11) {
result = converter.wN(converted, 0);
}
else if (targetType == 12) {
result = converter.wy(converted, 0L);
}
else if (targetType == 15) {
result = converter.wZ(converted, 0f);
}
else if (targetType == 8) {
result = converter.ws(converted, 0d);
}
else if (targetType == 10) {
result = converter.wt(converted, 0);
}
else if (targetType == 7) {
result = converter.Bx(converted, 0m);
}
else {
result = converted;
}
}
return result;
}
internal static string X(CXd a, GlK b) {
string c;
if((b==null || b.G() == null)) {
c= a.C;
} else {
c = b.G();
}
return c;
}
}
}
