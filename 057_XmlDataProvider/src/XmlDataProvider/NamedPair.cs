/*
 * A sealed subclass of ProviderException whose constructor hands its name and value unchanged to
 * the base constructor.
 */
#nullable disable
namespace XmlDataProvider
{
  internal sealed class NamedPair : ProviderException
  {
    public NamedPair(string name, string value)
      : base(name, value)
    {
    }
  }
}
