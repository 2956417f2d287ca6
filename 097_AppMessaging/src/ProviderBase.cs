namespace App.Messaging {
  internal abstract class ProviderBase {

    protected ProviderBase() {}

    public abstract ProviderValue CreateProvider();
  }
}
