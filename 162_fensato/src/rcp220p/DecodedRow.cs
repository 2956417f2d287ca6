namespace rcp220p {
  // Holds one record of a CassResult
  internal class DecodedRow {
    public DecodedRow ( object[] values ) {
      this . values = values;
    }
    private object[] values;
    public object[] aZ ( ) {
      return this . values;
    }
  }
}
