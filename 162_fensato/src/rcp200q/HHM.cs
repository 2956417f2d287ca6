/*
 * Holds one frame in a byte array that a producer fills through y, while readers consume it
 * through Ik. Ik blocks until enough bytes have arrived, the owner j stops reporting us(), or the
 * timeout passes. C must run first to size the array and to reset the write, read and mark
 * positions.
 */
using System;
using System.IO;
using System.Threading;

namespace rcp200q {
internal class HHM 	:  HHA
{	
private byte[] data;
private int written;
private int position;
private int mark;
private int timeout;
private object sync = new object();
protected internal readonly HHH j;


public  HHM(int timeoutSeconds, HHH owner)
{
    this.timeout = timeoutSeconds;
    this.j = owner;
}public void C(int size )
{
this.data = new byte[size];
this.written = 0;
this.position = 0;
this.mark = -1;
}

public bool y(byte[] buffer, int offset, int count )
{
bool lockTaken2 = false;
try { 
Monitor.Enter(sync, ref lockTaken2);
{
// Appends at the write position; the array sized by C must have room for count more bytes.
kgA.d(buffer, offset, this.data, written, count);
written += count;
nR.CK(this.sync);
}
 } finally { 
if (lockTaken2) {
Monitor.Exit(sync);
}
}
  bool done = true;
return done;
}

public override void pj()
{
this.mark = position;
}

public override void pl()
{
position = this.mark;
}

public override void uF(int newPosition)
{
  position = newPosition;
}

public override int po()
{
int available = this.data.Length - position;
return available;
}

public override bool uA()
{
bool hasMore = po() > 0;
return hasMore;
}

public override void uQ(int count)
{
  position += count;
}

public override int Ik(byte[] buffer, int offset, int count)
{
  Object lockObject = default(Object);

int end = position + count;
 bool lockTaken2 = false;
 try { Monitor.Enter(lockObject = sync, ref lockTaken2);
{
// A timeout of zero or less means the wait has no deadline.
long deadline = kgA.D() + 1000 * timeout;
while (end > written && (timeout <= 0 || deadline > kgA.D()) && this.j.us()){
nR.xp(sync, 200);
}
}
 } finally { 
if (lockTaken2) {
Monitor.Exit(lockObject);
}
}
// If too little data is present after the wait, Ik throws IOException while j.us() still holds and
// returns -1 otherwise.
if (end > written ){
if (this.j.us()){
throw new System.IO.IOException("The operation timed out.");
}
return  -1;
}
bool lockTaken3 = false;
try { Monitor.Enter(lockObject = sync, ref lockTaken3);
{
kgA.d(this.data, position, buffer, offset, count);
position += count;
}
 } finally { 
if (lockTaken3) {
Monitor.Exit(lockObject);
}
}
return  count;
}
}
}
