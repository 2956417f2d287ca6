/*
 * Provides standalone helpers: a signed time interval stored as whole seconds plus nanoseconds, a
 * cache of fixed-offset time zones, and semantic-version ordering. It also holds a secret
 * redactor, a path alias resolver, a wildcard matcher, a substring interning pool, and streaming
 * byte/char converters. The largest collaboration is redaction: SecretRedactor builds
 * RedactionRule objects on demand, caches them under a key made from the rule kind and secret
 * name, and feeds the text through each rule in turn. The other helpers hold their own state, such
 * as the lazily built alias table, the pool's bucket chains and the converters' carried-over
 * buffers.
 */
namespace Archiving {
/// <summary>
/// Both fields always carry the same sign, so every accessor below returns components that share
/// the interval's sign.
/// </summary>
internal sealed class SignedInterval : TimeInterval {
private int seconds;

private int nanoseconds;

/// <summary>
/// Folds all units into seconds before negating, e.g. negative 1d 2h 3m 4s gives seconds = -(86400
/// + 7200 + 180 + 4) = -93784; more than 24855 days overflows the int.
/// </summary>
protected internal SignedInterval(bool negative, int days, int hours, int minutes, int secs, int nanos) {
seconds = days * 24 * 3600 + hours * 3600 + minutes * 60 + secs;
nanoseconds = nanos;
if (negative) {
seconds = -seconds;
nanoseconds = -nanoseconds;
}
}

protected internal SignedInterval(int totalSeconds, int nanos) {
seconds = totalSeconds;
nanoseconds = nanos;
}

/// <summary>
/// C# division and remainder truncate toward zero, so for -93784 seconds these return -1 day, -2
/// hours, -3 minutes and -4 seconds rather than wrapping to positive values.
/// </summary>
public override int Days() {
return seconds / 24 / 3600;
}

public override int Hours() {
return seconds / 3600 % 24;
}

public override int Minutes() {
return seconds / 60 % 60;
}

public override int Seconds() {
return seconds % 60;
}

/// <summary>
/// Truncates, so 1,999,999 nanoseconds reports 1 millisecond.
/// </summary>
public override int Milliseconds() {
return nanoseconds / 1000000;
}

public override long RawFraction() {
return nanoseconds;
}

public override System.TimeSpan ToTimeSpan() {
// A tick is 100 ns; the L suffix makes the multiplication long before it can overflow int, and
// sub-tick nanoseconds are dropped by the division.
return System.TimeSpan.FromTicks(seconds * 10000000L + nanoseconds / 100);
}

/// <summary>
/// Writes the sign once and then absolute components, so -93784 s with flag bit 1 clear gives
/// "-26:03:04", while with it set the days go first: "-1", the separator, then "02:03:04". Only
/// values below 10 get a leading zero, so hours can exceed two digits.
/// </summary>
public override string Format(TimeInterval.FormatOptions options) {
HtmlWriter builder = new HtmlWriter(23);
int total = System.Math.Abs(seconds);
int hours;
// Nanoseconds are checked too because an interval under one second has seconds 0 and keeps its
// sign only in the fraction.
if (seconds < 0 || nanoseconds < 0) {
builder.Append("-");
}

if ((options.Flags & 1) != 0) {
int days = total / 24 / 3600;
hours = total / 3600 % 24;
builder.Append(days).Append(options.DaySeparator);
} else {
hours = total / 3600;
}

int minutes = total / 60 % 60;
int secs = total % 60;
builder.Append(hours < 10 ? "0" : "").Append(hours).Append(minutes < 10 ? ":0" : ":").Append(minutes).Append(secs < 10 ? ":0" : ":").Append(secs);
int fraction = System.Math.Abs(nanoseconds);
if (fraction > 0) {
TimeInterval.AppendFraction(builder, fraction);
}

return builder.ToString();
}

public override int GetHashCode() {
return seconds ^ nanoseconds;
}

/// <summary>
/// Orders by seconds and then by the nanosecond difference; any other TimeInterval subtype falls
/// back to the base comparison.
/// </summary>
public override int CompareTo(TimeInterval other) {
if (other is SignedInterval) {
SignedInterval interval = (SignedInterval)other;
if (seconds > interval.seconds) {
return 1;
}

if (seconds < interval.seconds) {
return -1;
}

int difference = nanoseconds - interval.nanoseconds;
if (difference > 0) {
return 1;
}

if (difference < 0) {
return -1;
}

return 0;
}

return base.CompareTo(other);
}
}
/// <summary>
/// Hands out one shared custom TimeZoneInfo per offset value, creating it on first request.
/// </summary>
internal sealed class TimeZoneResolver {
private KeyedStore<int, System.TimeZoneInfo> cache;

public TimeZoneResolver() {
cache = new KeyedStore<int, System.TimeZoneInfo>();
}

public System.TimeZoneInfo GetTimeZone(int offset) {
// Unlocked fast path for offsets already cached.
System.TimeZoneInfo zone = cache.Get(offset);
if (zone != null) {
return zone;
}

lock (cache) {
// Re-reads under the lock so two threads racing on a new offset end up sharing the zone the first
// one stored.
zone = cache.Get(offset);
if (zone == null) {
// The offset is read as hhmm digits: 530 gives 5*3600 + 30*60 = 19800 s, and -130 gives -3600 +
// -1800 = -5400 s because the remainder keeps the sign.
int offsetSeconds = offset / 100 * 3600 + offset % 100 * 60;
string name = string.Concat("UTC ", offset);
zone = System.TimeZoneInfo.CreateCustomTimeZone(name, System.TimeSpan.FromSeconds(offsetSeconds), name, name);
cache.Set(offset, zone);
}
}

return zone;
}
}
/// <summary>
/// Orders versions by major, minor and patch, then by pre-release identifiers; buildMetadata takes
/// no part in comparison.
/// </summary>
internal class SemanticVersion : System.IComparable<SemanticVersion> {
private int major;

private int minor;

private int patch;

private string[] preRelease = new string[0];

private string[] buildMetadata = new string[0];

private SemanticVersion() {
}

public int CompareTo(SemanticVersion other) {
int result = CompareNumbers(other);
if (result == 0) {
result = ComparePreRelease(other);
}

return result;
}

private int CompareNumbers(SemanticVersion other) {
if (major != other.major) {
return major > other.major ? 1 : -1;
}

if (minor != other.minor) {
return minor > other.minor ? 1 : -1;
}

if (patch != other.patch) {
return patch > other.patch ? 1 : -1;
}

return 0;
}

private int ComparePreRelease(SemanticVersion other) {
// A version without pre-release identifiers ranks above one that has them, so 1.0.0-alpha sorts
// before 1.0.0.
if (this.preRelease.Length <= 0 && other.preRelease.Length <= 0) {
return 0;
}

if (this.preRelease.Length > 0 && other.preRelease.Length == 0) {
return -1;
}

if (this.preRelease.Length == 0) {
return 1;
}

// The loop walks the longer array and flips lower/higher so results stay from this instance's
// point of view; e.g. this ["alpha","1"] against other ["alpha"] reaches i = 1 past the shorter
// end and returns 1.
string[] longer = this.preRelease;
string[] shorter = other.preRelease;
int lower = -1;
int higher = 1;
if (other.preRelease.Length > this.preRelease.Length) {
longer = other.preRelease;
shorter = this.preRelease;
lower = 1;
higher = -1;
}

for (int i = 0; i < longer.Length; i++) {
// A blank identifier in the shorter array counts as missing, ranking the longer side higher.
if (i >= shorter.Length || StringUtil.IsBlank(shorter[i])) {
return higher;
}

string left = longer[i];
string right = shorter[i];
if (left.Equals(right)) {
continue;
}

bool leftNumeric = StringUtil.IsNumeric(left);
bool rightNumeric = StringUtil.IsNumeric(right);
if (leftNumeric && rightNumeric) {
// Two numeric identifiers compare by integer value, so "2" ranks below "10".
return int.Parse(left) < int.Parse(right) ? lower : higher;
}

// A numeric identifier ranks below an alphanumeric one.
if (leftNumeric) {
return lower;
}

if (rightNumeric) {
return higher;
}

return StringUtil.CompareText(left, right) > 0 ? higher : lower;
}

return 0;
}
}
/// <summary>
/// Redacts secret values in text using a deduplicated list of secret names, a cache of per-kind
/// regex rules, and delimiter rules that run last.
/// </summary>
internal class SecretRedactor {
public static string[] TokenNames;

public static string[] AuthHeaderNames;

public static string[] VerifierNames;

private KeyedStore<string, RedactionRule> rules = new KeyedStore<string, RedactionRule>();

private ItemList2<string> keys = new ItemList2<string>();

private ItemList2<RedactionRule> customRules = new ItemList2<RedactionRule>();

public void AddKey(string key) {
// Duplicate names are ignored, so each stored key is applied once per call.
if (!this.keys.Contains(key)) {
this.keys.Add(key);
}
}

public void AddKeys(ItemList2<string> list) {
for (int i = 0; i < list.GetLength(); i++) {
AddKey(list.GetItem(i));
}
}

public void AddRule(string startMarker, string endMarker) {
customRules.Add(new RedactionRule(startMarker, endMarker));
}

/// <summary>
/// Each kind/name pair builds its pattern once; later calls reuse the cached rule.
/// </summary>
private RedactionRule GetOrCreateRule(RuleKind kind, string key) {
string cacheKey = RedactionRule.BuildCacheKey(kind, key);
if (rules.ContainsKey(cacheKey)) {
return rules.Get(cacheKey);
}

RedactionRule rule = new RedactionRule(kind, key);
rules.Set(cacheKey, rule);
return rule;
}

public string Redact(string text, string contentType) {
return RedactWith(text, contentType, null);
}

/// <summary>
/// Blank input returns an empty string; otherwise stored keys, then extraKeys, then delimiter rules
/// each transform the previous output.
/// </summary>
public string RedactWith(string text, string contentType, string[] extraKeys) {
if (StringUtil.IsBlank(text)) {
return "";
}

// Lower-cases the content type so the substring checks in GetRuleKind match mixed-case headers.
contentType = StringUtil.ToLowerSafe(contentType);
RuleKind kind = GetRuleKind(contentType);
for (int i = 0; i < this.keys.GetLength(); i++) {
text = this.GetOrCreateRule(kind, this.keys.GetItem(i)).Apply(text);
}

if (extraKeys != null) {
for (int i = 0; i < extraKeys.Length; i++) {
text = this.GetOrCreateRule(kind, extraKeys[i]).Apply(text);
}
}

for (int i = 0; i < customRules.GetLength(); i++) {
text = customRules.GetItem(i).Apply(text);
}

return text;
}

public bool HasRule(string contentType, string key) {
// Only true once a Redact call has created the rule for that kind; AddKey alone creates none.
return rules.ContainsKey(RedactionRule.BuildCacheKey(GetRuleKind(contentType), key));
}

/// <summary>
/// Checks run in order and the first hit wins; a type containing json or javascript, such as
/// application/json, maps to Json unless an earlier check matched, and blank or unrecognised types
/// fall back to Header.
/// </summary>
public static RuleKind GetRuleKind(string contentType) {
if (!StringUtil.IsBlank(contentType)) {
if (StringHelper.Matches(contentType, "key_value")) {
return RuleKind.KeyValue;
}

if (StringHelper.Matches(contentType, "parameter")) {
return RuleKind.Parameter;
}

if (contentType.Contains("json") || contentType.Contains("javascript")) {
return RuleKind.Json;
}

if (contentType.Contains("xml")) {
return RuleKind.Xml;
}
}

return RuleKind.Header;
}

public SecretRedactor() {
}

static SecretRedactor() {
TokenNames = new string[] { "access_token", "refresh_token" };
AuthHeaderNames = new string[] { "oauth_token", "Authorization" };
VerifierNames = new string[] { "OAuthRefreshToken", "OAuthAccessToken", "OAuthVerifier", "PKCEVerifier" };
}
}
/// <summary>
/// A rule is either a case-insensitive regex replacement built for one secret name and content
/// kind, or a Delimited rule that masks whatever lies between two marker strings.
/// </summary>
internal sealed class RedactionRule {
private readonly RuleKind kind;

private string pattern;

private readonly string replacement;

private readonly string startMarker;

private readonly string endMarker;

public RedactionRule(RuleKind kind, string key) {
this.kind = kind;
startMarker = null;
endMarker = null;
string template = null;
string replacementTemplate = null;
switch (this.kind) {
case RuleKind.Json:
// For key password, the text "password": "abc", becomes "password": "******", and the lookahead
// leaves the following comma or brace in place.
template = "\"{1}%K%\"{1}\\s*:{1}\\s*\"{1}.+?\"{1}(?=\\s*[,}])";
replacementTemplate = "\"%K%\": \"******\"";
break;
case RuleKind.Xml:
template = "<([^>:]+:)?%K%([^>]*)>[^<]+</([^:>]+:)?%K%\\s*>";
// Keeps optional namespace prefixes and attributes, so <ns:token a="1">abc</ns:token> becomes
// <ns:token a="1">******</ns:token>.
replacementTemplate = "<$1%K%$2>******</$3%K%>";
break;
case RuleKind.Header:
// Header, KeyValue and Parameter share this pattern, which covers quoted and unquoted name=value
// pairs ended by , or &, and name: value up to end of line; they differ only in replacement text.
template = "(((?<=\\W)?%K%=(\"){1})(.+?)(\"){1}(?=[,&])|((?<=\\W)?%K%=(.+?)(?=[&]))|((?<=\\W)?%K% *[: =] *([']([^'])*[']))|((?<=\\W)?%K% *[: =] *([\"]([^\"])*[\"]))|((?<=\\W)?%K%*[: =] *(.*[^?](?:(\\r\\n)|(\\r)|(\\n)|$))))";
replacementTemplate = "%K%: ******\r\n";
break;
case RuleKind.KeyValue:
template = "(((?<=\\W)?%K%=(\"){1})(.+?)(\"){1}(?=[,&])|((?<=\\W)?%K%=(.+?)(?=[&]))|((?<=\\W)?%K% *[: =] *([']([^'])*[']))|((?<=\\W)?%K% *[: =] *([\"]([^\"])*[\"]))|((?<=\\W)?%K%*[: =] *(.*[^?](?:(\\r\\n)|(\\r)|(\\n)|$))))";
replacementTemplate = "%K%:******";
break;
case RuleKind.Parameter:
template = "(((?<=\\W)?%K%=(\"){1})(.+?)(\"){1}(?=[,&])|((?<=\\W)?%K%=(.+?)(?=[&]))|((?<=\\W)?%K% *[: =] *([']([^'])*[']))|((?<=\\W)?%K% *[: =] *([\"]([^\"])*[\"]))|((?<=\\W)?%K%*[: =] *(.*[^?](?:(\\r\\n)|(\\r)|(\\n)|$))))";
replacementTemplate = "%K% = ******";
break;
}
// The name is regex-escaped in the pattern so characters such as dots match literally, but
// inserted as given in the replacement, so output uses the configured spelling whatever case
// matched.
this.pattern = template.Replace("%K%", StringUtil.EscapeRegex(key));
replacement = replacementTemplate.Replace("%K%", key);
}

public RedactionRule(string startMarker, string endMarker) {
kind = RuleKind.Delimited;
this.pattern = null;
replacement = null;
this.startMarker = startMarker;
this.endMarker = endMarker;
}

public string Apply(string text) {
if (kind != RuleKind.Delimited) {
return System.Text.RegularExpressions.Regex.Replace(text, this.pattern, replacement, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
}

// Each start marker pairs with the next end marker after it; the content between them becomes six
// asterisks and both markers stay.
int start = 0;
int startLength = startMarker.Length;
int endLength = endMarker.Length;
while (true) {
start = text.IndexOf(startMarker, start);
if (start == -1) {
break;
}

int end = text.IndexOf(endMarker, start + startLength);
if (end == -1) {
break;
}

// removed is how much shorter the text became, used to reposition start just past the end marker:
// for "x[pw]y" with [ and ], end = 4 and removed = -4, giving "x[******]y" and start = 9.
int removed = end - (start + startLength) - "******".Length;
text = StringHelper.Slice(text, 0, start + startLength) + "******" + StringHelper.SliceFrom(text, end);
start = end + endLength - removed;
}

return text;
}

/// <summary>
/// The NUL separator keeps kind and name apart in the cache key; Delimited rules are not cached and
/// get null.
/// </summary>
public static string BuildCacheKey(RuleKind kind, string key) {
switch (kind) {
case RuleKind.Json:
return "json\0" + key;
case RuleKind.Xml:
return "xml\0" + key;
case RuleKind.Header:
return "header\0" + key;
case RuleKind.KeyValue:
return "keyvalue\0" + key;
case RuleKind.Parameter:
return "parameter\0" + key;
default:
return null;
}
}
}
/// <summary>
/// Expands a leading %APPDATA% or %PROGRAMFILES% alias into the real folder, building the alias
/// table once under a static lock.
/// </summary>
internal class PathResolver {
private static object syncRoot = new object();

private static ItemList2<PathMapping> mappings;

public static string GetAppDataFolder() {
string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
// When APP_POOL_ID is set in the environment, the folder comes from MapPath of ~/app_data/
// instead.
if (System.Environment.GetEnvironmentVariable("APP_POOL_ID") != null) {
folder = StringUtil.MapPath("~/app_data/");
}

return folder;
}

public static string ResolvePath(string path) {
if (StringUtil.IsBlank(path)) {
return path;
}

// The lock guards only the one-time creation; lookups afterwards read the finished list.
lock (syncRoot) {
if (mappings == null) {
mappings = new ItemList2<PathMapping>();
mappings.Add(new PathMapping("%APPDATA%", GetAppDataFolder()));
mappings.Add(new PathMapping("%PROGRAMFILES%", GetProgramFilesFolder()));
}
}

path = StringUtil.NormalizePath(path);
// Upper-casing the path makes alias matching case-insensitive while the remainder keeps its
// original case.
string upper = path.ToUpper();
foreach (PathMapping mapping in mappings) {
if (!upper.StartsWith(mapping.Alias)) {
continue;
}

string rest = StringHelper.SliceFrom(path, mapping.Alias.Length);
if (rest.Length > 0) {
// An alias not followed by a separator, as in %APPDATA%X, stops the search and the path is
// returned unchanged.
if (rest[0] != '/' && rest[0] != '\\') {
break;
}

rest = StringHelper.SliceFrom(rest, 1);
}

string target = mapping.Target;
if (StringUtil.IsBlank(target)) {
// With no target folder the remainder after the alias is returned on its own.
return rest;
}

return string.Concat(TrimTrailingSeparator(target), ContentDetector.GetSeparator(), rest);
}

return path;
}

private static string GetProgramFilesFolder() {
return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
}

private static string TrimTrailingSeparator(string path) {
if (path.EndsWith("/") || path.EndsWith("\\")) {
path = StringHelper.Slice(path, 0, path.Length - 1);
}

return path;
}

public PathResolver() {
}
}
internal sealed class PathMapping {
public readonly string Alias;

public readonly string Target;

public PathMapping(string alias, string target) {
this.Alias = alias;
this.Target = target;
}
}
/// <summary>
/// Matches text against a pattern where * is any run, ? is one character and &lt;...&gt; is a
/// character set with optional ranges; IsMatch lower-cases both sides first.
/// </summary>
internal class WildcardMatcher {
internal static char CaretChar = '^';

internal static char RangeStartChar = '<';

internal static char RangeEndChar = '>';

public static bool IsMatch(string text, string pattern) {
return MatchPattern(text.ToLower(), pattern.ToLower());
}

public static bool MatchPattern(string text, string pattern) {
int p = 0;
int t = 0;
while (true) {
if (pattern.Length == p) {
return text.Length == t;
}

if (text.Length == t && pattern[p] != '*') {
return false;
}

// A trailing * matches the rest; otherwise every suffix of the text, including the empty one, is
// tried against the rest of the pattern, so "*.txt" matches "a.txt" on the second try.
if (pattern[p] == '*') {
p++;
if (pattern.Length == p) {
return true;
}

while (true) {
if (MatchPattern(text.Substring(t), pattern.Substring(p))) {
return true;
}

if (text.Length == t) {
return false;
}

t++;
}
}

if (pattern[p] == '?') {
p++;
t++;
} else if (pattern[p] == RangeStartChar) {
p++;
while (true) {
if (pattern.Length == p || pattern[p] == RangeEndChar) {
return false;
}

if (pattern[p] == text[t]) {
break;
}

if (p + 1 < pattern.Length && pattern[p + 1] == '-') {
if (pattern.Length <= p + 2) {
return false;
}

char upper = pattern[p + 2];
// Both orders are accepted, so <z-a> matches the same characters as <a-z>.
if (pattern[p] <= text[t] && upper >= text[t]) {
break;
}

if (pattern[p] >= text[t] && upper <= text[t]) {
break;
}

p += 2;
}

p++;
}

// Skips to the closing >; if none exists p backs up one so the increment below lands exactly at
// the pattern end.
while (pattern.Length == p || pattern[p] != RangeEndChar) {
if (pattern.Length == p) {
p--;
break;
}

p++;
}

p++;
t++;
} else {
if (pattern[p] != text[t]) {
return false;
}

p++;
t++;
}
}
}

public WildcardMatcher() {
}
}
/// <summary>
/// Interns substrings of an HtmlWriter: a hit returns the stored string without allocating, and a
/// miss slices and stores it in a chained hash table whose bucket count is a power of two.
/// </summary>
internal class SpanStringPool {
private SpanStringPool.PoolEntry[] buckets;

private int count;

private int mask;

private int seed;

private int hashKind;

private int compareMode;

public SpanStringPool() : this(0, 0) {
}

/// <summary>
/// hashKind picks one of three hash functions and compareMode the direction of the equality check;
/// the table starts at 32 buckets with a clock-derived seed, so hashes differ between instances.
/// </summary>
public SpanStringPool(int hashKind, int compareMode) {
this.hashKind = hashKind;
this.compareMode = compareMode;
mask = 31;
buckets = new SpanStringPool.PoolEntry[mask + 1];
seed = (int)Clock.GetTicks();
}

public string Get(HtmlWriter builder) {
return Intern(builder, 0, builder.GetLength());
}

public string GetFrom(HtmlWriter builder, int start) {
return Intern(builder, start, builder.GetLength() - start);
}

public string Intern(HtmlWriter builder, int start, int length) {
// Empty spans return the empty string without touching the table.
if (length == 0) {
return "";
}

int hash;
switch (hashKind) {
case 0:
hash = HashForward(builder, start, length);
break;
case 1:
hash = HashBackward(builder, start, length);
break;
case 2:
hash = HashSampled(builder, start, length);
break;
default:
throw new System.ArgumentException("hashKind");
}

for (SpanStringPool.PoolEntry entry = buckets[hash & mask]; entry != null; entry = entry.next) {
if (entry.hash == hash && Matches(entry.text, builder, start, length)) {
return entry.text;
}
}

string text = StringHelper.Slice(builder, start, start + length);
return Add(text, builder, hash);
}

private int HashForward(HtmlWriter builder, int start, int length) {
int hash = seed + length;
hash += builder.CharAt(start) ^ hash << 7;
for (int i = start + 1; i < start + length; i++) {
hash += builder.CharAt(i) ^ hash << 7;
}

hash -= hash >> 17;
hash -= hash >> 11;
hash -= hash >> 5;
return hash;
}

private int HashBackward(HtmlWriter builder, int start, int length) {
int hash = seed + length;
// Hashes only the back half: length 5 visits indexes 4, 3 and 2, with the length itself mixed in
// through the seed.
for (int i = length - 1; i >= length / 2; i--) {
hash += builder.CharAt(start + i) ^ hash << 7;
}

hash -= hash >> 17;
hash -= hash >> 11;
hash -= hash >> 5;
return hash;
}

private int HashSampled(HtmlWriter builder, int start, int length) {
// Samples only the first, middle and last characters plus the length, so spans agreeing in those
// four values collide.
int hash = seed;
hash = 31 * hash * builder.CharAt(start).GetHashCode();
hash = 31 * hash * builder.CharAt(start + length / 2).GetHashCode();
hash = 31 * hash * builder.CharAt(start + length - 1).GetHashCode();
hash = 31 * hash * length;
return hash;
}

private string Add(string text, HtmlWriter builder, int hash) {
int index = hash & mask;
// New entries go to the front of their bucket chain.
buckets[index] = new SpanStringPool.PoolEntry(text, hash, buckets[index]);
// Grows when count reaches mask before the increment, e.g. the 32nd insert with mask 31 doubles
// the table to 64 buckets.
if (count++ == mask) {
this.Grow();
}

return text;
}

/// <summary>
/// Rehashes with each entry's stored hash, so nothing is recomputed; chain order within a bucket
/// reverses.
/// </summary>
private void Grow() {
int newMask = (mask << 1) + 1;
SpanStringPool.PoolEntry[] newBuckets = new SpanStringPool.PoolEntry[newMask + 1];
SpanStringPool.PoolEntry[] oldBuckets = buckets;
for (int i = 0; i < oldBuckets.Length; i++) {
SpanStringPool.PoolEntry entry = oldBuckets[i];
while (entry != null) {
int index = entry.hash & newMask;
SpanStringPool.PoolEntry next = entry.next;
entry.next = newBuckets[index];
newBuckets[index] = entry;
entry = next;
}
}

buckets = newBuckets;
mask = newMask;
}

private bool Matches(string text, HtmlWriter builder, int start, int length) {
if (text.Length != length) {
return false;
}

// Both directions give the same answer; compareMode only chooses which end mismatches are found
// from.
if (compareMode == 0) {
for (int i = 0; i < text.Length; i++) {
if (builder.CharAt(start + i) != text[i]) {
return false;
}
}
} else {
for (int i = length - 1; i >= 0; i--) {
if (builder.CharAt(start + i) != text[i]) {
return false;
}
}
}

return true;
}

internal sealed class PoolEntry {
public string text;
public int hash;
public SpanStringPool.PoolEntry next;
public PoolEntry(string text, int hash, SpanStringPool.PoolEntry next) {
this.text = text;
this.hash = hash;
this.next = next;
}
}
}
/// <summary>
/// Decodes bytes arriving in chunks into chars for a sink, keeping bytes the decoder leaves
/// unconsumed and decoding them before the next chunk.
/// </summary>
internal sealed class StreamingTextDecoder {
private CharSink sink;

private System.Text.Decoder decoder;

private byte[] pending;

private char[] chars;

private char replacementChar;

public StreamingTextDecoder(string encodingName, CharSink sink) : this(4096, encodingName, null, sink) {
}

public StreamingTextDecoder(int bufferSize, CharSink sink) : this(bufferSize, "utf-8", null, sink) {
}

public StreamingTextDecoder(int bufferSize, string encodingName, string replacement, CharSink sink) {
this.sink = sink;
// Without a replacement string invalid bytes throw DecoderFallbackException; with one they are
// replaced by that string.
if (string.IsNullOrEmpty(replacement)) {
this.decoder = System.Text.Encoding.GetEncoding(StringUtil.NormalizeEncodingName(encodingName), new System.Text.EncoderExceptionFallback(), new System.Text.DecoderExceptionFallback()).GetDecoder();
} else {
this.decoder = System.Text.Encoding.GetEncoding(StringUtil.NormalizeEncodingName(encodingName), new System.Text.EncoderExceptionFallback(), new System.Text.DecoderReplacementFallback(replacement)).GetDecoder();
}

chars = new char[bufferSize];
// Only for utf-8 with a replacement is its first character remembered; Emit uses it to overwrite
// U+FFFD characters.
if (StringUtil.EqualsIgnoreCase(encodingName, "utf-8") && !string.IsNullOrEmpty(replacement)) {
replacementChar = replacement[0];
}
}

public void Write(byte[] buffer, int offset, int count) {
if (pending != null) {
FlushPending();
}

int remaining = count;
bool completed = false;
// flush is false so the decoder itself keeps a split multi-byte sequence for the next call; the
// loop ends once the decoder reports completion or all input is consumed.
while (!completed && remaining > 0) {
int bytesUsed;
int charsUsed;
this.decoder.Convert(buffer, offset, remaining, chars, 0, chars.Length, false, out bytesUsed, out charsUsed, out completed);
offset += bytesUsed;
remaining -= bytesUsed;
Emit(charsUsed);
}

if (remaining > 0) {
pending = new byte[remaining];
System.Array.Copy(buffer, offset, pending, 0, remaining);
} else {
pending = null;
}
}

private bool HasReplacementChar() {
return replacementChar != '\0';
}

private void FlushPending() {
bool completed;
int bytesUsed;
int charsUsed;
this.decoder.Convert(pending, 0, pending.Length, chars, 0, chars.Length, false, out bytesUsed, out charsUsed, out completed);
Emit(charsUsed);
}

private void Emit(int count) {
if (sink == null || count <= 0) {
return;
}

for (int i = 0; HasReplacementChar() && i < count; i++) {
// 65533 is U+FFFD, the Unicode replacement character.
if (chars[i] == 65533) {
chars[i] = replacementChar;
}
}

sink.Write(chars, 0, count);
}
}
/// <summary>
/// Encodes chars into bytes through a reusable buffer and passes each filled slice to a ByteSink;
/// encoder state carries across calls until Reset.
/// </summary>
internal sealed class EncodingWriter {
private ByteSink sink;

private System.Text.Encoder encoder;

private byte[] bytes;

private char[] charBuffer;

public EncodingWriter(string encodingName, ByteSink sink) : this(4096, encodingName, sink) {
}

public EncodingWriter(int bufferSize, string encodingName, ByteSink sink) : this(bufferSize, GetEncoding(encodingName), sink) {
}

public EncodingWriter(int bufferSize, System.Text.Encoding encoding, ByteSink sink) {
bytes = new byte[bufferSize];
encoder = encoding.GetEncoder();
this.sink = sink;
charBuffer = new char[256];
}

public void Write(string text) {
WriteChars(text.ToCharArray(), 0, text.Length);
}

public void WriteChars(char[] buffer, int offset, int count) {
int remaining = count;
bool completed = false;
// Loops until the encoder reports all input converted, emitting each batch of bytes; flush false
// keeps a trailing high surrogate for the next call.
while (!completed) {
int charsUsed;
int bytesUsed;
encoder.Convert(buffer, offset, remaining, bytes, 0, bytes.Length, false, out charsUsed, out bytesUsed, out completed);
offset += charsUsed;
remaining -= charsUsed;
Emit(bytesUsed);
}
}

public void Reset() {
encoder.Reset();
}

public void ClearState() {
Reset();
}

private void Emit(int count) {
if (sink != null && count > 0) {
sink.Write(bytes, 0, count);
}
}

private static System.Text.Encoding GetEncoding(string encodingName) {
return System.Text.Encoding.GetEncoding(StringUtil.NormalizeEncodingName(encodingName));
}
}
internal class NameValue {
public string Name;

public string Value;

public NameValue(string name, string value) {
Name = name;
Value = value;
}
}
/// <summary>
/// Wraps System.Uri but keeps the original string to recover the authority's original casing and
/// whether a slash followed it.
/// </summary>
internal class UriInfo {
private System.Uri uri;

private readonly string original;

public UriInfo(string url) {
// System.Uri throws UriFormatException for strings it cannot parse as absolute URIs.
uri = new System.Uri(url);
original = url;
}

public string GetAuthority() {
string authority = uri.Authority;
if (authority != null && authority.Length > 0) {
int index = original.ToLower().IndexOf(authority.ToLower());
authority = StringHelper.Slice(original, index, index + authority.Length);
}

return authority;
}

public string GetHost() {
return uri.Host;
}

public string GetPath() {
// Percent-escapes are decoded, so %20 becomes a space.
return AdjustRootPath(System.Uri.UnescapeDataString(uri.AbsolutePath));
}

public string GetLocalPath() {
return AdjustRootPath(uri.LocalPath);
}

public int GetPort() {
return uri.Port;
}

public string GetScheme() {
return uri.Scheme;
}

public bool HasDefaultPort() {
return uri.IsDefaultPort;
}

private string AdjustRootPath(string path) {
if (!path.Equals("/")) {
return path;
}

string lower = original.ToLower();
string authority = uri.Authority.ToLower();
int index = lower.IndexOf(authority) + authority.Length;
if (lower.Substring(index).StartsWith("/")) {
return "/";
}

return "";
}

public string ToBuilderString() {
return new System.UriBuilder(uri).ToString();
}

public string BuildUrl() {
return string.Format("{0}{1}{2}{3}", uri.Scheme, System.Uri.SchemeDelimiter, uri.Authority, uri.AbsolutePath);
}

public static string NormalizeUrl(string url) {
try {
return new UriInfo(url).BuildUrl();
} catch (System.Exception) {
return "";
}
}
}
}
