/*
 * Supplies the fallback provider, whose CreateProvider returns a new ValueProviderImpl on every
 * call.
 */
namespace App.Messaging {
  internal sealed class DefaultProvider : ProviderBase {

    public override ProviderValue CreateProvider() {
      ProviderValue provider = new ValueProviderImpl();

      return provider;
    }
  }
}
