/*
 * Static helpers that put an integer either into a cdl writer, by forwarding to one of its
 * methods, or straight into a byte array at a given offset. The array forms write the low byte
 * first, except I, which writes the high byte first. Callers must leave room for the bytes written
 * after offset.
 */
using System.Windows.Forms;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Driver.ODBCm.Core;
namespace calleVik {
  internal sealed class cFV {
    /// <summary>
    /// A private constructor leaves only the static members usable.
    /// </summary>
    private cFV() {
    }
    
    public static void n(cdl writer, int value) {
      writer.VV(value);
    }
    
    public static void R(byte[] buffer, int offset, int value) {
      // Only the low 8 bits are kept, so 0x1234 stores 0x34.
      buffer[offset] = (byte) (value & 0xFF);
    }
    
    public static void b(cdl writer, int value) {
      // b and n(cdl, int) both forward to VV; U and R(cdl, int) both forward to Vc.
      writer.VV(value);
    }
    
    public static void J(cdl writer, int value) {
      writer.Vy(value);
    }
    
    public static void O(cdl writer, int value) {
      writer.VX(value);
    }
    
    public static void U(cdl writer, int value) {
      writer.Vc(value);
    }
    
    public static void C(byte[] buffer, int offset, int value) {
      // Low byte first: 0x11223344 at offset 0 becomes 44 33 22 11, and -1 becomes FF FF FF FF.
      buffer[offset] = (byte) (0xFF & value);
      buffer[offset + 1] = (byte) (0xFF & (value >> 8));
      buffer[offset + 2] = (byte) (0xFF & (value >> 16));
      buffer[offset + 3] = (byte) (0xFF & (value >> 24));
    }
    
    public static void n(byte[] buffer, int offset, int value) {
      // Two bytes, low first: 0x0102 gives 02 01, and higher bits are dropped.
      buffer[offset] = (byte) (0xFF & value);
      buffer[offset + 1] = (byte) (0xFF & (value >> 8));
    }
    
    public static void I(byte[] buffer, int offset, int value) {
      // High byte first: 0x0102 gives 01 02, the reverse of the two-byte n.
      buffer[offset] = (byte) (0xFF & (value >> 8));
      buffer[offset + 1] = (byte) (0xFF & value);
    }
    
    public static void R(cdl writer, int value) {
      writer.Vc(value);
    }
    
    public static void d(byte[] buffer, int offset, int value) {
      buffer[offset] = (byte) (0xFF & value);
      buffer[offset + 1] = (byte) (0xFF & (value >> 8));
      buffer[offset + 2] = (byte) (0xFF & (value >> 16));
      buffer[offset + 3] = (byte) (0xFF & (value >> 24));
    }
    
    public static void g(cdl writer, long value) {
      writer.Ve(value);
    }
  }
}
