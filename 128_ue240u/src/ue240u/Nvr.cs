/*
 * Converts loosely typed values into specific .NET types, an FH, a Guid or a byte array. Most of
 * the typed methods check in the same order: null gives the caller's default, and a string is
 * parsed by the converter's uQ with a code for each method. An FH uses L(), DateTime and TimeSpan
 * use their Ticks, and anything else goes to the matching System.Convert method, which throws for
 * unsupported or out-of-range values. pY chooses one of these by type code, and every parse goes
 * through GetConverter, so all of them share the converter chosen at construction.
 */
using System;

namespace ue240u {
internal class Nvr:Nov {
/// <summary>
/// When this is null, GetConverter falls back to the shared Zs.bol; the parameterless constructor
/// always leaves it null.
/// </summary>
private Zs converter;
public Nvr(): this((Zs)null) {
}
public Nvr(Zs valueConverter) {
converter=valueConverter;
}
/// <summary>
/// Unlike the other numeric parsers, this one passes scale -1 to uQ for strings instead of 0.
/// </summary>
public Decimal Yx(Object value,Decimal defaultValue) {
Decimal result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(Decimal)GetConverter().uQ(value.ToString(),7,-1);
}
else {
cond= !(value is FH);
if (!cond) {
result=Convert.ToDecimal(((FH)value).L());
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToDecimal(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToDecimal(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToDecimal(value);
}
}
}
}
}
return result;
}
public Double SZ(Object value,Double defaultValue) {
Double result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(Double)GetConverter().uQ(value.ToString(),8,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(Double)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=(Double)((DateTime)value).Ticks;
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=(Double)((TimeSpan)value).Ticks;
}
else {
result=Convert.ToDouble(value);
}
}
}
}
}
return result;
}
public float YQ(Object value,float defaultValue) {
float result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(float)GetConverter().uQ(value.ToString(),15,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=(float)((DateTime)value).Ticks;
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=(float)((TimeSpan)value).Ticks;
}
else {
result=Convert.ToSingle(value);
}
}
}
}
}
return result;
}
/// <summary>
/// Convert.ToInt32 on ticks throws OverflowException once the count passes Int32.MaxValue
/// (2,147,483,647 ticks, about 214.7 seconds), so only DateTime or TimeSpan values that close to
/// zero convert.
/// </summary>
public int SJ(Object value,int defaultValue) {
int result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(Int32)GetConverter().uQ(value.ToString(),11,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(int)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToInt32(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToInt32(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToInt32(value);
}
}
}
}
}
return result;
}
/// <summary>
/// Yp and X call this for every numeric input, so the rounding of Convert.ToInt64 applies there
/// too: a Double of 2.7 becomes 3.
/// </summary>
public Int64 Sk(Object value,Int64 defaultValue) {
Int64 result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(Int64)GetConverter().uQ(value.ToString(),12,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=(Int64)((DateTime)value).Ticks;
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=(Int64)((TimeSpan)value).Ticks;
}
else {
result=Convert.ToInt64(value);
}
}
}
}
}
return result;
}
/// <summary>
/// Through Convert.ToInt16, ticks and other values outside -32768 to 32767 throw OverflowException,
/// while an FH is cast instead.
/// </summary>
public Int16 Sc(Object value,Int16 defaultValue) {
Int16 result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(Int16)GetConverter().uQ((String)value,10,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(Int16)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToInt16(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToInt16(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToInt16(value);
}
}
}
}
}
return result;
}
/// <summary>
/// Through Convert.ToByte, ticks and other values outside 0 to 255 throw, while an FH is cast
/// instead.
/// </summary>
public byte Si(Object value,byte defaultValue) {
byte result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(byte)GetConverter().uQ(value.ToString(),14,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(byte)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToByte(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToByte(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToByte(value);
}
}
}
}
}
return result;
}
/// <summary>
/// A byte array comes back as the same instance, a string goes through uQ, and a single byte
/// becomes a one-element array. Unlike the numeric methods there is no Convert fallback, so every
/// other type throws.
/// </summary>
public byte[] e(Object value,byte[] defaultValue) {
byte[] result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is Byte[]);
if (!cond) {
result=(byte[])value;
}
else {
cond= !(value is String);
if (!cond) {
result=(byte[])GetConverter().uQ(value.ToString(),1,0);
}
else {
cond= !(value is byte);
if (!cond) {
result=new byte[1] {(byte)value};
}
else {
throw Nro.X("Function",Nro.e("It doesn't support to convert the '{0}' to '{1}'.",value.GetType().ToString(),"BINARY"));
}
}
}
}
return result;
}
/// <summary>
/// Unlike e, a string is encoded directly by jj.Ic instead of being parsed, using Encoding.Default
/// when no encoding is given; a single byte is not accepted and throws through ZA.j.
/// </summary>
public byte[] uM(Object value,System.Text.Encoding encoding,byte[] defaultValue) {
byte[] result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is Byte[]);
if (!cond) {
result=(byte[])value;
}
else {
cond= !(value is String);
if (!cond) {
cond= !(encoding==null);
if (!cond) {
encoding=System.Text.Encoding.Default;
}
result=jj.Ic((String)value,encoding);
}
else {
throw ZA.j("sql:function","Unable to cast [{0}] to a binary.",value.ToString());
}
}
}
return result;
}
/// <summary>
/// An FH counts as true exactly when L() is nonzero. Convert.ToBoolean on DateTime or TimeSpan
/// ticks follows the same rule, so TimeSpan.Zero gives false and one tick gives true.
/// </summary>
public Boolean SF(Object value,Boolean defaultValue) {
long ticks;
Boolean result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(Boolean)GetConverter().uQ(value.ToString(),3,0);
}
else {
cond= !(value is FH);
if (!cond) {
ticks=((FH)value).L();
result=(ticks==0) ? false : true;
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToBoolean(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToBoolean(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToBoolean(value);
}
}
}
}
}
return result;
}
/// <summary>
/// A vu becomes new FH(1970,1,1,...) with px, pp, pu and pd as the remaining arguments, and then
/// aW(0) is called on it. Numbers pass through Sk before new FH(long). Decimal is not in the
/// numeric list, so a Decimal reaches the final branch and throws.
/// </summary>
public FH Yp(Object value,FH defaultValue) {
vu time;
FH date;
long ticks;
FH result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(FH)GetConverter().uQ((String)value,6,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(FH)value;
}
else {
cond= !(value is vu);
if (!cond) {
time=(vu)value;
date=new FH(1970,1,1,time.px(),time.pp(),time.pu(),time.pd());
date.aW(0);
result=date;
}
else {
cond= !(value is Single || value is Double || value is Int32 || value is Int16 || value is byte || value is Int64);
if (!cond) {
ticks=Sk(value,0L);
result=new FH(ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=new FH(((TimeSpan)value).Ticks);
}
else {
cond= !(value is DateTime);
if (!cond) {
result=new FH((DateTime)value);
}
else {
throw Nro.X("Function",Nro.e("It doesn't support to convert the '{0}' to '{1}'.",value.GetType().ToString(),"Date"));
}
}
}
}
}
}
}
return result;
}
/// <summary>
/// A date keeps only its K(), v() and j() parts in a new FH instead of being returned as it is.
/// </summary>
public FH R(Object value,FH defaultValue) {
FH date,result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is FH);
if (!cond) {
date=(FH)value;
result=new FH(date.K(),date.v(),date.j());
}
else {
// Non-date values are parsed by the converter given at construction, or the shared default.
result=GetConverter().Oe(value.ToString());
}
}
return result;
}
/// <summary>
/// Differs from Yp in two ways: it passes code 17 to uQ for strings, and it returns FH or vu values
/// unchanged, which is why the result is typed Object.
/// </summary>
public Object X(Object value,FH defaultValue) {
long ticks;
Object result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=GetConverter().uQ((String)value,17,0);
}
else {
cond= !(value is FH || value is vu);
if (!cond) {
result=value;
}
else {
cond= !(value is Single || value is Double || value is Int32 || value is Int16 || value is byte || value is Int64);
if (!cond) {
ticks=Sk(value,0L);
result=new FH(ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=new FH(((TimeSpan)value).Ticks);
}
else {
cond= !(value is DateTime);
if (!cond) {
result=new FH((DateTime)value);
}
else {
throw Nro.X("Function",Nro.e("It doesn't support to convert the '{0}' to '{1}'.",value.GetType().ToString(),"Date"));
}
}
}
}
}
}
return result;
}
/// <summary>
/// Reads the first three Guid fields big-endian from a 16-byte array, unlike new Guid(byte[]),
/// which reads them little-endian. Arrays of any other length throw, as non-strings do.
/// </summary>
public Guid H(Object value) {
Byte[] bytes;
int data1,data2,data3;
byte[] data4;
Guid result;
bool cond= !(value is Byte[] && ((byte[])value).Length==16);
if (!cond) {
bytes=(byte[])value;
// For the leading bytes 01 02 03 04, data1 is 0x01020304; the masks keep each shifted byte in its
// own eight bits.
data1=(int)(0xff000000&(bytes[0]<<24)|0xff0000&(bytes[1]<<16)|0xff00&(bytes[2]<<8)|0xff&bytes[3]);
data2=0xff00&(bytes[4]<<8)|0xff&bytes[5];
data3=0xff00&(bytes[6]<<8)|0xff&bytes[7];
data4=new byte[8];
Array.Copy((Array)bytes,8,(Array)data4,0,8);
result=new Guid(data1,(short)data2,(short)data3,data4);
}
else {
cond= !(value is String);
if (!cond) {
result=new Guid((String)value);
}
else {
throw Nro.X("Function",Nro.e("It doesn't support to convert the '{0}' to '{1}'.",value.GetType().ToString(),"Guid"));
}
}
return result;
}
/// <summary>
/// Every non-null value, strings included, is formatted by the converter's bd.
/// </summary>
public String SM(Object value,String defaultValue) {
String result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
result=GetConverter().bd(value);
}
return result;
}
/// <summary>
/// Each listed code calls the matching typed method with a zero or null default, a default never
/// used here because null was already handled. Codes without a case format the value with bd and
/// parse that text with uQ, the only path that uses scale.
/// </summary>
public Object pY(Object value,int type,int scale,Object defaultValue) {
Zs valueConverter;
string text;
Object result;
bool cond= !(value==null);
if (!cond) {
result=defaultValue;
}
else {
switch (type) {
case 2:
result=ConvertToByte(value,(byte)0);
break;
case 18:
result=ConvertToUInt16(value,(ushort)0);
break;
case 19:
result=ConvertToUInt32(value,0u);
break;
case 20:
result=ConvertToUInt64(value,0ul);
break;
case 16:
result=SM(value,null);
break;
case 12:
result=Sk(value,0L);
break;
case 11:
result=SJ(value,0);
break;
case 10:
result=Sc(value,(Int16)0);
break;
case 14:
result=Si(value,(byte)0);
break;
case 3:
result=SF(value,false);
break;
case 8:
result=SZ(value,0d);
break;
case 15:
result=YQ(value,0f);
break;
case 1:
result=e(value,null);
break;
case 6:
result=Yp(value,null);
break;
case 17:
result=X(value,null);
break;
default:
valueConverter=GetConverter();
text=valueConverter.bd(value);
result=valueConverter.uQ(text,type,scale);
break;
}
}
return result;
}
private Zs GetConverter() {
Zs result;
bool cond=converter==null;
if (!cond) {
result=converter;
}
else {
result=Zs.bol;
}
return result;
}
/// <summary>
/// ConvertToByte and the three unsigned converters below check in the same order. Each receives its
/// default as an Object and unboxes it, so the default must be boxed as exactly the target type, as
/// pY does.
/// </summary>
private byte ConvertToByte(Object value,Object defaultValue) {
byte result;
bool cond= !(value==null);
if (!cond) {
result=(byte)defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(byte)GetConverter().uQ((String)value,2,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(byte)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToByte(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToByte(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToByte(value);
}
}
}
}
}
return result;
}
private ushort ConvertToUInt16(Object value,Object defaultValue) {
ushort result;
bool cond= !(value==null);
if (!cond) {
result=(ushort)defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(ushort)GetConverter().uQ((String)value,18,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(ushort)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToUInt16(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToUInt16(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToUInt16(value);
}
}
}
}
}
return result;
}
private uint ConvertToUInt32(Object value,Object defaultValue) {
uint result;
bool cond= !(value==null);
if (!cond) {
result=(uint)defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(uint)GetConverter().uQ((String)value,19,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(uint)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToUInt32(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToUInt32(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToUInt32(value);
}
}
}
}
}
return result;
}
private ulong ConvertToUInt64(Object value,Object defaultValue) {
ulong result;
bool cond= !(value==null);
if (!cond) {
result=(ulong)defaultValue;
}
else {
cond= !(value is String);
if (!cond) {
result=(ulong)GetConverter().uQ((String)value,20,0);
}
else {
cond= !(value is FH);
if (!cond) {
result=(ulong)((FH)value).L();
}
else {
cond= !(value is DateTime);
if (!cond) {
result=Convert.ToUInt64(((DateTime)value).Ticks);
}
else {
cond= !(value is TimeSpan);
if (!cond) {
result=Convert.ToUInt64(((TimeSpan)value).Ticks);
}
else {
result=Convert.ToUInt64(value);
}
}
}
}
}
return result;
}
}
}
