/*
 * Stores a long position in its own field when E is null, otherwise through E at b plus 8, and
 * steps b forward in 12-unit records.
 */
namespace App.Files {
internal sealed class RecordCursor
: RecordBase
{

  public RecordCursor ( RecordSource source , int offset ) : base ( source , offset )
  {
  }

  public RecordCursor ( )
  {
  }
  public long GetPosition ( )
  {
    long RetVal;
    if ( this . E == null )
    {
      RetVal = this . position;
    }
    else
    {
      RetVal = this . E . o ( this . b + ( long ) 8 ) ;
    }
    return RetVal;
  }

  /// <summary>
  /// Used only while E is null.
  /// </summary>
  private long position;
  public void SetPosition ( long x )
  {
    if ( this . E == null )
    {
      this . position = x;
    }
    else
    {
      this . E . B ( this . b + ( long ) 8 , x ) ;
    }
  }

  /// <summary>
  /// Example: b 24 with count 2 becomes 48, which is returned.
  /// </summary>
  public int Advance ( int count )
  {
    this . b = this . b + count * 12 ;
    return this . b;
  }

  public static RecordReader CreateReader ( RecordCursor cursor )
  {
    return new RecordReader ( cursor . E , cursor . b ) ;
  }
}
}
