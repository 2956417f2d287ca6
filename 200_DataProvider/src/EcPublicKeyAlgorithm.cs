/*
 * Builds its encoding with two writers: c gets the fixed OID 1.2.840.10045.2.1 and AlgorithmOid,
 * and g gets c's result followed by PublicKeyBytes. There is no Decode override.
 */
namespace DataProvider {
internal sealed class EcPublicKeyAlgorithm :BerNode
{

	internal string AlgorithmOid;

	internal byte[] PublicKeyBytes;


public EcPublicKeyAlgorithm():base()
{
p=48;

}
public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
BerWriter g=new BerWriter();
c.Ut();
c.to("1.2.840.10045.2.1");
c.to(AlgorithmOid);
g.Ut();
g.A(c.UC());
g.Y(PublicKeyBytes,3);
a.A(g.UC());}
}
}
