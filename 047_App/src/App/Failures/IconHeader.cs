/*
 * Default sequential layout keeps this order: a signed short, five unsigned shorts, then a uint.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;

  internal struct IconHeader {
    public short Left;
    public ushort Top;
    public ushort Width;
    public ushort Height;
    public ushort Flags;
    public ushort Reserved;
    public uint Size;
  }
}
