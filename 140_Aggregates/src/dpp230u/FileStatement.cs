/*
 * Statement node that takes its name from the second token, then calls Gsm.l with the statement
 * and reader; cloning copies the name through Df.
 */
namespace dpp230u
{
  public class FileStatement : GOU
  {
    private string name;

    public FileStatement(GXl u, Em s) : base(s)
    {
      u.l();
      this.name = u.l().cbd;
      Gsm.l(this, u);
    }

    /// <summary>
    /// Private and reached only from oN, which fills the blank instance through Df.
    /// </summary>
    private FileStatement(Em u) : base(u)
    {
    }

    public override void yI(GEq u)
    {
    }

    public string Name()
    {
      string result = this.name;
      return result;
    }

    public override object oN()
    {
      FileStatement copy = new FileStatement((Em)null);
      copy.Df(this);
      object result = copy;
      return result;
    }

    protected override void Df(GOU u)
    {
      base.Df(u);
      FileStatement other = (FileStatement)u;
      this.name = other.name;
    }
  }
}
