/*
 * Holds one WCM value that is checked at construction and returns it unchanged, while equality and
 * hashing defer to that value.
 */
using System;


namespace rfo200D
{
  sealed class WoW : Wof
  {

    WCM number = null;

    //constructors
    public WoW( WCM value )
    {
      if ( value == null ) throw new NullReferenceException( "P is null" );

      // Any value whose U() is not exactly 1 throws before the field is set.
      if ( value.U() != 1 ) throw new ArgumentException( "P is not positive" );

      number = value;
    }

    //methods
    public int rN() { int result = number.s(); return result; }

    public WCM s() { WCM result = number; return result; }

    //Object
    public override bool Equals( object obj )
    {
      if ( null == obj ) return false;

      if ( object.ReferenceEquals( this, obj ) ) return true;

      if ( obj.GetType() != this.GetType() ) return false;

      return number.Equals( ( (WoW)obj ).number );
    }

    public override int GetHashCode()
    {
      // The hash comes from the wrapped value, which keeps it consistent with Equals.
      int hash = number.GetHashCode();
      return hash;
    }
  }
}
