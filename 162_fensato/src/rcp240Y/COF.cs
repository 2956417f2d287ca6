/*
 * Base for schema-metadata readers: subclasses supply tables, columns and user types, while this
 * class holds the connection, the two names copied into every column descriptor, and the lookup
 * used to size types. The static T(CXb, ...) picks the subclass from the connection's protocol
 * version. T(string) maps a type name to a numeric code, which O turns into a GCu column
 * descriptor. Because T(string) tests prefixes in order, a specific name must stay ahead of any
 * shorter name it begins with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace rcp240Y {
internal abstract class COF {
protected internal CXb U;
protected internal string E;
protected internal string dfn;
protected internal CXX G;
public abstract GFK[] Ns();
public abstract GFK[] NZ();
public abstract GGw[] yy(string p0);
public abstract GCy[] tx();
public abstract GCu[] yN(string p0);
public abstract UserType[] tD();
public abstract ColumnDefinition[] yt(string p0);
public abstract string[] tp();
/// <summary>
/// Replaced through W; O asks it for the size, precision and scale of each data type.
/// </summary>
protected internal Xd x = new global::rcp240Y.XP((global::rcp240Y.CXb)null);
public static readonly string m = "CLUSTERING COLUMN";
public static readonly string X = "DURATION COLUMN";
public static readonly string dfl = "partition_key";
public static readonly string dfm = "clustering";
public static readonly string i = "duration";
public static readonly string l = "CQL_COLUMN_NAME";
public static readonly string v = "NativeDataType";
public static readonly int g = 1;
public static readonly int F = 5;
protected internal COF(CXb a, string b, string c) : base() {
U = a;
E = b;
dfn = c;
}
public void W(Xd a) {
x = a;
}
/// <summary>
/// Each branch accepts both the marshal class name and the CQL keyword. Order matters: "timestamp"
/// and "timeuuid" are tested before "time", "inet" before "int", and "frozen&lt;tuple" before
/// "frozen&lt;". Any unmatched name falls back to 13, the same code as text.
/// </summary>
public static int T(string a) {
int b;
if (a.StartsWith("org.apache.cassandra.db.marshal.AsciiType") ||
a.StartsWith("ascii")) {
b = 1;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.LongType") ||
a.StartsWith("bigint")) {
b = 2;
} else if (a.StartsWith("counter")) {
b = 5;
} else if (a.StartsWith("smallint")) {
b = 19;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.BytesType") ||
a.StartsWith("blob")) {
b = 3;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.BooleanType") ||
a.StartsWith("boolean")) {
b = 4;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.DecimalType") ||
a.StartsWith("decimal")) {
b = 6;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.DoubleType") ||
a.StartsWith("double")) {
b = 7;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.FloatType") ||
a.StartsWith("float")) {
b = 8;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.InetAddressType") ||
a.StartsWith("inet")) {
b = 16;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.Int32Type") ||
a.StartsWith("int")) {
b = 9;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.UTF8Type") ||
a.StartsWith("text")) {
b = 13;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.TimestampType") ||
a.StartsWith("timestamp")) {
b = 11;
} else if (a.StartsWith("date")) {
b = 17;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.TimeUUIDType") ||
a.StartsWith("timeuuid")) {
b = 15;
} else if (a.StartsWith("time")) {
b = 18;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.UUIDType") ||
a.StartsWith("uuid")) {
b = 12;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.IntegerType") ||
a.StartsWith("varint")) {
b = 14;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.MapType") ||
a.StartsWith("map")) {
b = 33;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.ListType") ||
a.StartsWith("list<")) {
b = 32;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.SetType") ||
a.StartsWith("set<")) {
b = 34;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.TupleType") ||
a.StartsWith("frozen<tuple")) {
b = 49;
} else if (a.StartsWith("org.apache.cassandra.db.marshal.UserType") ||
a.StartsWith("frozen<")) {
b = 48;
} else if (a.StartsWith("tinyint")) {
b = 20;
} else if (a.StartsWith("duration")) {
b = 0;
} else {
b = 13;
}
return b;
}
/// <summary>
/// V3 and V2 get their own readers, and every other version value falls to COV.
/// </summary>
public static COF T(CXb a, string b, string c) {
COF d;
if (a.a().X == CXP.V3) {
d = new COa(a, b, c);
} else if (a.a().X == CXP.V2) {
d = new COe(a, b, c);
} else {
d = new COV(a, b, c);
}
return d;
}
/// <summary>
/// Bubble sort on e, largest first. Each pass moves the largest remaining item to index pass and
/// stops early when it makes no swap. Equal keys are never swapped, so they keep their input order.
/// </summary>
protected internal void V(ColumnDefinition[] a) {
int pass;
int start;
for(pass = 0; pass < a.Length - 1; pass++) {
start = pass;
bool swapped;
swapped = false;
int index;
for(index = a.Length - 1; start < index; index--) {
if(a[index].e > a[index -1].e) {
ColumnDefinition temp;
temp= a[index];
a[index]= a[index -1];
a[index -1] = temp;
swapped = true;
}}
if(!swapped) {
break;
}}
}
public GCu O(int ordinal, string name, string typeName, string text, int kind, string extra, bool flag) {
int typeCode;
string systemType;
int dataType, scale, precision;
Ksi info;
int size;
KJV<string> properties;
GCu column;
typeCode = COF.T(typeName);
systemType = COq.L(typeCode);
dataType = COq.I(typeCode);
// With the dev setting on, code 14 is given data type 16, which also makes the lookup below pass
// dep as its size argument.
if(typeCode == 14 && U.a().dev) {
dataType = 16;
}
info = x.F(dataType, dataType == 16 ? U.a().dep : -1, -1, -1);
size = info.n;
precision = info.byy;
scale = info.L;
// For data type 7, the connection's deq and der settings override the looked-up precision, size
// and scale.
if (dataType == 7) {
precision = U.a().deq;
size = U.a().deq;
scale = U.a().der;
}
// Properties form a flat list of name and value pairs: SystemDataType, then NativeDataType with
// the original type name.
properties = new KJV<string>();
properties.Add("SystemDataType");
properties.Add(systemType);
properties.Add(v);
properties.Add(typeName);
column = new GCu(ordinal,"" + ordinal,E,dfn,name,text,kind,info.f,size,precision,scale,flag,false,typeName,extra,(System.Collections.Generic.IList<string>)properties);
return column;
}
}
}
