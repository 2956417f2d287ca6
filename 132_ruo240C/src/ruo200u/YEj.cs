/*
 * Encodes and decodes a SEQUENCE made of a version v, eight WQR values from T through j, and an
 * optional YEt list M. Pr reads the nine required members in order and returns early at the first
 * member whose y flag is false. It then decides once whether M is present by comparing the value p
 * gives at the current offset with 48. It reads M only when M is present, and always finishes
 * through K after j.
 */
namespace ruo200u
{
  internal sealed class YEj : WQW
  {
    internal YWz v = new YWz();
    internal WQR T = new WQR();
    internal WQR Y = new WQR();
    internal WQR w = new WQR();
    internal WQR e = new WQR();
    internal WQR d = new WQR();
    internal WQR m = new WQR();
    internal WQR r = new WQR();
    internal WQR j = new WQR();
    internal YEt M = new YEt();

    /// <summary>
    /// Once this flag is set, later Pr calls on the same instance keep M's presence setting and do
    /// not peek again.
    /// </summary>
    private bool optionalChecked = false;

    public YEj() :
      base()
    {
      this.ebw = 48;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      this.v.JV(content);
      this.T.JV(content);
      this.Y.JV(content);
      this.w.JV(content);
      this.e.JV(content);
      this.d.JV(content);
      this.m.JV(content);
      this.r.JV(content);
      this.j.JV(content);

      if (this.M.O())
      {
        // When present, the optional sequence is written under its SEQUENCE tag 48.
        this.M.M(48);
        this.M.JV(content);
      }

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.v.PJ(data, offset);

      if (!this.v.y)
        return offset;

      offset = this.T.PJ(data, offset);

      if (!this.T.y)
        return offset;

      offset = this.Y.PJ(data, offset);

      if (!this.Y.y)
        return offset;

      offset = this.w.PJ(data, offset);

      if (!this.w.y)
        return offset;

      offset = this.e.PJ(data, offset);

      if (!this.e.y)
        return offset;

      offset = this.d.PJ(data, offset);

      if (!this.d.y)
        return offset;

      offset = this.m.PJ(data, offset);

      if (!this.m.y)
        return offset;

      offset = this.r.PJ(data, offset);

      if (!this.r.y)
        return offset;

      offset = this.j.PJ(data, offset);

      if (!this.j.y)
        return offset;

      if (!this.optionalChecked)
      {
        // When no bytes follow j, decoding still ends through K, just as it does on the full path,
        // but the flag stays unset.
        if (offset >= data.Length)
          return this.K(data, offset);

        this.CheckOptional(data, offset);
      }

      if (this.M.O())
      {
        offset = this.M.PJ(data, offset);
      }

      offset = this.K(data, offset);
      return offset;
    }

    private void CheckOptional(byte[] data, int offset)
    {
      // Only a peeked 48 changes M's state. Any other value leaves M's presence as it was instead
      // of clearing it.
      if (this.p(data, offset) == 48)
      {
        this.M.D(true);
      }

      optionalChecked = true;
    }
  }
}
