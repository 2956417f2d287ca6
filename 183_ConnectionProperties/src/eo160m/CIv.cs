using System;
namespace eo160m {
/// <summary>
/// Holds one cached result row and a per-column flag array. A flag of 1 marks a column written
/// through x. All flags start at 0, even when rowData already holds values.
/// </summary>
internal class CIv
{
    private System.Object[] FRowData;
    private byte[] FRowDataFlags;
    // Connection to use to convert column data to designated type
    private CIK FCvConnection;
    
    public CIv(CIK cvConn, System.Object[] rowData)
    {
       FCvConnection = cvConn;
      FRowData = rowData;
      FRowDataFlags = new byte[rowData.Length];
    }
    
    // Returns true if a value has been stored for the given column,
    // false otherwise
    public bool c(int colIndex)
    {
       bool rv;
      // Out-of-range indexes, including negatives, report false instead of throwing.
      if( colIndex > -1 && colIndex < FRowDataFlags.Length )
      {
        rv = FRowDataFlags[colIndex] == 1;
      }
      else
      {
        rv = false;
      }
      return rv;
    }
    
    /// <summary>
    /// F reads FRowData whatever the flags say. A null value or dataType -1 skips conversion, and
    /// unlisted type codes also return the value unchanged. An out-of-range index throws HK, unlike
    /// c and x.
    /// </summary>
    public object F(int colIndex, int dataType)
    {
       object rv;
      if( colIndex > -1 && colIndex < FRowDataFlags.Length )
      {
        object val = FRowData[colIndex];
        if( val == null || dataType == -1 )
        {
          rv = val;
          //Return the data as-is
        }
        else 
        {
          // Convert to the designated type
          CBS cvConn = FCvConnection.t();
          // Each typed read calls the connection's t() again, so the connection must still be
          // usable while the row is read.
          switch( dataType )
                    {
                        case 3: // CHAR
                            rv = cvConn.m(val, false);
                            break;
                        case 2: // DECIMAL
                            rv = cvConn.Y(val, 0);
                            break;
                        case 10: // LONG
                            rv = cvConn.g(val, 0);
                            break;
                        case 11: // SHORT
                            rv = cvConn.O(val, 0);
                            break;
                        case 12: // DATETIME
                            rv = cvConn.I(val, 0L);
                            break;
                        case 8: // DOUBLE
                            rv = cvConn.j(val, 0.0);
                            break;
                        case 15: // FLOAT
                            rv = cvConn.K(val, 0.0f);
                            break;
                        case 16: // BOOLEAN
                            rv = cvConn.b(val, null);
                            break;
                        case 5: // In BLOB data (or any other long data), the source column holds a byte array.
                                // To convert that to blob column means we only have to convert the byte[] to a byte[]
                            rv = cvConn.x(val, (Hr)null);
                            break;
                        default:
                            rv = val;
                            break;
                  }
        }
      }
      else
      {
        throw new HK("ResultSetCacheRow", CyE.F("Index out of range: The index must be between 1 and {0}.", new System.Object[]{colIndex}));
      }
      return rv;
    }
    
    /// <summary>
    /// Out-of-range writes are ignored silently. An in-range write sets the column's flag, so c
    /// then reports it as stored.
    /// </summary>
    public void x(int colIndex, object val)
    {
       if( colIndex > -1 && colIndex < FRowData.Length )
      {
        FRowData[colIndex] = val;
        FRowDataFlags[colIndex] = 1;
      }
    }
}
}
