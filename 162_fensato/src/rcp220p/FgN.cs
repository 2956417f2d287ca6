/*
 * Adapts FRd to Rg for a source whose column list is fetched lazily from the FRX given at
 * construction, asking it with W(). Single values are read through the base hX.
 */
namespace rcp220p {
  internal sealed class FgN : FRd, Rg {
    public FgN ( FhL owner, string catalog, string name, FRX source ) : base ( owner, catalog, name, false, false ) {
      this . metadataSource = source;
    }
    private WaS[] columns;
    private readonly FRX metadataSource;
    public bool Ma ( ) {
      bool result = false;
      return result;
    }
    public bool MR ( ) {
      bool result = this . aj ( );
      return result;
    }
    public bool MM ( int column ) {
      bool result = e ( column );
      return result;
    }
    public WaS[] MF ( ) {
      WaS[] result;
      // A null or empty array counts as not loaded, so an empty answer is asked for again on every
      // call.
      bool loaded = columns != null && !( 0 == columns . Length );
      if ( !loaded ) {
        columns = this . metadataSource . hn ( W ( ) );
      }

      result = columns;
      return result;
    }
    public object MX ( int column ) {
      object value = this . hX ( column );
      return value;
    }
    public object lO ( int column, int type ) {
      object value = this . hX ( column );
      return value;
    }
    public int MO ( ) {
      // Stays 0 until MF has loaded the columns.
      int count = columns != null ? columns . Length : 0;
      return count;
    }
    public int MU ( ) {
      int count = - 1;
      return count;
    }
    public void ME ( by value ) {
    }
  }
}
