/*
 * Pairs two strings with a set d; H matches two instances when both sets are non-empty and either
 * f is equal or every entry of d is also in r.d.
 */
using System;

namespace jwo230I
{
  internal sealed class DlR
  {
    public readonly string U;
    public readonly string f;
    public readonly Egx<string> d;


    public DlR( string a, string t )
    {
      U = a;
      f = t;
      d = new Egx<string>();
    }
    

    public bool H( DlR r )
    {
      if ( d.cE() == 0 || r.d.cE() == 0 ) return false;
      if ( f.Equals( r.f ) ) return true;

      foreach ( string op in d )
      {
        if ( ! r.d.Contains( op ) ) return false;
      }
      return true;
    }


  }

}
