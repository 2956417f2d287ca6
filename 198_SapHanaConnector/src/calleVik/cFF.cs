/*
 * Plain holder of five int fields and one string; cFd reads its m field when sizing and writing
 * each parameter value.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFF {
    public int x;
    
    public int m;
    
    public int V;
    
    public string D;
    
    public int E;
    
    public int r;
    
    public cFF() {
    }
  }
}
