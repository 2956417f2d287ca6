/*
 * Base for nodes that report a count and return values by name.
 */
namespace SecureStorage {
  internal abstract class AbstractNode {

    public abstract int GetCount();
    
    protected internal abstract object GetValues(string[] names);

  }
}
