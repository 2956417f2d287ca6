namespace rcp220p {
  internal sealed class DecodedSet : DecodedValue {
    public object[] k;
    public DecodedSet ( int size ){
      k = new object[size];
    }
  }
}
