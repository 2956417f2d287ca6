namespace rcp220p {
  // Holds one record of a CassResult
  internal class Fgj {
    public Fgj ( object[] values ) {
      this . values = values;
    }
    private object[] values;
    public object[] aZ ( ) {
      return this . values;
    }
  }
}
