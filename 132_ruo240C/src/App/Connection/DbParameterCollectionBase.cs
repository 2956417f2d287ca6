using System.Data.Common;

namespace App.Connection
{
  /// <summary>
  /// Generic DbParameterCollection abstract class
  /// </summary>
  public abstract class DbParameterCollectionBase : DbParameterCollection
  {
    /// <summary>
    /// Protected constructor.
    /// </summary>
    protected DbParameterCollectionBase() { }
  }
}
