/*
 * Declares nine delegate signatures and two field-only structs inside part of the partial class
 * ewR; nothing here runs logic, so other code supplies the handlers and fills the fields.
 */
namespace bj220M
{
  internal partial class ewR
  {
    public delegate void xT(
      object object0,
      int int0,
      string string0,
      string string1,
      string string2,
      string string3);

    /// <summary>
    /// The ref parameter lets a handler replace the caller's string.
    /// </summary>
    public delegate void xZ(ref string string0);

    public delegate int fu(object object0, int int0, string string0, int int1, string string1);

    public delegate void fs(object object0, long long0, int int0);

    public delegate int fr(object object0, long long0, object object1, object object2);

    public delegate int xc(object object0);

    public delegate void xe(object object0, ewR.Zh eR, int int0, string string0);

    public delegate int xx(object object0, int int0);

    public delegate int my(ewR.ZI zI, ref long long0);

    /// <summary>
    /// Copies of xJ share the gjn array, since only its reference is copied.
    /// </summary>
    public struct xJ
    {
      public int D;
      public byte[] gjn;
      public long gjo;
      public uint gjp;
      public uint h;
      public ushort gjq;
      public ushort gjr;
      public ushort S;
      public ushort R;
    }

    public struct xK
    {
      public ewR.Zh V;
      public string G;
    }
  }
}
