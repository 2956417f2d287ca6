/*
 * Immutable expression node holding a flag, an expression and one or two field properties; it
 * reports ox as false and oz as GXh.Y(), and oN clones the expression and both properties.
 */
namespace dpp230u
{
  internal sealed class FieldValue : GOF
  {
    private readonly bool flag;

    private readonly FieldProperty first;

    private readonly FieldProperty second;

    private readonly GOF expression;

    public FieldValue(bool b, GOF c, FieldProperty e, FieldProperty g)
    {
      this.flag = b;
      this.expression = c;
      this.first = e;
      this.second = g;
    }

    public override bool ox()
    {
      bool result = false;
      return result;
    }

    public override GXh oz()
    {
      GXh result = GXh.Y();
      return result;
    }

    public override object oN()
    {
      // Only second may be null, so it alone is guarded; expression and first are cloned without a
      // null check.
      FieldValue copy = new FieldValue(this.flag, (GOF)this.expression.oN(), (FieldProperty)this.first.oN(), (this.second != null) ? ((FieldProperty)this.second.oN()) : null);
      object result = copy;
      return result;
    }

    protected override void DQ(GOF b)
    {
    }

    public bool Flag()
    {
      bool result = this.flag;
      return result;
    }

    public FieldProperty Second()
    {
      FieldProperty result = this.second;
      return result;
    }

    public FieldProperty First()
    {
      FieldProperty result = this.first;
      return result;
    }

    public GOF Expression()
    {
      GOF result = this.expression;
      return result;
    }
  }
}
