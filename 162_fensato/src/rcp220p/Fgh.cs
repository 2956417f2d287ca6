namespace rcp220p {
  internal sealed class Fgh : DecodedValue {
    public object[] k;
    public Fgh ( int size ){
      k = new object[size];
    }
  }
}
