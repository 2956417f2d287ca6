/*
 * Parses a statement that names one table after FROM, then reads a condition from Gsm.tt and
 * order-by, limit and offset clauses that Gsm.tQ and Gsm.OO collect into a GXd. The condition can
 * be replaced or AND-combined, yI visits the table name and condition, and Df deep-copies every
 * field for oN.
 */
namespace dpp230u
{
  public class TableStatement : GOU
  {

    private GOJ condition;

    protected GOF limit;

    protected GOF offset;

    protected GOn<GTF> orderBy = new GOn<GTF>();

    public TableStatement(GXl u, Em s) : base(s)
    {
      // The first token is skipped before FROM is read.
      u.l();
      u.F("FROM");
      ParseTableName(u);
      this.condition = Gsm.tt(u, this);
      // The clause holder is built from J() and filled by Gsm.tQ then Gsm.OO before the three
      // values are read out of it.
      GXd clauses = new GXd(this.J());
      Gsm.tQ(clauses, u);
      Gsm.OO(clauses, u);
      this.orderBy = clauses.PG();
      this.limit = clauses.F();
      this.offset = clauses.k();
    }

    public TableStatement(Em u) : base(u)
    {
    }

    public override object oN()
    {
      TableStatement copy = new TableStatement((Em)null);
      copy.Df(this);
      object result = copy;
      return result;
    }

    protected override void Df(GOU u)
    {
      base.Df(u);
      TableStatement other = (TableStatement)u;
      this.condition = ((other.condition == null) ? null : ((GOJ)other.condition.oN()));
      this.orderBy = ((other.orderBy == null) ? null : ((GOn<GTF>)other.orderBy.oN()));
      this.limit = ((other.limit == null) ? null : ((GOF)other.limit.oN()));
      this.offset = ((other.offset == null) ? null : ((GOF)other.offset.oN()));
    }

    public override void yI(GEq u)
    {
      // Either part may be null; each is visited only when present, the name first.
      bool flag = byu != null;
      if (flag)
      {
        byu.yI(u);
      }
      flag = this.condition != null;
      if (flag)
      {
        this.condition.yI(u);
      }
    }

    public override GOJ oa()
    {
      GOJ result = this.condition;
      return result;
    }

    public override void yv(GOJ u)
    {
      this.condition = u;
    }

    public override void yx(GOJ u)
    {
      bool flag = this.condition == null;
      if (flag)
      {
        this.condition = u;
      }
      else
      {
        // An existing condition becomes the left side of an AND with the new one.
        this.condition = new GOz(this.condition, GTB.AND, u);
      }
    }

    public GOn<GTF> OrderBy()
    {
      GOn<GTF> result = this.orderBy;
      return result;
    }

    public GOF Limit()
    {
      GOF result = this.limit;
      return result;
    }

    public GOF Offset()
    {
      GOF result = this.offset;
      return result;
    }

    /// <summary>
    /// Throws when the next token is empty (i(), the statement ended), or when it is WHERE, which
    /// means the table name is missing.
    /// </summary>
    private void ParseTableName(GXl u)
    {
      GXK y = u.Y();
      bool num = !y.i();
      if (!num)
      {
        throw u.Y(GmC.c("Expected table name but statement ended prematurely.", new object[0]));
      }
      bool num2 = y.n("WHERE");
      if (num2)
      {
        throw u.Y(GmC.c("Expected table name before WHERE keyword.", new object[0]));
      }
      // After the checks above, the name's c(), J() and F() build byu, with byt used for both
      // trailing arguments.
      GXr name = Gsm.tG(u, this.J());
      byt = name.F();
      byu = new GXr(name.c(), name.J(), byt, byt);
    }
  }
}
