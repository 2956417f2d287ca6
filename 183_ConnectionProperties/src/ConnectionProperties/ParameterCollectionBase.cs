/*
 * Empty abstract base tying the provider's parameter collection to DbParameterCollection.
 */
using System.Data.Common;
namespace ConnectionProperties {
  public abstract class ParameterCollectionBase : System.Data.Common.DbParameterCollection {
    protected ParameterCollectionBase(){
    }
  }
}
