/*
 * Builds a 16-byte block transform that fills two tables from the key once, in the constructor,
 * then reuses them on every block call.
 */
using System.Security.Cryptography;

namespace fi220i {
sealed class TwofishTransform : QHH {
  uint[] roundKeys = new uint[40], sBoxes = new uint[1024];
  internal TwofishTransform( byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize ) : base( iv, 16, 16, mode, padding, feedbackSize ) { QZo.W( key, roundKeys, sBoxes ); dsw = dsx = true; }
  /// <summary>
  /// CFB and OFB send dtb through QZo.p, while every other mode sends it through QZo.R, both with
  /// the same two tables.
  /// </summary>
  protected override void ww() { bool b = dtd != CipherMode.CFB && dtd != CipherMode.OFB; if ( !b ) QZo.p( dtb, roundKeys, sBoxes );  else QZo.R( dtb, roundKeys, sBoxes ); }
}
}
