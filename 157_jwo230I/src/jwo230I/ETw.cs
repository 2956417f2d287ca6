/*
 * Options shared by all cache levels: four ETE states that J resets together to Empty, plus name
 * lists and two flags.
 */
namespace jwo230I
{
  sealed internal class ETw
  {
    public ETE t = ETE.Empty;
    public ETE B = ETE.Empty;
    public ETE u = ETE.Empty;
    public ETE k = ETE.Empty;
    public string[] S;
    public Egl s;
    public bool g;
    public bool m;
    public void J()
    {
      t = ETE.Empty;
      B = ETE.Empty;
      u = ETE.Empty;
      k = ETE.Empty;
    }
  }
}
