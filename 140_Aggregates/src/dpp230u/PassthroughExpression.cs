/*
 * Expression node carrying raw text; unlike the other value nodes here it reports ox as true, with
 * oz giving GXh.Y().
 */
namespace dpp230u
{
  internal class PassthroughExpression : GOF
  {
    private readonly string text;

    public PassthroughExpression(string b)
    {
      this.text = b;
    }

    public override bool ox()
    {
      bool result = true;
      return result;
    }

    public override GXh oz()
    {
      GXh result = GXh.Y();
      return result;
    }

    public override object oN()
    {
      // The clone copies only the text and does not call DQ.
      object result = new PassthroughExpression(this.text);
      return result;
    }

    protected override void DQ(GOF b)
    {
    }

    public string Text()
    {
      string result = this.text;
      return result;
    }
  }
}
