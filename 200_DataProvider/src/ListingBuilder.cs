/*
 * Turns directory contents into FTP listing replies for LIST, NLST, MLSD and MLST. BuildListing
 * reads a local directory through FileHandle, and BuildListingReply works from a flat list of
 * entry fields collected beforehand. For LIST and MLSD, both treat a wildcard in the last path
 * segment as a filter applied with WildcardMatcher2. Both build LIST rows one column at a time, so
 * the owner and group columns can be padded to the widest value. The other helpers map a virtual
 * path onto a local path kept inside a root directory, remove dot segments, set modified times,
 * pick unused numbered file names, and format permission digits and timestamps.
 */
using System;
using System.Globalization;

namespace DataProvider
{
  internal sealed class ListingBuilder
  {

    /// <summary>
    /// Results come back through one-element arrays: the reply text goes to listing[0], or on
    /// failure code 303 goes to errorCode[0] with a message in errorText[0]. For any command other
    /// than the four handled here, nothing is written.
    /// </summary>
    public static void BuildListing(String localPath, 
        String virtualPath, 
        String command, 
        String lineEnd, 
        String[] listing, 
        FileEntry2 entry, 
        int recentDays, 
        int[] errorCode, 
        String[] errorText)
    {
      String pattern = "";
      // A wildcard last segment is honoured only for LIST and MLSD, and only when the full local
      // path fails the H() check while its parent passes; in that case the parent is listed and
      // the segment becomes the pattern.
      if ((virtualPath.LastIndexOf("/", StringComparison.Ordinal) >= 0 && (command.Equals("LIST") || command.Equals("MLSD"))))
      {
        String parentVirtual = StringHelper.yN(virtualPath, 0, virtualPath.LastIndexOf("/", StringComparison.Ordinal));
        // The end index is the local length minus the characters dropped from the virtual path: a
        // virtual length of 10 and a parent length of 4 give an index 6 short of the local end.
        String parentLocal = StringHelper.yN(localPath, 0, localPath.Length - (virtualPath.Length - parentVirtual.Length));
        String lastPart = StringHelper.ss(virtualPath, virtualPath.LastIndexOf("/", StringComparison.Ordinal) + 1);
        if ((lastPart.Contains("*") || lastPart.Contains("?") || (lastPart.IndexOf("[", 
            StringComparison.Ordinal) >= 0 && lastPart.IndexOf("]", 
            StringComparison.Ordinal) > lastPart.IndexOf("[", StringComparison.Ordinal))))
        {
          if ((!new FileHandle(localPath).H() && new FileHandle(parentLocal).H()))
          {
            localPath = parentLocal;
            virtualPath = parentVirtual;
            pattern = lastPart;
            if ((localPath.Length == 0))
            {
              localPath = "/";
            }

            if ((virtualPath.Length == 0))
            {
              virtualPath = "/";
            }

          }

        }

      }

      FileHandle dir = new FileHandle(localPath);
      if (!dir.H())
      {
        errorCode[0] = 303;
        errorText[0] = ("The directory \"" + (localPath + "\" does not exist."));
      }
      else
      {
        // A path that passes rU() is rejected as a file for every command except MLST, which may
        // describe a single entry.
        if ((dir.rU() && !command.Equals("MLST")))
        {
          errorCode[0] = 303;
          errorText[0] = ("The \"" + (localPath + "\" is a file, not a directory."));
        }
        else
        {
          TextBuilder2 builder = new TextBuilder2();
          if (command.Equals("MLST"))
          {
            FlexibleDate modified = new FlexibleDate(dir.W());
            String modifyText = modified.FormatUtc("");
            builder.byu(("250-Listing " + (virtualPath + lineEnd)));
            if (dir.rd())
            {
              builder.byu((" type=dir;modify=" + (modifyText + ("; " + (virtualPath + lineEnd)))));
            }
            else
            {
              builder.byu((" type=file;size=" + (dir.s() + (";modify=" + (modifyText + ("; " + (virtualPath + lineEnd)))))));
            }

            builder.byu("250 End");
            listing[0] = builder.d();
          }
          else
          {
            FileHandle[] files = dir.rs();
            // NLST writes each entry name followed by lineEnd, with no filtering.
            if (command.Equals("NLST"))
            {
              for (int i = 0; (i < files.Length); i++)
              {
                builder.byu(files[i].U());
                builder.byu(lineEnd);
              }

              listing[0] = builder.d();
            }
            else
            {
              if (command.Equals("MLSD"))
              {
                for (int i = 0; (i < files.Length); i++)
                {
                  // With no pattern, every entry is listed; otherwise names that do not match the
                  // pattern are skipped.
                  if ((pattern.Length > 0 && !WildcardMatcher2.Matches(files[i].U(), pattern)))
                  {
                    continue;
                  }

                  builder.byu("type=");
                  if (files[i].rU())
                  {
                    builder.byu(("file;" + ("size=" + (files[i].s() + ";"))));
                  }
                  else
                  {
                    builder.byu("dir;");
                  }

                  builder.byu("modify=");
                  FlexibleDate modified = new FlexibleDate(files[i].W());
                  builder.byu(modified.FormatUtc(""));
                  builder.byu(("; " + files[i].U()));
                  builder.byu(lineEnd);
                }

                listing[0] = builder.d();
              }
              else
              {
                if (command.Equals("LIST"))
                {
                  // Entries modified within this many milliseconds show a time instead of a year.
                  // One day is 86400000, so recentDays 7 gives 604800000, and a negative value
                  // falls back to 2592000000, which is thirty days.
                  long recentSpan = ((recentDays >= 0) ? (recentDays * 86400000L) : 2592000000L);
                  // The column lists are filled in step, so index i of each list belongs to the
                  // same row.
                  ItemList permissions = new ItemList();
                  ItemList owners = new ItemList();
                  ItemList groups = new ItemList();
                  ItemList sizes = new ItemList();
                  ItemList dates = new ItemList();
                  ItemList names = new ItemList();
                  TextBuilder output = new TextBuilder();
                  for (int i = 0; (i < files.Length); i++)
                  {
                    if (pattern.Length > 0)
                    {
                      if (!WildcardMatcher2.Matches(files[i].U(), pattern))
                      {
                        continue;
                      }

                    }

                    AddPermissionColumns(files[i], entry, permissions, owners, groups);
                    // Entries that fail rU() report size 0.
                    sizes.Add(("" + (files[i].rU() ? files[i].s() : 0L)));
                    String dateFormat = "MMM dd  yyyy";
                    // The age is IoUtil.UtcNowMillis minus the W() value; an age below the span
                    // selects the hour:minute form.
                    if ((IoUtil.UtcNowMillis() - files[i].W()) < recentSpan)
                    {
                      dateFormat = "MMM dd HH:mm";
                    }

                    FlexibleDate modified = new FlexibleDate(files[i].W());
                    dates.Add(modified.FormatUtc(dateFormat));
                    names.Add(files[i].U());
                  }

                  int ownerWidth = MaxLength(owners);
                  int groupWidth = MaxLength(groups);
                  // Owner and group widths come from the longest collected values, so owners of
                  // lengths 3 and 5 put %5s in the owner column. The link count is fixed at 1, and
                  // size is always %20s.
                  String lineFormat = ("%s 1 %" + (ownerWidth + ("s %" + (groupWidth + ("s %20s %s %s" + lineEnd)))));
                  for (int i = 0; (i < permissions.Count); i++)
                  {
                    output.U(lineFormat, permissions[i], owners[i], groups[i], sizes[i], dates[i], names[i]);
                  }

                  listing[0] = output.E();
                }
              }
            }
          }
        }
      }

    }



    /// <summary>
    /// Builds the same four reply kinds from entries, which is read six items per entry: name,
    /// size, modified-time text, an is-file flag compared case-insensitively with "true", a
    /// permission number parsed by StringHelper.rj, and a facts string. The count is expected to be
    /// a multiple of six. The reply is returned rather than written to arrays, and "" is returned
    /// for an unhandled command.
    /// </summary>
    public static String BuildListingReply(String command, 
        String virtualPath, 
        String lineEnd, 
        FileEntry2 entry, 
        ItemList entries, 
        int recentDays, 
        FtpSession2 session)
    {
      String pattern = "";
      // No directory is checked here: a wildcard in the last segment of a LIST or MLSD path
      // becomes the pattern directly.
      if ((virtualPath.LastIndexOf("/", StringComparison.Ordinal) >= 0 && (command.Equals("LIST") || command.Equals("MLSD"))))
      {
        String lastPart = StringHelper.ss(virtualPath, virtualPath.LastIndexOf("/", StringComparison.Ordinal) + 1);
        if ((lastPart.Contains("*") || lastPart.Contains("?") || (lastPart.IndexOf("[", 
            StringComparison.Ordinal) >= 0 && lastPart.IndexOf("]", 
            StringComparison.Ordinal) > lastPart.IndexOf("[", StringComparison.Ordinal))))
        {
          pattern = lastPart;
        }

      }

      TextBuilder2 builder = new TextBuilder2();
      if (command.Equals("MLST"))
      {
        // MLST answers with the first entry whose name equals the last path segment, or with a 550
        // reply when no entry matches.
        String targetName = virtualPath;
        if (virtualPath.LastIndexOf("/", StringComparison.Ordinal) >= 0)
        {
          targetName = StringHelper.ss(targetName, virtualPath.LastIndexOf("/", StringComparison.Ordinal) + 1);
        }

        for (int i = 0; (i < entries.Count); i += 6)
        {
          String name = (String)entries[i];
          String size = (String)entries[i + 1];
          String modified = (String)entries[i + 2];
          bool isFile = ("true".Equals(((String)entries[i + 3]).ToLower(
               CultureInfo.InvariantCulture)));
          if (!name.Equals(targetName))
          {
            continue;
          }

          builder.byu(("250-Listing " + (virtualPath + lineEnd)));
          if (!isFile)
          {
            builder.byu((" type=dir;modify=" + (modified + ("; " + (virtualPath + lineEnd)))));
          }
          else
          {
            builder.byu((" type=file;size=" + (size + (";modify=" + (modified + ("; " + (virtualPath + lineEnd)))))));
          }

          builder.byu("250 End");
          return builder.d();
        }

        return "550 File or directory not found.";
      }

      if (command.Equals("NLST"))
      {
        for (int i = 0; (i < entries.Count); i += 6)
        {
          String name = (String)entries[i];
          builder.byu(name);
          builder.byu(lineEnd);
        }

        return builder.d();
      }

      if (command.Equals("MLSD"))
      {
        for (int i = 0; (i < entries.Count); i += 6)
        {
          String name = (String)entries[i];
          String size = (String)entries[i + 1];
          String modified = (String)entries[i + 2];
          bool isFile = ("true".Equals(((String)entries[i + 3]).ToLower(
               CultureInfo.InvariantCulture)));
          if (pattern.Length > 0)
          {
            if (!WildcardMatcher2.Matches(name, pattern))
            {
              continue;
            }

          }

          builder.byu("type=");
          if (isFile)
          {
            builder.byu(("file;" + ("size=" + (size + ";"))));
          }
          else
          {
            builder.byu("dir;");
          }

          builder.byu("modify=");
          builder.byu(modified);
          builder.byu(("; " + (name + lineEnd)));
        }

        return builder.d();
      }

      if (command.Equals("LIST"))
      {
        long recentSpan = ((recentDays >= 0) ? (recentDays * 86400000L) : 2592000000L);
        ItemList permissions = new ItemList();
        ItemList linkCounts = new ItemList();
        ItemList owners = new ItemList();
        ItemList groups = new ItemList();
        ItemList sizes = new ItemList();
        ItemList dates = new ItemList();
        ItemList names = new ItemList();
        TextBuilder output = new TextBuilder();
        for (int i = 0; (i < entries.Count); i += 6)
        {
          String name = (String)entries[i];
          String size = (String)entries[i + 1];
          String modified = (String)entries[i + 2];
          bool isFile = ("true".Equals(((String)entries[i + 3]).ToLower(
               CultureInfo.InvariantCulture)));
          int mode = (int)StringHelper.rj((String)entries[i + 4]);
          String facts = (String)entries[i + 5];
          String permissionText = FormatPermissionBits(mode);
          // An entry with an unusable permission number or modified time is reported through
          // session.h with code 202 and left out. This check runs before the pattern filter, so
          // such entries are reported even when the pattern would exclude them.
          if (permissionText == null)
          {
            session.h(202, ("The DirEntry \"" + (name + ("\" has an invalid permission value \"" + (mode + "\", ignore it.")))));
            continue;
          }

          FlexibleDate modifiedDate = ParseModifiedTime(modified);
          if (modifiedDate == null)
          {
            session.h(202, ("The DirEntry \"" + (name + ("\" has an invalid modified time string \"" + (modified + "\", ignore it.")))));
            continue;
          }

          if (pattern.Length > 0)
          {
            if (!WildcardMatcher2.Matches(name, pattern))
            {
              continue;
            }

          }

          // Row defaults, used unless the facts string overrides them: '-' or 'd' from the is-file
          // flag, one link, the owner from GetOwner and the group from GetOwnerName. They are held
          // in one-element arrays so ParseFactAttributes can replace them.
          char[] fileType = new char[] {(isFile ? '-' : 'd')};
          int[] linkCount = new int[] {1};
          String[] owner = new String[] {entry.GetOwner()};
          String[] group = new String[] {entry.GetOwnerName()};
          String[] linkTarget = new String[] {""};
          ParseFactAttributes(facts, fileType, linkCount, owner, group, linkTarget);
          linkCounts.Add("" + linkCount[0]);
          owners.Add(owner[0]);
          groups.Add(group[0]);
          sizes.Add(isFile ? size : "0");
          // The type character, which may be 'l' from the facts, is placed before the nine
          // permission characters.
          permissions.Add(fileType[0] + permissionText);
          if (linkTarget[0].Length > 0)
          {
            name = (name + " -> ") + linkTarget[0];
          }

          String dateFormat = "MMM dd  yyyy";
          // Here the age uses ToLocalMilliseconds of the parsed time, and the date text uses
          // Format rather than FormatUtc.
          if ((IoUtil.UtcNowMillis() - modifiedDate.ToLocalMilliseconds()) < recentSpan)
          {
            dateFormat = "MMM dd HH:mm";
          }

          dates.Add(modifiedDate.Format(dateFormat));
          names.Add(name);
        }

        int linkWidth = MaxLength(linkCounts);
        int ownerWidth = MaxLength(owners);
        int groupWidth = MaxLength(groups);
        // The link-count column is padded like owner and group; counts 1 and 12 give %2s.
        String lineFormat = ("%s %" + (linkWidth + ("s %" + (ownerWidth + ("s %" + (groupWidth + ("s %20s %s %s" + lineEnd)))))));
        for (int i = 0; (i < permissions.Count); i++)
        {
          output.U(lineFormat, permissions[i], linkCounts[i], owners[i], groups[i], sizes[i], dates[i], names[i]);
        }

        return output.E();
      }

      return "";
    }



    /// <summary>
    /// Maps virtualPath onto the local file system. It must begin with a non-empty virtualRoot, or
    /// "" is returned. The root prefix, surrounding whitespace and one leading slash or backslash
    /// are removed, and the rest is combined with rP() of rootPath. "" is also returned when the
    /// result lies outside that root.
    /// </summary>
    public static String ResolveVirtualPath(String rootPath, String virtualRoot, String virtualPath)
    {
      if ((virtualRoot.Length > 0 && virtualPath.StartsWith(virtualRoot, StringComparison.Ordinal)))
      {
        virtualPath = StringHelper.ss(virtualPath, virtualRoot.Length).Trim();
        // Removing one leading separator matters because Path.Combine returns its second argument
        // alone when that argument is rooted; any result that still escapes the root is caught by
        // IsInsideRoot.
        if ((virtualPath.StartsWith("/", StringComparison.Ordinal) || virtualPath.StartsWith("\\"
            , StringComparison.Ordinal)))
        {
          if ((virtualPath.Length == 1))
          {
            virtualPath = "";
          }
          else
          {
            virtualPath = StringHelper.ss(virtualPath, 1);
          }

        }

      }
      else
      {
        return "";
      }

      FileHandle root = new FileHandle(rootPath);
      rootPath = root.rP();
      String combined = System.IO.Path.Combine(rootPath, virtualPath);
      if (!IsInsideRoot(rootPath, combined))
      {
        return "";
      }

      return combined;
    }

    /// <summary>
    /// Both paths are resolved with Path.GetFullPath, which collapses ".." segments, and then
    /// compared ignoring case. The path is inside when it equals the root or starts with the root
    /// plus a separator, so root "/data" accepts "/data/x" but not "/data2". Empty strings stand
    /// for the current directory, and any exception counts as outside.
    /// </summary>
    private static bool IsInsideRoot(String rootPath, String path)
    {
      try
      {
        String fullRoot = System.IO.Path.GetFullPath(rootPath.Length > 0 ? rootPath : ".").TrimEnd(
            System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
        String fullPath = System.IO.Path.GetFullPath(path.Length > 0 ? path : ".");
        if (String.Equals(fullPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar), 
            fullRoot, StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }

        return fullPath.StartsWith(fullRoot + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
      }
      catch (Exception)
      {
        return false;
      }
    }



    /// <summary>
    /// Requires virtualPath to start with virtualRoot. When the StringHelper.yC check on rootPath
    /// holds, the method answers true without touching the file system; otherwise the resolved
    /// local path is tested with rd().
    /// </summary>
    public static bool IsExistingDirectory(String rootPath, String virtualRoot, String virtualPath)
    {
      if (!virtualPath.StartsWith(virtualRoot, StringComparison.Ordinal))
      {
        return false;
      }

      if (StringHelper.yC(rootPath))
      {
        return true;
      }

      String localPath = ResolveVirtualPath(rootPath, virtualRoot, virtualPath);
      return new FileHandle(localPath).rd();
    }



    /// <summary>
    /// Makes path absolute against currentDir and removes "." and ".." segments, but a path that
    /// already starts with "/" is returned as given, with no dot processing. Each ".." clears
    /// itself together with the nearest earlier segment that is still present and is not ".."; a
    /// ".." with nothing left to cancel stays. If "/a/b/../c" splits into a, b, .., c, the result
    /// is "/a/c".
    /// </summary>
    public static String NormalizePath(String currentDir, String path)
    {
      String result = "";
      if (path.StartsWith("/", StringComparison.Ordinal))
      {
        result = path;
      }
      else
      {
        if ((currentDir.EndsWith("/", StringComparison.Ordinal)))
        {
          result = currentDir + path;
        }
        else
        {
          result = currentDir + ("/" + path);
        }

        String[] parts = StringHelper.U(result, "/", true, false);
        bool changed = false;
        for (int i = 0; (i < parts.Length); i++)
        {
          if (parts[i].Equals("."))
          {
            parts[i] = null;
            changed = true;
          }

          if (parts[i] != null && parts[i].Equals(".."))
          {
            for (int j = (i - 1); (j >= 0); j--)
            {
              if ((parts[j] != null && !parts[j].Equals("..")))
              {
                parts[j] = null;
                parts[i] = null;
                changed = true;
                break;
              }

            }

          }

        }

        // When no segment was cleared, the joined string is returned exactly as it was built.
        if (!changed)
        {
          return result;
        }

        TextBuilder2 builder = new TextBuilder2();
        if (result.StartsWith("/", StringComparison.Ordinal))
        {
          builder.byu("/");
        }

        for (int i = 0; (i < parts.Length); i++)
        {
          if (parts[i] != null)
          {
            builder.byu(parts[i]);
            builder.byu("/");
          }

        }

        String joined = builder.d();
        // The rebuild puts a slash after every segment, so the last one is cut unless the input
        // ended with a slash or only "/" remains.
        if ((!result.EndsWith("/", StringComparison.Ordinal) && !joined.Equals("/")))
        {
          joined = StringHelper.yN(joined, 0, joined.Length - 1);
        }

        result = joined;
      }

      return result;
    }

    /// <summary>
    /// Sets the W() time of filePath from a 14-character yyyyMMddHHmmss or 18-character
    /// yyyyMMddHHmmss.fff string. It returns false with a message in error[0] when the path fails
    /// rU(), the length is wrong, or parsing or setting throws.
    /// </summary>
    public static bool SetModifiedTime(String filePath, String timeText, String[] error)
    {
      FileHandle file = new FileHandle(filePath);
      if (!file.rU())
      {
        error[0] = ("The file \"" + (filePath + "\" does not exist."));
        return false;
      }

      if ((timeText.Length != 14 && timeText.Length != 18))
      {
        error[0] = ("Invalid time value \"" + (timeText + "\"; it should be in the format of 'yyyyMMddHHmmss' or 'yyyyMMddHHmmss.fff'."
             ));
        return false;
      }

      try
      {
        DateTime time = FlexibleDate.ParseWithFormats(timeText, new String[] {"yyyyMMddHHmmss", "yyyyMMddHHmmss.fff"}, false);
        file.W(ToUnixMilliseconds(time));
      }
      catch (Exception ex)
      {
        error[0] = ArchiveException.A(ex);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Tries numbered names until one fails the H() check, putting the number before the last
    /// extension: "report.txt" is tried as "report0.txt", then "report1.txt", and so on. The
    /// extension ("" if there is none) goes to extension[0] and the number to counter[0]. A dot at
    /// index 0, as in ".profile", is not treated as an extension.
    /// </summary>
    public static FileHandle CreateUniqueFile(String filePath, 
        String[] extension, 
        String[] counter)
    {
      String baseName = filePath;
      String suffix = "";
      int dot = filePath.LastIndexOf(".", StringComparison.Ordinal);
      if (dot > 0)
      {
        baseName = StringHelper.yN(filePath, 0, dot);
        suffix = StringHelper.ss(filePath, dot);
      }

      int number = 0;
      while (new FileHandle(baseName + number + suffix).H())
      {
        number++;
      }

      extension[0] = suffix;
      counter[0] = ("" + number);
      return new FileHandle(baseName + number + suffix);
    }



    /// <summary>
    /// DateTime subtraction ignores Kind, so time is measured against the epoch as if both used the
    /// same clock. The cast truncates fractions of a millisecond toward zero.
    /// </summary>
    public static long ToUnixMilliseconds(DateTime time)
    {
      DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
      return (long)((time - epoch).TotalMilliseconds);
    }

    /// <summary>
    /// Reads mode as three decimal digits (owner, group, other), each 0 to 7, and maps each digit
    /// through PermissionTriplets: 755 gives "rwxr-xr-x". Negative numbers, numbers with more than
    /// three digits (1755 leaves 1 after three divisions) and any digit 8 or 9 return null.
    /// </summary>
    public static String FormatPermissionBits(int mode)
    {
      if (mode < 0)
      {
        return null;
      }

      int other = mode % 10;
      mode = mode / 10;
      int group = mode % 10;
      mode = mode / 10;
      int owner = mode % 10;
      mode = mode / 10;
      if ((mode != 0 || other < 0 || group < 0 || owner < 0 || other > 7 || group > 7 || 
          owner > 7))
      {
        return null;
      }

      return PermissionTriplets[owner] + (PermissionTriplets[group] + PermissionTriplets[other]);
    }



    /// <summary>
    /// Accepts exactly 14 ASCII digits and parses them as yyyyMMddHHmmss; anything else returns
    /// null, as does an exception from the FlexibleDate constructor.
    /// </summary>
    public static FlexibleDate ParseModifiedTime(String text)
    {
      if ((text.Length != 14))
      {
        return null;
      }

      for (int i = 0; (i < text.Length); i++)
      {
        if (text[i] < '0' || text[i] > '9')
        {
          return null;
        }

      }

      try
      {
        return new FlexibleDate(text, "yyyyMMddHHmmss");
      }
      catch (Exception)
      {
        return null;
      }

    }



    /// <summary>
    /// Returns the length of the longest ToString text in the list, or 0 for an empty list.
    /// </summary>
    private static int MaxLength(ItemList items)
    {
      int max = 0;
      for (int i = 0; (i < items.Count); i++)
      {
        if (items[i].ToString().Length > max)
        {
          max = items[i].ToString().Length;
        }

      }

      return max;
    }

    /// <summary>
    /// The permission text depends only on whether the file passes rU() and on entry's bits, so
    /// every file row gets the same values, and every directory row gets the same values.
    /// </summary>
    private static void AddPermissionColumns(FileHandle file, 
        FileEntry2 entry, 
        ItemList permissions, 
        ItemList owners, 
        ItemList groups)
    {
      String permissionText = file.rU() ? entry.GetFilePermissions() : entry.GetDirectoryPermissions();
      String owner = entry.GetOwner();
      String group = entry.GetOwnerName();
      permissions.Add(permissionText);
      owners.Add(owner);
      groups.Add(group);
    }

    /// <summary>
    /// Splits facts on ';' and each part on '=', keeping only parts that give exactly two pieces
    /// with a non-empty value; keys are matched case-insensitively. filetype replaces the type only
    /// when its value is one character long. An nlink value that fails to parse keeps the current
    /// count. owner, ownergroup and linkname replace their outputs.
    /// </summary>
    private static void ParseFactAttributes(String facts, 
        char[] fileType, 
        int[] linkCount, 
        String[] owner, 
        String[] group, 
        String[] linkTarget)
    {
      String[] pairs = StringHelper.U(facts, ";", true, false);
      bool hasLink = false;
      bool hasType = false;
      for (int i = 0; (i < pairs.Length); i++)
      {
        String[] keyValue = StringHelper.U(pairs[i], "=", true, false);
        if ((keyValue.Length == 2 && keyValue[1].Length > 0))
        {
          String key = keyValue[0].ToLower(CultureInfo.InvariantCulture);
          if (key.Equals("filetype"))
          {
            if ((keyValue[1].Length == 1))
            {
              fileType[0] = keyValue[1][0];
            }

            hasType = true;
          }
          else
          {
            if (key.Equals("nlink"))
            {
              try
              {
                linkCount[0] = (int)StringHelper.rj(keyValue[1]);
              }
              catch (Exception)
              {
              }

            }
            else
            {
              if (key.Equals("owner"))
              {
                owner[0] = keyValue[1];
              }
              else
              {
                if (key.Equals("ownergroup"))
                {
                  group[0] = keyValue[1];
                }
                else
                {
                  if (key.Equals("linkname"))
                  {
                    linkTarget[0] = keyValue[1];
                    hasLink = true;
                  }

                }

              }

            }

          }

        }

      }

      // A linkname with no filetype marks the row as a link, so "linkname=t;owner=u" yields type
      // 'l' and target "t".
      if ((hasLink && !hasType))
      {
        fileType[0] = 'l';
      }

    }

    public ListingBuilder()
    {
    }

    private static String[] PermissionTriplets = new String[] {"---", "--x", "-w-", "-wx", "r--", 
        "r-x", "rw-", "rwx", "---", "--x"};
  }
}
