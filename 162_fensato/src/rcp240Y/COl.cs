/*
 * Receive buffer for one response. A producer appends bytes with a, which wakes readers waiting on
 * syncRoot, and wx blocks until the requested bytes have arrived. S must be called with a fresh
 * buffer before any data is appended, and it also clears the mark and the position.
 */
using System.IO;
namespace rcp240Y {
internal class COl : Cie {
private int available;
private int position;
private int markPosition;
private int timeout;
private CiN buffer;
protected internal readonly CXa c;
private object syncRoot = new object();
public COl(int timeout, CXa connection) : base() {
this.timeout = timeout;
this.c = connection;
}
public void S(CiN buffer) {
this.available = 0;
this.position = 0;
this.markPosition = -1;
this.buffer = buffer;
}
public bool a(byte[] data, int offset, int count) {
this.buffer.E(data, offset, count);
lock (this.syncRoot) {
this.available += count;
HG.TB(this.syncRoot);
}
return true;
}
public override void NU() {
this.markPosition = this.position;
}
public override void No() {
this.position = this.markPosition;
}
public override void yg(int newPosition) {
this.position = newPosition;
}
public override int Ni() {
int left;
left = this.buffer.L() - this.position;
return left;
}
public override bool Np() {
return this.Ni()> 0;
}
public override void yv(int count) {
this.position += count;
}
public override int wx(byte[] destination, int offset, int count) {
int end;
long deadline;
int result;
end = this.position + count;
// timeout is scaled by 1000 against the Cas.n clock. Zero keeps waiting for as long as c.Nc()
// stays true.
deadline = Cas.n() + 1000 * this.timeout;
if (end > this.available) {
lock (this.syncRoot) {
while (end > this.available && (this.timeout == 0 || deadline > Cas.n()) && this.c.Nc()) {
HG.VE(this.syncRoot,50);
}
}
}
// If too few bytes arrived, an open connection means a timeout. A closed one yields -1 when some
// data came, and otherwise a no-response error.
if (end <= this.available) {
Cas.V(this.buffer.d(),this.position,destination,offset,count);
this.position += count;
result = count;
}
else if (this.c.Nc()) {
throw new System.IO.IOException("The operation timed out.");
}
else if (this.available> 0) {
result = -1;
}
else  {
throw new System.IO.IOException(CXs.W("No response received from the server.", new object[0]));
}
return result;
}
public void G() {
if (this.buffer != null) {
this.buffer.R();
}
}
}
}
