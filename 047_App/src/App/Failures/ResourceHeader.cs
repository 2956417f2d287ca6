/*
 * A uint, two unsigned shorts and an 8-byte array that marshals inline at a fixed size.
 */
namespace App.Failures {
  using System;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  internal struct ResourceHeader {
    public uint Identifier;
    public ushort Kind;
    public ushort Version;
    [MarshalAs(UnmanagedType.ByValArray,SizeConst = 8)]
    public byte[] Signature;
  }
}
