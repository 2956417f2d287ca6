/*
 * Reads name/value pairs from an XML profile file into a hashtable with lowercased names. w()
 * parses the whole file on each call, walking every child of /MelmeTroGlobalProfile/, and w(name)
 * looks a name up in that freshly built table without regard to case.
 */
using System;
using System.Collections;
using System.IO;

namespace melneLix
{
  internal class LqS
  {
    private string path = (string) null;
    internal static string A = "http://www.melmetro.com/ns?Profile/v2/";

    public LqS(string location)
    {
    }

    public string w(string name)
    {
      Hashtable hashtable = this.w();
      // Stored names are lowercased, so lowercasing the argument makes the lookup ignore case; an
      // unknown name returns null.
      string key = name.ToLower();
      return (string) hashtable[(object) key];
    }

    public Hashtable w()
    {
      Hashtable hashtable = (Hashtable) null;
      FileStream fileStream = (FileStream) null;
      try
      {
        if (hashtable == null)
        {
          hashtable = new Hashtable();
          if (File.Exists(this.path))
          {
            Lyg lyg = new Lyg(this, this);
            lyg.X(true);
            // Any exception stops parsing and returns the pairs read so far, and the finally block
            // closes the stream either way.
            fileStream = new FileStream(this.path, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[fileStream.Length];
            fileStream.Read(buffer, 0, buffer.Length);
            lyg.t(LyL.t(buffer));
            lyg.Bf("/MelmeTroGlobalProfile/");
            // Children are numbered from 1, and the cursor is reset to the root after each child
            // so that the next indexed path resolves from there.
            for (int index = 1; index <= lyg.cej.X(); ++index)
            {
              lyg.Bf("/MelmeTroGlobalProfile/[" + (object) index + "]");
              string name = lyg.Vn();
              string value = lyg.VW();
              hashtable[(object) name.ToLower()] = (object) value;
              lyg.Bf("/MelmeTroGlobalProfile/");
            }
          }
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        if (fileStream != null)
          fileStream.Close();
      }
      return hashtable;
    }
  }
}
