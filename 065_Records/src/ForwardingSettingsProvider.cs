/*
 * Answers the two ConnectorConfig queries, all key names and a single setting value, by handing
 * each straight to a private FreshBooksFilterBuilder created with this object.
 */
namespace Records
{
  using System;

  internal class ForwardingSettingsProvider : ConnectorConfig
  {
    private FreshBooksFilterBuilder impl = new FreshBooksFilterBuilder();
    public override ItemList<String> ReadAllKeys()
    {
      ItemList<String> str = impl.GetKeyNames();
      return str;
    }
    public override String ReadSetting(string lpszType, RequestContext oIter)
    {
      String str = impl.GetFilterValue(lpszType, oIter);
      return str;
    }
  }
}
