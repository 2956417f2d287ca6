/*
 * Supplies a new ForwardingProvider every time CreateProvider is called.
 */
namespace App.Web
{
    internal sealed class PayPalProviderFactory : ProviderBase
    {
        public override IProvider CreateProvider()
        {
            IProvider provider = new ForwardingProvider();
            return provider;
        }

    }

}
