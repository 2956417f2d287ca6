/*
 * Resolves an application data folder and expands a leading %APPDATA% or %PROGRAMFILES% token in a
 * path into a real folder. ExpandPathAliases builds its alias table once, under SyncRoot, from
 * GetDataFolder and GetProgramFilesFolder. It then compares the upper-cased start of the path with
 * each token and joins that alias's value to the text that follows the token.
 */
using System;

namespace DataProvider
{
  internal class AppDataPaths
  {
    private static object SyncRoot = new object();
    /// <summary>
    /// Created by the first ExpandPathAliases call. After that it is only read, so the lookup loop
    /// runs outside the lock.
    /// </summary>
    private static RecordList2<PathAlias> aliases;

    public static string GetDataFolder()
    {
      string appBase = StringUtil.o();
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      string result;
      // When the APP_POOL_ID variable exists, the ApplicationData folder is replaced by the result
      // of StringUtil.xZ on a relative app_data path.
      bool inAppPool = (Environment.GetEnvironmentVariable("APP_POOL_ID") != null);
      if (inAppPool)
      {
        folder = StringUtil.xZ("~/app_data/");
      }

      result = folder;
      return result;
    }

    public static string ExpandPathAliases(string path)
    {
      string upperPath;
      PathAlias alias;
      string remainder, value;
      // When StringUtil.vO(path) is true, the path is returned untouched and the alias table is
      // not built.
      bool flag = !StringUtil.vO(path);
      if (!flag)
      {
        return path;
      }

      lock (SyncRoot)
      {
        flag = !(aliases == null);
        if (!flag)
        {
          aliases = new RecordList2<PathAlias>();
          aliases.Add(new PathAlias("%APPDATA%", GetDataFolder()));
          aliases.Add(new PathAlias("%PROGRAMFILES%", GetProgramFilesFolder()));
        }
      }

      path = StringUtil.kM(path);
      // The tokens are upper-case, so this copy is used only for the comparison and makes it
      // case-insensitive, while the original casing is kept for the remainder.
      upperPath = path.ToUpper();
      using (ItemEnumerator<PathAlias> items = aliases.CreateEnumerator())
      {
        while (items.MoveNext())
        {
          alias = items.Current;
          flag = !upperPath.StartsWith(alias.Token);
          if (!flag)
          {
            remainder = StringSlicer.j(path, alias.Token.Length);
            flag = (remainder.Length <= 0);
            if (!flag)
            {
              // A token must be followed by nothing or by a separator. "%APPDATA%/logs" expands,
              // but "%APPDATA%x" breaks out of the loop and the path is returned without
              // expansion.
              flag = (remainder[0] == '/' || remainder[0] == '\\');
              if (!flag)
              {
                break;
              }

              remainder = StringSlicer.j(remainder, 1);
            }

            value = alias.Value;
            // When StringUtil.vO(alias.Value) is true, only the remainder is returned, with no
            // folder and no separator.
            flag = !StringUtil.vO(value);
            if (!flag)
            {
              return remainder;
            }

            return TrimTrailingSeparator(value) + PathSeparators.B() + remainder;
          }
        }
      }

      return path;
    }

    private static string GetProgramFilesFolder()
    {
      string result = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
      return result;
    }

    private static string TrimTrailingSeparator(string folder)
    {
      string result;
      // Drops one trailing / or \ so that only the result of PathSeparators.B() sits between the
      // folder and the remainder.
      bool flag = !folder.EndsWith("/") && !folder.EndsWith("\\");
      if (!flag)
      {
        folder = StringSlicer.g(folder, 0, folder.Length - 1);
      }

      result = folder;
      return result;
    }
  }
}
