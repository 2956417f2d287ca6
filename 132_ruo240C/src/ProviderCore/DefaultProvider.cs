/*
 * Provider that hands out a new DefaultHandler, given false and this provider, per call.
 */
namespace ProviderCore {

  internal sealed class DefaultProvider : ProviderBase {
    /// <summary>
    /// The base constructor receives null first, then the given object.
    /// </summary>
    public DefaultProvider(object i) : base(null, i) { }

    protected internal override Handler CreateHandler() {
      Handler i = new DefaultHandler(false, this);
      return i;
    }
  }
}
