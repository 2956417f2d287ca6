/*
 * Coded rsb:break error; LVC catches it to stop running children quietly.
 */
namespace dxo150O;

internal sealed class LVi : LVE
{
  public LVi(Lkm node)
    : base("rsb:break", "rsb:break can only be used within a loop or call.", node)
  {
  }
}
