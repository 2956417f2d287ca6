/*
 * Supplies overridable lexical settings for names: an escape character, charset suffixes and
 * special markers; Default is one shared instance that overrides none of them.
 */
namespace DataProvider {
  /// <exclude/>
  public abstract class NameFormat
  {
    
    public virtual char GetEscapeCharacter()
    {
      return '\\';
    }
    
    /// <summary>
    /// Builds a new array on every call, so a caller that edits the result does not change later
    /// results.
    /// </summary>
    public virtual string[] GetCharsetSuffixes()
    {
      string[] a;
      string[] c = new string[3];
      c[0] = "_latin1";
      c[1] = "_utf8";
      c[2] = "N";
      a = c;
      return a;
    }
    
    public virtual string[] GetSpecialMarkers()
    {
      string[] a;
      string[] c = new string[2];
      c[0] = "?";
      c[1] = "@";
      a = c;
      return a;
    }
    
    protected NameFormat()
    {
    }
    
    public static NameFormat Default = new DefaultNameFormat();
    
    private sealed class DefaultNameFormat : NameFormat
    {
      public DefaultNameFormat() : base()
      {
      }
    }
  }
}
