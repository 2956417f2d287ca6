/*
 * An empty class with no state and only a public parameterless constructor.
 */
#pragma warning disable 1591

namespace QueryRewriting {
  internal class DefaultHandler {
    public DefaultHandler() {
    }
  }
}
