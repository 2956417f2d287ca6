namespace rcp220p {
  internal sealed class Fgh : FgP {
    public object[] k;
    public Fgh ( int size ){
      k = new object[size];
    }
  }
}
