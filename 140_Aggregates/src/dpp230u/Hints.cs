/*
 * Immutable holder of a hint kind and two hint values, set once by the constructor and returned
 * unchanged by the accessors.
 */
namespace dpp230u
{
  public sealed class Hints
  {
    private readonly Gha kind;
    private readonly Ghp first;
    private readonly Ghp second;

    public Hints(Gha b, Ghp c, Ghp e)
    {
      kind = b;
      this.first = c;
      this.second = e;
    }

    public Ghp First()
    {
      Ghp result = this.first;
      return result;
    }

    public Ghp Second()
    {
      Ghp result = this.second;
      return result;
    }

    public Gha Kind()
    {
      Gha result = kind;
      return result;
    }
  }
}
