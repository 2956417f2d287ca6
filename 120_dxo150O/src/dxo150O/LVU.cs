/*
 * Coded rsb:break error built for a node, with a fixed message.
 */
namespace dxo150O;

internal sealed class LVU : LVE
{
  internal LVU(Lkm node)
    : base("rsb:break", "rsb:break can only be used within a loop or call.", node)
  {
  }
}
