/*
 * A tDz subclass whose o method hands a string to D and then calls x.
 */
namespace cao220y {
  internal class tCf:tDz {
    public tCf():this(null) {
    }
    public tCf(tCx owner):base(owner) {
    }
    public void o(string value) {
      this.D(value);
      x();
    }
  }
}
