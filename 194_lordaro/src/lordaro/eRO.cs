/*
 * Declares delegate signatures and three plain structs nested in partial class eRO; nothing here
 * executes, the types only fix the shapes that callbacks and records must match. Each delegate
 * returns an int or nothing.
 */
using System.Data.Common;

namespace lordaro
{
  internal partial class eRO
  {
    public delegate int ssg(eRO.sYE handle, ref long value);
    public delegate int ssi(eRO.sYE handle, int value);
    /// <summary>
    /// The ref int result lets the callee hand a value back besides its int return.
    /// </summary>
    public delegate int ssj(eRO.svU source, string name, eRO.sYE handle, int flags, ref int result);
    public delegate int ssn(eRO.sYE handle, long value);
    public delegate void sso(eRO.sKE item);
    public delegate void ssp(object svu, string strInfo); 
    public delegate void sss(object sender);
    public delegate int sst(eRO.sYE handle, int value);
    public delegate void ssv(eRO.sKE item, int count, eRO.sKL[] entries);
    public delegate int ssw(eRO.sYE handle);
    public delegate int ssx(object sender);

    public struct svx {
      public int y;
      public eRO.sFM lie;
    }

    /// <summary>
    /// Because text is passed by ref, a handler can replace the caller's string outright.
    /// </summary>
    public delegate void sxA(ref string text);

    /// <summary>
    /// Copying this struct copies its fields, but k is an array reference, so both copies share one
    /// byte array.
    /// </summary>
    public struct sxC {
      public int l;
      public byte[] k;
      public long U;
      public uint V;
      public uint j;
      public ushort u;
      public ushort h;
      public ushort q;
      public ushort w;
    }

    public delegate int sxD(object sender);
    public delegate void sxE(object sender, long position, int length);
    public delegate void sxL(object sender, int code, string first, string second, string third, string fourth);
    public delegate int sxQ(object sender, int code, string name, int flags, string text);
    /// <summary>
    /// target is by ref, so a handler may swap what the caller's variable points to.
    /// </summary>
    public delegate void sxU(ref object target);
    public delegate void sxZ(object sender, string name, long value);
    public delegate void sxb(object sender, eRO.soM kind, int code, string text);
    public delegate int sxi(object sender, int value);
    public delegate void sxj(object sender, int code, string text);
    public delegate int sxn(object sender, long value, object first, object second);

    public struct sxs {
      public eRO.soM y;
      public string Y;
    }
  }
}
