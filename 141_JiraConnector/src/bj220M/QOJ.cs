using System.Collections;
namespace bj220M
{
  /// <summary>
  /// Compares two names based on placement in query text.
  /// </summary>
  sealed class QOJ : up<string>
  {
    /// <summary>
    /// Map of each name to the position it occupies in the query text.
    /// </summary>
    private System.Collections.Hashtable v = null;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="QOJ"/> class.
    /// </summary>
    /// <param name="a">
    /// Map of each name to the position it occupies in the query text.
    /// </param>
    public QOJ(System.Collections.Hashtable a) : base(new string[]{})
    {
      IEnumerator e;
      for(e = a.Keys.GetEnumerator(); e.MoveNext();)
      {
        // Every name in the map is added to bin, so Gv can look up any name held there.
        bin.Add((string)e.Current);
      }
      v = a;
    }
    
    /// <summary>
    /// Compares two names based on placement in query text.
    /// </summary>
    /// <param name="a">
    /// The first name.
    /// </param>
    /// <param name="e">
    /// The second name.
    /// </param>
    /// <returns>
    /// 1 if first has greater placement than second, -1 if lower and 0 otherwise.
    /// </returns>
    public override int Gv(string a, string e)
    {
      // The unboxing casts assume each position is stored as an int; a name missing from the map
      // yields null and the cast throws.
      int k = (int)v[a];
      int l = (int)v[e];
      
      // Positions are compared explicitly rather than subtracted, which avoids overflow for widely
      // spread values.
      if(k > l)
      {
        return 1;
      }
      else if(k < l)
      {
        return -1;
      }
      
      return 0;
    }

    /// <summary>
    /// Get an instance per its name.
    /// </summary>
    /// <param name="a">
    /// The name for which to get an instance.
    /// </param>
    /// <returns>
    /// Always null.
    /// </returns>
    protected internal override string xy(string a)
    {
      string k = null;
      return k;
    }
  }
}
