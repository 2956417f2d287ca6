/*
 * Stores a name, tag, directory and alias for one path, builds a full path by joining directory
 * and name with a slash, and passes alias, name and full path to RRR.A alongside a given value.
 */
using System;
using System.IO;
namespace rxo220B
{
   internal sealed class PathEntry
   {
      public string Name, Tag, Directory, Alias;
      public PathEntry()
      {
         Name = "";
         Tag = "";
         Directory = "";
         Alias = "";
      }

      public PathEntry(string name)
      {
         Name = name;
         Tag = "";
         Directory = "";
         Alias = name;
      }

      public PathEntry(string tag, string name, string directory, string alias)
      {
         Name = name;
         Tag = tag;
         Directory = directory;
         Alias = alias;
      }
      public string GetFullPath()
      {
         string path = Name;

         // With directory "a/b" and name "c" this gives "a/b/c", with "a/" it gives "a/c", and an
         // empty directory returns the name unchanged.
         if (Directory.Length > 0 && !Directory.EndsWith("/"))
         {
            path = "/" + path;
         }

         path = Directory + path;

         return (path);
      }

      public bool Matches(string value)
      {
         // In the third call the argument order is reversed, with the value first and the full
         // path second.
         return (RRR.A(Alias, value) || RRR.A(Name, value) || RRR.A(value, GetFullPath()));
      }
   }
}
