/*
 * Returns the process's current working directory, ignoring all attribute values and parameters.
 */
using dorvaTor;
using System;
using System.IO;

namespace dorvaTor
{
  class Urk : Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'>" +
           "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" +
           "<output desc='The current working directory.'/>" +
           "</rsb:info>";
      return res;
    }

    public String Ge(String[] a, String[] b)
    {
      try
      {
        return Directory.GetCurrentDirectory();
      }
      catch (IOException ex)
      {
        // Only IOException is wrapped in UgQ with a message prefix; exceptions of other types
        // propagate unchanged.
        throw new UgQ(Uni.fM(this), "Could not get current directory: " + Uni.lP(ex));
      }
    }
  }
}
