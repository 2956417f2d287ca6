/*
 * Dua subclass with no added members, holding a content-type OID.
 */
namespace rgo150m
{
	internal sealed class ContentType : Dua
	{

		public ContentType()
		{
		}
	}
}
