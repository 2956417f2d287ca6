/*
 * Writes one row of parameter values, pairing each value with the cFF at the same index and
 * passing that cFF's m to cFp. g must supply the values before cr runs. b checks ahead of time
 * whether a row fits in what evm reports.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFd : cjx {
    private object[] values;
    
    private cFF[] parameters;
    
    public cFd(cdz writer, cFF[] parameterInfo) : base(32, writer) {
      parameters = parameterInfo;
    }
    
    public void g(object[] newValues) {
      values = newValues;
    }
    
    public override void cr() {
      for (int i = 0; i < values.Length; i++) {
        // Values and parameters are matched by index, so parameters needs at least as many entries
        // as values. evn rises once per row, not once per value.
        K += cFp.t(parameters[i].m, values[i], evm);
      }
      evn++;
    }
    
    public override void ch() {
    }
    
    public bool b(object[] rowValues) {
      int remaining = evm.F();
      remaining -= I();
      if (remaining < 0) {
        return false;
      }
      for (int i = 0; i < rowValues.Length; i++) {
        int size = cFp.a(parameters[i].m, rowValues[i], evm);
        if (remaining < size) {
          return false;
        }
        remaining -= size;
      }
      // Trace: F()=100 and I()=20 leave 80. Sizes 30 and 40 leave 10, giving true. Sizes 30 and 50
      // leave 0, giving false, because some space must remain.
      return remaining > 0;
    }
  }
}
