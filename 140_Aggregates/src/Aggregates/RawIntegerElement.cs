/*
 * Writes integer content straight from the gas bytes through the writer's a call, with no decoded
 * int value.
 */
namespace Aggregates
{
	internal class RawIntegerElement : Asn1Element
	{
		public RawIntegerElement()
		{
			k = 2;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.a(gas, k);
		}
	}
}
