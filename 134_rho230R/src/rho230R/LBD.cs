/*
 * Holds a Lzy reference that J returns and P replaces, along with two nullable strings, one string
 * and a flag.
 */
namespace rho230R
{
  public class LBD {
    private Lzy origin = null;
    public string r = null;
    public string w = null;
    public string X = "";
    public bool Q = true;
    public LBD(Lzy source) {
      origin = source;
    }
    public Lzy J() {
      Lzy returnValue = origin;
      return returnValue;
    }
    public void P(Lzy source) {
      origin = source;
    }
  }
}
