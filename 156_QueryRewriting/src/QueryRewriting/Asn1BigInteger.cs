/*
 * ASN.1 INTEGER element (tag 2) whose raw content bytes go to the validator unchanged.
 */
namespace QueryRewriting
{
	internal class Asn1BigInteger : Asn1Object
	{
		public Asn1BigInteger()
			: base()
		{
			Tag = 2;
		}

		public override void Encode(Asn1Validator e)
		{
			e.U(Content, this.Tag);
		}
	}
}
