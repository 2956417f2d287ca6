using System;

namespace SelneVio.PowerShell
{
  /// <summary>
  /// Property marker carrying one integer, NamedInt, set by name when the attribute is applied.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  public sealed class MyBrowsableAttribute : Attribute
  {
    private int namedInt;

    public MyBrowsableAttribute()
    {
    }

    public int NamedInt
    {
      get
      {
        return namedInt;
      }
      set
      {
        namedInt = value;
      }
    }
  }
}
