/*
 * Collects appended bytes in a buffer that grows as needed, and returns a copy holding only the
 * bytes written.
 */
namespace almera {
using System.Runtime;
internal sealed class BCr {
private byte[] buffer = new byte[256];
private int count = 0;
private int position = -1;
private string webName = BCf.A().WebName;
private bool collectAfterGrow = false;
internal BCr() {
}
internal BCr P(byte[] b) {
BCr c = q(b, 0, b.Length);
return c;
}
internal BCr q(byte[] b, int c, int d) {
if (b != null) {
// Copies from index c up to, but not including, index d; a null array appends nothing.
int e = d - c;
EnsureCapacity(e);
BEX.R(b, c, buffer, count, e);
count += e;
}
return this;
}
internal BCr u(int b) {
BCr c = this.P(BCf.t(b));
return c;
}
private void EnsureCapacity(int b) {
int c = count + b;
if (buffer.Length < c) {
// Grows a quarter beyond what is needed: 250 held plus 10 more needs 260, so 325 are allocated.
byte[] d = new byte[c + c / 4];
BEX.R(buffer, 0, d, 0, count);
buffer = d;
if (collectAfterGrow) {
System.GC.Collect();
}
}
}
internal byte[] q() {
byte[] b = new byte[count];
BEX.R(buffer, 0, b, 0, count);
return b;
}
}
}
