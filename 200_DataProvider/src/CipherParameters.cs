/*
 * Builds and parses a SEQUENCE of four optional context-tagged elements [0] to [3] (160 to 163): a
 * hash identifier, a mask identifier, a salt length and a trailer value. The constructors set the
 * defaults, and Decode overwrites only the elements whose tag is present. Encode leaves out the
 * two identifiers while their OID equals 1.3.14.3.2.26, but always writes the salt length and
 * trailer.
 */
namespace DataProvider {
using System;
internal sealed class CipherParameters :BerNode
{

	internal DigestAlgorithmIdentifier2  HashAlgorithmField=new DigestAlgorithmIdentifier2  ()
;

	internal RsaPssParameters MaskAlgorithmField=new RsaPssParameters()
;

	internal CSV  SaltLengthField=new CSV ()
;

	internal CSV  TrailerFieldField=new CSV ()
;


public CipherParameters():base()
{
HashAlgorithmField.S.fsl="1.3.14.3.2.26";
HashAlgorithmField.I.U(false);
SaltLengthField.I=(20);
TrailerFieldField.I=(1);
p=48;
}
public CipherParameters(string a,string c,int g):base()
{
HashAlgorithmField.S.fsl="1.3.14.3.2.26";
HashAlgorithmField.I.U(false);
SaltLengthField.I=(20);
TrailerFieldField.I=(1);
p=48;
HashAlgorithmField.S.fsl=a;
MaskAlgorithmField.MaskGenerationAlgorithm.S.fsl=c;
// A negative salt length is derived from the hash OID as ArrayUtil.I(DigestHelper.r(a)) / 8, so a
// result of 256 gives 32.
if(g<0){
g=ArrayUtil.I(DigestHelper.r(a))/8;
}
SaltLengthField.I=(g);
}
protected internal  override int Decode(byte[] a,int c){
BerNode g;
// Each element is taken only if its tag comes next, so any ordered subset may be present. Missing
// elements keep their constructor defaults.
if(this.x(a,c)==160){
g=new BerNode();
g.Y(160);
c=g.DecodeTagged(a,c);
HashAlgorithmField.F(g.fsj);
}
if(this.x(a,c)==161){
g=new BerNode();
g.Y(161);
c=g.DecodeTagged(a,c);
MaskAlgorithmField.F(g.fsj);
}
if(this.x(a,c)==162){
g=new BerNode();
g.Y(162);
c=g.DecodeTagged(a,c);
SaltLengthField.F(g.fsj);
}
if(this.x(a,c)==163){
g=new BerNode();
g.Y(163);
c=g.DecodeTagged(a,c);
this.TrailerFieldField.F(g.fsj);
}
fsk=true;
return c;
}
public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
if((HashAlgorithmField!=null)&&(!(HashAlgorithmField.S.fsl.Equals("1.3.14.3.2.26")))){
BerWriter g=new BerWriter();
HashAlgorithmField.Encode(g);
g.m(160);c.A(g.UC());
}
if((MaskAlgorithmField!=null)&&(MaskAlgorithmField.MaskGenerationAlgorithm!=null)&&(!(MaskAlgorithmField.MaskGenerationAlgorithm.S.fsl.Equals("1.3.14.3.2.26")))){
BerWriter g=new BerWriter();
MaskAlgorithmField.Encode(g);
g.m(161);c.A(g.UC());
}
// Salt length and trailer are written even when they hold the defaults 20 and 1.
BerWriter i=new BerWriter();
SaltLengthField.Encode(i);
i.m(162);
c.A(i.UC());
i=new BerWriter();
this.TrailerFieldField.Encode(i);
i.m(163);
c.A(i.UC());
c.m(p);
a.A(c.UC());}
}
}
