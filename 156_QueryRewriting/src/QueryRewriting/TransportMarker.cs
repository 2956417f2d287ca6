/*
 * Declares an empty internal class with no state and only a parameterless constructor.
 */
namespace QueryRewriting {
  internal class TransportMarker {
    public TransportMarker () {}
  }
}
