/*
 * Adds nothing to Sqq; its constructor passes both arguments unchanged.
 */
using sqe;
using sqF;
using f_j;
using sqJ.sqj;
using sqD;
using sqz.sqf;

namespace dyo150f
{
  internal class SqF :Sqq
  {
    public SqF(int i, string s) : base(i, s)
    {
    }
  }
}
