/*
 * DuF subclass with no added members, used for certificate serial numbers.
 */
namespace rgo150m
{
	internal sealed class CertificateSerialNumber : DuF
	{

		public CertificateSerialNumber()
		{
		}
	}
}
