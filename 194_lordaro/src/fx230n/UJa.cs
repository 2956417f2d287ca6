/*
 * Declares a set of delegate signatures and two plain value-type records inside a partial class,
 * plus a static helper that returns a constant. The delegates take handles, sender objects,
 * indexes, strings or byte buffers and mostly return int values; none of them are invoked here.
 */
using System;
namespace fx230n
{
   internal partial class UJa
   {
      public delegate void ku(BQP item); public delegate byte[] kV(sF state, byte[] data, uint flags, int count); public struct sw
      {
         /// <summary>
         /// Every field is public with no constructor, so a default sw holds zero numbers and a
         /// null meo until a caller assigns them. Being a struct, it is copied when assigned or
         /// passed by value.
         /// </summary>
         public int W; public byte[] meo; public long mep; public uint l; public uint G; public ushort meq; public ushort s; public ushort a; public ushort H;
      } public delegate void sC(object sender, long position, int count); public delegate void sh(object sender, BQO item, int code, string message); public delegate int kY(BBs handle, string name, int size, System.Text.StringBuilder buffer); public delegate int ke(BBs handle, string name, long value); public struct sY
      {
         /// <summary>
         /// A default sY holds null for both g and B.
         /// </summary>
         public BQO g; public string B;
      }  public delegate int sD(object sender, int code, string text, int detail, string extra); public delegate int kF(BBs handle, string name, long value); public delegate int kO(BBs handle, string name, long value); public delegate int kn(BQO item, ref string text, BYO options);
      public delegate int kP(BBs handle, int index, ref byte[] buffer); public delegate int kX(object sender, BBF item); public delegate void sj(object sender, int code, string message); public delegate void sk(object sender, string name, long value); public delegate int sZ(object sender); public delegate int km(object sender); public delegate int ki(BBs handle, IntPtr pointer);
      public delegate int su(object sender, int code); public delegate void sa(object sender, int code, string first, string second, string third, string fourth); public delegate int sX(object sender); public delegate int kL(BBs handle, int index); public delegate int kQ(BBs handle, int index, string text);
      /// <summary>
      /// Delegates with ref parameters, such as sn, kg and kt, let the assigned method overwrite
      /// the caller's variable instead of returning the value.
      /// </summary>
      public delegate int sV(object sender, long position, object first, object second); public delegate IntPtr kr(BBs handle, IntPtr pointer, string name); public delegate void sn(ref string text); public delegate int kg(BBs handle, ref double value); public delegate byte[] kZ(int size); public delegate int kt(BBs handle, ref long value);
      public delegate void kk(object sender); public delegate void kh(ref sF state); public delegate int kj(object sender); public delegate int kD(BQY source, int count, Bia[] items, long position); public delegate void ka(BBF item); public delegate void ks();
      public delegate void ss(ref object value); public delegate int kw(BBs handle, int index, ref string text);
   }
   internal static class UJH
   {
      /// <summary>
      /// Always returns false, because c is set to false and returned unchanged. Any caller testing
      /// x() therefore takes its false branch.
      /// </summary>
      public static bool x()
      {
         bool c = false; return c;
      }
   }
}
