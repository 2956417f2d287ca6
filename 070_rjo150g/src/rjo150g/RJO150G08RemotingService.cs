/*
 * Formatter classes each turn an attribute value and an array of string parameters into a result
 * string through Lh, and each xM returns a fixed metadata string that describes the call syntax,
 * the inputs, their defaults and the output. The test formatters choose between two
 * caller-supplied strings, which default to "true" and "false", so a template can get a custom
 * word instead of a boolean. When a required parameter is missing, Lh throws XHa, built from
 * Xor.EQ(this) and a message. Several empty subclasses expose an existing formatter under a second
 * key. XuG builds a table from upper-case key to formatter type on its first lookup and returns
 * null for keys it does not hold.
 */
using System;
namespace rjo150g {
/// <summary>
/// Inclusive range test: the attribute value must lie between the first two parameters, with both
/// ends counted as inside.
/// </summary>
internal class XQQ : Xon, jr {
public string xM() {
// The title names the function as a literal, while several of the other formatters build their
// title with Xor.EQ(this).
const string info = "\u003crsb:info title\u003d\u0027[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]\u0027 desc\u003d\u0027Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.\u0027\u003e\u003cns prefix\u003dMath             name\u003dhttp://www.melmetro.com/formatters/math /\u003e\u003cinput name\u003d\u0027lowvalue\u0027 desc\u003d\u0027The lower bound of the range to check.\u0027 required\u003d\u0027true\u0027 /\u003e\u003cinput name\u003d\u0027highvalue\u0027 desc\u003d\u0027The higher bound of the range to check.\u0027 required\u003d\u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifbetween\u0027    desc\u003d\u0027The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.\u0027 default\u003d\u0027true\u0027  /\u003e\u003cinput name\u003d\u0027ifnotbetween\u0027 desc\u003d\u0027The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.\u0027 default\u003d\u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or ifbetween/ifnotbetween as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
// Only the two bounds are required. Positions 2 and 3 hold the optional result strings.
var enoughParameters = parameters.Length >= 2;
if (!enoughParameters) {
throw new XHa(Xor.EQ(this), "You must set two parameters.");
}
// The value and both bounds each come from Xor.U with 0.0 as the second argument, and the
// comparisons below use whatever it returns.
var number = Xor.U(value, 0.0);
var low = Xor.U(parameters[0], 0.0);
var high = Xor.U(parameters[1], 0.0);
var ifBetween = parameters != null && parameters.Length > 2 ? parameters[2] : "true";
var ifNotBetween = parameters != null && parameters.Length > 3 ? parameters[3] : "false";
// Worked example: value 5 with bounds 1 and 5 gives ifbetween, because both comparisons include
// equality. When the low bound is above the high bound, for example 10 and 1, no value can pass
// both tests, so the result is always ifnotbetween.
var result = number >= low && number <= high ? ifBetween : ifNotBetween;
return result;}
}
/// <summary>
/// Child test done as a string prefix ending at a folder boundary on the forms returned by XmH.C().
/// A path compared with itself also counts as a child, because a string starts with itself.
/// </summary>
internal class XQu : Xon, jr {
public string xM() {
var info = "\u003crsb:info title\u003d\u0027[rss:attr | " + Xor.EQ(this) + "(path[, ifchild][, ifnotchild])]\u0027 desc\u003d\u0027Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.\u0027\u003e\u003cns prefix\u003d\u0027Path\u0027           name\u003d\u0027http://www.melmetro.com/formatters/path\u0027 /\u003e\u003cinput name\u003d\u0027path\u0027 desc\u003d\u0027The path to compare with the path represented by the attribute value.\u0027 required\u003d\u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifchild\u0027    desc\u003d\u0027The optional value returned if the parameter value is a child of the path represented by the attribute value.\u0027 default\u003d\u0027true\u0027  /\u003e\u003cinput name\u003d\u0027ifnotchild\u0027 desc\u003d\u0027The optional value returned if the parameter value is not a child of the path represented by the attribute value.\u0027 default\u003d\u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or ifchild/ifnotchild as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
/// <summary>
/// The attribute value is the candidate child, and the first parameter is the candidate parent.
/// This is the reverse of the order in which the two paths are read in the metadata title.
/// </summary>
public override string Lh(string value, string[] parameters) {
var enoughParameters = parameters.Length >= 1;
if (!enoughParameters) {
throw new XHa(Xor.EQ(this), "You must set one parameter.");
}
// Both XmH objects are built outside the try, so an exception from either constructor reaches the
// caller. Only failures in C() or in the comparison are turned into "not a child".
var childPath = new XmH(value);
var parentPath = new XmH(parameters[0]);
var isChild = false;
try {
// string.StartsWith(string) uses the current culture by default, so the comparison is not ordinal.
// The parent must end at a folder boundary, so "C:\\dir2" is not a child of "C:\\dir".
var child = childPath.C();
// Trailing separators are trimmed, so "C:\\dir\\" and "C:\\dir" act as the same parent. A parent
// made only of separators trims to an empty string, and the result then rests only on the child's
// first character or on the child being empty.
var parent = parentPath.C().TrimEnd('\\', '/');
// Example: parent "C:\\dir" and child "C:\\dir\\a.txt" give a prefix match with '\\' at index 6,
// so the result is ifchild. The child "C:\\dir2" has '2' at that index, so the result is
// ifnotchild.
isChild = child.StartsWith(parent)
  && (child.Length == parent.Length || child[parent.Length] == '\\' || child[parent.Length] == '/');
}
catch (Exception) {
// Any exception from the block above is reported as the not-a-child result and is not passed to
// the caller.
isChild = false;
}
// Here the optional results sit at indexes 1 and 2, one place lower than in the range test,
// because only one parameter is required.
var ifChild = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
var ifNotChild = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
var result = isChild ? ifChild : ifNotChild;
return result;}
}
internal class XQB : Xon, jr {
public string xM() {
var info = "\u003crsb:info title\u003d\u0027[rss:attr | " + Xor.EQ(this) + "([ifnum][, ifnotnum])]\u0027 desc\u003d\u0027Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.\u0027\u003e\u003cns prefix\u003dString         name\u003dhttp://www.melmetro.com/formatters/string /\u003e\u003cinput name\u003d\u0027ifnum\u0027 desc\u003d\u0027The optional value returned if the attribute value is numeric.\u0027 default\u003d \u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifnotnum\u0027 desc\u003d\u0027The optional value returned if the attribute value is not numeric.\u0027 default\u003d \u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or ifnum/ifnotnum as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
// Both result strings are optional, so this formatter never throws for a missing parameter.
var ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
var ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
// When Xor.Xk returns true for the value, ifnotnum is returned before any character is examined.
var ok = !Xor.Xk(value);
if (!ok) {
return ifFalse;
} else {
// Each character must pass char.IsDigit, which also accepts Unicode decimal digits from other
// scripts. A sign, a decimal point or a space makes the check fail, so "-1", "1.5" and " 1" all
// return ifnotnum, and the loop stops at the first failing character.
for (var index = 0; index < value.Length; index++) {
var character = value[index];
ok = char.IsDigit(character);
if (!ok) {
return ifFalse;
}
}
return ifTrue;}
}
}
/// <summary>
/// Inherits every member of the digit-only test unchanged, so the ISDIGIT and ISNUMERIC keys in XuG
/// run the same Lh logic.
/// </summary>
internal class XQl : XQB {

}
/// <summary>
/// Numeric equality test between the attribute value and the single required parameter.
/// </summary>
internal class XQT : Xon, jr {
public string xM() {
const string info = "\u003crsb:info title\u003d\u0027[rss:attr | isequal(value[, ifequal][, ifnotequal])]\u0027 desc\u003d\u0027Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.\u0027\u003e\u003cns prefix\u003dMath             name\u003dhttp://www.melmetro.com/formatters/math /\u003e\u003cinput name\u003d\u0027value\u0027 desc\u003d\u0027The numeric value to compare with the attribute value.\u0027 required\u003d\u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifequal\u0027    desc\u003d\u0027The optional value returned if the attribute value is equal to the parameter value.\u0027 default\u003d\u0027true\u0027  /\u003e\u003cinput name\u003d\u0027ifnotequal\u0027 desc\u003d\u0027The optional value returned if the attribute value is not equal to the parameter value.\u0027 default\u003d\u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or ifequal/ifnotequal as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var enoughParameters = parameters.Length >= 1;
if (!enoughParameters) {
throw new XHa(Xor.EQ(this), "You must set one parameter.");
}
// Both sides go through the same Xor.U call with the same 0.0 second argument, so they are
// compared on equal terms.
var left = Xor.U(value, 0.0);
var right = Xor.U(parameters[0], 0.0);
var ifTrue = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
var ifFalse = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
// The comparison uses == directly, with no tolerance for rounding.
var result = left == right ? ifTrue : ifFalse;
return result;}
}
/// <summary>
/// Leap-year test on the attribute value.
/// </summary>
internal class XQW : Xon, jr {
public string xM() {
var info = "\u003crsb:info title\u003d\u0027[rss:attr | " + Xor.EQ(this) + "([ifleap][, ifnotleap])]\u0027 desc\u003d\u0027Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.\u0027\u003e\u003cns prefix\u003d\u0027Date\u0027           name\u003dhttp://www.melmetro.com/formatters/date /\u003e\u003cinput name\u003d\u0027ifleap\u0027    desc\u003d\u0027The optional value returned if the attribute value is a leap year.\u0027 default\u003d\u0027true\u0027  /\u003e\u003cinput name\u003d\u0027ifnotleap\u0027 desc\u003d\u0027The optional value returned if the attribute value is not a leap year.\u0027 default\u003d\u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.\u0027 /\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
var ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
// A value for which Xor.Xk returns true gives ifnotleap at once, without calling the year
// conversion.
var ok = !Xor.Xk(value);
if (!ok) {
return ifFalse;
}
// The year comes from Xor.AX with 1 as the second argument, and XoH.E alone decides which result
// string is returned.
var year = Xor.AX(value, 1);
var result = XoH.E(year) ? ifTrue : ifFalse;
return result;}
}
/// <summary>
/// Strict less-than test of the attribute value against the required parameter.
/// </summary>
internal class XQv : Xon, jr {
public string xM() {
var info = "\u003crsb:info title\u003d\u0027[rss:attr | " + Xor.EQ(this) + "(value[, ifless][, ifnotless])]\u0027 desc\u003d\u0027Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.\u0027\u003e\u003cns prefix\u003dMath             name\u003dhttp://www.melmetro.com/formatters/math /\u003e\u003cinput name\u003d\u0027value\u0027 desc\u003d\u0027The numeric value to compare with the attribute value.\u0027 required\u003d\u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifless\u0027    desc\u003d\u0027The optional value returned if the attribute value is less than the parameter value.\u0027 default\u003d\u0027true\u0027  /\u003e\u003cinput name\u003d\u0027ifnotless\u0027 desc\u003d\u0027The optional value returned if the attribute value is not less than the parameter value.\u0027 default\u003d\u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or ifless/ifnotless as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var enoughParameters = parameters.Length >= 1;
if (!enoughParameters) {
throw new XHa(Xor.EQ(this), "You must set one parameter.");
}
var left = Xor.U(value, 0.0);
var right = Xor.U(parameters[0], 0.0);
var ifTrue = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
var ifFalse = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
// The test is strict, so equal operands such as 3 and 3 return ifnotless.
var result = left < right ? ifTrue : ifFalse;
return result;}
}
/// <summary>
/// Only letters must pass char.IsLower, and at least one letter is required. "abc", "abc1" and
/// "ab c" return iflower.
/// </summary>
internal class XQi : Xon, jr {
public string xM() {
const string info = "\u003crsb:info title\u003d\u0027[rss:attr | islower([iflower][, ifnotlower])]\u0027desc\u003d\u0027Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.\u0027\u003e\u003cns prefix\u003dString         name\u003dhttp://www.melmetro.com/formatters/string /\u003e\u003cinput name\u003d\u0027iflower\u0027 desc\u003d\u0027The optional value returned if the attribute value is lowercase.\u0027 default\u003d \u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifnotlower\u0027 desc\u003d\u0027The optional value returned if the attribute value is not lowercase.\u0027 default\u003d \u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or iflower/ifnotlower as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
var ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
var ok = !Xor.Xk(value);
if (!ok) {
return ifFalse;
} else {
// Records whether any letter was seen, because a value with no letters must not count as
// lowercase.
var hasLetter = false;
for (var index = 0; index < value.Length; index++) {
var character = value[index];
// Digits, spaces and punctuation are skipped and never cause a failure.
if (!char.IsLetter(character)) continue;
hasLetter = true;
// A letter that has no case still passes char.IsLetter but fails char.IsLower, so it makes the
// result ifnotlower.
ok = char.IsLower(character);
if (!ok) {
return ifFalse;
}
}
// "123" reaches this line with hasLetter still false and so returns ifnotlower, even though it
// holds no uppercase letter.
return hasLetter ? ifTrue : ifFalse;}
}
}
/// <summary>
/// Test that the attribute value holds only white space.
/// </summary>
internal class XQp : Xon, jr {
public string xM() {
const string info = "\u003crsb:info title\u003d\u0027[rss:attr | isspace([ifspace][, ifnotspace])]\u0027 desc\u003d\u0027Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.\u0027\u003e\u003cns prefix\u003dString         name\u003dhttp://www.melmetro.com/formatters/string /\u003e\u003cinput name\u003d\u0027ifspace\u0027 desc\u003d\u0027The optional value returned if the attribute value is a space.\u0027 default\u003d \u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifnotspace\u0027 desc\u003d\u0027The optional value returned if the attribute value is not a space.\u0027 default\u003d \u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or ifspace/ifnotspace as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
var ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
var ok = !Xor.Xk(value);
if (!ok) {
return ifFalse;
} else {
for (var index = 0; index < value.Length; index++) {
var character = value[index];
// char.IsWhiteSpace accepts tabs, line breaks and other Unicode spaces as well as the plain space,
// and the first other character returns ifnotspace.
ok = char.IsWhiteSpace(character);
if (!ok) {
return ifFalse;
}
}
return ifTrue;}
}
}
/// <summary>
/// Every letter must pass char.IsUpper and at least one letter is required; digits, spaces and
/// punctuation are skipped.
/// </summary>
internal class XQj : Xon, jr {
public string xM() {
const string info = "\u003crsb:info title\u003d\u0027[rss:attr | isupper([ifupper][, ifnotupper])]\u0027desc\u003d\u0027Returns true (or ifupper) if all letters in the attribute value are uppercase and there is at least one character that is a letter, false (or ifnotupper) otherwise.\u0027\u003e\u003cns prefix\u003dString         name\u003dhttp://www.melmetro.com/formatters/string /\u003e\u003cinput name\u003d\u0027ifupper\u0027 desc\u003d\u0027The optional value returned if the attribute value is uppercase.\u0027 default\u003d \u0027true\u0027 /\u003e\u003cinput name\u003d\u0027ifnotupper\u0027 desc\u003d\u0027The optional value returned if the attribute value is not uppercase.\u0027 default\u003d \u0027false\u0027 /\u003e\u003coutput desc\u003d\u0027The string true/false or ifupper/ifnotupper as described.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var ifTrue = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
var ifFalse = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
var ok = !Xor.Xk(value);
if (!ok) {
return ifFalse;
} else {
// As in the lowercase test, a value with no letters at all, such as "42", ends with ifnotupper.
var hasLetter = false;
for (var index = 0; index < value.Length; index++) {
var character = value[index];
if (!char.IsLetter(character)) continue;
hasLetter = true;
// A letter that has no case fails char.IsUpper here, in the same way it fails the lowercase check.
ok = char.IsUpper(character);
if (!ok) {
return ifFalse;
}
}
return hasLetter ? ifTrue : ifFalse;}
}
}
/// <summary>
/// Inherits all of XQr, so the JOIN and IMPLODE keys in XuG map to the same behaviour.
/// </summary>
internal class XQZ : XQr {

}
/// <summary>
/// Passes the attribute value to Xor.Xy and returns its result. Any parameters are ignored.
/// </summary>
internal class Xuk : Xon, jr {
public string xM() {
const string info = "\u003crsb:info title\u003d\u0027[rss:attr | jsonescape()]\u0027 desc\u003d\u0027Converts the attribute value to a JSON-escaped, single-line string.\u0027\u003e\u003cns prefix\u003dString         name\u003dhttp://www.melmetro.com/formatters/string /\u003e\u003coutput desc\u003d\u0027A JSON-escaped version of the attribute value.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var escaped = Xor.Xy(value);
return escaped;}
}
/// <summary>
/// Left-justifies the value by appending fill characters on the right up to the width given by the
/// first parameter.
/// </summary>
internal class XuX : Xon, jr {
public string xM() {
var info = "\u003crsb:info title\u003d\u0027[rss:attr | " + Xor.EQ(this) + "(integer_width[, character])]\u0027 desc\u003d\u0027Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.\u0027\u003e\u003cns prefix\u003dString         name\u003dhttp://www.melmetro.com/formatters/string /\u003e\u003cinput name\u003d\u0027width\u0027     desc\u003d\u0027The total width of the output string.\u0027 required\u003d\u0027true\u0027/\u003e\u003cinput name\u003d\u0027character\u0027 desc\u003d\u0027The optional character used for padding. The default is a space.\u0027 default\u003d\u0027 \u0027 /\u003e\u003coutput desc\u003d\u0027The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var ok = parameters.Length >= 1;
if (!ok) {
throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
}
// The fill character is a space unless a second parameter is supplied.
var fillChar = ' ';
ok = parameters.Length <= 1;
if (!ok) {
// Only the first character of the second parameter is used, so "xy" pads with 'x'.
fillChar = parameters[1][0];
}
// The width comes from Xor.AX with 0 as the second argument.
var width = Xor.AX(parameters[0], 0);
// A value already at or above the width, including any case where the width is zero or negative,
// is returned unchanged. The value is never shortened.
ok = value.Length >= width;
if (!ok) {
var padCount = width - value.Length;
var padding = "";
// Example: value "ab", width 5 and fill '*' give a padCount of 3 and the result "ab***". The
// padding string is rebuilt once per added character.
for (var index = 0; index < padCount; index++) {
padding = padding + fillChar;
}
var result = value + padding;
return result;
} else {
return value;
}
}
}
/// <summary>
/// Inherits all of XuX, so the JUST and LJUST keys produce the same left-justified output.
/// </summary>
internal class Xuy : XuX {

}
/// <summary>
/// Maps formatter keys to formatter types through a static table that is filled on the first
/// lookup.
/// </summary>
internal class XuG {
public static Type l(string name) {
// The table is filled only while the static field is still null, so later calls reuse the same
// entries.
var initialized = !(formatters == null);
if (!initialized) {
// Every key is stored in upper case with one shared prefix, and no case change is applied to name
// before the lookup.
formatters = new XmQ<string, Type>();
formatters.d("MELMETRO.FORMATTERS.ABS", typeof(XoQ));
formatters.d("MELMETRO.FORMATTERS.ADD", typeof(Xou));
formatters.d("MELMETRO.FORMATTERS.ADDSTYLE", typeof(XoB));
formatters.d("MELMETRO.FORMATTERS.AND", typeof(Xol));
formatters.d("MELMETRO.FORMATTERS.ARRAYFIND", typeof(XoT));
formatters.d("MELMETRO.FORMATTERS.AZURELINK", typeof(Xov));
formatters.d("MELMETRO.FORMATTERS.BASE64DECODE", typeof(Xoi));
formatters.d("MELMETRO.FORMATTERS.BASE64ENCODE", typeof(Xop));
formatters.d("MELMETRO.FORMATTERS.CAPITALIZE", typeof(Xoj));
formatters.d("MELMETRO.FORMATTERS.CAPITALIZEALL", typeof(XoZ));
formatters.d("MELMETRO.FORMATTERS.CAPTCHA", typeof(XCk));
formatters.d("MELMETRO.FORMATTERS.CEILING", typeof(XCX));
formatters.d("MELMETRO.FORMATTERS.CENTER", typeof(XCy));
formatters.d("MELMETRO.FORMATTERS.COMPARE", typeof(XCG));
formatters.d("MELMETRO.FORMATTERS.CONTAINS", typeof(XCH));
formatters.d("MELMETRO.FORMATTERS.COUNT", typeof(XCa));
formatters.d("MELMETRO.FORMATTERS.CURRENCY", typeof(XCe));
formatters.d("MELMETRO.FORMATTERS.DATE", typeof(XCr));
formatters.d("MELMETRO.FORMATTERS.DATEADD", typeof(XCD));
formatters.d("MELMETRO.FORMATTERS.DATEDIFF", typeof(XCF));
formatters.d("MELMETRO.FORMATTERS.DAY", typeof(XCo));
formatters.d("MELMETRO.FORMATTERS.DAYOFWEEK", typeof(XCC));
formatters.d("MELMETRO.FORMATTERS.DAYOFYEAR", typeof(XCn));
formatters.d("MELMETRO.FORMATTERS.DECIMAL", typeof(XCQ));
formatters.d("MELMETRO.FORMATTERS.DEF", typeof(XCu));
formatters.d("MELMETRO.FORMATTERS.DIRECTORY", typeof(XCl));
formatters.d("MELMETRO.FORMATTERS.DIREXISTS", typeof(XCT));
formatters.d("MELMETRO.FORMATTERS.DIV", typeof(XCv));
formatters.d("MELMETRO.FORMATTERS.DIVIDE", typeof(XCW));
formatters.d("MELMETRO.FORMATTERS.EMPTY", typeof(XCi));
formatters.d("MELMETRO.FORMATTERS.ENDSWITH", typeof(XCp));
formatters.d("MELMETRO.FORMATTERS.EQUALS", typeof(XCj));
formatters.d("MELMETRO.FORMATTERS.ESCAPECHARACTER", typeof(XCZ));
formatters.d("MELMETRO.FORMATTERS.EXPANDTABS", typeof(Xnk));
formatters.d("MELMETRO.FORMATTERS.EXPR", typeof(XnX));
formatters.d("MELMETRO.FORMATTERS.FILECTIME", typeof(XnG));
formatters.d("MELMETRO.FORMATTERS.FILEEXISTS", typeof(XnH));
formatters.d("MELMETRO.FORMATTERS.FILEEXT", typeof(Xna));
formatters.d("MELMETRO.FORMATTERS.FILEMTIME", typeof(Xnm));
formatters.d("MELMETRO.FORMATTERS.FILENAME", typeof(XnD));
formatters.d("MELMETRO.FORMATTERS.FILESIZE", typeof(Xno));
formatters.d("MELMETRO.FORMATTERS.FILETIMENOW", typeof(XnC));
formatters.d("MELMETRO.FORMATTERS.FIND", typeof(XnQ));
formatters.d("MELMETRO.FORMATTERS.FLATTENXML", typeof(Xnu));
formatters.d("MELMETRO.FORMATTERS.FLOOR", typeof(XnB));
formatters.d("MELMETRO.FORMATTERS.FROMFILETIME", typeof(Xnl));
formatters.d("MELMETRO.FORMATTERS.FULLPATH", typeof(XnW));
formatters.d("MELMETRO.FORMATTERS.GETCWD", typeof(Xnv));
formatters.d("MELMETRO.FORMATTERS.GETDIRNAME", typeof(XCB));
formatters.d("MELMETRO.FORMATTERS.GETFILECTIME", typeof(Xny));
formatters.d("MELMETRO.FORMATTERS.GETFILEEXT", typeof(Xns));
formatters.d("MELMETRO.FORMATTERS.GETFILEMTIME", typeof(Xne));
formatters.d("MELMETRO.FORMATTERS.GETFILENAME", typeof(Xnr));
formatters.d("MELMETRO.FORMATTERS.GETFILESIZE", typeof(XnF));
formatters.d("MELMETRO.FORMATTERS.GETFULLPATH", typeof(XnT));
formatters.d("MELMETRO.FORMATTERS.GETLENGTH", typeof(Xni));
formatters.d("MELMETRO.FORMATTERS.GETROOTPATH", typeof(Xnp));
formatters.d("MELMETRO.FORMATTERS.GOOGLEMETER", typeof(Xnj));
formatters.d("MELMETRO.FORMATTERS.GOOGLEQRCODE", typeof(XnZ));
formatters.d("MELMETRO.FORMATTERS.GREATERTHAN", typeof(XQX));
formatters.d("MELMETRO.FORMATTERS.GUID", typeof(XQy));
formatters.d("MELMETRO.FORMATTERS.HIGHLIGHT", typeof(XQG));
formatters.d("MELMETRO.FORMATTERS.HIGHLIGHTWORD", typeof(XQH));
formatters.d("MELMETRO.FORMATTERS.HTMLDECODE", typeof(XQs));
formatters.d("MELMETRO.FORMATTERS.HTMLENCODE", typeof(XQa));
formatters.d("MELMETRO.FORMATTERS.IFEQUAL", typeof(XQe));
formatters.d("MELMETRO.FORMATTERS.IFMATCHES", typeof(XQm));
formatters.d("MELMETRO.FORMATTERS.IMPLODE", typeof(XQr));
formatters.d("MELMETRO.FORMATTERS.INSERT", typeof(XQD));
formatters.d("MELMETRO.FORMATTERS.ISALPHA", typeof(XQF));
formatters.d("MELMETRO.FORMATTERS.ISALPHABETIC", typeof(XQo));
formatters.d("MELMETRO.FORMATTERS.ISALPHANUM", typeof(XQC));
formatters.d("MELMETRO.FORMATTERS.ISALPHANUMERIC", typeof(XQn));
formatters.d("MELMETRO.FORMATTERS.ISBETWEEN", typeof(XQQ));
formatters.d("MELMETRO.FORMATTERS.ISCHILD", typeof(XQu));
formatters.d("MELMETRO.FORMATTERS.ISDIGIT", typeof(XQl));
formatters.d("MELMETRO.FORMATTERS.ISEQUAL", typeof(XQT));
formatters.d("MELMETRO.FORMATTERS.ISGREATER", typeof(XQk));
formatters.d("MELMETRO.FORMATTERS.ISLEAP", typeof(XQW));
formatters.d("MELMETRO.FORMATTERS.ISLESS", typeof(XQv));
formatters.d("MELMETRO.FORMATTERS.ISLOWER", typeof(XQi));
formatters.d("MELMETRO.FORMATTERS.ISNUMERIC", typeof(XQB));
formatters.d("MELMETRO.FORMATTERS.ISSPACE", typeof(XQp));
formatters.d("MELMETRO.FORMATTERS.ISUPPER", typeof(XQj));
formatters.d("MELMETRO.FORMATTERS.JOIN", typeof(XQZ));
formatters.d("MELMETRO.FORMATTERS.JUST", typeof(Xuy));
formatters.d("MELMETRO.FORMATTERS.LESSTHAN", typeof(XuH));
formatters.d("MELMETRO.FORMATTERS.LFIND", typeof(Xnn));
formatters.d("MELMETRO.FORMATTERS.LJUST", typeof(XuX));
formatters.d("MELMETRO.FORMATTERS.LSPLIT", typeof(Xus));
formatters.d("MELMETRO.FORMATTERS.MATCH", typeof(Xua));
formatters.d("MELMETRO.FORMATTERS.MATHADD", typeof(Xue));
formatters.d("MELMETRO.FORMATTERS.MATHMOD", typeof(Xur));
formatters.d("MELMETRO.FORMATTERS.MATHPOW", typeof(XuF));
formatters.d("MELMETRO.FORMATTERS.MATHROUND", typeof(XuC));
formatters.d("MELMETRO.FORMATTERS.MATHSUB", typeof(XuQ));
formatters.d("MELMETRO.FORMATTERS.MD5HASH", typeof(Xuu));
formatters.d("MELMETRO.FORMATTERS.MODULUS", typeof(Xum));
formatters.d("MELMETRO.FORMATTERS.MONTH", typeof(XuB));
formatters.d("MELMETRO.FORMATTERS.MULTIPLY", typeof(Xul));
formatters.d("MELMETRO.FORMATTERS.NOTEQUALS", typeof(XuT));
formatters.d("MELMETRO.FORMATTERS.NOW", typeof(XCm));
formatters.d("MELMETRO.FORMATTERS.NOWHITESPACE", typeof(XuW));
formatters.d("MELMETRO.FORMATTERS.OR", typeof(Xuv));
formatters.d("MELMETRO.FORMATTERS.PATHCOMBINE", typeof(Xui));
formatters.d("MELMETRO.FORMATTERS.PERCENTAGE", typeof(Xup));
formatters.d("MELMETRO.FORMATTERS.PLATFORM", typeof(Xuj));
formatters.d("MELMETRO.FORMATTERS.POW", typeof(XuD));
formatters.d("MELMETRO.FORMATTERS.PRINT", typeof(XuZ));
formatters.d("MELMETRO.FORMATTERS.RAND", typeof(XBX));
formatters.d("MELMETRO.FORMATTERS.RANDOM", typeof(XBk));
formatters.d("MELMETRO.FORMATTERS.RANDOMTEXT", typeof(XBy));
formatters.d("MELMETRO.FORMATTERS.READABLESIZE", typeof(XBG));
formatters.d("MELMETRO.FORMATTERS.REGEX", typeof(XBH));
formatters.d("MELMETRO.FORMATTERS.REGEXMATCH", typeof(XBs));
formatters.d("MELMETRO.FORMATTERS.REGEXREPLACE", typeof(XBa));
formatters.d("MELMETRO.FORMATTERS.REMOVE", typeof(XBe));
formatters.d("MELMETRO.FORMATTERS.REPLACE", typeof(XBm));
formatters.d("MELMETRO.FORMATTERS.RFIND", typeof(XBr));
formatters.d("MELMETRO.FORMATTERS.RJUST", typeof(XBD));
formatters.d("MELMETRO.FORMATTERS.ROOTPATH", typeof(XBF));
formatters.d("MELMETRO.FORMATTERS.ROUND", typeof(Xuo));
formatters.d("MELMETRO.FORMATTERS.RSPLIT", typeof(XBo));
formatters.d("MELMETRO.FORMATTERS.RSUBSTRING", typeof(XBC));
formatters.d("MELMETRO.FORMATTERS.S3LINK", typeof(XBn));
formatters.d("MELMETRO.FORMATTERS.SHA1HASH", typeof(XBQ));
formatters.d("MELMETRO.FORMATTERS.SPLIT", typeof(XBu));
formatters.d("MELMETRO.FORMATTERS.SQLESCAPE", typeof(XBB));
formatters.d("MELMETRO.FORMATTERS.SQRT", typeof(XBl));
formatters.d("MELMETRO.FORMATTERS.STARTSWITH", typeof(XBT));
formatters.d("MELMETRO.FORMATTERS.STRIPHTML", typeof(XBW));
formatters.d("MELMETRO.FORMATTERS.SUBSTRING", typeof(XBv));
formatters.d("MELMETRO.FORMATTERS.SUBTRACT", typeof(Xun));
formatters.d("MELMETRO.FORMATTERS.TOALPHA", typeof(XBi));
formatters.d("MELMETRO.FORMATTERS.TOALPHANUM", typeof(XBp));
formatters.d("MELMETRO.FORMATTERS.TOANCHOR", typeof(XBj));
formatters.d("MELMETRO.FORMATTERS.TOBOLD", typeof(XBZ));
formatters.d("MELMETRO.FORMATTERS.TODATE", typeof(Xlk));
formatters.d("MELMETRO.FORMATTERS.TOFILENAME", typeof(XlX));
formatters.d("MELMETRO.FORMATTERS.TOFILETIME", typeof(Xly));
formatters.d("MELMETRO.FORMATTERS.TOITALIC", typeof(XlG));
formatters.d("MELMETRO.FORMATTERS.TOLINK", typeof(XlH));
formatters.d("MELMETRO.FORMATTERS.TOLOWER", typeof(Xls));
formatters.d("MELMETRO.FORMATTERS.TOMAILTO", typeof(Xla));
formatters.d("MELMETRO.FORMATTERS.TOMONTH", typeof(Xle));
formatters.d("MELMETRO.FORMATTERS.TOUPPER", typeof(Xlm));
formatters.d("MELMETRO.FORMATTERS.TOUTC", typeof(Xlr));
formatters.d("MELMETRO.FORMATTERS.TRIM", typeof(XlD));
formatters.d("MELMETRO.FORMATTERS.TRIMEND", typeof(XlF));
formatters.d("MELMETRO.FORMATTERS.TRIMSTART", typeof(Xlo));
formatters.d("MELMETRO.FORMATTERS.TRUNCATE", typeof(XlC));
formatters.d("MELMETRO.FORMATTERS.URLDECODE", typeof(Xln));
formatters.d("MELMETRO.FORMATTERS.URLENCODE", typeof(XlQ));
formatters.d("MELMETRO.FORMATTERS.UTCNOW", typeof(Xlu));
formatters.d("MELMETRO.FORMATTERS.WEEKDAY", typeof(XlB));
formatters.d("MELMETRO.FORMATTERS.YEAR", typeof(Xll));
formatters.d("MELMETRO.FORMATTERS.YUIBUTTON", typeof(XlT));
formatters.d("MELMETRO.FORMATTERS.YUIDATEPICKER", typeof(Xlv));
formatters.d("MELMETRO.FORMATTERS.YUIRTE", typeof(Xli));
}
// The variable initialized is reused from this point on, and it is now true when the name is
// absent from the table.
initialized = !formatters.ContainsKey(name);
Type formatterType;
if (!initialized) {
// ContainsKey is checked first, so XmQ.I is only called for a key that is known to be present.
formatterType = formatters.I(name);
} else {
// An unknown name gives null rather than an exception, so callers must handle a null type.
formatterType = null;
}
return formatterType;}
/// <summary>
/// Stays null until the first call to l, and after that the same table is shared by every call.
/// </summary>
private static XmQ<string, Type> formatters = null;
}
/// <summary>
/// Inherits all of XQv, so the LESSTHAN and ISLESS keys give the same strict less-than result.
/// </summary>
internal class XuH : XQv {

}
/// <summary>
/// Splits the value on a delimiter and returns one token chosen by a 1-based index. A negative
/// index counts back from the end.
/// </summary>
internal class Xus : Xon, jr {
public string xM() {
var info = "\u003crsb:info title\u003d\u0027[rss:attr | " + Xor.EQ(this) + "(delimiter, integer_index)]\u0027 desc\u003d\u0027Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.\u0027\u003e\u003cns prefix\u003dString         name\u003dhttp://www.melmetro.com/formatters/string /\u003e\u003cinput name\u003d\u0027delimiter\u0027 desc\u003d\u0027The string used as a separator for splitting the string into tokens.\u0027 required\u003d\u0027true\u0027 /\u003e\u003cinput name\u003d\u0027index\u0027 desc\u003d\u0027The index of the token requested where the first token is at index 1.\u0027 required\u003d\u0027true\u0027 /\u003e\u003coutput desc\u003d\u0027The requested token.\u0027/\u003e\u003c/rsb:info\u003e";
return info;}
public override string Lh(string value, string[] parameters) {
var ok = parameters.Length >= 2;
if (!ok) {
throw new XHa(Xor.EQ(this), "You must set two parameters.");
}
// The index comes from Xor.AX with 1 as the second argument.
var index = Xor.AX(parameters[1], 1);
// Index 0 returns an empty string, and so does a value for which Xor.Xk returns true, before any
// split is done.
ok = index != 0 && !Xor.Xk(value);
if (!ok) {
var empty = "";
return empty;
}
// When Xor.Xk returns true for the delimiter parameter, a single space is used as the delimiter.
var delimiter = Xor.Xk(parameters[0]) ? " " : parameters[0];
// The tokens come from Xor.n, with false passed between the value and the delimiter.
var tokens = Xor.n(value, false, delimiter);
var count = tokens.Length;
// A positive index must lie between 1 and the token count. Any other value falls through to the
// negative-index rule below.
ok = index >= 1 && index <= count;
if (!ok) {
// Worked example with 3 tokens: index -1 gives 3 + -1 = 2, which is the last token. Index -3 gives
// 0, which is the first token. Index -4 gives -1, which fails this test, so an empty string is
// returned. Index 4 also fails, because it is not negative.
ok = index < 0 && count + index >= 0;
if (!ok) {
return "";
}
index = count + index;
} else {
// Changes the 1-based position to a 0-based array index, so index 1 reads tokens[0].
index--;
}
// The checks above keep the index between 0 and count - 1, so this read stays inside the array.
var token = tokens[index];
return token;}
}
}
