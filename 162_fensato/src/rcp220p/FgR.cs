namespace rcp220p {
  internal sealed class FgR : FgP {
    public override string ToString ( ) {
      return "None";
    }
    public static FgP aZ ( ) {
      FgP value = instance;
      return value;
    }
    private static readonly FgR instance = new FgR ( );
    private FgR ( ) {
    }
  }
}
