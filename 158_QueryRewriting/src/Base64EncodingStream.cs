/*
 * Turns the bytes of a source CipherStream into Base64 text, served one byte at a time by VKK or
 * in blocks by pU and VOR. When its output is used up, VKK calls Encode. Encode reads up to 196608
 * bytes, counting bytes carried over from the last call, and writes each full 3-byte group as 4
 * characters. It keeps 0 to 2 leftover bytes in remainder. Those are padded with '=' only once the
 * source returns no more data. The two EmptyArrays bytes are inserted after every 76 output
 * characters.
 */
using System.IO;
using System.Data.Common;
namespace QueryRewriting{
/// Implementation of Base64Stream class.
internal sealed class Base64EncodingStream:CipherStream{
/// <summary>
/// A 6-bit value from 0 to 63 is used as the index into this table.
/// </summary>
static private char [] alphabet;
static Base64EncodingStream(){
alphabet=new char[64];
int i=0;
alphabet[i++]='A';
alphabet[i++]='B';
alphabet[i++]='C';
alphabet[i++]='D';
alphabet[i++]='E';
alphabet[i++]='F';
alphabet[i++]='G';
alphabet[i++]='H';
alphabet[i++]='I';
alphabet[i++]='J';
alphabet[i++]='K';
alphabet[i++]='L';
alphabet[i++]='M';
alphabet[i++]='N';
alphabet[i++]='O';
alphabet[i++]='P';
alphabet[i++]='Q';
alphabet[i++]='R';
alphabet[i++]='S';
alphabet[i++]='T';
alphabet[i++]='U';
alphabet[i++]='V';
alphabet[i++]='W';
alphabet[i++]='X';
alphabet[i++]='Y';
alphabet[i++]='Z';
alphabet[i++]='a';
alphabet[i++]='b';
alphabet[i++]='c';
alphabet[i++]='d';
alphabet[i++]='e';
alphabet[i++]='f';
alphabet[i++]='g';
alphabet[i++]='h';
alphabet[i++]='i';
alphabet[i++]='j';
alphabet[i++]='k';
alphabet[i++]='l';
alphabet[i++]='m';
alphabet[i++]='n';
alphabet[i++]='o';
alphabet[i++]='p';
alphabet[i++]='q';
alphabet[i++]='r';
alphabet[i++]='s';
alphabet[i++]='t';
alphabet[i++]='u';
alphabet[i++]='v';
alphabet[i++]='w';
alphabet[i++]='x';
alphabet[i++]='y';
alphabet[i++]='z';
alphabet[i++]='0';
alphabet[i++]='1';
alphabet[i++]='2';
alphabet[i++]='3';
alphabet[i++]='4';
alphabet[i++]='5';
alphabet[i++]='6';
alphabet[i++]='7';
alphabet[i++]='8';
alphabet[i++]='9';
alphabet[i++]='+';
alphabet[i++]='/';
}
/// <summary>
/// Sized for one Encode call: 196608 bytes give 65536 groups, or 262144 characters, plus two break
/// bytes per 76 characters and a final padded group.
/// </summary>
byte [] output=new byte[327680];
int outputPos=0,outputLength=0;
int lineLength=0;
CipherStream source=null;
byte [] remainder=new byte[0];
/// Constructor for the Base64Stream class.
public Base64EncodingStream(CipherStream input):base(){
this.source=input;
}
/// See Read().
/// Read bytes from this stream.
public override int pU(byte [] buf, int offset, int length){
// The first byte is read outside the try, so an empty stream returns -1. An IOException after that
// keeps the bytes already read.
int value=VKK();
if(value==-1)
return -1;
buf[offset]=(byte)value;
int i=1;
try{
while(i<length){
value=VKK();
if(value==-1)
break;
buf[offset+i]=(byte)value;
++i;
}
}catch(IOException){
}
return i;
}
/// Read bytes from this stream into buffer.
public override int VOR(byte [] buf){
int length=this.pU(buf,0,buf.Length);
return length;
}
/// Read a byte from the stream.
public override int VKK(){
int i;
if(outputPos>=outputLength){
do{
Encode();
}while(outputLength==0&&remainder.Length>0);
if(outputLength==0)
return -1;
}
i=output[outputPos++]&0xff;
return i;
}
/// Flush the underlying stream
public override void VKd(){
this.source.VKd();
}
/// Encode the next block of the stream
private void Encode(){
byte [] input=new byte[196608];
// copy the remaining data to the front of the array
ArrayCopier.u(remainder,0,input,0,remainder.Length);
int read=source.pU(input,remainder.Length,input.Length-remainder.Length);
// A negative read is counted as zero bytes.
int total=(read<0?0:read)+remainder.Length;
outputLength=outputPos=0;
int groups=total/3;
remainder=new byte[total%3];
// copy the leftover bytes to the remainder for the next iteration
ArrayCopier.u(input,total-remainder.Length,remainder,0,remainder.Length);
for(int d=0;d<groups;++d){
int n=d*3;
output[outputLength++]=((byte)alphabet[(input[n]>>2)&0x3f]);
// For example, 0x4D 0x61 0x6E split into 19, 22, 5 and 46, which encode as "TWFu".
output[outputLength++]=((byte)alphabet[((input[n]<<4)&0x30)+((input[n+1]>>4)&0x0f)]);
output[outputLength++]=((byte)alphabet[((input[n+1]<<2)&0x3c)+((input[n+2]>>6)&0x03)]);
output[outputLength++]=((byte)alphabet[(input[n+2]&0x3f)]);
lineLength+=4;
if(lineLength==76){
// 76 chars per line is the standard
output[outputLength++]=EmptyArrays.f[0];
output[outputLength++]=EmptyArrays.N[0];
lineLength=0;
}
}
// now, handle the end
if(read<=0&&remainder.Length>0){
if(remainder.Length==1){
output[outputLength++]=((byte)alphabet[((remainder[0]>>2)&0x3f)]);
output[outputLength++]=((byte)alphabet[((remainder[0]<<4)&0x30)]);
output[outputLength++]=(byte)'=';
output[outputLength++]=(byte)'=';
}else if(remainder.Length==2){
output[outputLength++]=((byte)alphabet[(remainder[0]>>2)&0x3f]);
output[outputLength++]=((byte)alphabet[((remainder[0]<<4)&0x30)+((remainder[1]>>4)&0x0f)]);
output[outputLength++]=((byte)alphabet[(remainder[1]<<2)&0x3c]);
output[outputLength++]=(byte)'=';
}
remainder=new byte[0];
// The padded group counts toward the 76-character line.
lineLength+=4;
if(lineLength==76){
// 76 chars per line is the standard
output[outputLength++]=EmptyArrays.f[0];
output[outputLength++]=EmptyArrays.N[0];
lineLength=0;
}
}
return;
}
}
}
