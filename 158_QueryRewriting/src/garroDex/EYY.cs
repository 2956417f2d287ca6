namespace garroDex
{
  ///	<summary>
  ///LDAP Util
  ///</summary>
  internal class EYY
  {
    public static string p(string path, string server)
    {
      string result = path;
      string prefix = "LDAP://";
      string value;

      if (path.StartsWith(prefix))
      {
        result = EEX.c(path, prefix.Length, path.Length);

        if (result.StartsWith(server))
        {
          result = EEX.c(path, prefix.Length + server.Length + 1, path.Length);
        }
        else
        {
          throw EYg.L("LDAP Utilities",
                      "The server specified in the DN does not match the server specified in the connection string.");
        }
      }

      value = result;
      return value;
    }

    /// <summary>
    /// A name with no underscore gives -1, the same result as when lA.jK holds for the suffix.
    /// </summary>
    public static int p(string name)
    {
      string suffix;

      if (name.IndexOf("_") >= 0)
      {
        suffix = EEX.Q(name, name.LastIndexOf("_") + 1);

        if (!lA.jK(suffix))
        {
          return lA.Sv(suffix, -1);
        }
      }

      return -1;
    }

    public static string g(string name)
    {
      string suffix;

      if (name.IndexOf("_") >= 0)
      {
        suffix = EEX.Q(name, name.LastIndexOf("_") + 1);

        if (!lA.jK(suffix))
        {
          return EEX.c(name, 0, name.LastIndexOf("_"));
        }
      }

      return name;
    }
  }
}
