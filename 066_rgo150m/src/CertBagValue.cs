/*
 * DuH subclass with no added members, the type CertBag reads its value into.
 */
namespace rgo150m
{
	internal sealed class CertBagValue : DuH
	{

		public CertBagValue()
		{
		}
	}
}
