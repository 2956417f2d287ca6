/*
 * Wraps System.Uri for one URL string while keeping the original text. This lets the authority and
 * an empty root path be reported as written rather than as Uri normalizes them. The constructor
 * throws whatever Uri throws for the input, and SafeRebuild turns any such failure into an empty
 * string.
 */
using System;

namespace DataProvider
{
  internal class UrlParts
  {
    private Uri uri;
    private readonly string original;

    public UrlParts(string url)
    {
      uri = new Uri(url);
      original = url;
    }

    public string GetAuthority()
    {
      string authority = uri.Authority;
      int position;
      string result;
      bool flag = (authority == null || !(authority.Length > 0));
      if (!flag)
      {
        // Uri may change the case of the host, so the authority is located in the original
        // case-insensitively. It is then taken from the original text at that position through
        // StringSlicer.g.
        position = original.ToLower().IndexOf(authority.ToLower());
        authority = StringSlicer.g(original, position, position + authority.Length);
      }

      result = authority;
      return result;
    }

    public string GetHost()
    {
      string result = uri.Host;
      return result;
    }

    public string GetPath()
    {
      // AbsolutePath stays escaped, so it is unescaped here; GetLocalPath uses LocalPath instead.
      string result = NormalizeRootPath(Uri.UnescapeDataString(uri.AbsolutePath));
      return result;
    }

    public string GetLocalPath()
    {
      string result = NormalizeRootPath(uri.LocalPath);
      return result;
    }

    public int GetPort()
    {
      int result = uri.Port;
      return result;
    }

    public string GetScheme()
    {
      string result = uri.Scheme;
      return result;
    }

    public bool IsDefaultPort()
    {
      bool result = uri.IsDefaultPort;
      return result;
    }

    private string NormalizeRootPath(string path)
    {
      string lowerOriginal, lowerAuthority;
      int afterAuthority;
      string result;
      bool flag = path.Equals("/");
      if (!flag)
      {
        result = path;
      }
      else 
      {
        lowerOriginal = original.ToLower();
        lowerAuthority = uri.Authority.ToLower();
        afterAuthority = lowerOriginal.IndexOf(lowerAuthority) + lowerAuthority.Length;
        flag = !lowerOriginal.Substring(afterAuthority).StartsWith("/");
        if (!flag)
        {
          result = "/";
        }
        else 
        {
          result = "";
        }
      }

      return result;
    }

    public string GetNormalizedUri()
    {
      string result = new UriBuilder(uri).ToString();
      return result;
    }

    public string Rebuild()
    {
      string format = "{0}{1}{2}{3}";
      string result;
      object[] parts = new object[] {uri.Scheme, Uri.SchemeDelimiter, uri.Authority, uri.AbsolutePath};
      result = string.Format(format, parts);
      return result;
    }

    public static string SafeRebuild(string url)
    {
      string result;
      try
      {
        result = new UrlParts(url).Rebuild();
      } catch (System.Exception) {
        result = "";
      }

      return result;
    }
  }
}
