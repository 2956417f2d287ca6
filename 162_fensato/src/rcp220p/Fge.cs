/*
 * Fronts an FgK that starts as an FgS for the given host and port, and forwards most calls to it
 * unchanged. T(true) replaces it with a new FgL carrying the same host and port. The FgL-only
 * setters P, c(int), N, D, m, L and Q do nothing until that swap has happened, so T(true) must
 * come first. A later T(true) starts over with a fresh FgL, and T(false) leaves the current one in
 * place.
 */
namespace rcp220p {
  internal class Fge {
    private FgK inner;
    private string host;
    private int port;
    public Fge ( string host, int port ) {
      this . host = host;
      this . port = port;
      this . inner = new FgS ( host, port );
    }
    /// <summary>
    /// Only a gT is used: each string from ST.oG is passed to inner.hI and its result dropped; any
    /// other value is ignored.
    /// </summary>
    public void y ( gO value ) {
      if ( value is gT ) {
        Wjh<string> items = ST . oG ( ( gT )value );
        using ( TQO<string> enumerator = items . y ( ) ) {
          while ( enumerator . MoveNext ( ) ) {
            string item = enumerator . Current;
            this . inner . hI ( item );
          }
        }
      }
    }
    /// <summary>
    /// Builds the new FgL from the host and port kept in fields; settings made on the previous
    /// inner are not carried over.
    /// </summary>
    public void T ( bool value ) {
      bool off = !value;
      if ( !off ) {
        this . inner = new FgL ( );
        this . inner . al ( host );
        this . inner . aY ( port );
      }
    }
    public void P ( string value ) {
      // Skips silently while inner is still the FgS from the constructor.
      bool other = !( this . inner is FgL );
      if ( !other ) {
        ( ( FgL )this . inner ) . W ( value );
      }
    }
    public void c ( int value ) {
      bool other = !( this . inner is FgL );
      if ( !other ) {
        ( ( FgL )this . inner ) . b ( value );
      }
    }
    public void N ( string value ) {
      bool other = !( this . inner is FgL );
      if ( !other ) {
        ( ( FgL )this . inner ) . s ( value );
      }
    }
    public void D ( string value ) {
      bool other = !( this . inner is FgL );
      if ( !other ) {
        ( ( FgL )this . inner ) . i ( value );
      }
    }
    public void m ( string value ) {
      bool other = !( this . inner is FgL );
      if ( !other ) {
        ( ( FgL )this . inner ) . H ( value );
      }
    }
    public string f ( string value ) {
      string result = this . inner . hI ( value );
      return result;
    }
    public void v ( int value ) {
      this . inner . hV ( value );
    }
    public void c ( int code, string first, string second, string third ) {
      this . inner . YX ( code, first, second, third );
    }
    /// <summary>
    /// Unlike c(code, ...), which reaches any inner through YX, this reaches only an FgL.
    /// </summary>
    public void L ( int code, string first, string second, string third ) {
      bool other = !( this . inner is FgL );
      if ( !other ) {
        ( ( FgL )this . inner ) . k ( code, first, second, third );
      }
    }
    public void Q ( string value ) {
      bool other = !( this . inner is FgL );
      if ( !other ) {
        ( ( FgL )this . inner ) . L ( value );
      }
    }
    public void i ( string value ) {
      this . inner . ht ( value );
    }
    public void z ( aX value ) {
      this . inner . hj ( value );
    }
    public void hy ( string value ) {
      this . inner . hh ( value );
    }
    public void hh ( FRh value ) {
      this . inner . ha ( value );
    }
    public void hT ( byte[] value ) {
      this . inner . hR ( value );
    }
    public void hP ( string value ) {
      this . inner . hC ( value );
    }
    public void hc ( string value ) {
      this . inner . hF ( value );
    }
    public void hN ( int value ) {
      this . inner . hO ( value );
    }
    public void hS ( string value ) {
      this . inner . hU ( value );
    }
    public void hj ( string value ) {
      this . inner . hd ( value );
    }
    public void hD ( int value ) {
      this . inner . hZ ( value );
    }
    public bool A ( ) {
      bool result = this . inner . aZ ( );
      return result;
    }
    public void hm ( bool value ) {
      this . inner . aw ( value );
    }
    public void k ( ) {
      this . inner . Rw ( );
    }
    public void W ( ) {
      this . inner . RX ( );
    }
    public void x ( ) {
      this . inner . RE ( );
    }
  }
}
