/*
 * Statement node that reads the name of what is called into a query string; cloning goes through
 * an empty instance that Df fills.
 */
namespace dpp230u
{
  public class CallStatement : GOU
  {
    private string query;

    public CallStatement(Em u) : base(u)
    {
    }

    public string Query()
    {
      string result = this.query;
      return result;
    }

    public override void yI(GEq u)
    {
    }

    public CallStatement(GXl u, Em s) : base(s)
    {
      // The first token is skipped; if the second reads QUERY the third token's text is the query,
      // otherwise the second token's text is.
      u.l();
      GXK cp = u.l();
      bool flag = cp.n("QUERY");
      if (flag)
      {
        this.query = u.l().cbd;
      }
      else
      {
        this.query = cp.cbd;
      }
    }

    public override object oN()
    {
      CallStatement copy = new CallStatement((Em)null);
      copy.Df(this);
      object result = copy;
      return result;
    }

    protected override void Df(GOU u)
    {
      base.Df(u);
      CallStatement other = (CallStatement)u;
      this.query = other.query;
    }
  }
}
