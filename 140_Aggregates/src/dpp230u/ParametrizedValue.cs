/*
 * Expression node holding an array of values; ox is false and oz gives GXh.Y().
 */
namespace dpp230u
{
  internal sealed class ParametrizedValue : GOF
  {

    private readonly GOF[] values;

    public ParametrizedValue(GOF[] b)
    {
      this.values = b;
    }

    public GOF[] Values()
    {
      GOF[] b = this.values;
      return b;
    }

    public override bool ox()
    {
      bool b = false;
      return b;
    }

    public override GXh oz()
    {
      GXh b = GXh.Y();
      return b;
    }

    public override object oN()
    {
      // The clone shares the same array, and DQ is empty here, so nothing else is copied.
      ParametrizedValue copy = new ParametrizedValue(this.values);
      copy.DQ(this);
      object obj = copy;
      return obj;
    }

    protected override void DQ(GOF b)
    {
    }
  }
}
