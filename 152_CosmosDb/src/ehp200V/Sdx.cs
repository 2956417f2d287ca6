/*
 * Analyzes a parsed statement for a document request. The setters for the id field, date format,
 * raw values and pk come first, because EU and the walks it starts read them. EU branches on the
 * statement type. Type 1 fills the projection, filter and GROUP BY lists and picks the verb, type
 * 4 builds the JSON document to post, and the other types check the WHERE clause. The getters then
 * return the verb, lists, id expression, partition key value and flags that EU has set.
 */
using System;
using System.Linq;

namespace ehp200V
{
  // A statement representation: splits a parsed statement into the
  // projections, filters, document id and verb used for the request.
  internal class Sdx
  {
    private nlg mQTree;

    private nMv mStmtType;

    private BZ mMetaData;

    private string mVerb;
    /// <summary>
    /// Set from the query tree in doSelect; x returns it only while an id expression exists and -1
    /// otherwise.
    /// </summary>
    private int mIDPos;
    /// <summary>
    /// Set by p from a filter whose column dZ.Ik matches with "_rid". doSelect clears it when the
    /// query form is chosen.
    /// </summary>
    private string mPartitionKeyValue;
    private string mPostData;
    private string mIDField;
    private Sdx.Wj mIDExpr;
    private string mDateFormat;
    private string mPK;

    /// <summary>
    /// mIsAgg is set by R for COUNT, COUNT_BIG, MAX, MIN and SUM; mHasGroupBy by doGroupByClause;
    /// mRawValues is passed to dZ.PL for inserted field values.
    /// </summary>
    private bool mIsAgg;
    private bool mHasGroupBy;
    private bool mRawValues;

    private gYp<Sdx.WK> mProjList = new gYp<Sdx.WK>();
    private gYp<CALDAVIO> mFilters = new gYp<CALDAVIO>();
    private gYp<Sdx.WK> mGroupByList = new gYp<Sdx.WK>();

    private bool mUseQuery = false;
    private bool mSelectAll = false;
    /// <summary>
    /// Set when a second id value is met in p or E. doSelect then drops mIDExpr, because no single
    /// document id applies.
    /// </summary>
    private bool mMultipleIDs = false;

    public Sdx(nlg qTree, nMv stmtType, BZ md)
    {
      mQTree = qTree;
      mStmtType = stmtType;
      mMetaData = md;
    }

    public bool U()
    {
      bool rv = mIsAgg;
      return rv;
    }

    public Sdx.Wj E()
    {
      Sdx.Wj rv = mIDExpr;
      return rv;
    }

    public gYp<Sdx.WK> c()
    {
      gYp<Sdx.WK> rv = mProjList;
      return rv;
    }

    public gYp<Sdx.WK> t()
    {
      gYp<Sdx.WK> rv = mGroupByList;
      return rv;
    }

    public string k()
    {
      string rv = mPartitionKeyValue;
      return rv;
    }

    public gYp<CALDAVIO> B()
    {
      gYp<CALDAVIO> rv = mFilters;
      return rv;
    }

    public int x()
    {
      int rv = (mIDExpr == null) ? -1 : mIDPos;
      return rv;
    }

    //
    // Fills in the fields of an Sdx from a SELECT query tree.
    //
    private void doSelect()
    {
      mIDPos = ((njx)mQTree).o();
      nlQ<nlv> projections = mQTree.Vj();
      nlv expr;

      using (nlT<nlv> iter = projections.w())
      {
        while (iter.MoveNext())
        {
          expr = iter.Current;
          // A projection of type nMY whose E() dZ.Ik matches with the tree's a() is stored as "*"
          // instead of going through R.
          if ((expr is nMY) && dZ.Ik(mQTree.a(), expr.E()))
          {
            // the whole document of the table is selected
            mSelectAll = true;
            mProjList.Add((object)new Sdx.WK("*", expr));
          }
          else
          {
            R(expr);
          }
        }
      }

      // The WHERE walk through p runs inside this condition only when VC() is not null. It is what
      // fills mFilters, mIDExpr and mPartitionKeyValue for a select.
      if (((mQTree.VC() != null) && p((nlB)mQTree.VC(), (npr)0, (npr)0) && !dZ.rK(mPartitionKeyValue) && (mFilters.L() > 0))
          || !(mSelectAll && (mIDPos <= 0) && !mQTree.a().Contains("."))
          || (mQTree is njx))
      {
        mUseQuery = true;
        // With the query form, the partition key value is cleared and the request is a POST.
        mPartitionKeyValue = null;
        mVerb = "POST";
      }
      else
      {
        mVerb = "GET";
      }

      // Several id values or an aggregate leave no single document id.
      if (mMultipleIDs || mIsAgg)
      {
        mIDExpr = null;
      }
      else if (mIDExpr != null)
      {
        // the document id already covers the ID filter
        int ctr;
        for (ctr = 0; ctr < mFilters.L(); ctr++)
        {
          CALDAVIO filter = mFilters.D(ctr);
          if (dZ.Ik(filter.B(), mIDField))
          {
            mFilters.m(ctr);
          }
        }
      }

      // doGroupByClause casts the tree to njx and passes each GROUP BY item to J. J throws for
      // anything but an npQ column, so mHasGroupBy is true only when at least one column was
      // listed.
      doGroupByClause();
    }

    //
    // Collects the GROUP BY columns
    //
    private void doGroupByClause()
    {
      njx qt = (njx)mQTree;

      nlB nj;

      using (nlT<nlB> iter = qt.eW().w())
      {
        while (iter.MoveNext())
        {
          nj = iter.Current;
          J(nj);
          mHasGroupBy = true;
        }
      }
    }

    //
    // Builds the document sent for an INSERT
    //
    private void buildPostData()
    {
      // With null field and path lists, E writes every value straight into data.
      KS data = new KS();
      E(null, null, data);
      mPostData = data.ToString();
    }

    //
    // Process the WHERE clause
    //
    private void doWhereClause()
    {
      // A statement without WHERE returns here and skips the id check below.
      if (mQTree.VC() == null)
      {
        // nothing to process in the WHERE clause
        return;
      }

      p((nlB)mQTree.VC(), (npr)0, (npr)0);
      // With an id field configured, the walk must leave a partition key value from a _rid filter
      // and exactly two filters, as in WHERE <id field> = 'x' AND _rid = 'y'. One or three
      // filters, or no _rid value, are rejected.
      if (!dZ.rK(mIDField) && (dZ.rK(mPartitionKeyValue) || (mFilters.L() != 2)))
      {
          throw SlI.U("500","UPDATE/DELETE operations can be performed by specifying only the document id.");
      }

    }

    //
    // True if every argument of the function is a column or a literal
    //
    private bool hasOnlySimpleArgs(npj func)
    {
      nlB arg;

      using (nlT<nlB> iter = func.L().w())
      {
        while (iter.MoveNext())
        {
          arg = iter.Current;
          if (!(arg is npQ) && !(arg is nMf))
          {
            return false;
          }
        }
      }

      // An empty argument list also counts as simple.
      return true;
    }

    //
    // Builds the text of an "expr" function filter from its arguments:
    // the column goes first, the literals follow
    //
    private string getCaseString(nle can)
    {
      npj func = (npj)can.t();
      gBS sb = new gBS();
      nlB arg;

      using (nlT<nlB> iter = func.L().w())
      {
        while (iter.MoveNext())
        {
          arg = iter.Current;
          // Literals add a space and their I() text in argument order, so literals 5 and 7 give "
          // 5 7" before yu places the column text at index 0.
          if (arg is nMf)
          {
            sb.Md(" ").Md(((nMf)arg).I());
          }
          else if (arg is npQ)
          {
            sb.yu(0, ((npQ)arg).J());
          }
        }
      }

      return sb.ToString();
    }

    //
    // Joins the values of a value list with commas
    //
    private string joinListValues(IQ cl)
    {
      gBS sb = new gBS();
      string item;

      // Items are joined as "a, b, c"; an empty list gives an empty string.
      if (cl.Pi().VW() > 0)
      {
        using (gYa<string> iter = cl.Pi().o())
        {
          while (iter.MoveNext())
          {
            item = iter.Current;
            if (sb.B() != 0)
            {
              sb.Md(", ");
            }
            sb.Md(item);
          }
        }
      }

      return sb.ToString();
    }

    //
    // Reads the values of an INSERT statement, either into field entries
    // or as JSON written to data.
    //
    public void E(gYp<Slx> fields, gYp<Slx> paths, KS data)
    {
      nlv expr;
      string outName;
      nYU mcd;
      string column;
      nlB valueExpr;
      string value;
      Slx field;

      using (nlT<nlv> iter = mQTree.Vj().w())
      {
        while (iter.MoveNext())
        {
          expr = iter.Current;
          outName = expr.J();

          // Metadata is looked up by the lowercased output name, and the column name falls back to
          // the output name when no entry exists.
          mcd = mMetaData.q(outName.ToLower()) ? mMetaData.h(outName.ToLower()) : null;
          column = mcd != null ? mcd.c() : outName;

          // Columns whose metadata reports YG() are rejected with their name.
          if ((mcd != null) && mcd.YG())
          {
            throw SlI.U("500", "Column [{0}] could not be inserted/updated. This column is read-only.", new object[] { outName });
          }

          valueExpr = expr.ed();
          // A column containing Sda.cse is rewritten through Sda.I with "/" before it is used in
          // the /json/ path.
          if (column.Contains("" + Sda.cse))
          {
            column = Sda.I(column, "/");
          }

          if (valueExpr is nMf)
          {
            value = ((nMf)valueExpr).I();
            // Values of columns with type code 6 are reformatted by CT.B with the pattern from
            // Sda.L(mDateFormat), so h must be called before EU.
            if ((mcd != null) && (mcd.a() == 6))
            {
              value = CT.B(value).q(Sda.L(mDateFormat), true);
            }

            // The first value of the id field becomes mIDExpr and any further one sets
            // mMultipleIDs.
            if (dZ.Ik(mIDField, outName))
            {
              if (mIDExpr == null)
              {
                mIDExpr = new Sdx.Wj(value, mcd);
              }
              else
              {
                mMultipleIDs = true;
              }
            }

            // A column name gives the path "/json/name". In field mode each value becomes an Slx
            // at that path, with its kind from getValueKind and the path added to paths. With data
            // given, it is written there typed by getFieldType.
            if (data == null)
            {
              field = new Slx();
              field.U = column;
              field.X = "/json/" + column;
              field.b = dZ.PL(value, mRawValues);
              field.ctv = getValueKind(mcd, value);
              SlU.s(paths, field.X);
              SlU.R(fields, field, new string[] { "json" });
            }
            else
            {
              data.U("/json/" + column, value, getFieldType(mcd));
            }
          }
          else
          {
            // Values that are not literals, such as function calls, are rejected.
            throw SlI.U("500", "Currently we support inserting only value expressions.");
          }
        }
      }
    }

    private int getFieldType(nYU mcd)
    {
      if (mcd != null)
      {
        // Type codes 2, 7, 8, 10, 11, 12 and 15 map to So<Sx>.e, 3 maps to M, and any other code
        // or an unknown column maps to x; getValueKind groups the same codes.
        switch (mcd.a())
        {
          case 2:
          case 7:
          case 8:
          case 10:
          case 11:
          case 12:
          case 15:
            return So<Sx>.e;
          case 3:
            return So<Sx>.M;
          default:
            return So<Sx>.x;
        }
      }

      return So<Sx>.x;
    }

    private int getValueKind(nYU mcd, string value)
    {
      // The "[" and "]" tests, then the "{" and "}" tests, come before the column type and win
      // over it. After them, type code 3 gives 4, the grouped codes give 3, and everything else
      // gives 2.
      if (dZ.gP(value, "[", true) && dZ.gO(value, "]", true))
      {
        return 1;
      }

      if (dZ.gP(value, "{", true) && dZ.gO(value, "}", true))
      {
        return 0;
      }

      if (mcd != null)
      {
        switch (mcd.a())
        {
          case 2:
          case 7:
          case 8:
          case 10:
          case 11:
          case 12:
          case 15:
            return 3;
          case 3:
            return 4;
          default:
            return 2;
        }
      }

      return 2;
    }

    //
    // Walks a WHERE expression and records its comparisons as filters.
    // An EQUAL comparison on the id field also becomes the document id;
    // any other comparison on the id field is rejected.
    //
    public bool p(nlB e, npr opBefore, npr opAfter)
    {
      nlU nj;
      npr joinOp;
      bool leftOk;
      bool ret;

      nle can;
      ndC op;
      IQ cl1, cl2;

      string value, exprString;
      npj tj;
      string funcName;
      nMh tt;
      nlB lhs, rhs;

      string outer;

      if (e is nlU)
      {
        nj = (nlU)e;
        joinOp = nj.G();

        // The left side is walked with the join operator as its following operator. The right side
        // is walked only for (npr)1, or for (npr)2 after the left side was accepted, and true
        // needs both sides. So (npr)2 with a rejected left side never records the right side's
        // filters.
        leftOk = p(nj.R(), (npr)0, joinOp);
        ret = false;
        if ((joinOp == (npr)1) || ((leftOk == true) && (joinOp == (npr)2)))
        {
          ret = p(nj.h(), joinOp, opAfter);
        }

        return ret && leftOk;
      }
      else if (e is nph)
      {
        // Only the inner expression is walked; its result is dropped and false is returned.
        p(((nph)e).B(), opBefore, opAfter);
      }
      else
      {
        can = (nle)e;
        op = can.a();
        // Operators 10, 12 and 7, and 8 unless k() is "PREDICT TRUE", add no filter and give
        // false.
        bool skip = (op == (ndC)10) || (op == (ndC)12) || (op == (ndC)7) ||
            ((op == (ndC)8) && !((can.k() != null) && can.k().Equals("PREDICT TRUE")));
        if (!skip)
        {
          cl1 = new IQ();
          cl2 = new IQ();

          try
          {
            // When TM.D succeeds, cl1.Q is the name compared with "_rid" and the id field, and
            // cl2.Q is the value.
            if (TM.D(can, cl1, cl2, mMetaData, op, Sda.csd))
              {
                value = cl2.Q;

                // we have a special case with column LIKE value
                if (op == (ndC)11)
                {
                  // Operator 11 takes the whole value list, so values a and b become "a, b"; this
                  // path never sets the partition key value.
                  value = joinListValues(cl2);
                }
                else
                {
                    if (dZ.Ik(cl1.Q, "_rid") == true)
                    {
                        mPartitionKeyValue = value;
                    }
                }

                // mark this filter down as the ID filter.
                if (dZ.Ik(mIDField, cl1.Q) == true)
                {
                    // Only operator (ndC)1 is accepted on the id field; any other comparison there
                    // fails the whole statement.
                    if (op != (ndC)1)
                    {
                        throw SlI.U("500", "Filter not supported. Please check the submitted fields.", new object[0]);
                    }

                    if (mIDExpr == null)
                    {
                        mIDExpr = new Sdx.Wj(value, cl1.S);
                    }
                    else
                    {
                        mMultipleIDs = true;
                    }
                }

                // Each accepted comparison, id filters included, is stored with its column, value,
                // operator, column metadata and the join operators before and after it.
                mFilters.Add((object)new CALDAVIO(cl1.Q, value, op, cl1.S, opBefore, opAfter));

                return true;
              }

              // implement function filters
              if (can.t() is npj)
              {
                // When TM.D fails, a function on the left is tried. A non-function left side
                // throws below, and a function that is neither "expr" nor listed in Sda.q() ends
                // with false.
                tj = (npj)can.t();
                if (dZ.Ik(tj.J(), "expr") == true)
                {
                  exprString = getCaseString(can);
                  value = ((nMf)can.J()).I();
                  mFilters.Add((object)new CALDAVIO(exprString, value, op, cl1.S, opBefore, opAfter));
                  return true;
                }

                if (Sda.q().ContainsKey(tj.J().ToLower()) == true)
                {
                  // The alias is "C" unless the tree's VK() has p() differing from N(), in which
                  // case p() is used.
                  funcName = "C";

                  tt = mQTree.VK();
                  if (!dZ.Ik(tt.p(), tt.N()))
                  {
                      funcName = tt.p();
                  }

                  outer = "BUILTIN:" + Slg.S(tj, "", false, mMetaData, funcName, true, new gYv(), new gYv());

                  // For a "PREDICT TRUE" comparison the value is empty; otherwise it is the
                  // literal on the right.
                  value = ((can.k() != null) && can.k().Equals("PREDICT TRUE")) ? "" : ((nMf)can.J()).I();
                  mFilters.Add((object)new CALDAVIO(outer, value, op, (nYU)null));

                  return true;
                }
              }
            else
            {
              throw SlI.U("500", "Filter not supported. Please check the submitted fields.", new object[0]);
            }

          }
          catch (CQ ex)
          {
              string exp = dZ.AE(ex);

              // A CQ whose dZ.AE text starts with "Unrecognized column" becomes a filter between
              // two names. Any other CQ is swallowed, and p returns false.
              if (exp.StartsWith("Unrecognized column"))
              {
              // a comparison between two columns, e.g. a JOIN equality
              lhs = ((nle)e).t();
              rhs = ((nle)e).J();

              // A column gives its J() name, and any other expression gives ef().B("").
              string leftName = (lhs is npQ) ? ((npQ)lhs).J() : lhs.ef().B("");
              string rightName = (rhs is npQ) ? ((npQ)rhs).J() : rhs.ef().B("");

              mFilters.Add((object)new CALDAVIO(leftName, rightName, op, (nYU)null, opBefore, opAfter));
              return true;
              }
          }
        }
      }

      return false;
    }

    //
    // Adds a SELECT expression to the projection list. Returns true for
    // built-in functions, columns, and aggregates or user functions whose
    // arguments are all columns or literals.
    //
    public bool R(nlv e)
    {
      string outName, shortName;
      npQ column;
      bool ignorePreds = false;

      if (e is npj)
      {
        outName = e.J();
        shortName = e.m();

        // Functions listed in Sda.q() are added and give true without an argument check.
        if (Sda.q().ContainsKey((string)outName.ToLower()) == true)
        {
          mProjList.Add((object)new Sdx.WK(shortName, e));
          return true;
        }
        else if (dZ.gP(outName.ToLower(), "udf.", true) == true)
        {
          mProjList.Add((object)new Sdx.WK(shortName, e));
          ignorePreds = true;
        }
        else if ((dZ.Ik("COUNT", outName) == true) || (dZ.Ik("COUNT_BIG", outName) == true))
        {
          // SUM(price) is added, sets mIsAgg and gives true; SUM with an argument that is neither
          // npQ nor nMf is still added and sets mIsAgg, but gives false.
          mProjList.Add((object)new Sdx.WK(shortName, e));
          mIsAgg = ignorePreds = true;
        }
        else if (dZ.Ik("MAX", outName) == true)
        {
          mProjList.Add((object)new Sdx.WK(shortName, e));
          mIsAgg = ignorePreds = true;
        }
        else if (dZ.Ik("MIN", outName) == true)
        {
          mProjList.Add((object)new Sdx.WK(shortName, e));
          mIsAgg = ignorePreds = true;
        }
        else if (dZ.Ik("SUM", outName) == true)
        {
          mProjList.Add((object)new Sdx.WK(shortName, e));
          mIsAgg = ignorePreds = true;
        }
        else if (dZ.Ik("AVG", outName) == true)
        {
          // AVG, COUNT_DISTINCT, STDEV, STDEVP, VAR and unlisted function names are not added and
          // give false.
          ignorePreds = false;
        }
        else if (dZ.Ik("COUNT_DISTINCT", outName) == true)
        {
          ignorePreds = false;
        }
        else if (dZ.Ik("STDEV", outName) == true)
        {
          ignorePreds = false;
        }
        else if (dZ.Ik("STDEVP", outName) == true)
        {
          ignorePreds = false;
        }
        else if (dZ.Ik("VAR", outName) == true)
        {
          ignorePreds = false;
        }

        return (ignorePreds && hasOnlySimpleArgs((npj)e));
      }
      else if (e is nje)
      {
        // nje, njp and npn expressions are not added to the projection list.
        return false;
      }
      else if (e is njp)
      {
        return false;
      }
      else if (e is npn)
      {
        return false;
      }
      else if (e is npQ)
      {
          column = (npQ)e;
          mProjList.Add((object)new Sdx.WK(column.J(), e));
          return true;
      }

      return false;
    }

    public bool Z()
    {
        bool rv = mUseQuery;
        return rv;
    }

    //
    // Analyzes the statement according to its type and sets the verb
    // ("GET", "POST", "PUT" or "DELETE") the request will use.
    //
    public void EU()
    {
        // Types 6 and every type other than 1 and 4 go through doWhereClause, which can throw
        // before the verb is set.
        if (mStmtType == (nMv)1)
        {
            doSelect();
        }
        else if (mStmtType == (nMv)4)
        {
            buildPostData();
            mVerb = "POST";
        }
        else if (mStmtType == (nMv)6)
        {
            doWhereClause();
            mVerb = "PUT";
        }
        else
        {
            doWhereClause();
            mVerb = "DELETE";
        }
    }

    public string EE()
    {
        string rv = mVerb;
        return rv;
    }

    public bool EA()
    {
        bool rv = mSelectAll;
        return rv;
    }

    public string Ec()
    {
        string rv = mPostData;
        return rv;
    }

    public void L(string idField)
    {
      mIDField = idField;
    }

    public void h(string dateFormat)
    {
      mDateFormat = dateFormat;
    }

    public bool Et()
    {
      // True when an id field is configured but no single id value remains, including when it was
      // dropped for several ids or an aggregate.
      bool rv = !dZ.rK(mIDField) && (mIDExpr == null);
      return rv;
    }

    public bool J(nlB e)
    {
        if (e is npQ)
        {
          mGroupByList.Add((object)new Sdx.WK(((npQ)e).J(), (nlv)e));
        }
        else
        {
          throw SlI.U("500", "Currently only normal columns are allowed in GROUP BY clause.");
        }

        return true;
    }

    public bool ES()
    {
      bool rv = mHasGroupBy;
      return rv;
    }

    public void N(bool rawValues)
    {
      mRawValues = rawValues;
    }

    public string EW()
    {
      string rv = mPK;
      return rv;
    }

    public void s(string pk)
    {
      mPK = pk;
    }

    // a selected column or expression with its output name
    public sealed class WK
      {
        private string mName;

        private nlv mExpr;

        public WK(string name, nlv expr)
          {
          mName = name;
          mExpr = expr;
        }

        public string U()
          {
          string rv = mName;
          return rv;
          }

        public nlv E()
          {
          nlv rv = mExpr;
          return rv;
        }
        }

    // the document id value with its column
    public sealed class Wj
      {
          private string mValue;

          private nYU mColumn;

            public Wj(string value, nYU column)
          {
            this.mValue = value;
            mColumn = column;
          }

          public string R()
          {
          string rv = this.mValue;
          return rv;
          }

          public nYU h()
          {
          nYU rv = mColumn;
          return rv;
          }
          }
          }
}
