/*
 * Holds two shared static string-to-int dictionaries, which stay null until code elsewhere assigns
 * them.
 */
using System.Collections.Generic;

namespace App.CertificateSelection {
  internal sealed class ConfigCaches {
    
    internal static Dictionary<string, int> stringCache, countCache;
  }
}
