/*
 * Encodes and decodes a SEQUENCE made of an identifier S, an optional element feh and a WQH value
 * fei. Pr reads S first. It then decides once whether feh is present by comparing the value p
 * gives at the current offset with 1, reads feh when it is present, then reads fei and finishes
 * through K.
 */
namespace ruo200u
{
  internal sealed class YEH : WQW
  {
    internal WQb S = new WQb();
    internal WQW feh = new WQW();
    internal WQH fei = new WQH();

    private bool optionalChecked = false;

    public YEH() :
      base()
    {
      this.ebw = 48;
      // feh is given 1 through M. CheckOptional compares against this same value to detect feh.
      this.feh.M(1);
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.S.JV(content);

      if (this.feh.O())
      {
        this.feh.JV(content);
      }

      this.fei.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.S.PJ(data, offset);

      if (!this.S.y)
        return offset;

      if (!this.optionalChecked)
      {
        // When no bytes follow S, Pr returns here, so neither feh nor fei is read.
        if (offset >= data.Length)
          return offset;

        this.CheckOptional(data, offset);
      }

      if (this.feh.O())
      {
        offset = this.feh.PJ(data, offset);
      }

      offset = this.fei.PJ(data, offset);
      if (!this.fei.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }

    private void CheckOptional(byte[] data, int offset)
    {
      if (this.p(data, offset) == 1)
      {
        this.feh.D(true);
      }
      else
      {
        this.feh.D(false);
      }

      this.optionalChecked = true;
    }
  }
}
