/*
 * Supplies key columns for a connection: Dr stores the connection, and np returns a single Index
 * column in streaming mode, or JobId and Location otherwise.
 */
using System;

using dbo230h;

namespace dbo230h {
  internal sealed class dataTypeMapper : SEv, SKb {
    private YS connection;
    
    private static SZu[] indexColumns = new SZu[1]{new SZu("Index", 16, 30)};

    private static SZu[] jobColumns = new SZu[2]{new SZu("JobId", 16, 255), new SZu("Location", 16, 30)};

    public SZu[] np() {
      try {
        string mode = ExW.H(connection);
        if (mode.Equals("streaming")) {
          return indexColumns;
        }
        return jobColumns;
      } catch (PP) { }
      return indexColumns;
    }

    public void Dr(YS r) {
      this.connection = r;
    }
    
    public YS nS() {
      return connection;
    }
    
  }
}
