/*
 * Two helpers live here. DateTimeFormatter copies a DateTime into separate fields, then expands a
 * letter pattern such as "yyyy-MM-dd HH:mm" from those fields into a TextBuilder. ConfigEntry
 * splits one "key[index] = value" line once, in its constructor, into key, index text and value,
 * stripping surrounding quotes and optionally undoing backslash escapes. Its getters then convert
 * the stored value on each call, and conversion failures become ArchiveException code 202.
 */
namespace DataProvider {
using System;

internal sealed class DateTimeFormatter {
/// <summary>
/// Indexed by UTC offset plus 12, so offset -12 reads "IDLW", 0 reads "GMT" and 12 reads "IDLE";
/// offset 13 is redirected to index 14 by GetZoneAbbreviation.
/// </summary>
private static String[] zoneAbbreviations = {
"IDLW", "NT ", "AHST", "YST", "PST", "MST", "CST", "EST", "EDT",
"",
"AT ", "WAT", "GMT", "CET", "EET", "BT ", "", "", "", "", "CCT",
"JST", "GST", "", "IDLE" };
private static String[] shortMonthNames = {
"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct",
"Nov", "Dec" };
private static String[] monthNames = {
"January", "February", "March",	"April", "May", "June", "July", "August",
"September", "October", "November", "December" };
private static String[] twoLetterDayNames = {
"Su", "Mo", "Tu", "We", "Th", "Fr", "Sa" };
private static String[] shortDayNames = {
"Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
private static String[] dayNames = {
"Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday",
"Saturday" };
/// <summary>
/// Tick zero marks "no date": constructors given this value leave every date field at zero.
/// </summary>
private static DateTime emptyDate = new DateTime(0);
private int year = 0;
private int month = 0;
private int day = 0;
private int dayOfWeek = 0;
private int hour = 0;
private int minute = 0;
private int second = 0;
private int millisecond = 0;
private bool isAm = true;
private int utcOffset = 0;

public DateTimeFormatter () : this (false) {
}

/// <summary>
/// The UTC offset is computed even for the empty date, in which case the current moment's offset is
/// used.
/// </summary>
public DateTimeFormatter (DateTime date) {
utcOffset = GetUtcOffsetHours (date);
bool empty = IsEmptyDate (date);
if (empty)
return;
SetFields (date);
}

private bool IsEmptyDate (DateTime date) {
bool empty = (date == emptyDate);
return empty;
}

private void SetFields (DateTime date) {
year = date.Year;
month = (date.Month);
day = date.Day;
dayOfWeek = (int)date.DayOfWeek;
isAm = (date.Hour < 12);
hour = date.Hour;
minute = date.Minute;
second = date.Second;
millisecond = date.Millisecond;
}

/// <summary>
/// The offset is forced to zero because the result is a UTC time, e.g. 86400000 gives 1970-01-02
/// 00:00:00.
/// </summary>
public void SetFromUnixMilliseconds (long milliseconds) {
utcOffset = 0;
DateTime date = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds ((double)milliseconds);
SetFields (date);
}

public DateTimeFormatter (bool useNow) : this (useNow ? DateTime.Now : emptyDate) {
}

public int GetUtcOffsetHours (DateTime date) {
TimeZone zone = TimeZone.CurrentTimeZone;
// TimeSpan.Hours keeps only whole hours, so a +5:30 zone yields 5.
int hours = zone.GetUtcOffset (IsEmptyDate (date) ? DateTime.Now : date).Hours;
int result = hours;
return result;
}

public int GetHour12 () {
isAm = (hour < 12);
// Hours 0 and 12 both give 0 here; the 'h' case prints those as 12.
int hour12 = (hour -(isAm ? 0 : 12));
return hour12;
}

public String GetZoneAbbreviation () {
String abbreviation;
// Offset 13 would read index 25, past the table, so it is mapped to index 14 instead.
bool special = (utcOffset == 13);
if (special)
abbreviation = zoneAbbreviations [utcOffset + 1];
else abbreviation = zoneAbbreviations [utcOffset + 12];
return abbreviation;
}

public int FormatPattern (TextBuilder output, String pattern) {
int result = 0;
int hour12 = 0;
int offset = 0;
TextBuilder patternText = new TextBuilder ();
patternText.C (pattern);
// Each pass consumes one run of identical symbols, and count holds the run length, so "yyyy" is
// one 'y' with count 4.
for (int p = 0; p < patternText.x (); p++) {
int count = 1;
char symbol = (patternText.pH (p));
while (((p + 1) < patternText.x ()) && (patternText.pH (p + 1) == symbol)) {
p++;
count++;
}
switch ((int)symbol) {
case (int)'y': 
case (int)'Y': 
// Counts of one to three print the year in two digits; four or more print four. Only this field
// truncates, so year 2024 with "yy" prints its last two digits.
switch (count) {
case 1: 
case 2: 
case 3: 
AppendNumber (output, year, (Min (count, 2)), '0');
break;
default: 
AppendNumber (output, year, (Min (count, 4)), '0');
break;
}
break;
case (int)'M': 
switch (count) {
case 1: 
case 2: 
AppendNumber (output, (month), (Min (count, 2)), '0');
break;
case 3: 
if (month > 0)
output.q (shortMonthNames [(month) - 1]);
break;
default: 
if (month > 0)
output.q (monthNames [(month) - 1]);
break;
}
break;
case (int)'d': 
// Truncation is off, so a run shorter than the value never hides digits; 'd' on day 23 prints
// "23".
AppendNumber (output, day, (Min (count, 2)), '0', false);
break;
case (int)'D': 
switch (count) {
case 1: 
output.q (twoLetterDayNames [dayOfWeek]);
break;
case 2: 
output.q (shortDayNames [dayOfWeek]);
break;
default: 
output.q (dayNames [dayOfWeek]);
break;
}
break;
case (int)'h': 
hour12 = (this.GetHour12 ());
bool midnight = (hour12 == 0);
if (midnight)
AppendNumber (output, 12, Min (count, 2), '0', false);
else AppendNumber (output, hour12, Min (count, 2), '0', false);
break;
case (int)'H': 
AppendNumber (output, hour, Min (count, 2), '0', false);
break;
case (int)'m': 
AppendNumber (output, minute, (Min (count, 2)), '0', false);
break;
case (int)'s': 
AppendNumber (output, second, Min (count, 2), '0', false);
break;
case (int)'x': 
// Milliseconds always use three digits whatever the run length.
AppendNumber (output, millisecond, 3, '0', false);
break;
case (int)'a': 
case (int)'A': 
switch (count) {
case 1: 
output.q ((isAm ? "A" : "P"));
break;
default: 
output.q ((isAm ? "AM" : "PM"));
break;
}
break;
case (int)'Z': 
output.q (GetZoneAbbreviation ());
break;
// Sign, then the hour offset padded to two digits, and "00" for runs longer than two, so offset -5
// with "GGG" prints "-0500".
case (int)'G': 
offset = utcOffset;
bool nonNegative = (offset >= 0);
if (!nonNegative)
output.Np ('-');
else output.Np ('+');
if (!nonNegative)
offset = -offset;
AppendNumber (output, offset, Min (count, 2), '0', false);
bool shortForm = (count <= 2);
if (!shortForm)
output.q ("00");
break;
// Characters up to the next quote are copied as is; the closing quote is skipped by the outer
// loop's increment.
case (int)'\'': 
p++;
while (p < patternText.x ()) {
char quoted = patternText.pH (p);
if (quoted == '\'')
break;
output.Np (quoted);
p++;
}
break;
default: 
// Unrecognized symbols, including separators, are echoed as many times as they repeated.
while (count-- > 0) {
output.Np (symbol);
}
break;
}
}
int length = result;
return length;
}

private static int Min (int first, int second) {
int smaller = (first<=second?first:second);
return smaller;
}

private int AppendNumber (TextBuilder output, int number, int width, char padding) {
int length = AppendNumber (output, number, width, padding, true);
return length;
}

/// <summary>
/// A negative number writes '-' before any padding, so -7 at width 2 prints "-07".
/// </summary>
private int AppendNumber (TextBuilder output, int number, int width, char padding, bool truncate) {
TextBuilder digits = new TextBuilder ();
bool nonNegative = (number >= 0);
if (!nonNegative) {
output.q ("-");
number = -number;
}
digits.H (number);
for (int u = 0; u < (width - digits.x ()); u++)
output.Np (padding);
bool fits = (!truncate || (width >= digits.x ()));
if (!fits)
digits.pw (digits.x () -width);
int length = output.q (digits.E ());
return length;
}}

internal sealed class ConfigEntry {
private String key = "";
private String value = "";
private bool isBareKey = false;
private int index = -1;
private String indexText = "";

public ConfigEntry (String text) : this (text, false) {
}

public ConfigEntry (String text, bool unescape) {
// Null or empty text leaves an empty key and value and isBareKey false.
bool check = ((text != null) && (text.Length > 0));
if (!check)
return;
int pos = text.IndexOf ("=", StringComparison.Ordinal);
check = (pos == -1);
// A line without '=' is a bare key, e.g. a flag name.
if (check) {
isBareKey = true;
key = text.Trim ();
}
else {
key = StringHelper.yN (text, 0, pos).Trim ();
check = (pos < (text.Length - 1));
if (check)
value = StringHelper.ss (text, (pos + 1)).Trim ();
// A value opening with a double quote loses it, and the closing quote is removed only when the
// value ends with one.
check = value.StartsWith ("\"", StringComparison.Ordinal);
if (check) {
int length = value.Length;
check = (value [length - 1] == '"');
if (check)
length--;
value = StringHelper.yN (value, 1, length);
check = unescape;
if (check) {
TextBuilder2 builder = new TextBuilder2 ();
for (int k = 0; k < value.Length; k++) {
// A trailing lone backslash has no following character and is copied unchanged.
check = ((value [k] == '\\') && ((k + 1) < value.Length));
if (check) {
k++;
check = (value [k] == 'r');
if (check)
builder.byu ('\r');
else {
check = (value [k] == 'n');
if (check)
builder.byu ('\n');
else {
check = (value [k] == 't');
if (check)
builder.byu ('\t');
else builder.byu (value [k]);
}
}
}
else {
builder.byu (value [k]);
}
}
value = builder.d ();
}
}
}
pos = key.IndexOf ("[", StringComparison.Ordinal);
check = (pos != -1);
if (check) {
// With no closing bracket the index runs to the end of the key. Text after ']' is kept, so
// "items[3]" leaves key "items" and index text "3".
int end = key.IndexOf ("]", pos, StringComparison.Ordinal);
check = (end < 0);
if (check)
end = key.Length;
check = (end != pos);
if (check)
indexText = (StringHelper.yN (key, (pos + 1), end)).Trim ();
key = (StringHelper.yN(key, 0, pos)) + ((end == key.Length) ? "" : StringHelper.ss (key, (end + 1)));
}
}

public int ParseIndex () {
int result;
// Only a successful parse is cached; failures leave -1 and are retried on each call, and empty
// index text yields -1.
bool parsed = (index >= 0);
if (!parsed) {
try {
index = (Int32.Parse (indexText));
}
catch (Exception) {
}
}
result = index;
return result;
}

public String GetIndexText () {
String result = indexText;
return result;
}

public bool IsBareKey () {
bool result = isBareKey;
return result;
}

public bool KeyIs (String name) {
bool result = StringHelper.sj (key, name);
return result;
}

public String GetKey () {
String result = key;
return result;
}

public String GetValue () {
String result = value;
return result;
}

public String GetRawValue () {
String result = value;
return result;
}

/// <summary>
/// Accepts 1/yes/true and 0/no/false regardless of case and surrounding spaces; anything else
/// raises error 202.
/// </summary>
public bool GetBoolean () {
String text = (value.ToLower (System.Globalization.CultureInfo.InvariantCulture)).Trim ();
bool result;
bool notTrue = ((!text.Equals("1")) && (!text.Equals("yes")) && (!text.Equals("true")));
if (!notTrue)
result = true;
else {
bool notFalse = ((!text.Equals("0")) && (!text.Equals("no")) && (!text.Equals("false")));
if (!notFalse)
result = false;
else
throw new ArchiveException (202, "Error parsing boolean value \"" + key +
	"\": [" + value + "]");
}
return result;
}

public int GetInt () {
String text = (value.ToLower (System.Globalization.CultureInfo.InvariantCulture)).Trim ();
int result;
bool notTrue = ((!text.Equals("1")) && (!text.Equals("yes")) && (!text.Equals("true")));
if (!notTrue)
result = 1;
else {
bool notFalse = ((!text.Equals("0")) && (!text.Equals("no")) && (!text.Equals("false")));
if (!notFalse)
result = 0;
else {
// A "0x" prefix is removed and the rest goes to StringHelper.wq. Otherwise decimal parsing
// applies, and any exception is rethrown as error 202.
try {
bool decimalText = (!text.StartsWith("0x", StringComparison.Ordinal));
if (!decimalText)
result = ((int)StringHelper.wq ((StringHelper.ss (text, 2))));
else
result = (Int32.Parse (text));
}
catch (Exception) {
throw new ArchiveException (202, "Error parsing integer value \"" + key +
	"\": [" + value + "]");
}
}
}
return result;
}

/// <summary>
/// Unlike GetInt, the yes/no/true/false words are not accepted, so "true" raises error 202.
/// </summary>
public long GetLong () {
String text = (value.ToLower (System.Globalization.CultureInfo.InvariantCulture)).Trim ();
long result;
try {
bool decimalText = (!text.StartsWith("0x", StringComparison.Ordinal));
if (!decimalText)
result = StringHelper.wB ((StringHelper.ss (text, 2)));
else
result = (Int64.Parse (text));
}
catch (Exception) {
throw new ArchiveException (202, "Error parsing long value \"" + key +
	"\": [" + value + "]");
}
return result;
}}}
