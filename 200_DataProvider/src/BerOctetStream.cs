/*
 * Decodes a BER OCTET STRING (4 is its identifier) and encodes it back, sending the content either
 * to an OutputSink or into the byte array fsj. Decode can stop early and be called again later.
 * bytesWritten counts, across calls, how much of a primitive value has already gone to the sink.
 */
namespace DataProvider {
using System;
internal sealed class BerOctetStream :BerPrimitive
{
internal OutputSink OutputStream=null;
internal int bytesWritten=0;


public BerOctetStream()
{
p=4;

}

public BerOctetStream(OutputSink a)
{
p=4;
this.OutputStream=a;
this.bytesWritten=0;}
public override void Encode(BerWriter a)
{
BerWriter c;
// With fsj empty, only an empty value is written: p|32 with p set to 4 gives 36 (0x24), the
// constructed form.
if(fsj.Length==0){
c=new BerWriter();
c.tl(false);
c.m(p|32);
a.A(c.UC());}
else{
base.Encode(a);}
}


protected internal  override int Decode(byte[] a,int c)
{
if(s){

while(!fsk){
j=false;
int g=r(a,c);
s=true;
if(fsk){
break;}
if(!j){
j=true;
return(c);
}
if(fsk){
break;}

if(N>0&&g+t<a.Length){
if(this.OutputStream!=null){
this.OutputStream.Qh(a,g,t);}
else{
byte[] i=StringHelper.q( fsj);
fsj=new byte[i.Length+t];
IoUtil.CopyRange(i,0,fsj,0,i.Length);
IoUtil.CopyRange(a,g,fsj,i.Length,t); }
c=g+t;}
else{
return(c);
}
}
}
else if(j&&c+t<=a.Length){
// Bit 32 of N marks the constructed form. Its segments are read one at a time up to l = c + t.
if((N & 32)==32){
int l=c+t;
while(!fsk&&c<l){
j=false;
int g=r(a,c);
if(fsk||g>l){
break;}
if(!j){
j=true;
break;
}
if(N>0&&g+t<=a.Length){
if(this.OutputStream!=null){
this.OutputStream.Qh(a,g,t);}
else
{byte[] i=StringHelper.q( fsj);
fsj=new byte[i.Length+t];
IoUtil.CopyRange(i,0,fsj,0,i.Length);
IoUtil.CopyRange(a,g,fsj,i.Length,t);}
c=g+t;}
else{break;
}
}
fsk=true;
return(l);}
if(this.OutputStream!=null){
this.OutputStream.Qh(a,c,t-this.bytesWritten);}
else{
fsj=StringHelper.yV(a,c,t);}
c+=t-this.bytesWritten;
}
else{
// Only a primitive value with a sink is streamed in parts. For example, t = 100, bytesWritten = 60
// and 30 bytes left give n = 30, bytesWritten = 90, and c is returned before completion.
if((!j)||(this.OutputStream==null)||((N & 32)==32)){
return(c);}
int n=System.Math.Min(t-this.bytesWritten,a.Length-c);
this.OutputStream.Qh(a,c,n);
c+=n;
this.bytesWritten+=n;
if(this.bytesWritten<t){
return(c);}
}
c=d(a,c);
return(c);
}
}
}
