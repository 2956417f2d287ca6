/*
 * Starts a request with dz, then the x hook, then yf.v. The empty sT override means no components
 * are created here.
 */
using System.Net.Sockets;
using bj200m;
using geo200m;
using EvdeFen.ODBCm;
namespace bj200m
{
  internal abstract class AAp : AAd, Ve
  {
    public virtual void QQ(Ucf context)
    {
      dz(context);
      x();
      yf.v(context, new UgZ<string, UOL>(), new object());
    }
    public override void sT()
    {
    }
    public virtual void x()
    {
    }
    public string QL()
    {
      string result = "";
      return result;
    }
    protected AAp()
    {
    }
  }
}
