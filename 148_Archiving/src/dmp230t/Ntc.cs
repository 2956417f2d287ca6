/*
 * Reads MySQL protocol responses from a packet channel and exposes them as a forward-only result
 * cursor. iV reads the next response: it consumes OK packets, recording affected rows and insert
 * id, raises on error packets, or reads column definitions and opens a result set. mR then fetches
 * one row packet at a time into the shared row buffer V. Value readers decode fields from V
 * through per-column accessors that md builds lazily. RZ and ResetState clear per-result state,
 * and the field c, taken from server status flags, drives whether C and UH move on to another
 * result set.
 */
using System;
using System.Data;
using System.Data.Common;
namespace dmp230t {
internal class Ntc : oy, tA, LUH, Lsg {
private LUd converter;
private LUd timeConverter;
protected internal Njj due;
private Njx channel;
/// <summary>
/// 0 after a reset, 1 after an OK response, 2 after an error response, 3 while a result set's rows
/// can be read.
/// </summary>
private int state;
protected internal int dug;
protected internal object N;
protected internal bool duh;
private NgN[] parameterDefinitions;
private NgN[] columnDefinitions;
protected internal bool c;
protected internal Ngf V;
private dUL[] cachedSchema;
private dUL[] columns;
private NyN[] accessors;
private NjU owner;
/// <summary>
/// Set when an OK packet read in iV reported that more results follow.
/// </summary>
private bool moreResults;
private int lastPacketIndex;
private bool dateSetting;
private bool dateOnlySetting;
private bool dateTimeSetting;
protected internal Njd dum;
private bool binaryRows;
private bool useLocalTimezone;
private bool started = false;
private int index = -1;
private gd typeInfo = null;
public Ntc(NjU owner, Njd command) {
// Starts from an empty state with no connection or channel; these come from a later RZ call.
RZ(null, null);
this.owner = owner;
dum = command;
if (dum != null) {
converter = dum.x();
timeConverter = dum.M();
} else {
converter = null;
timeConverter = null;
}
moreResults = false;
duh = false;
dateSetting = false;
dateOnlySetting = false;
if (dum != null && dum.fT() is xd) {
typeInfo = ((xd)dum.fT()).kU();
} else {
typeInfo = new gN(null);
}
string timezone = dum == null ? null : dum.fT().mf("ServerTimezone");
if (timezone != null && fi.RO(timezone, "LOCAL")) {
useLocalTimezone = true;
}
}
public bool mf() {
throw new AN("MySqlResult", "Moving previous is not supported by current cursor.");
}
public virtual bool mR() {
if (columns == null) {
md();
}
// Rows are read only while a result set is open and its end packet has not been seen; otherwise
// the last row packet is passed to channel.I.
if (duh || state != 3) {
if (V != null && V.x != null) {
channel.I(V.x);
}
return false;
}
int columnCount = columnDefinitions.Length;
if (columnCount > 0) {
if (V.x != null) {
channel.I(V.x);
}
V.x = null;
byte[] packet = channel.g(true);
int length = packet == null ? 0 : NjA.L(packet);
try {
int header = Njp.F(packet, length);
// An end packet closes the rows; its status flags decide through c whether another result set
// follows.
if (header == 254) {
Nyc eof = new Nyc();
Njp.h(packet, -1, eof);
c = eof.D(8);
duh = true;
return false;
}
// A zero header is handed to aX only when a subclass enables this through iR.
if (header == 0 && iR()) {
return aX(packet);
}
if (header == 255) {
NgL error = NjA.w(new NWg(packet), due.y(), due.r());
if (error.h() == 1053) {
throw new LWE("QueryResult", error.w());
}
throw new AN("QueryResult", error.M());
}
PrepareRow(packet);
if (binaryRows) {
NjA.x(V, packet, columnCount, columns);
} else {
NjA.s(V, packet, columnCount);
}
} catch (NgA ex) {
Nsp message = new Nsp();
message.q(Ngd.v("Invalid row packet.", new object[0]));
message.s(NQz.D(ex));
throw new AN("QueryResult", message.q());
}
}
// True when a row packet is now held in V.
return V.x != null;
}
public void s(bool binary) {
binaryRows = binary;
}
protected internal virtual bool iR() {
return false;
}
protected internal virtual bool aX(byte[] packet) {
return false;
}
public virtual bool mm(int position) {
throw new AN("MySqlResult", "Moving absolute is not supported by current cursor.");
}
public virtual void mV() {
h();
if (!c && dum.fx()) {
dum.K(false);
}
if (dum.fM() && dum.iH() && dum.fx()) {
dum.T();
}
}
/// <summary>
/// Drains remaining rows, ignoring any failure, then resets per-result state; columns and c are
/// kept.
/// </summary>
protected internal void h() {
try {
while (mR()) {
}
} catch (System.Exception) {
}
ResetState();
}
public void C() {
// Skips each remaining result set: iV returning 0 means another set opened, which is drained in
// turn.
do {
h();
} while (c && iV() == 0);
if (dum.fM() && dum.iH() && dum.fx()) {
dum.T();
}
}
public virtual dUL[] md() {
if (columns == null) {
int count = mH();
if (count > 0) {
// Accessors are stored in parallel with columns, so value reads index both with the same ordinal.
columns = new dUy[count];
accessors = new NyN[count];
NNt info = new NNt();
for (int i = 0; i < count; i++) {
NgN definition = columnDefinitions[i];
dUy column = CreateColumn(info, i, definition);
columns[i] = column;
NyK charset = due.h((int)definition.dyw, definition.dze);
accessors[i] = CreateAccessor(column, charset);
}
}
}
return columns;
}
private NyN CreateAccessor(dUy column, NyK charset) {
NyN accessor;
bool unsigned = fi.RO("true", column.VJ("IsUnsigned"));
// Chosen by the column's data type; for types 2, 10, 11 and 12 an unsigned column gets a different
// accessor class than a signed one.
switch (column.C()) {
case 14:
accessor = new Nys(charset.g(), column, converter);
((Nys)accessor).O(binaryRows);
break;
case 18:
accessor = new NyV(charset.g(), column, converter);
((NyV)accessor).q(binaryRows);
break;
case 19:
accessor = new Nyi(charset.g(), column, converter, unsigned);
((Nyi)accessor).h(binaryRows);
break;
case 20:
accessor = new NyA(charset.g(), column, converter, unsigned);
((NyA)accessor).I(binaryRows);
break;
case 2:
if (unsigned) {
accessor = new Nyi(charset.g(), column, converter, true);
((Nyi)accessor).h(binaryRows);
} else {
accessor = new Nys(charset.g(), column, converter);
((Nys)accessor).O(binaryRows);
}
break;
case 10:
if (unsigned) {
accessor = new Nyi(charset.g(), column, converter, true);
((Nyi)accessor).h(binaryRows);
} else {
accessor = new NyV(charset.g(), column, converter);
((NyV)accessor).q(binaryRows);
}
break;
case 11:
if (unsigned) {
accessor = new NyA(charset.g(), column, converter, true);
((NyA)accessor).I(binaryRows);
} else {
accessor = new Nyi(charset.g(), column, converter, false);
((Nyi)accessor).h(binaryRows);
}
break;
case 12:
if (fi.RO("BIT", column.VJ("SystemDataType"))) {
accessor = new NyE(charset.s(), column, converter);
} else if (unsigned) {
accessor = new Nyb(charset.s(), column, converter);
} else {
accessor = new NyA(charset.g(), column, converter, false);
((NyA)accessor).I(binaryRows);
}
break;
case 7:
accessor = new Nyb(charset.s(), column, converter);
break;
case 8:
accessor = new Nyp(charset.s(), column, converter, timeConverter);
((Nyp)accessor).q(binaryRows);
break;
case 15:
accessor = new Nyf(charset.s(), column, converter, timeConverter);
((Nyf)accessor).K(binaryRows);
break;
case 5:
accessor = new NyW(charset.s(), column, converter, dateSetting, dateOnlySetting);
((NyW)accessor).j(binaryRows);
break;
case 6:
accessor = new Nyo(charset.s(), column, converter, dateTimeSetting, dateSetting, useLocalTimezone, due.v());
((Nyo)accessor).F(binaryRows);
break;
case 17:
accessor = new NyR(charset.s(), column, converter);
((NyR)accessor).E(binaryRows);
break;
case 1:
accessor = new NyE(charset.s(), column, converter);
break;
default:
if (fi.RO("16", column.VJ("MySQLProviderType"))) {
accessor = new NyE(charset.s(), column, converter);
} else {
accessor = new NyQ(charset.s(), column, converter);
}
break;
}
return accessor;
}
public virtual object mU(int ordinal) {
dUL column = columns[ordinal];
int type = column.C();
bool unsigned = IsUnsigned(column);
// When due.K() holds, a type 1 column whose provider type is 249, 250 or 251 is read as type 16.
if (due.K() && type == 1) {
string providerType = column.VJ("MySQLProviderType");
if (providerType != null) {
int code = fi.RL(providerType, -1);
if (code == 249 || code == 250 || code == 251) {
type = 16;
}
}
}
return D(ordinal, type, unsigned);
}
public virtual object Qa(int ordinal, int type) {
return y(ordinal, type);
}
public object D(int ordinal, int type, bool unsigned) {
return M(ordinal, type, unsigned);
}
public virtual int mH() {
return columnDefinitions == null ? 0 : columnDefinitions.Length;
}
public void g(int value) {
index = value;
}
public int M() {
return index;
}
public virtual int mp() {
return dug;
}
public virtual void mk(LUs value) {
}
public object s() {
return N;
}
public virtual void RZ(Njj connection, Njx packetChannel) {
due = connection;
channel = packetChannel;
state = 0;
c = false;
dug = -1;
N = null;
parameterDefinitions = new NgN[0];
columnDefinitions = new NgN[0];
V = new Ngf();
lastPacketIndex = 0;
cachedSchema = null;
}
private void ResetState() {
state = 0;
N = null;
dug = -1;
parameterDefinitions = new NgN[0];
columnDefinitions = new NgN[0];
V = new Ngf();
lastPacketIndex = 0;
cachedSchema = null;
}
public bool K() {
return state == 1;
}
/// <summary>
/// Finishes this result and reports whether another result set was opened; failures are wrapped in
/// AN.
/// </summary>
public bool UH() {
try {
mV();
return c && iV() == 0;
} catch (System.Exception ex) {
throw new AN("", NQz.D(ex));
}
}
public virtual bool Up() {
return false;
}
public bool u() {
return moreResults;
}
public int v() {
byte[] packet = channel.M(true, true);
int length = packet == null ? 0 : packet.Length;
return Njp.B(packet, length);
}
public virtual int iV() {
// The first call always reads; later calls return -1 unless the previous response flagged more
// results.
if (started && !c) {
return -1;
}
started = true;
state = 0;
moreResults = false;
int columnCount;
byte[] packet;
while (true) {
// OK packets, with column count 0, are consumed in a loop while each flags more results; the first
// OK without that flag returns state 1.
packet = channel.g(true);
columnCount = Njp.B(packet, -1);
if (columnCount != 0) {
break;
}
Ngi ok = NjA.n((NWy)new NWg(packet), due.y(), due.r());
state = 1;
dug = ok.I();
int insertId = ok.B();
if (insertId > 0) {
N = insertId;
} else {
N = null;
}
c = ok.E(8);
if (!c) {
return state;
}
moreResults = true;
}
// 255 marks an error packet; state becomes 2 and the decoded message is thrown.
if (columnCount == 255) {
state = 2;
NgL error;
try {
error = NjA.w(new NWg(packet), due.y(), due.r());
} catch (NgA ex) {
throw new AN("QueryResult", Nyz.D(ex));
}
c = false;
throw new AN("QueryResult", error.M());
}
if (columnCount == 251) {
c = false;
throw Ngd.j("QueryResult", "The packet '{0}' is not supported.", new object[] { "Protocol::LOCAL_INFILE_Data" });
}
if (columnCount <= 0) {
throw Ngd.j("QueryResult", "Invalid column count.", new object[0]);
}
columnDefinitions = ReadColumnDefinitions(columnCount);
V.s();
// Clearing columns makes the next mR or md rebuild columns and accessors for the new definitions.
columns = null;
state = 3;
dug = -1;
// Records the index of the last packet the channel holds at this point, which fa returns.
lastPacketIndex = channel.q().Count - 1;
duh = false;
// When OK packets came before this result set, a subclass may have it reported as 4 through id.
if (moreResults) {
if (id()) {
return 4;
}
if (state != 3) {
return -1;
}
}
return 0;
}
public int fa() {
return lastPacketIndex;
}
public void h(int parameterCount, int columnCount) {
parameterDefinitions = ReadColumnDefinitions(parameterCount);
columnDefinitions = ReadColumnDefinitions(columnCount);
V.s();
}
public void q(bool value) {
dateSetting = value;
}
public void C(bool value) {
dateOnlySetting = value;
}
public void T(bool value) {
dateTimeSetting = value;
}
protected internal virtual bool id() {
return false;
}
public bool mo(int ordinal, int type) {
return 16 == type;
}
public bool a(int ordinal, out byte[] data, out int offset, out int length, out System.Text.Encoding encoding) {
Nyj field = V.e[ordinal];
encoding = field.Q;
// A field length of -1 marks a NULL value, reported as null data.
data = field.L == -1 ? null : V.x;
offset = field.U;
length = field.L;
return true;
}
private dUy CreateColumn(NNt info, int ordinal, NgN definition) {
string schemaName = definition.G;
string catalog, schema;
// Njp.q decides whether the name is reported as schema with no catalog, or as catalog with an
// empty schema.
if (Njp.q(dum.fT())) {
catalog = null;
schema = schemaName;
} else {
catalog = schemaName;
schema = "";
}
string table = definition.Q;
string baseTable = definition.R;
string name = definition.x;
string baseName = definition.dyv;
if (fi.hz(name)) {
name = baseName;
}
NyK charset = definition.y();
int dataType = NjA.v(definition.dze, definition.dza, definition.P(), definition.v());
// Type 13 is reported as data type 10 when fi.Rw does not yield true for the YearIsDateType
// setting.
if (definition.dze == 13 && !fi.Rw(dum.fT().mf("YearIsDateType"), true)) {
dataType = 10;
}
int length = definition.dza;
int precision;
int scale = 0;
switch (definition.dze) {
case 1:
case 2:
case 3:
case 8:
case 9:
scale = 0;
precision = typeInfo.M(dataType);
length = typeInfo.C(dataType);
break;
case 0:
case 246:
// Precision is the length minus one, minus one more when P() is false. Example: length 12 gives 11
// when P() holds and 10 otherwise.
precision = length;
if (!definition.P()) {
precision--;
}
precision--;
scale = definition.dzk;
length = typeInfo.C(dataType);
break;
case 4:
case 5:
precision = typeInfo.M(dataType);
scale = typeInfo.s(dataType);
if (scale >= 31) {
scale = -1;
}
length = typeInfo.C(dataType);
break;
case 16:
precision = length;
scale = 0;
break;
case 15:
case 247:
case 248:
case 253:
case 254:
// Byte length is turned into characters by the charset factor: 400 bytes with q() of 4 give 100.
length /= charset.q();
precision = length;
break;
case 7:
case 10:
case 11:
case 12:
case 13:
case 17:
case 18:
case 19:
precision = length;
scale = definition.dzk;
break;
case 252:
// Negative lengths become int.MaxValue; the length is divided by the charset factor only when
// neither v() nor u() holds.
if (length < 0) {
length = int.MaxValue;
}
if (definition.v() || definition.u()) {
precision = length;
} else {
length /= charset.q();
precision = length;
}
scale = 0;
break;
case 249:
case 250:
case 251:
if (length < 0) {
length = int.MaxValue;
}
precision = length;
scale = 0;
break;
case 255:
precision = length = 25;
scale = -1;
break;
case 245:
precision = length = -1;
scale = 0;
break;
default:
precision = length;
scale = 0;
break;
}
// Properties are stored as key, value pairs in sequence.
LRo<string> properties = new LRo<string>();
string systemType = NjA.j(definition.dze, definition.dza, definition.P(), definition.v());
properties.Add("SystemDataType");
properties.Add(systemType);
properties.Add("IsUnsigned");
bool reportSigned = fi.Rw(dum.fT().mf("ReportSignedTypes"), false);
// IsUnsigned is "true" only when P() holds and ReportSignedTypes does not read as true.
properties.Add(definition.P() ? reportSigned ? "false" : "true" : "false");
properties.Add("MySQLProviderType");
properties.Add(string.Concat(definition.D()));
return new dUy(ordinal, catalog, schema, table, baseTable, name, baseName, dataType, 0, length, precision, scale, false, false, false, !definition.E(), definition.B(), definition.M(), definition.B(), null, null, properties);
}
protected internal object y(int ordinal, int type) {
return O(V, ordinal, type);
}
protected internal object M(int ordinal, int type, bool unsigned) {
return s(V, ordinal, type, unsigned);
}
protected internal object O(Ngf row, int ordinal, int type) {
return s(row, ordinal, type, false);
}
protected internal object s(Ngf row, int ordinal, int type, bool unsigned) {
Nyj field = row.e[ordinal];
NyN accessor = accessors[ordinal];
// A type 1 read of a field with negative length returns null before any decoding.
if (type == 1 && field.L < 0) {
return null;
}
int length = field.L;
int offset = field.U;
int scale = -1;
switch (type) {
case 2:
case 10:
if (!fi.Rw(dum.fT().mf("YearIsDateType"), true)) {
type = 10;
}
break;
case 3: {
string text = ReadString(row, type, field);
object value;
try {
value = converter.T(text, type, scale);
} catch (System.Exception) {
value = text != null;
}
return value;
}
}
// The accessor is reset and pointed at this field's bytes in the shared row buffer before
// converting.
accessor.ii();
accessor.UQ(row.x, offset, length);
return accessor.ai(type);
}
private string ReadString(Ngf row, int type, Nyj field) {
string text = null;
if (type != 1 && field.L > -1) {
if (16 == field.d) {
text = string.Concat(NWy.x(row.x, field.U, field.L));
} else {
text = field.Q.GetString(row.x, field.U, field.L);
}
}
return text;
}
/// <summary>
/// Reads count definition packets; each must be non-empty and name a charset the connection knows.
/// </summary>
private NgN[] ReadColumnDefinitions(int count) {
LRo<NgN> definitions = new LRo<NgN>();
System.Text.Encoding encoding = due.r();
for (int i = 0; i < count; i++) {
byte[] packet = channel.g(true);
int length = packet == null ? 0 : packet.Length;
if (length == 0) {
throw Ngd.j("QueryResult", "No expected response packet from server.", new object[0]);
}
NWy reader = new NWg(packet);
NgN definition = NjA.u(reader, encoding, false);
NyK charset = due.h((int)definition.dyw, definition.dze);
if (charset == null) {
throw Ngd.j(null, "The Charset {0} is not supported", new object[] { definition.dyw });
}
definition.n(charset);
definitions.Add(definition);
}
// A trailing status packet follows the definitions only when count is positive; its flag 8 sets c.
if (count > 0) {
byte[] eof = channel.g(true);
int eofLength = eof == null ? 0 : eof.Length;
Nyc status = new Nyc();
Njp.h(eof, eofLength, status);
c = (status.D() & 8) > 0;
}
return definitions.T(typeof(NgN));
}
private void PrepareRow(byte[] packet) {
V.x = packet;
// Field type and encoding are filled in only when V.g() holds; the encoding falls back to the
// connection's when a column has no charset.
if (V.g()) {
V.s(columnDefinitions.Length);
System.Text.Encoding encoding = due.r();
for (int i = 0; i < columnDefinitions.Length; i++) {
NgN definition = columnDefinitions[i];
Nyj field = V.e[i];
field.d = definition.dze;
NyK charset = definition.y();
if (charset == null) {
field.Q = encoding;
} else {
field.Q = charset.s();
}
}
}
}
private bool IsUnsigned(dUL column) {
if (column == null) {
return false;
}
string value = column.VJ("IsUnsigned");
return fi.Rw(value, false);
}
}

}
