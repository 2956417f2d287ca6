/*
 * Dua subclass with no added members, used as an attribute's type.
 */
namespace rgo150m
{
	internal sealed class AttributeType : Dua
	{

		public AttributeType()
		{
		}
	}
}
