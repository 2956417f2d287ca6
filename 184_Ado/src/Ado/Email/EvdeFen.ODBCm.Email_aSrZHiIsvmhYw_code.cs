/*
 * Defines a sealed holder for two public integer counters, both starting at zero.
 */
namespace Ado.Email
{
  sealed class TallyState
  {
    public int Total;
    public int Index;
    public TallyState()
    {
    }
  }
}
