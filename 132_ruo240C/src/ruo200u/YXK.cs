/*
 * Writes an encoding built directly from r, q and J, with no member elements and no Pr. The
 * version written first depends on whether J is present.
 */
namespace ruo200u
{
  internal sealed class YXK : WQW
  {
    internal string r;
    internal byte[] q;
    internal byte[] J;

    public YXK() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      bool hasExtra = J != null && J.Length > 0;
      // For example, a null or empty J gives version 0 and no trailing part, while any non-empty J
      // gives version 1 and J is written with 129.
      int version = hasExtra ? 1 : 0;

      WQM content = new WQM();

      content.Hu();
      content.F(version);
      content.Hu();
      content.c(this.r);
      content.Ha();
      content.Yj(4);
      content.Y(this.q, 4);
      content.Hx();

      if (hasExtra)
        content.Y(this.J, 129);

      content.Ha();
      output.O(content.HR());
    }
  } // class YXK
}
