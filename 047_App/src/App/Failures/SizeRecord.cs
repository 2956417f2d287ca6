/*
 * Three unsigned 16-bit fields, Cx, Cy and Extent, in that order.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal struct SizeRecord {
    public ushort Cx;
    public ushort Cy;
    public ushort Extent;
  }
}
