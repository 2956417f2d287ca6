/*
 * Three byte fields followed by a 16-byte array that marshals inline at a fixed size.
 */
namespace App.Failures {
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  internal struct ColorEntry {
    public byte Red;
    public byte Green;
    public byte Blue;
    [MarshalAs(UnmanagedType.ByValArray,SizeConst = 16)]
    public byte[] Palette;
  }
}
