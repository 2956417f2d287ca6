/*
 * Pairs a Kind number with a byte array. The RkV constructor takes Kind, then a length, then that
 * many bytes, in the same order Serialize writes them.
 */
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Windows.Forms;
namespace rso200I {
internal sealed class TypedBlob {
  internal TypedBlob(RkV h) {
    Kind=h.M();
    int m=h.M();Data=h.lQ(m);    }
  public TypedBlob() {
    Kind=0;    }
  public TypedBlob(int p,byte[] r) {
    Kind=p;
    Data=r;    }
  public byte[] Serialize() {
    Rkh h=new Rkh();
    h.GQ(Kind);
    // Null Data counts as length 0.
    int m=(Data==null) ? 0 : Data.Length;
    h.GQ(m);
    if(m>0) {
      h.t(Data);
      }
    return h.Y();    }
  public int Kind=0;
  public byte[] Data=RYW.o;  }
  }
