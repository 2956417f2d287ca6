/*
 * Converts date text as IF.UD of the value, times cza, plus W.
 */
namespace owo220a
{
internal sealed class Gop : GoL
{
  public override string JY(string value, GoU type)
  {
    if (value == null)
    {
      return null;
    }
    long ticks = IF.UD(value, 0L) * GoL.cza + GoL.W;
    return IF.Ur(ticks);
  }
}

}
