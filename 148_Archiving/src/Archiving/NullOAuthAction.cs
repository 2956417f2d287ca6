/*
 * Request handler whose Perform does nothing and whose name is empty.
 */
namespace Archiving {
  internal class NullOAuthAction : IRequestHandler {
    public virtual void Perform(IConnectionContext context) {
    }
    public string GetName() {
      string name = "";
      return name;
    }
  }
}
