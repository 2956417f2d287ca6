/*
 * Encodes AlgorithmOid and ParameterBytes through a fixed series of BerWriter calls. There is no
 * Decode override.
 */
namespace DataProvider {
internal sealed class NamedAlgorithmIdentifier :BerNode
{

	internal string AlgorithmOid;

	internal byte[] ParameterBytes;


public NamedAlgorithmIdentifier():base()
{
p=48;

}
public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
c.UE();
c.UE();
c.to(AlgorithmOid);
c.UH();
c.Y(ParameterBytes,3);
c.UH();
a.A(c.UC());}
}
}
