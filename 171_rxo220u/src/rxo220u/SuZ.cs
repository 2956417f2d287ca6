/*
 * Holds three strings; the shared instance R is set to "a", "b" and "c".
 */
namespace rxo220u
{
  internal class SuZ
  {
    public static SuZ R;

    public string E;
    public string A;
    public string v;

    static SuZ()
    {
      R = new SuZ();

      R.E = "a";
      R.A = "b";
      R.v = "c";
    }

    public SuZ()
    {
    }
  }
}
