/*
 * Declares a sealed pairing type that hands both objects unchanged to its base constructor.
 */
namespace CertificateSelection
{
	internal sealed class PairedObjectWrapper : PairedObjectBase
	{
		public PairedObjectWrapper(object first, object second) : base(first, second)
		{
		}
	}
}
