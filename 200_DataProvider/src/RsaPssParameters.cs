namespace DataProvider {
/// <summary>
/// Algorithm with OID 1.2.840.113549.1.1.8 whose parameter is a hash identifier that defaults to
/// 1.3.14.3.2.26 with no parameters.
/// </summary>
internal sealed class RsaPssParameters :AlgorithmIdentifier
{

	internal DigestAlgorithmIdentifier2  MaskGenerationAlgorithm=new DigestAlgorithmIdentifier2  ()
;


public RsaPssParameters():base()
{
S.fsl="1.2.840.113549.1.1.8";
this.I=MaskGenerationAlgorithm;
MaskGenerationAlgorithm.I.U(false);
MaskGenerationAlgorithm.S.fsl="1.3.14.3.2.26";
}
}
}
