/*
 * Abstract DbParameterCollection base that adds only a protected constructor.
 */
using System.Data.Common;

namespace fpp240k {
  public abstract class ParameterCollectionBase : DbParameterCollection {
    protected ParameterCollectionBase() {
    }
  }
}
