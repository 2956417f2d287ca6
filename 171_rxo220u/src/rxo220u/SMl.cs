/*
 * Write-only in-memory stream. Writes append to a Bk buffer with Af errors ignored, and ToString
 * returns the buffered text. Reads always return -1 and length is -1. Seek and length changes do
 * nothing, and BN is the only capability that reports true.
 */
using System;
namespace rxo220u {
internal class SMl:SMS,IX {
public bool By() {
      bool result = false;
      return result;
     }
public bool Ba() {
      bool result = false;
      return result;
     }
public bool BN() {
      bool result = true;
      return result;
     }
public bool Be() {
      bool result = false;
      return result;
     }
public bool Bo() {
      bool result = false;
      return result;
     }
public void Nt(long position,SMB origin) {
     }
public int Fy(byte[] data) {
      int read = -1;
      return read;
     }
public int Ik(byte[] data,int offset,int count) {
      int read = -1;
      return read;
     }
public void Fa(byte[] data) {
      try {
      buffer.n(data);
      } catch ( Af ) {
      }
     }
public void IM(byte[] data,int offset,int count) {
      try {
      buffer.S(data,offset,count);
      } catch ( Af ) {
      }
     }
public void FN(long length) {
     }
public void Fe(long position) {
     }
public void Fo(int value) {
     }
public void Br() {
      buffer.m();
     }
public void yI() {
     }
public void Bv() {
     }
public long Bu() {
      long length = -1;
      return length;
     }
public override String ToString() {
      String text = buffer.T();
      return text;
     }
/// <summary>
/// Created with the instance, so writes never meet a null buffer.
/// </summary>
Bk buffer = new Bk();
public SMl() { }
}
}
