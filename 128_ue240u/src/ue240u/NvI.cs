/*
 * Trims characters from one or both ends of a string according to a mode word. Sh reads the mode
 * from the first argument. It then reads either the text alone, which is trimmed of spaces, or a
 * set of characters followed by the text, and passes them to one of three scanning helpers. Each
 * helper treats the set as separate characters rather than a substring, and returns the input
 * string itself when nothing is removed.
 */
using System;

namespace ue240u {
internal class NvI:Clr {
public NvI(): base("TRIM",16,1,3) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
String text=null;
String trimChars=" ";
int mode=Both;
String modeName=Clr.K.SM(args[0],null);
Object result;
// Any first argument other than the three mode words, as judged by jj.lE, throws before the text
// is read.
bool cond= !jj.lE("LEADING",modeName);
if (!cond) {
mode=Leading;
} else {
cond= !jj.lE("TRAILING",modeName);
if (!cond) {
mode=Trailing;
} else {
cond= !jj.lE("BOTH",modeName);
if (!cond) {
mode=Both;
} else {
throw Nro.X("Function",Nro.e("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'."));
}
}
}
// With any argument count other than two or three, text stays null.
cond= !(args.Length==2);
if (!cond) {
text=Clr.K.SM(args[1],null);
} else {
cond= !(args.Length==3);
if (!cond) {
trimChars=Clr.K.SM(args[1],null);
text=Clr.K.SM(args[2],null);
}
}
cond= !jj.Yd(text);
if (!cond) {
result="";
}
else {
cond= !(mode==Leading);
if (!cond) {
// A null character-set argument falls back to a single space.
result=(trimChars==null) ? TrimStart(" ",text) : TrimStart(trimChars,text);
} else {
cond= !(mode==Trailing);
if (!cond) {
result=(trimChars==null) ? TrimEnd(" ",text) : TrimEnd(trimChars,text);
} else {
result=(trimChars==null) ? TrimBoth(" ",text) : TrimBoth(trimChars,text);
}
}
}
return result;
}
/// <summary>
/// For example, the set "xy" and the text "xyabcyx" leave start at 2 and end at 5, giving "abc".
/// The second loop never moves past start, so a string made only of trimmed characters gives an
/// empty result.
/// </summary>
private static String TrimBoth(String chars,String text) {
char[] trimChars=chars.ToCharArray();
int start=0;
int end=text.Length;
bool found=true;
while (start<end&&found) {
found=false;
for (int i=0;i<trimChars.Length;i++) {
if (text[start]==trimChars[i]) {
found=true;
start++;
break;
}
}
}
found=true;
while (end>start&&found) {
found=false;
for (int i=0;i<trimChars.Length;i++) {
if (text[end-1]==trimChars[i]) {
found=true;
end--;
break;
}
}
}
String result=(start>0|| end<text.Length) ? text.Substring(start,end-start) : text;
return result;
}
private static String TrimStart(String chars,String text) {
char[] trimChars=chars.ToCharArray();
int start=0;
int end=text.Length;
bool found=true;
while (start<end&&found) {
found=false;
for (int i=0;i<trimChars.Length;i++) {
if (text[start]==trimChars[i]) {
found=true;
start++;
break;
}
}
}
String result=(start>0) ? text.Substring(start) : text;
return result;
}
private static String TrimEnd(String chars,String text) {
char[] trimChars=chars.ToCharArray();
int start=0;
int end=text.Length;
bool found=true;
while (end>start&&found) {
found=false;
for (int i=0;i<trimChars.Length;i++) {
if (text[end-1]==trimChars[i]) {
found=true;
end--;
break;
}
}
}
String result=(end<text.Length) ? text.Substring(start,end-start) : text;
return result;
}
private static int Leading=0,Trailing=1,Both=2;
}
}
