/*
 * Static helpers that build Azure Data Lake Storage Gen2 resource paths and endpoint URLs from
 * configuration strings. BuildPath and TrimTrailingSlash shape the paths, and BuildEndpoint picks
 * the scheme and the cloud domain.
 */
using System;

namespace DataProvider {
  internal sealed class AdlsGen2Url {
    public static string TrimTrailingSlash(String path) {
      String retorno;
      // Removes only one trailing separator, either '/' or '\'. An empty string comes back
      // unchanged.
      if (path.EndsWith("/") || path.EndsWith("\\")) {
        retorno = StringSlicer.subString(path, 0, path.Length - 1);
      } else {
        retorno = path;
      }
      return retorno;
    }

    public static string BuildPath(string parent, string relativePath, bool prependSlash) {
      string pathFormat = "{0}{1}{2}";
      string[] values = new string[3];
      // Example: parent "fs", relative path "dir/a" and prependSlash true give "/fs/dir/a" before
      // normalization. An empty relative path adds no separator, giving "/fs".
      values[0] = (prependSlash && !parent.StartsWith("/") ? "/" : "") + parent;
      values[1] = relativePath.StartsWith("/") || relativePath.Length == 0 ? "" : "/";
      values[2] = relativePath;
      string retorno = StringUtil.normalizePath(StringUtil.format(pathFormat, values));
      return retorno;
    }

    public static string BuildEndpoint(string url, string account, string environment) {
      string uriPathFormat = "http{0}://{1}.{2}/";
      string[] values = new string[3];
      values[0] = url.StartsWith("abfss://") ? "s" : "";
      values[1] = account;
      values[2] = getDomain(environment);
      string retorno = StringUtil.format(uriPathFormat, values);
      return retorno;
    }

    private static string getDomain(String environment) {
      string retorno;

      // Only "USGOVT" maps to the government domain; every other value gets the global one.
      if (StringUtil.equals(environment, "USGOVT")) {
        retorno = "dfs.core.usgovcloudapi.net";
      } else {
        retorno = "dfs.core.windows.net";
      }
      return retorno;
    }

  }
}
