/*
 * Rewrites an ISO 8601 duration into compact unit text. For example, "P1Y2M3DT4H5M6S" becomes
 * "1y2mon3d4h5m6s". Input without a leading 'P', or with any unexpected character, is returned
 * unchanged. The builder field is reused across calls.
 */
namespace frp240r {
internal class IntervalFormatter {
public string FromIsoDuration(string text) {
if (cJ.vm(text) || text.Length < 2) {
return text;
}
if (text[0] != 'P') {
return text;
}
builder.j(0);
bool inTime = false;
bool seenDigit = false;
for (int i = 1; i < text.Length; i++) {
char ch = text[i];
switch (ch) {
case '-':
case '.':
case '1':
case '2':
case '3':
case '4':
case '5':
case '6':
case '7':
case '8':
case '9':
seenDigit = true;
builder.NH(ch);
break;
case '0':
// Zeros and unit letters are skipped until a nonzero digit, '-' or '.' appears. After that,
// seenDigit stays true, so the zero in "P10D" is kept.
if (seenDigit) {
builder.NH(ch);
}
break;
case 'D':
if (seenDigit) {
builder.NH("d");
}
break;
case 'H':
if (seenDigit) {
builder.NH("h");
}
break;
case 'T':
inTime = true;
break;
case 'Y':
if (seenDigit) {
builder.NH("y");
}
break;
case 'M':
if (seenDigit) {
// 'M' means minutes once 'T' has been seen and months before it.
builder.NH(inTime ? "m" : "mon");
}
break;
case 'S':
if (seenDigit) {
builder.NH("s");
}
break;
default:
return text;
}
}
if (builder.O() == 0) {
builder.NH("0s");
}
return builder.ToString();
}
private OKc builder = new OKc();
}
}
