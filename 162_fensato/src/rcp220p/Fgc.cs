/*
 * Presents an Fgb as an FPz by forwarding each override to one source call. hC is true when
 * source.B() is positive, and hl passes a new count-sized buffer to source.f and then discards it.
 */
namespace rcp220p {
  internal class Fgc : FPz {
    private Fgb source;
    public override void ag ( ) {
      this . source . l ( );
    }
    public override void ap ( ) {
      this . source . d ( );
    }
    public override void hw ( int value ) {
      this . source . b ( value );
    }
    public override int aq ( ) {
      int available = this . source . B ( );
      return available;
    }
    public override bool hC ( ) {
      bool hasData = this . source . B ( ) > 0;
      return hasData;
    }
    public override void hl ( int count ) {
      byte[] skipped = new byte[count];
      this . source . f ( skipped, count );
    }
    public override int Xw ( byte[] buffer, int offset, int count ) {
      int read = this . source . O ( buffer, offset, count );
      return read;
    }
  }
}
