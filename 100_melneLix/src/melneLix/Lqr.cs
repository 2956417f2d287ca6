/*
 * Exposes one factory method, i, which returns a null Lrq.
 */
namespace melneLix
{
  internal static class Lqr
  {
    public static Lrq i()
    {
      Lrq lrq = (Lrq) null;
      return lrq;
    }
  }
}
