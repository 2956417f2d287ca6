/*
 * Turns connection settings into runtime objects. It registers one HHL session for each server
 * address not yet in the registry and builds HHR row options from the RowScanDepth, FlattenObjects
 * and FlattenArrays settings. It also converts raw column values between numeric type codes,
 * turning epoch-based integers into DateTime before formatting or wrapping them.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
namespace rcp200q {
internal class HHx {
private static euP converter = new euP();
private static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);



internal static void y(Ic settings, HHg registry )
{
   string server = settings.IH("server");
   int port = nR.y(settings.IH("port"), 9042);
   HLS parser = new HLS(server, port);
    parser.L();
   ServerAddress[] nodes = parser.i();
   int index = 0;
while (index < nodes.Length){
ServerAddress node = nodes[index];
   HHI info = HHI.L(settings, node.M, node.C);
    string key = HHy.f(node.M, node.C);
HHy entry = registry.S(key);
// Keys already present are skipped, so repeated calls add no duplicate sessions.
if (null == entry){
  string extra = "";
if (settings is tz ){
  extra = ((tz)settings).Xq();
}
HHL session = new HHL(settings.Io(), info.cyp, extra);
session.t(info);
entry = new HHy();
entry.A = key;
entry.y = session;
registry.y.Add(entry);
}
index++;
}
}

public static HHR y(Ic settings )
{
   int rowScanDepth = nR.y(settings.IH("RowScanDepth"), 100);
    bool first = nR.Z(settings.IH("FlattenObjects"), false);
    bool second = nR.Z(settings.IH("FlattenObjects"), false);
    bool third = nR.Z(settings.IH("FlattenObjects"), false);
    bool fourth = nR.Z(settings.IH("FlattenObjects"), false);
   string flattenArrays = nR.ll(settings.IH("FlattenArrays"), "-1");
   eLF<string> columns = new eLF<string>();
   HFA naming = HFA.y;
// FlattenArrays holds comma-separated name=count entries. For example, tags=2 adds
// tags+naming.f(0) and tags+naming.f(1); entries without = are ignored, and a non-numeric count
// makes int.Parse throw.
if (!flattenArrays.Equals("-1")){
   string[] entries = nR.lr(flattenArrays, ",");
   int index = 0;
while (index < entries.Length){
  string entry = entries[index];
if (!nR.GT(entry)){
   string[] parts = nR.lr(entry, "=");
if (parts.Length > 1 ){
  string name = parts[0];
   int count = int.Parse(parts[1]);
   int n = 0;
while (n < count){
columns.Add(name + naming.f(n));
n++;
}
}
}
index++;
}
}
   HHR options = new HHR(rowScanDepth, first, second, third, fourth, columns.y(typeof(string)), HFA.y);
 HHR result = options;
return result;
}

public static enM q(bool first, bool second )
{
  HLu handler = new HLu(first, second);
 enM result = handler;
return result;
}

public static Object y(BA formatter, Object value, int sourceType, int targetType )
{
  Object converted;
  DateTime date;
   string text;
 Object result;
if (value == null ){
 result = null;
}else{
converted = value;
if (sourceType == 11){
// Source 11 holds milliseconds since 1970-01-01 UTC, converted to local time.
date = epoch.AddMilliseconds((double)((long)value));
converted = date.ToLocalTime();
}else{
if (sourceType == 17){
// The day count is the stored value minus int.MinValue, with unchecked wraparound. int.MinValue +
// 3 gives 1970-01-04 at local midnight, and int.MaxValue wraps to -1, giving 1969-12-31.
date = epoch.AddDays((double)( ((int)value) - int.MinValue));
converted = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Local);
}else{
if (sourceType == 18){
// Source 18 treats the int as milliseconds after 1970-01-01 00:00 UTC.
converted = epoch.AddMilliseconds((double)((int)value));
}
}
}
// These targets cast converted to DateTime, so they work only after one of the date conversions
// above.
if (targetType == 6 || targetType == 5 || targetType == 17){
result = new Fn((DateTime)converted);
}else{
if (targetType == 1){
result = converted;
}else{
if (targetType == 16){
if (sourceType == 17){
date = (DateTime)converted;
result = date.ToString("yyyy-MM-dd");
}else{
if (sourceType == 18){
date = (DateTime)converted;
result = date.ToString("HH:mm:ss");
}else{
if (sourceType == 11){
result = formatter.fh(new Fn((DateTime)converted));
}else{
if (sourceType == 6){
result = formatter.fh(converted);
}else{
result = formatter.fh(converted);
}
}
}
}
}else{
if (targetType == 11 && (sourceType == 2 || sourceType == 5)){
text = formatter.fh(converted);
result = formatter.J(text, targetType, 0);
}else{
if (targetType == 12 && (sourceType == 9)){
text = formatter.fh(converted);
result = formatter.J(text, targetType, 0);
}else{
if ((targetType == 12 || targetType == 11) && sourceType == 14){
result = formatter.J((string)value, targetType, 0);
}else{
if ((targetType == 15 && sourceType == 8)){
result = converter.Fj(converted, 0f);
}else{
if ((targetType == 8 && sourceType == 8)){
result = converter.Fc(converted, 0d);
}else{
if (targetType == 11 && sourceType == 19){
result = converter.FF(converted, 0);
}else{
if (targetType == 11 && sourceType == 20){
result = converter.FF(converted, 0);
}else{
if (targetType == 10 && sourceType == 20){
result = converter.FQ(converted, 0);
}else{
if (targetType == 10 && (sourceType == 2 || sourceType == 5)){
result = converter.FI(converted, 0L);
}else{
if (targetType == 7 && (sourceType == 2 || sourceType == 5)){
// This cast succeeds only if the value is a boxed long.
result = new Decimal((long)converted);
}else{
// Any pair not listed passes the value through, after any date conversion above.
result = converted;
}
}
}
}
}
}
}
}
}
}
}
}
}
}
return result;
}

internal static string D(HHI info, eIR mapping )
{
   string name;
// A mapping name, when present, takes precedence over info.W.
if (mapping == null || mapping.g() == null ){
name = info.W;
}else{
name = mapping.g();
}
return name;
}

}
}
