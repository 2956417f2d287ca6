/*
 * Keeps raw content bytes in gas and writes them through the writer's P call with 4, the OCTET
 * STRING tag.
 */
namespace Aggregates
{
	internal class OctetStringElement : Asn1Element
	{
		public OctetStringElement()
		{
			k = 4;
		}

		public OctetStringElement(byte[] bytes)
		{
			k = 4;
			gas = bytes;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.P(gas, k);
		}
	}
}
