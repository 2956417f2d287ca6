/*
 * Column description handed to cFh and passed on into cjV: four strings, four ints and a bool W
 * that starts as true.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFj {
    public string B;
    
    public string n;
    
    public int Q;
    
    public int R;
    
    public int K;
    
    public string G;
    
    public string J;
    
    public int y;
    
    public bool W = true;
    
    public cFj() {
    }
  }
}
