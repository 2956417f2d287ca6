/*
 * One shared instance, returned by aZ and printing as None, fills the tuple slots that Fgy finds
 * no bytes for.
 */
namespace rcp220p {
  internal sealed class MissingTupleElement : DecodedValue {
    public override string ToString ( ) {
      return "None";
    }
    public static DecodedValue aZ ( ) {
      DecodedValue value = instance;
      return value;
    }
    private static readonly MissingTupleElement instance = new MissingTupleElement ( );
    private MissingTupleElement ( ) {
    }
  }
}
