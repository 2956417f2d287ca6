/*
 * Maps a host name to a connector wrapper in two steps. Find looks the name up in HostNames,
 * ignoring case under the current culture, and takes the key at the same position in
 * ConnectorKeys. ResolveConnector then turns that key into a static No instance, which Find wraps
 * in a new ZN.
 */
namespace ue240u;
using System;

internal class ConnectorRegistry
{
  public static readonly string[] HostNames = new string[] { "ado", "cloudhub", "apiserver", "sync", "arcesb", "xls", "rssis", "bt" };
  /// <summary>
  /// Parallel to HostNames: entry i is the key for host i, so both arrays must keep the same order
  /// and length. For example, "cloudhub" at index 1 resolves through "datahubh".
  /// </summary>
  private static readonly string[] ConnectorKeys = new string[] { "ado", "datahubh", "odatah", "synch", "connector", "xls", "rssis", "bt" };

  public static ZN Find(string str)
  {
    int index = -1;
    int num = 0;
    while (num < ConnectorRegistry.HostNames.Length)
    {
      if (ConnectorRegistry.HostNames[num].Equals(str, StringComparison.CurrentCultureIgnoreCase))
      {
        index = num;
        break;
      }
      num++;
    }
    // An unknown host name gives null rather than an exception; "ADO" still matches "ado" because
    // case is ignored.
    if (index == -1)
      return null;
    No connector = ConnectorRegistry.ResolveConnector(ConnectorRegistry.ConnectorKeys[index]);
    // Null here means the key had no branch in ResolveConnector.
    if (connector == null)
      return null;
    return new ZN(connector);
  }

  private static No ResolveConnector(string str)
  {
    if ("ado".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return Nk.h;
    else if ("datahubh".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return NM.h;
    else if ("odatah".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return Nr.h;
    else if ("synch".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return NF.fl;
    else if ("connector".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return Ne.fp;
    else if ("xls".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return Nv.j;
    else if ("rssis".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return Nj.e;
    else if ("bt".Equals(str, StringComparison.CurrentCultureIgnoreCase))
      return Nl.K;
    else
      return null;
  }
}
