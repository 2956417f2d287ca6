/*
 * Wraps a System.IO.Stream, by default a MemoryStream, behind virtual read, write, flush and close
 * methods that subclasses override to redirect writes. Implicit conversions let a Stream and a
 * wrapper stand for each other, and null converts to null in both directions.
 */
using System.IO;
namespace cia160o {
using rsb = global::cia160o;
internal class Fri {
 protected internal Stream y;

 internal Fri(Stream stream) {
   this.y = stream;
 }

 internal Fri() : this((Stream) new MemoryStream()) {
 }

 public static implicit operator Stream(Fri wrapper) {
   Stream result = wrapper != null ? wrapper.y : null;
   return result;
 }

 public static implicit operator Fri(Stream stream) {
   Fri result = stream == null ? null : new Fri(stream);
   return result;
 }

 public virtual bool cN() {
   bool canSeek = this.y.CanSeek;
   return canSeek;
 }

 public virtual int cU() {
   // Length minus Position is masked before the cast, so the result is never negative, even when
   // the position lies past the end.
   int available = (int)(this.y.Length - this.y.Position & 268435455);
   return available;
 }

 public virtual long op(long offset) {
   long position = this.y.Seek(offset, SeekOrigin.Current);
   return position;
 }

 public virtual int ca() {
   int value = this.y.ReadByte();
   return value;
 }

 public virtual int od(byte[] buffer) {
   int read = this.El(buffer, 0, buffer.Length);
   return read;
 }

 public virtual int El(byte[] buffer, int offset, int count) {
   int read = this.y.Read(buffer, offset, count);
   // A zero-byte read, whether at end of stream or with count zero, is reported as -1.
   int result = read == 0 ? -1 : read;
   return result;
 }

 public virtual void oH(string text) {
   this.oH(FOv.C(text));
 }

 /// <summary>
 /// Only the low byte of the value is written, so 300 writes 44; the long and char overloads
 /// truncate the same way.
 /// </summary>
 public virtual void oH(int value) {
   this.y.WriteByte((byte)value);
 }

 public virtual void oH(long value) {
   this.y.WriteByte((byte)value);
 }

 public virtual void oH(char value) {
   this.y.WriteByte((byte)value);
 }

 public virtual void oH(byte[] buffer) {
   this.Eb(buffer, 0, buffer.Length);
 }

 public virtual void Eb(byte[] buffer, int offset, int count) {
   this.y.Write(buffer, offset, count);
 }

 /// <summary>
 /// Returns the contents only for a memory-backed stream, otherwise null.
 /// </summary>
 public virtual byte[] q() {
   byte[] data = this.y is MemoryStream ? ((MemoryStream)this.y).ToArray() : null;
   return data;
 }

 public virtual void cy() {
   bool closed = this.y == null;
   if (!closed) {
     this.y.Close();
   }
 }

 public virtual void cX() {
   this.y.Flush();
 }
}}
