namespace fpp240k {
  internal sealed class OsD : OOv {
    /// <summary>
    /// The string cast selects which base constructor overload receives the null.
    /// </summary>
    public OsD(object value) : base((string)null, value) {
    }

    protected internal override OLZ evM() {
      OLZ result = new OTK(false, this);
      return result;
    }
  }
}
