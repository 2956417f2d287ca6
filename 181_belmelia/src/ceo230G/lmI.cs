/*
 * Implements the members of dS and de as no-ops: every method returns without effect except the r
 * overload taking a byte array, which sets the first entry of its flag array to true.
 */
namespace ceo230G {
using ceo230;
using System.Data.SqlTypes;
using Microsoft.Win32.SafeHandles;

  internal sealed class lmI : dS, de {
#region abstract Code
    public void aC(int a, string b) { }
    public void U(string a, int b, string c) { }
    public void aa(int a, string b) { }
    public void x(int a) { }
    public void ak(int a, string b) { }
    public void aL(string a, string b) { }
    public void o(int a, string b, string c) { }
    public void ar(string a, bool[] b) { }
#endregion
#region Code

    public void k(
        string a,
        string b,
        string c,
        string g,
        string h,
        bool i
    ) {
    }
    public void r(
        byte[] a,
        string b,
        string c,
        string g,
        bool[] h
    ) {
        // The caller sees this through its own array; an empty h throws IndexOutOfRangeException
        // and a null h throws NullReferenceException.
        h[0] = true;
    }
    public void z(
        string a
    ) {
    }
    public void aC(
        int a
    ) {
    }
    public void F(
        string a,
        int b,
        string c
    ) {
    }
    public void r(
        int a,
        long b,
        int c,
        byte[] g
    ) {
    }
#endregion
  }
}
