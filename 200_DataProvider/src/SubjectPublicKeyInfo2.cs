/*
 * Decodes a SEQUENCE of an algorithm identifier and a bit string, then parses the bit string's
 * bytes into ParsedKey according to the algorithm OID. The result is an RsaPublicKeySequence, a
 * BigIntegerField, or a BitStringField holding the raw bytes. Encode writes only the two fields.
 */
namespace DataProvider {
using System;
internal sealed class SubjectPublicKeyInfo2 :BerNode
{

	internal AlgorithmIdentifier AlgorithmField=new AlgorithmIdentifier()
;

	internal BitStringField KeyField=new BitStringField()
;
internal BerNode ParsedKey=null;


public SubjectPublicKeyInfo2()
{
	p=48;

}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
AlgorithmField.Encode(c);
KeyField.Encode(c);
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
c=AlgorithmField.DecodeTagged(a,c);
if(AlgorithmField.fsk){
c=KeyField.DecodeTagged(a,c);
if(KeyField.fsk){
byte[] g=KeyField.fsj;
// The leading byte, the unused-bit count of a BER bit string, must be 0 and is dropped. For
// example, 5 bytes leave a 4-byte i.
if(g[0]!=0){
throw new ArchiveException(225,
"Unrecognized public key format.");
}
byte[] i=new byte[g.Length-1];
IoUtil.CopyRange(g,1,i,0,i.Length);
// try to decode it according to the indicated algorithm
if(AlgorithmField.S.fsl.Equals("1.2.840.113549.1.1.1")){
ParsedKey=new RsaPublicKeySequence();
ParsedKey.DecodeTagged(i,0);}
else if(AlgorithmField.S.fsl.Equals("1.2.840.10040.4.1")){
ParsedKey=new BigIntegerField();
ParsedKey.DecodeTagged(i,0);}
else if(AlgorithmField.S.fsl.Equals("1.2.840.10045.2.1")){
ParsedKey=new BitStringField(i);}
else if(AlgorithmField.S.fsl.Equals("1.3.101.112")||
AlgorithmField.S.fsl.Equals("1.3.101.113")){
ParsedKey=new BitStringField(i);}
else{
// An OID outside the list throws ArchiveException 225, the same code used for a nonzero leading
// byte.
throw new ArchiveException(225,
"Unrecognized public key format (algorithm: "+AlgorithmField.S.fsl+").");
}
c=d(a,c);
return(c);
}
}
return(c);
}
}
}
