/*
 * Three 16-bit fields: a signed X, then unsigned Y and Z.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal struct PointRecord {
    public short X;
    public ushort Y;
    public ushort Z;
  }
}
