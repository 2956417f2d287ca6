/*
 * Resolves a protocol name to a provider descriptor through two parallel eight-entry arrays.
 * FindDescriptor finds the name's position in ProtocolNames, takes the handler key at the same
 * position in the second array, and GetHandler turns that key into a handler singleton. Unknown
 * names, including null, give null.
 */
using System;

namespace App.Interop
{
  internal class ProviderRegistry
  {
    public static readonly string[] ProtocolNames = { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
    /// <summary>
    /// This array must keep the same length and order as ProtocolNames, because an index found
    /// there is used here. Four protocol names map to a different key: cloudhub to datahubh,
    /// apiserver to odatah, sync to synch, and arcesb to connector.
    /// </summary>
    private static readonly string[] FB_CONNECTION_PROPERTIES_DISCOVERABLE = { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

    /// <summary>
    /// Matching ignores case under the current culture. For example, 'CloudHub' matches index 1,
    /// whose key 'datahubh' gives ConnectionPropertyCatalog.Instance, while 'odbc' matches nothing
    /// and returns null.
    /// </summary>
    public static ProviderDescriptor FindDescriptor(string name) {
      int index = -1;
      for (int i = 0; i < ProtocolNames.Length; i++) {
        if (ProtocolNames[i].Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
          index = i;
          break;
        }
      }
      if (index == -1) {
        return null;
      }
      // Each key in the second array has a branch in GetHandler, so GetHandler's final return of
      // null is reached only for keys outside that array.
      ProtocolHandler handler = GetHandler(FB_CONNECTION_PROPERTIES_DISCOVERABLE[index]);
      if (handler == null) {
        return null;
      }
      // A new descriptor is created on every call, wrapping the shared handler instance.
      return new ProviderDescriptor(handler);
    }

    private static ProtocolHandler GetHandler(string name) {
      if ("ado".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return AdoProtocol.Instance;
      }
      if ("datahubh".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return ConnectionPropertyCatalog.Instance;
      }
      if ("odatah".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return ODataHubProtocol.Instance;
      }
      if ("synch".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return SyncProtocol.Instance;
      }
      if ("connector".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return ConnectorProtocol.Instance;
      }
      if ("xls".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return XlsProtocol.Instance;
      }
      if ("rssis".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return RssisProtocol.Instance;
      }
      if ("bt".Equals(name, StringComparison.CurrentCultureIgnoreCase)) {
        return BtProtocol.Instance;
      }
      return null;
    }
  }
}
