/*
 * Sets up an option map holding CQL_VERSION 3.0.0; hY writes a header through Fjy.R, then that
 * map.
 */
namespace rcp220p {

  // class for startup
  internal class Fgg : Fhm {
    private TRK<string, string> options;
    public Fgg ( byte version, short stream ) : base ( version, stream, 0x01 ) {
      this . options = new TRK<string, string> ( );
      this . options . N ( "CQL_VERSION", "3.0.0" );
    }
    public override void hY ( FhW writer ) {
      Fjy . R ( writer, B, 0, a, 0x01 );
      Fjy . gF ( writer, this . options );
    }
  }
}
