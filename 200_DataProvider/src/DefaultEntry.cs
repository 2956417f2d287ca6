namespace DataProvider
{
  internal sealed class DefaultEntry : TarHeader
  {
    public DefaultEntry()
    {
    }
  }
}
