/*
 * Encodes and decodes a SEQUENCE made of a version S that starts at 1, then fdx and fdy, an
 * optional fdz under tag 160, an optional fea under tag 161, and finally the YEu set feb. Pr reads
 * the members in that order and feeds each returned offset into the next read. It returns early at
 * the first member whose y flag is false. Whether each optional member is present is decided by
 * comparing the value p gives at the current offset with its tag. Each decision is recorded in a
 * checked flag, so it is made at most once per instance.
 */
namespace ruo200u
{
  internal sealed class YEF : WQW
  {
    internal YWz S = new YWz();
    internal YYa fdx = new YYa();
    internal YYb fdy = new YYb();
    internal YYQ fdz = new YYQ();
    internal WQY fea = new WQY();
    internal YEu feb = new YEu();
    /// <summary>
    /// After this flag is set, later Pr calls on the same instance keep the existing presence
    /// setting of fdz and do not peek again.
    /// </summary>
    private bool firstOptionalChecked = false;
    private bool secondOptionalChecked = false;

    public YEF() :
      base()
    {
      this.ebw = 48;
      S.S = 1;
      this.fdz.ebw = 160;
      // fea starts marked D(false), and JV writes it only while O() is true.
      this.fea.D(false);
    }

    /// <summary>
    /// This constructor matches the default one except that fdy is built from source. C# still runs
    /// the parameterless base constructor implicitly.
    /// </summary>
    public YEF(YFi source)
    {
      this.fdy = new YYb(source);
      this.ebw = 48;
      S.S = 1;
      this.fdz.ebw = 160;
      this.fea.D(false);
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      // The version is written as decoded or set; new instances start at version 1.
      this.S.JV(content);
      this.fdx.JV(content);
      this.fdy.JV(content);

      if (this.fdz.O())
      {
        // Retagging to 160 before writing makes the output carry the value that CheckFirstOptional
        // looks for on decoding.
        this.fdz.M(160);
        this.fdz.JV(content);
      }

      if (this.fea.O())
      {
        this.fea.M(161);
        this.fea.JV(content);
      }

      this.feb.JV(content);

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.S.PJ(data, offset);

      if (!this.S.y)
        return offset;

      offset = this.fdx.PJ(data, offset);

      if (!this.fdx.y)
        return offset;

      offset = this.fdy.PJ(data, offset);
      if (!this.fdy.y)
        return offset;

      if (!this.firstOptionalChecked)
      {
        // When no bytes remain, Pr returns before deciding presence and leaves the flag false. In
        // that case fdz, fea and feb are not read.
        if (offset >= data.Length)
          return offset;

        this.CheckFirstOptional(data, offset);
      }

      if (this.fdz.O())
      {
        offset = this.fdz.PJ(data, offset);
        if (!this.fdz.y)
          return offset;
      }

      if (!this.secondOptionalChecked)
      {
        if (offset >= data.Length)
          return offset;

        this.CheckSecondOptional(data, offset);
      }

      if (this.fea.O())
      {
        offset = this.fea.PJ(data, offset);
        if (!this.fea.y)
          return offset;
      }

      offset = this.feb.PJ(data, offset);
      if (!this.feb.y)
        return offset;

      offset = this.K(data, offset);
      return offset;
    }

    private void CheckFirstOptional(byte[] data, int offset)
    {
      // Only an exact 160 marks fdz as present. The offset is not advanced by this check, so the
      // same position is tested next for fea.
      if (this.p(data, offset) == 160)
      {
        this.fdz.D(true);
      }
      else
      {
        this.fdz.D(false);
      }

      this.firstOptionalChecked = true;
    }

    private void CheckSecondOptional(byte[] data, int offset)
    {
      // Only an exact 161 marks fea as present. Otherwise decoding moves straight on to feb.
      if (this.p(data, offset) == 161)
      {
        this.fea.D(true);
      }
      else
      {
        this.fea.D(false);
      }

      this.secondOptionalChecked = true;
    }
  }
}
