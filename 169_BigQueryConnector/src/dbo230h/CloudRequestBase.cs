/*
 * Static helpers shared by the storage jobs. CombinePath builds an object path from a folder and a
 * name, with a slash between them. AddHeaders passes each key and value of a header table to
 * request.F, and does nothing when the table is null.
 */
using System;

namespace dbo230h
{
  internal abstract class CloudRequestBase
  {

    public static string CombinePath(string folder, string name)
    {
      KKl path = new KKl();
      if (aa.SZ(folder))
      {
        folder = "/";
      }

      // One leading slash is stripped from the folder before it is passed to path.at.
      if (folder[0] == '/')
      {
        path.at(folder.Substring(1));
      }
      else
      {
        path.at(folder);
      }

      if (path.W() > 0 && path.B(path.W() - 1) != '/')
      {
        path.at("/");
      }

      path.at(name);

      String result = path.ToString();
      return result;
    }

    public static void AddHeaders(Kj request, KKq headers)
    {
      if (headers != null)
      {
        Kht keys = headers.d();
        while (keys.en())
        {
          String key = (String)keys.eD();
          String value = (String)headers.d(key);
          request.F(key, value);
        }
      }
    }

    protected CloudRequestBase()
    {
    }

  }

}
