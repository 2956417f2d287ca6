/*
 * Ends the held iterator at most once, clearing it so later calls do nothing.
 */
using MelmeTro;

namespace dwo240f
{
  internal class gqk : IA
  {
    public void Ag()
    {
      bool hasIterator = this.j != null;
      if (hasIterator)
      {
        this.j.End();
        this.j = null;
      }
    }

    public RSBIterator j;
  }
}
