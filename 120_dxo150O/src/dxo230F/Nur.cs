/*
 * Forwards each call to M, except that Wh runs the base Wh first, and mUs first hands any nonzero
 * pending jyn to v, Y and M before forwarding.
 */
namespace dxo230F
{
  sealed class Nur : Nus, NuL
  {
    public void mUg( bool value )
    {
      M.mUg( value );
    }

    public void mUk( bool value )
    {
      M.mUk( value );
    }

    public override void Wh()
    {
      base.Wh();
      M.Wh();
    }

    public void mUs( NuH section )
    {
      bool nothingPending = jyn == 0;
      if( nothingPending )
      {
      }
      else
      {
        // Nonzero jyn goes to v.K, Y.r and M.mUd, then M.B runs and jyn is zeroed. Unless jyn is
        // set again, a later mUs skips this block rather than passing the same value twice.
        v.K( jyn );
        Y.r( jyn );
        M.mUd( jyn );
        M.B();
        jyn = 0;
      }

      M.mUs( section );
    }

    public void sT( byte[] buffer, int offset, int count )
    {
      M.sT( buffer, offset, count );
    }

    public void LX( int value )
    {
      M.LX( value );
    }

    public void mUX( int value )
    {
      M.mUX( value );
    }

    public void mkN()
    {
      M.mkN();
    }

    public void mkW()
    {
      M.mkW();
    }

    public void mUU( string text )
    {
      M.mUU( text );
    }

    public void mUd( long value )
    {
      M.mUd( value );
    }
  }
}
