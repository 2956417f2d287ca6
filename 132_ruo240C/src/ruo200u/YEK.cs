/*
 * Encodes and decodes a SEQUENCE whose version d picks the next member: fdp for version 1, or fdq
 * for version 3, written under tag 128. After that come fdr, an optional fds under tag 160, fdt,
 * fdu and an optional fdv under tag 161. Pr reads the members in this order and returns early at
 * the first one whose y flag is false. The two optional members are detected by peeking with the
 * helpers S and p, and the checked flags record each decision.
 */
namespace ruo200u
{
  internal sealed class YEK : WQW
  {
    internal YWz d = new YWz();
    internal YWj fdp = new YWj();
    internal YYK fdq = new YYK();
    internal YYO fdr = new YYO();
    internal YWS fds = new YWS();
    /// <summary>
    /// Declared as YWp but created as a YYO instance.
    /// </summary>
    internal YWp fdt = new YYO();
    internal YYz fdu = new YYz();
    internal WQY fdv = new WQY();
    private bool firstOptionalChecked = false;
    private bool secondOptionalChecked = false;

    public YEK() :
      base()
    {
      this.ebw = 48;
      this.fds.D(false);
      this.fdv.D(false);
      // Both optional members start marked D(false) and carry their tags 160 and 161 from the
      // start.
      this.fds.ebw = 160;
      this.fdv.ebw = 161;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();
      this.d.JV(content);

      // Versions other than 1 and 3 write neither fdp nor fdq here, whereas Pr throws for them.
      if (this.d.S == 1)
      {
        this.fdp.JV(content);
      }
      else if (this.d.S == 3)
      {
        this.fdq.ebw = 128;
        this.fdq.JV(content);
      }

      this.fdr.JV(content);

      if (this.fds.O())
      {
        this.fds.M(160);
        this.fds.JV(content);
      }

      this.fdt.JV(content);
      this.fdu.JV(content);

      if (this.fdv.O())
      {
        this.fdv.M(161);
        this.fdv.JV(content);
      }

      content.v(this.ebw);
      output.O(content.HR());
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      offset = this.d.PJ(data, offset);

      if (!this.d.y)
        return offset;

      if (d.S == 1)
      {
        offset = this.fdp.PJ(data, offset);

        if (!this.fdp.y)
          return offset;
      }
      else if (d.S == 3)
      {
        offset = this.fdq.PJ(data, offset);

        if (!this.fdq.y)
          return offset;
      }
      else
      {
        // Decoding stops with YKM code 446 for any version other than 1 or 3.
        throw new YKM(446, "not supported version number");
      }

      offset = this.fdr.PJ(data, offset);

      if (!this.fdr.y)
        return offset;

      if (!this.firstOptionalChecked)
      {
        if (offset >= data.Length)
          return offset;

        // This calls this class's S(byte[], int), which marks fds as present only for an exact
        // 160.
        this.S(data, offset);
      }

      if (this.fds.O())
      {
        offset = this.fds.PJ(data, offset);
      }

      offset = this.fdt.PJ(data, offset);

      if (!this.fdt.y)
        return offset;

      offset = this.fdu.PJ(data, offset);

      if (!this.fdu.y)
        return offset;

      // fdv is considered only while bytes remain. At the end of data the trailing optional member
      // is skipped, and decoding finishes through K.
      if (offset < data.Length)
      {
        if (!this.secondOptionalChecked)
        {
          // This resolves to the void p declared below, not to base.p, which returns the peeked
          // value.
          this.p(data, offset);
        }

        if (fdv.O())
        {
          offset = this.fdv.PJ(data, offset);
        }
      }

      offset = this.K(data, offset);
      return offset;
    }

    protected internal void S(byte[] data, int offset)
    {
      if (base.p(data, offset) == 160)
      {
        this.fds.D(true);
      }
      else
      {
        this.fds.D(false);
      }

      this.firstOptionalChecked = true;
    }

    /// <summary>
    /// This method hides base.p, which has the same parameters. The test masks with 160, so 160 and
    /// 161 both give 160 and mark fdv present, while 48 gives 32 and leaves fdv absent.
    /// </summary>
    protected internal void p(byte[] data, int offset)
    {
      if ((base.p(data, offset) & 160) == 160)
      {
        this.fdv.D(true);
      }
      else
      {
        this.fdv.D(false);
      }

      this.secondOptionalChecked = true;
    }


  } // class YEK
}
