/*
 * Sets no tag and overrides nothing, so all of its behaviour comes from Asn1Element.
 */
namespace Aggregates
{
	internal class UnspecifiedElement : Asn1Element
	{
		public UnspecifiedElement()
		{
		}
	}
}
