/*
 * Writes an encoding built directly from the WSa value M, with no member elements and no Pr. It
 * builds a header from WSz.Q and M.a(), then a body holding 1 and dsn. Both are wrapped after the
 * value 0.
 */
namespace ruo200u
{
  internal sealed class YEa : WQW
  {

    internal WSa M;

    public YEa() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM header = new WQM();
      header.HG();
      header.c(WSz.Q);
      header.c(this.M.a());

      WQM body = new WQM();
      body.HG();
      body.F(1);
      body.Y(this.M.dsn, 4);

      // The part tagged 161 is added only when dso and dsp are both non-null and non-empty.
      // Otherwise the body ends after dsn.
      if (this.M.dso != null && this.M.dsp != null && this.M.dso.Length > 0 && this.M.dsp.Length > 0)
      {
        byte[] keyData = this.M.M(false);

        WQM tagged = new WQM();
        tagged.Yj(161);
        tagged.MM(keyData, 3);
        tagged.Hx();

        body.Yw(tagged);
      }

      WQM result = new WQM();
      result.HG();
      result.F(0);
      result.O(header.HR());
      result.Y(body.Hi(), 4);

      output.O(result.HR());
    }
  }
}
