/*
 * Adds nothing to Sqq; three constructors forward to base ones, the parameterless one passing
 * zero.
 */
using sqe;
using sqF;
using f_j;
using sqJ.sqj;
using sqD;
using sqz.sqf;

namespace dyo150f
{
  internal class Sqc : Sqq
  {
    public Sqc()
      : base(0)
    {
    }


    public Sqc(int i, string s)
      : base(i, s)
    {
    }

    public Sqc(string s)
      : base(s)
    {
    }
  }
}
