/*
 * Carries BIT STRING content bytes in gas and writes them through the writer's u call with k; 3
 * matches the ASN.1 BIT STRING tag.
 */
namespace Aggregates
{
	internal sealed class BitStringElement : Asn1Element
	{
		public BitStringElement()
		{
			k = 3;
		}

		public BitStringElement(byte[] bytes)
		{
			k = 3;
			gas = bytes;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.u(gas, k);
		}
	}
}
