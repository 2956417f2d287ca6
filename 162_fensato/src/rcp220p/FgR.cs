namespace rcp220p {
  internal sealed class FgR : DecodedValue {
    public override string ToString ( ) {
      return "None";
    }
    public static DecodedValue aZ ( ) {
      DecodedValue value = instance;
      return value;
    }
    private static readonly FgR instance = new FgR ( );
    private FgR ( ) {
    }
  }
}
