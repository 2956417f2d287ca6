/*
 * Statement node that reads a source name into byt and byu and a target name from the token after
 * it, then calls Gsm.l with the statement and reader; cloning copies the target through Df.
 */
namespace dpp230u
{
  public class FileAsStatement : GOU
  {
    private string target;

    public FileAsStatement(GXl u, Em s) : base(s)
    {
      u.l();
      byt = u.F().cbd;
      byu = new GXr(byt);
      this.target = u.l().cbd;
      Gsm.l(this, u);
    }

    /// <summary>
    /// Private and reached only from oN, which fills the empty instance through Df.
    /// </summary>
    private FileAsStatement(Em u) : base(u)
    {
    }

    public string Target()
    {
      string result = this.target;
      return result;
    }

    public override object oN()
    {
      FileAsStatement copy = new FileAsStatement((Em)null);
      copy.Df(this);
      object result = copy;
      return result;
    }

    protected override void Df(GOU u)
    {
      base.Df(u);
      FileAsStatement other = (FileAsStatement)u;
      this.target = other.target;
    }

    public override void yI(GEq u)
    {
    }
  }
}
