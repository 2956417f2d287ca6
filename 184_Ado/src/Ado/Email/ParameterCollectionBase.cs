/*
 * An empty abstract DbParameterCollection layer that adds no members.
 */
using System.Data.Common;

namespace Ado.Email {
  #pragma warning disable 1591

  public abstract class ParameterCollectionBase : DbParameterCollection {
    protected ParameterCollectionBase() {
    }
  }
}
