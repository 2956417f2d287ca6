/*
 * Abstract DbParameterCollection base with only a protected parameterless constructor.
 */
using System.Data.Common;

namespace NetSuiteConnector {
  public abstract class ParameterCollectionBase : DbParameterCollection
  {
    protected ParameterCollectionBase() : base() {
    }
  }
}
