/*
 * Static read helpers that forward to cdx's static buffer readers or to a cdV instance and return
 * the value unchanged. cFE reads its counts through Y. l and x both call cdx.b, and v and Y both
 * call GN, so each pair gives identical results.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFx {
    /// <summary>
    /// A private constructor leaves only the static members usable.
    /// </summary>
    private cFx() {
    }
    
    public static long F(byte[] buffer, int offset) {
      // F and U are the only helpers that return long; the rest return int.
      long result = cdx.p(buffer, offset);
      return result;
    }
    
    public static int l(byte[] buffer, int offset) {
      int result = cdx.b(buffer, offset);
      return result;
    }
    
    public static int x(byte[] buffer, int offset) {
      int result = cdx.b(buffer, offset);
      return result;
    }
    
    /// <summary>
    /// The cdV forms consume from the reader rather than taking an offset.
    /// </summary>
    public static int v(cdV reader) {
      int result = reader.GN();
      return result;
    }
    
    public static int Q(byte[] buffer, int offset) {
      int result = cdx.m(buffer, offset);
      return result;
    }
    
    public static int d(byte[] buffer, int offset) {
      int result = cdx.s(buffer, offset);
      return result;
    }
    
    public static int Y(cdV reader) {
      int result = reader.GN();
      return result;
    }
    
    /// <summary>
    /// n forwards to GT, whereas Y and v use GN.
    /// </summary>
    public static int n(cdV reader) {
      int result = reader.GT();
      return result;
    }
    
    public static long U(cdV reader) {
      long result = reader.GD();
      return result;
    }
    
    public static int H(cdV reader) {
      int result = reader.Gw();
      return result;
    }
  }
}
