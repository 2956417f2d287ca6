/*
 * Does nothing when it accepts a request and reports an empty identifier.
 */
namespace DataProvider {
  internal class NoOpAuthHandler : IIdentified {
    public virtual void Accept(RequestContext context) {
    }

    public string GetIdentifier() {
      return "";
    }
  }
}
