/*
 * Abstract condition base that adds aE, aO and Uq and makes XF copy nothing.
 */
namespace rho230R
{
  public abstract class LBr : LBL, LiN {
    public abstract bool aE();
    public abstract void aO();
    public abstract void Uq(Lij visitor);
    protected override void XF(LBL source)
    {
    }
    protected LBr()
    {
    }
  }
}
