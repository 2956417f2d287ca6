/*
 * Abstract base for parameter collections over DbParameterCollection; adds only a protected
 * constructor.
 */
namespace QueryRewriting {

  public abstract class ParameterCollectionBase : System.Data.Common.DbParameterCollection {
    protected ParameterCollectionBase() {}
  }
}
