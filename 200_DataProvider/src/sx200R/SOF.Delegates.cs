/*
 * Declares delegate types nested in the partial class SOF, and six of the eight take an hD as
 * their first argument.
 */
using System;

namespace sx200R
{
  partial class SOF
  {
    public delegate void qh (aai p0);
    /// <summary>
    /// The ref parameter lets a handler give a new string back to its caller.
    /// </summary>
    public delegate int tx (hD p0, int p1, ref String p2);
    public delegate byte[] zb (ko p0, byte[] p1, uint p2, int p3);
    public delegate int ql (hD p0, int p1, String p2);
    public delegate int sz (hD p0, int p1);
    public delegate int ue (hD p0, String p1, long p2);
    public delegate int rz (hD p0, nint p1);
    public delegate nint rs (hD p0, nint p1, String p2);
  }
}
