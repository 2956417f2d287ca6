/*
 * Moves one byte-array id. The writer form writes the constructor's array through evm.yr and adds
 * its length to K. The reader form takes 8 bytes from H; l returns the id.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFQ : cjx {
    private byte[] resultSetId;
    
    public cFQ(cdx reader) : base(10, reader) {
    }
    
    public cFQ(cdz writer, byte[] id) : base(10, writer) {
      resultSetId = id;
    }
    
    public override void cr() {
      // Exactly one field goes out, so evn is set rather than counted.
      evn = 1;
      evm.yr(resultSetId);
      K += resultSetId.Length;
    }
    
    public override void ch() {
      resultSetId = H.yh(8);
      C();
    }
    
    public byte[] l() {
      return resultSetId;
    }
  }
}
