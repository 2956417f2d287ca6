/*
 * Dua subclass with no added members, used as CertBag's type OID.
 */
namespace rgo150m
{
	internal sealed class CertBagId : Dua
	{

		public CertBagId()
		{
		}
	}
}
