/*
 * An empty class with only a parameterless constructor; it holds no state.
 */
namespace ljo230d {
  class Cov {
    public Cov() { }
  }
}
