/*
 * A SEQUENCE whose second element depends on the version: 0 selects a DigestAlgorithmSet, 2
 * selects a ContentInfo, and any other version has neither. Certificates and CRLs follow in every
 * case. Encode and Decode apply the same choice, so the layout round-trips.
 */
namespace DataProvider {
internal sealed class SignedDataFields :BerNode
{

	internal VersionInteger VersionField = new VersionInteger()
;

	internal DigestAlgorithmSet DigestAlgorithmsField = new DigestAlgorithmSet()
;

	internal ContentInfo ContentInfoField = new ContentInfo()
;

	internal CertificateSet CertificatesField = new CertificateSet()
;

	internal CrlSet CrlsField = new CrlSet()
;


public SignedDataFields()
{
	p=48;

}
public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();

VersionField.Encode(c);

if(VersionField.I==0){DigestAlgorithmsField.Encode(c);}
else 
if(VersionField.I==2){ContentInfoField.Encode(c);}

CertificatesField.Encode(c);

CrlsField.Encode(c);
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
c=VersionField.DecodeTagged(a,c);
if(VersionField.fsk){
// The version must be fully decoded first, because VersionField.I chooses which element is read
// next.
if(VersionField.I==0){c=DigestAlgorithmsField.DecodeTagged(a,c);
if(!DigestAlgorithmsField.fsk){return(c);}
}
else 
if(VersionField.I==2){c=ContentInfoField.DecodeTagged(a,c);
if(!ContentInfoField.fsk){return(c);}
}
c=CertificatesField.DecodeTagged(a,c);
if(CertificatesField.fsk){
c=CrlsField.DecodeTagged(a,c);
if(CrlsField.fsk){
c=d(a,c);
return(c);
}
}
}
return(c);
}
}
}
