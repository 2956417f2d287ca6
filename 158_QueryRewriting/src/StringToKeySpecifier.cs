using System;
using System.Data.Common;
namespace QueryRewriting{
/// This class handles making an instance of an openPGP S2K and the reading & writing of them to a byte buffer
internal sealed class StringToKeySpecifier:AsnCodecBase{
int s2kType;
int hashAlgorithm;
int count;
Argon2Parameters argon2=new Argon2Parameters();
ByteBuffer salt=new ByteBuffer();
TextBuffer text=new TextBuffer();
/// The constructor 
public StringToKeySpecifier():base(){
this.s2kType=3;
this.hashAlgorithm=2;
count=96;
// A new specifier gets a random 8-byte salt, matching the salt size of the salted and iterated
// types.
salt.G();
CryptoUtil.x(salt,8);
}
/// The factory method - sets this object based on input
public int Parse(byte [] data, int offset){
int length;
if(data==null||data.Length<=offset)
throw new As4Exception(105,CryptoUtil.iK(105));
length=1;
// Returned length counts the bytes consumed, starting at 1 for this type byte.
this.s2kType=data[offset++]&0xff;
// Type 4 is Argon2: 16 bytes of salt and then three single bytes, with no hash byte.
if(s2kType==4){
// 16+3 is the fixed size of everything after the type byte.
if(data.Length-offset<16+3)
throw new As4Exception(105,CryptoUtil.iK(105));
salt.G(StringHelper.L(data,offset,16),16);
offset+=16;
argon2.Iterations=data[offset++]&0xff;
argon2.Parallelism=data[offset++]&0xff;
argon2.MemoryExponent=data[offset++]&0xff;
// Capping the exponent at 31 keeps 1<<MemoryExponent within a positive int.
if(argon2.MemoryExponent>31)
throw new As4Exception(111,"Invalid memory size for Argon2.");
length=1+16+3;
}else{
if(this.s2kType>=0){
if(offset>=data.Length)
throw new As4Exception(105,CryptoUtil.iK(105));
length+=1;
this.hashAlgorithm=data[offset++]&0xff;
}
if(this.s2kType==101){
// Type 101 must be followed by the marker "GNU" and then a 0x01 byte, four bytes in all.
if(offset+3>=data.Length||data[offset]!='G'||data[offset+1]!='N'||data[offset+2]!='U'||data[offset+3]!=1)
throw new As4Exception(112,"Unknown GNU S2K Extension.");
length+=4;
}else if(this.s2kType==1||this.s2kType==3||s2kType==4){
if(data.Length-offset<8)
throw new As4Exception(105,CryptoUtil.iK(105));
length+=8;
salt.G(StringHelper.L(data,offset,8),8);
offset+=8;
}
if(this.s2kType==3){
if(offset>=data.Length)
throw new As4Exception(105,CryptoUtil.iK(105));
length+=1;
// The count byte is not advanced past, but length still includes it.
count=data[offset]&0xff;
}
}
return length;
}
/// Write this object to a byte buffer
public void Encode(TextBuffer output){
output.M((byte)(this.s2kType&0xff));
if(s2kType==4){
// The Argon2 layout written here mirrors Parse: type, 16 salt bytes, then iterations, parallelism
// and memory exponent.
output.F(salt.u(),16);
output.M((byte)(argon2.Iterations&0xff));
output.M((byte)(argon2.Parallelism&0xff));
output.M((byte)(argon2.MemoryExponent&0xff));
}else{
if(this.s2kType>=0)
output.M((byte)(this.hashAlgorithm&0xff));
if(this.s2kType==101){
// GNU: "GNU" 0x01
output.B("GNU");
output.M(1);
}else{
// Types 1 and up get 8 salt bytes, including 101 only if it passed the branch above; 101 never
// reaches this line.
if(this.s2kType>=1)
output.F(salt.u(),8);
if(this.s2kType==3)
output.M((byte)(count&0xff));
}
}
}
/// Initialize this object with given values
public void SetWithSalt(int type, int hash, int iterationCount, Byte [] saltBytes, int saltLength){
SetParameters(type,hash,iterationCount);
salt.G(saltBytes,saltLength);
}
/// Initialize this object given some input values
public void SetParameters(int type, int hash, int iterationCount){
this.s2kType=type;
this.hashAlgorithm=hash;
count=iterationCount;
}
/// Initialize this object with given Argon2 parameters
public void SetArgon2Parameters(int iterations, int parallelism, int memoryExponent){
argon2.Iterations=iterations;
argon2.Parallelism=parallelism;
argon2.MemoryExponent=memoryExponent;
}
/// Get the Argon2 parameters
public Argon2Parameters GetArgon2Parameters(){
Argon2Parameters parameters=argon2;
return parameters;
}
/// Set the S2K type
public void SetS2kType(int type){
this.s2kType=type;
}
/// Get the S2K type
public int GetS2kType(){
int type=this.s2kType;
return type;
}
/// Get the hash algorithm
public int GetHashAlgorithm(){
int hash=this.hashAlgorithm;
return hash;
}
/// Get the encoded count
public int GetCount(){
int value=count;
return value;
}
/// Get the salt
public byte [] GetSalt(){
byte [] value=salt.u();
return value;
}
/// Generate a new random salt
public void ResetSalt(){
salt.G();
// This draws 16 random bytes, the size Argon2 needs; salted types only write and read 8.
CryptoUtil.x(salt,16);
}
/// Test whether this is the GNU dummy S2K
public bool IsArgon2(){
bool result=this.s2kType==101;
return result;
}
/// To String override
public override string ToString(){
// The shared text buffer is cleared before each call, so the results of earlier calls do not build
// up.
text.v();
string s;
if(s2kType==4){
text.k("Type: Argon2");
text.B(", Salt: ");
CryptoUtil.iS(salt.u(),salt.D(),text);
text.B(", Iterations: ");
text.N(argon2.Iterations);
text.B(", Parallelism: ");
text.N(argon2.Parallelism);
text.B(", EncodedM: ");
text.N(argon2.MemoryExponent);
s=text.L();
}else{
text.k("Type: ");
if(s2kType==0)
text.B("Simple S2K");
else if(s2kType==1)
text.B("Salted S2K");
else if(s2kType==3)
text.B("Iterated and Salted S2K");
else if(s2kType==101){
// GNU
text.B("GNU dummy S2K");
return text.L();
}else{
return "Unknown S2K";
}
if(s2kType>=0){
text.B(", Hash: ");
text.B(CryptoUtil.NV(this.hashAlgorithm));
}
if(this.s2kType>=1){
text.B(", Salt: ");
CryptoUtil.iS(salt.u(),salt.D(),text);
}
if(this.s2kType==3){
text.B(", Count: ");
text.N(count);
text.B(", real is: ");
text.N(GetIterationCount());
}
s=text.L();
}
return s;
}
/// Methods to create and read the raw key from the string or pass phrase based on the parameters in this class
public void DeriveKey(ByteBuffer output, string passPhrase, int bits){
ByteBuffer input=new ByteBuffer();
if(s2kType==4){
// Argon2 needs exactly 16 salt bytes; the 8-byte default salt fails here until a 16-byte salt is
// set.
if(salt.D()!=16)
throw new As4Exception(111,"Invalid salt length for Argon2.");
CryptoUtil.iD(input,passPhrase);
// next, hash it
byte [] key=Platform.M(2,input.u(),salt.u(),argon2.Iterations,1<<argon2.MemoryExponent,argon2.Parallelism,(bits+7)/8);
output.u(key,key.Length);
}else{
// first, put a salt in the key, if applicable
if(this.s2kType>=1)
input.G(salt.u(),salt.D());
// next, hash the pass phrase
CryptoUtil.iD(input,passPhrase);
ByteBuffer result=new ByteBuffer();
int round=0;
// Each round adds one digest output; for example, 256 bits with a 160-bit hash needs two rounds.
while(result.D()*8<bits){
// now, generate more key data if more is needed
byte [] prefix=new byte[round];
Platform digest=CryptoUtil.Y(this.hashAlgorithm);
CryptoUtil.i(digest,prefix,round);
CryptoUtil.i(digest,input.u(),input.D());
if(s2kType==3){
// The iteration count is the total number of bytes hashed, and this includes the first pass.
int remaining=GetIterationCount();
remaining-=input.D();
while(remaining>0){
// The salt and pass phrase are fed over and over, and the last copy is cut short so exactly the
// count is reached.
CryptoUtil.i(digest,input.u(),0,input.D()>remaining?remaining:input.D());
remaining-=input.D();
}
}
CryptoUtil.N(digest,PlatformInfo.j,0);
CryptoUtil.G(digest,result);
++round;
}
output.u(result.u(),(bits+7)/8);
}
}
private int GetIterationCount(){
int result;
// Values of 256 and above were set directly with SetParameters and are used as given, without
// decoding.
if(count>=256)
result=count;
else
result=((16+(count&15))<<((count>>4)+6));
return result;
}
/// Copy the values of another object into this one
public void CopyFrom(StringToKeySpecifier source){
this.s2kType=source.s2kType;
this.hashAlgorithm=source.hashAlgorithm;
count=source.count;
argon2.Iterations=source.argon2.Iterations;
argon2.Parallelism=source.argon2.Parallelism;
argon2.MemoryExponent=source.argon2.MemoryExponent;
salt.B(source.salt);
text.IE(source.text);
}
}
}
