/*
 * Builds and returns a new DefaultProvider, typed as ProviderBase, on every CreateProvider call.
 */
using System.Windows.Forms;
namespace dho150p
{
	internal sealed class DefaultProviderFactory: ProviderFactoryBase
	{
		public override ProviderBase CreateProvider()
		{
			// Nothing is cached, so callers never share an instance.
			ProviderBase a=new DefaultProvider();
			return a;
		}
		public DefaultProviderFactory()
		{
		}
	}
}
