/*
 * Binary comparison node that applies a PQi condition's operator to its two operands and can turn
 * the condition into filter text for a table. The constructor picks one Evaluator for the operator
 * kind, or a subquery one when the condition is a PQu. AS prepares that evaluator with both
 * operand nodes, and Mx and Mr both evaluate through it. e builds the XNi filter: it expands
 * subquery results and literal IN lists into batched or per-row filters via BuildFilters, and
 * otherwise substitutes parameter values and mapped columns into the condition.
 */
using System;
using System.Text.RegularExpressions;
namespace ks230A
{
  internal class XjQ : Xji,XMi,XMv
  {
    private Pbk operatorKind;
    private Evaluator evaluator;
    private PNl qualifier;
    private bool forced;
    /// <summary>
    /// Set for the operators whose condition e may rewrite through parameter and column
    /// substitution. Is, IsNot, subquery conditions and unknown kinds leave it false.
    /// </summary>
    private bool rewritable=false;
    public XjQ(PQi condition,XMi parent,PNl qualifier,bool forced) : base(condition.j(),parent,condition)
    {
      operatorKind=condition.b();
      this.qualifier=qualifier;
      this.forced=forced;
      Pbk kind;
      // A PQu condition takes precedence over the operator kind. Equal and StrictEqual share the
      // same evaluator.
      if(a())
        evaluator=new SubqueryInEvaluator();
      else 
        if((kind=operatorKind).Equals(Pbk.Equal)||kind.Equals(Pbk.StrictEqual))
      {
        evaluator=new EqualEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.Greater))
      {
        evaluator=new GreaterEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.GreaterOrEqual))
      {
        evaluator=new GreaterOrEqualEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.Less))
      {
        evaluator=new LessEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.LessOrEqual))
      {
        evaluator=new LessOrEqualEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.NotEqual))
      {
        evaluator=new NotEqualEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.Is))
        evaluator=new IsEvaluator();
      else 
        if(kind.Equals(Pbk.IsNot))
        evaluator=new IsNotEvaluator();
      else 
        if(kind.Equals(Pbk.Like))
      {
        // The backslash is the LIKE escape character used when the pattern is turned into a
        // regular expression.
        evaluator=new LikeEvaluator("\\");
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.In))
      {
        evaluator=new InEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.NotIn))
      {
        evaluator=new NotInEvaluator();
        rewritable=true;
      }
      else 
        if(kind.Equals(Pbk.Never))
      {
        evaluator=new NeverEvaluator();
        rewritable=true;
      }
      else 
        evaluator=new UnknownEvaluator();
    }
    public bool W()
    {
      return rewritable;
    }
    public override PNl Qu()
    {
      return qualifier;
    }
    public Pbk y()
    {
      return operatorKind;
    }
    public bool a()
    {
      return(Qc()is PQu);
    }
    public bool q()
    {
      // True only for a plain In, not for NotIn and not as a test for a subquery.
      return operatorKind==Pbk.In;
    }
    public bool i()
    {
      return operatorKind==Pbk.Is||operatorKind==Pbk.IsNot;
    }
    public override void AS(Xoe context)
    {
      base.AS(context);
      // Must come after base.AS, because the evaluator reads the operand nodes from t and H.
      evaluator.Prepare(context,t(),H());
      bool alwaysTrue;
      // If either operand reports wZ while neither wT nor wA holds, the node's result is fixed in
      // advance to XMo.S through AM.
      if(alwaysTrue=(t().wZ()||H().wZ())&&(!wT()&&!wA()))
        AM(XMo.S);
    }
    public override bool wI()
    {
      return true;
    }
    public override void wB()
    {
      // Each child is shut down before the base, and the enumerator is disposed even if a child
      // throws.
      lXr<XMy> children=wV().n();
      try 
      {
        while(children.MoveNext())
          children.Current.wB();
      }
      finally 
      {
        if(children!=null)
          ((System.IDisposable)children).Dispose();
      }
      base.wB();
    }
    public override bool wA()
    {
      // A forced node reports wA whatever the base says, which also keeps AS from fixing its
      // result.
      return base.wA()||forced;
    }
    public override bool wT()
    {
      return qualifier!=null||base.wT();
    }
    public override string wY()
    {
      // Returns null when there is no qualifier or the qualifier's a() is null.
      return qualifier==null?null:qualifier.a()==null?null:qualifier.a().g();
    }
    /// <summary>
    /// pushDown starts as the caller's request. known is the decided outcome: null means undecided
    /// and is filled in by ResolveKnown at the end. The early returns hand back expanded filters
    /// for subqueries and IN lists; every other case reaches the generic substitution path.
    /// </summary>
    internal XNi e(XNy query,bool pushDown,PdM table,Xjg columnMap,Xjz parameters,Xoe context,bool deferred)
    {
      // Is and IsNot stay pushed down only when the context's fc set contains the table.
      if(pushDown&&i()&&!context.fc().Contains(table))
        pushDown=false;
      // A pushed-down condition starts undecided, while one kept local starts as known true.
      bool? known=pushDown?(default(bool?)):true;
      if(a())
      {
        XMy left=t(),right=H();
        // Subquery result compared against a single column that XwH.xc accepts for this table.
        if(right is Xdv&&left is XjS)
        {
          if(XwH.xc(query.P(),((XjS)left).QS(),table))
          {
            // When the query reports v during pushdown, the node result is fixed to XMo.S and the
            // generic path is used.
            if(pushDown&&query.v())
              AM(XMo.S);
            else 
              if(!IZ(query.j(Pzg.InList)))
            {
              pushDown=true;
              known=(default(bool?));
              Pot column=((PQi)Qc()).X();
              Pot[] columns=new Pot[] {column};
              object limit=query.H((Pbo)Qc());
              // With an Xdb limit whose k holds, the subquery rows are fetched between l and b on
              // the result, and b runs even if fetching throws.
              if(limit is Xdb&&((Xdb)limit).k())
              {
                ((Xdv)right).l();
                try 
                {
                  PjN<PjN<Pot>> rows=((Xdv)right).R(deferred);
                  XNi filters=BuildFilters((Xdb)limit,columns,rows,pushDown,known);
                  // A null result means there were no rows, so the single IN text below is used
                  // instead.
                  if(filters!=null)
                    return filters;
                }
                finally 
                {
                  ((Xdv)right).b();
                }
              }
              string values;
              // A null value list from U becomes IN (NULL), and the outcome is marked known false.
              if((values=((Xdv)right).U(deferred))==null)
              {
                known=false;
                values="IN (NULL)";
              }
              lly text=new lly();
              PoM formatter=PoM.y();
              text.ff(formatter.uH(column));
              text.ff(" ").ff(values);
              return new XNi(pushDown,text.ToString(),known,(XQt)null);
            }
          }
        }
        else 
          if(right is Xdi&&left is Xdu)
        {
          if(pushDown&&query.v())
            AM(XMo.S);
          else 
            if(!IZ(query.j(Pzg.InList)))
          {
            pushDown=true;
            known=(default(bool?));
            Pot[] columns=((Xdu)left).X(table);
            if(columns!=null)
            {
              ((Xdv)right).l();
              try 
              {
                PjN<PjN<Pot>> rows=((Xdv)right).R(deferred);
                XNi filters=BuildFilters(new Xdb(Xdb.lB.Batched,-1),columns,rows,pushDown,known);
                if(filters!=null)
                  return filters;
              }
              finally 
              {
                ((Xdv)right).b();
              }
            }
            // Reached when no columns or no rows gave a filter. The condition stays pushed down,
            // unchanged, and known false.
            known=false;
          }
        }
      }
      else 
        if(q())
      {
        XMy left=t();
        if(left is XjS&&XwH.xc(query.P(),((XjS)left).QS(),table))
        {
          object limit=query.H((Pbo)Qc());
          if(limit is Xdb&&((Xdb)limit).k())
          {
            // When deferred, the list is not expanded and the outcome becomes known false.
            if(deferred)
              known=false;
            else 
            {
              Pot list=((PQi)Qc()).k();
              if(list is PQd)
              {
                Pot column=((PQi)Qc()).X();
                Pot[] columns=new Pot[] {column};
                Pot[] items=((PQd)list).X();
                // For x IN (1,2,3) this builds three rows, [1], [2] and [3], against the single
                // column x.
                PjN<PjN<Pot>> rows=new PjN<PjN<Pot>>();
                int index=0;
                for(;index<items.Length;)
                {
                  PjN<Pot> row=new PjN<Pot>();
                  row.Add(items[index]);
                  rows.Add(row);
                  index++;
                }
                XNi filters=BuildFilters((Xdb)limit,columns,rows,pushDown,known);
                if(filters!=null)
                  return filters;
              }
            }
          }
        }
      }
      PQi condition=(PQi)Qc();
      bool isInList=false;
      // Substitution runs only for rewritable conditions that are not yet pushed down. A changed
      // or null condition switches pushdown on.
      if(!pushDown&&W())
      {
        condition=SubstituteParameters(condition,parameters);
        condition=SubstituteColumns(condition,columnMap);
        // A reference check, because both substitution helpers return their input unchanged when
        // they rewrite nothing.
        if(!((object)condition==(object)Qc()))
        {
          pushDown=true;
          isInList=condition!=null&&condition.b()==Pbk.In;
          // A null condition means a substituted parameter value was null, so the outcome is known
          // false.
          known=condition!=null?(default(bool?)):false;
        }
      }
      known=ResolveKnown(known);
      return new XNi(pushDown,PoM.y().uW(condition),known,BuildJoinHint(columnMap,context),isInList);
    }
    /// <summary>
    /// Keeps a decided value. Otherwise, when both operands report wJ and neither is an XoX, it
    /// evaluates the node once with Ax(null) and records whether that gave XMo.S. Any exception
    /// leaves the outcome null.
    /// </summary>
    private bool? ResolveKnown(bool? known)
    {
      if(known!=null)
        return known;
      XMy left=t(),right=H();
      if(right.wJ()&&left.wJ()&&!(right is XoX)&&!(left is XoX))
      {
        try 
        {
          XMP value=Ax(null);
          known=((object)value==(object)XMo.S);
        }
        catch (System.Exception)
        {
        }
      }
      return known;
    }
    /// <summary>
    /// Replaces each operand that is an XdH and is listed in parameters with a PwF literal built
    /// from its current value's wS and wL. It returns null as soon as such a value is null (wc),
    /// and returns the original instance when nothing was replaced.
    /// </summary>
    private PQi SubstituteParameters(PQi condition,Xjz parameters)
    {
      Pot left=condition.X(),right=condition.k();
      Pbk kind=condition.b();
      XMy leftOperand=t();
      if(parameters.Contains((XMi)leftOperand)&&leftOperand is XdH)
      {
        XMP value=leftOperand.Ax(null);
        if(value.wc())
          return null;
        left=new PwF(new Pdz(value.wS(),value.wL(),(XFu)null));
        condition=null;
      }
      XMy rightOperand=H();
      if(parameters.Contains((XMi)rightOperand)&&rightOperand is XdH)
      {
        XMP value=rightOperand.Ax(null);
        if(value.wc())
          return null;
        right=new PwF(new Pdz(value.wS(),value.wL(),(XFu)null));
        condition=null;
      }
      return condition!=null?condition:new PQi(left,kind,right);
    }
    /// <summary>
    /// If either operand cannot be mapped, the input is returned unchanged. A null or empty map
    /// also leaves it as it is.
    /// </summary>
    private PQi SubstituteColumns(PQi condition,Xjg columnMap)
    {
      if(condition==null)
        return null;
      if(columnMap==null||columnMap.W()==0)
        return condition;
      Pot left,right;
      if((left=MapOperand(t(),condition.X(),columnMap))==null)
        return condition;
      if((right=MapOperand(H(),condition.k(),columnMap))==null)
        return condition;
      return new PQi(left,condition.b(),right);
    }
    /// <summary>
    /// A constant XjS or Xdu keeps its current text. A non-constant XjS becomes a PQt built from
    /// its mapped column's QS and Qx. An unmapped column or any other operand returns null, which
    /// cancels the column rewrite.
    /// </summary>
    private Pot MapOperand(XMy operand,Pot current,Xjg columnMap)
    {
      if(operand is XjS)
      {
        if(operand.wJ())
          return current;
        XjS column=(XjS)operand;
        if(!columnMap.ContainsKey(column))
          return null;
        XjS mapped=columnMap.TQ(column);
        return new PQt(mapped.QS(),mapped.Qx());
      }
      else 
        if(operand is Xdu&&operand.wJ())
        return current;
      else 
        return null;
    }
    /// <summary>
    /// Emits one filter covering every row in the batch, shaped like (a,b) IN ((1,2),(3,4)) for
    /// columns a,b and rows [1,2],[3,4].
    /// </summary>
    private void AddInFilter(PjN<XNu> filters,PjN<PjN<Pot>> rows,Pot[] columns,bool pushDown,bool? known)
    {
      PQd[] tuples=new PQd[rows.AT()];
      int index=0;
      for(;index<rows.AT();)
      {
        PjN<Pot> row=rows.Jw(index);
        Pot[] values=row.C(typeof (Pot));
        tuples[index]=new PQd(values);
        index++;
      }
      PQd valueList=new PQd(tuples);
      PQd columnList=new PQd(columns);
      PQi condition=new PQi(columnList,Pbk.In,valueList);
      filters.Add(new XNu(pushDown,PoM.y().uW(condition),known,true,null));
    }
    /// <summary>
    /// Returns null for null or empty rows so that callers fall back. When limit.v holds, rows are
    /// grouped into batches of limit.H rows with one IN filter each, and a partial batch is flushed
    /// after the loop. With 5 rows and H of 2 that gives batches of 2, 2 and 1. With H of -1 the
    /// size check never matches, so all rows form one batch. Without v, each row gets its own
    /// filter.
    /// </summary>
    private XNi BuildFilters(Xdb limit,Pot[] columns,PjN<PjN<Pot>> rows,bool pushDown,bool? known)
    {
      if(!(rows!=null&&rows.AT()!=0))
        return null;
      PjN<XNu> filters=new PjN<XNu>();
      bool batched=limit.l();
      if(limit.v())
      {
        PjN<PjN<Pot>> batch=new PjN<PjN<Pot>>();
        lXr<PjN<Pot>> rowIterator=rows.n();
        try 
        {
          while(rowIterator.MoveNext())
          {
            batch.Add(rowIterator.Current);
            if(batch.AT()==limit.H())
            {
              AddInFilter(filters,batch,columns,pushDown,known);
              batch.Clear();
            }
          }
        }
        finally 
        {
          if(rowIterator!=null)
            ((System.IDisposable)rowIterator).Dispose();
        }
        if(batch.AT()>0)
          AddInFilter(filters,batch,columns,pushDown,known);
      }
      else 
      {
        lXr<PjN<Pot>> rowIterator=rows.n();
        try 
        {
          while(rowIterator.MoveNext())
          {
            PjN<Pot> row=rowIterator.Current;
            // For columns a,b and the row [1,2] this builds a=1 AND b=2, nesting further columns
            // to the left.
            PQl condition=new PQi(columns[0],Pbk.Equal,row.Jw(0));
            int index=1;
            for(;index<row.AT();)
            {
              PQi part=new PQi(columns[index],Pbk.Equal,row.Jw(index));
              condition=new PQC(condition,PNy.And,part);
              index++;
            }
            filters.Add(new XNu(pushDown,PoM.y().uW(condition),known,true,null));
          }
        }
        finally 
        {
          if(rowIterator!=null)
            ((System.IDisposable)rowIterator).Dispose();
        }
      }
      // Set when l holds and H is -1 or more than 1.
      bool multiple=batched&&(limit.H()==-1||limit.H()>1);
      return new XNi(filters,multiple);
    }
    /// <summary>
    /// Applies only when context.fL().W() holds and both operands are XjS. The constant side (wJ
    /// and not XoX) becomes a value hint with this operator, and the other side becomes the hinted
    /// column, translated through columnMap when it is mapped. The right side is checked first, so
    /// it wins when both are constant.
    /// </summary>
    private XQt BuildJoinHint(Xjg columnMap,Xoe context)
    {
      if(!context.fL().W())
        return null;
      XjS constant=null,column=null;
      if(t()is XjS&&H()is XjS)
      {
        XjS left=(XjS)t();
        XjS right=(XjS)H();
        if(right.wJ()&&!(right is XoX))
        {
          column=left;
          constant=right;
        }
        else 
          if(left.wJ()&&!(left is XoX))
        {
          column=right;
          constant=left;
        }
      }
      if(constant!=null)
      {
        XQw hint=new XQw(new XQN(constant,context.fS()),operatorKind,XQa.Value);
        XQe hints=new XQe();
        hints.Add(hint);
        if(columnMap!=null&&columnMap.ContainsKey(column))
          column=columnMap.TQ(column);
        return new XQt(new XQN(column,context.fS()),hints);
      }
      return null;
    }
    protected override XMP Mx(XMP left,XMP right)
    {
      XMP result=evaluator.Evaluate(left,right);
      return result;
    }
    protected override XMP Mr(XMP left,XMP right)
    {
      XMP result=Mx(left,right);
      return result;
    }
    /// <summary>
    /// Matches regex metacharacters apart from the backslash. EscapeRegex prefixes each match with
    /// a backslash, so backslash escapes in the LIKE text pass through.
    /// </summary>
    private static Regex RegexSpecialChars=new Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");
    /// <summary>
    /// Prepare must run before Evaluate. It stores the context before calling OnPrepare, so
    /// subclasses can use Context() there, and it records whether each operand node is constant
    /// (wJ).
    /// </summary>
    private abstract class Evaluator
    {
      protected Xoe Context()
      {
        return context;
      }
      protected virtual bool IsNullResult(XMP left,XMP right)
      {
        return left.wc()||right.wc();
      }
      public XMb Evaluate(XMP left,XMP right)
      {
        // By default a null on either side yields XMo.P without calling Compare.
        if(IsNullResult(left,right))
          return XMo.P;
        // Decided on the first call only: override mode is on when one value has wS 5 and the
        // other operand is constant. That decision then holds for every later call.
        if(firstCall)
        {
          overrideMode=left.wS()==5&&isConstant[1]||right.wS()==5&&isConstant[0];
          firstCall=false;
        }
        if(overrideMode)
        {
          // context.eM is set for the comparison and restored in finally, even if Compare throws.
          bool previous=context.fM();
          context.eM(overrideMode);
          XMb result;
          try 
          {
            result=Compare(left,right,context);
          }
          finally 
          {
            context.eM(previous);
          }
          return result;
        }
        else 
          return Compare(left,right,context);
      }
      /// <summary>
      /// Returns XMo.S when the relation holds and XMo.c when it does not.
      /// </summary>
      protected abstract XMo Compare(XMP left,XMP right,Xoe context);
      public void Prepare(Xoe context,XMy left,XMy right)
      {
        this.context=context;
        OnPrepare(left,right);
        isConstant[0]=left.wJ();
        isConstant[1]=right.wJ();
      }
      public virtual void OnPrepare(XMy left,XMy right)
      {
      }
      private Xoe context;
      private bool overrideMode;
      private bool[] isConstant=new bool[2];
      private bool firstCall=true;
    }
    /// <summary>
    /// The ordering evaluators map the sign of rO. A positive result gives XMo.S here and in
    /// GreaterOrEqual, and XMo.c in Less and LessOrEqual.
    /// </summary>
    private sealed class GreaterEvaluator : Evaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return left.rO(right,context)>0?XMo.S:XMo.c;
      }
    }
    private sealed class GreaterOrEqualEvaluator : Evaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return left.rO(right,context)>=0?XMo.S:XMo.c;
      }
    }
    private class EqualEvaluator : Evaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return left.rO(right,context)==0?XMo.S:XMo.c;
      }
    }
    private class NotEqualEvaluator : Evaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return left.rO(right,context)==0?XMo.c:XMo.S;
      }
    }
    private sealed class LessEvaluator : Evaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return left.rO(right,context)<0?XMo.S:XMo.c;
      }
    }
    private sealed class LessOrEqualEvaluator : Evaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return left.rO(right,context)<=0?XMo.S:XMo.c;
      }
    }
    /// <summary>
    /// Same test as equality, but null operands are passed to rO instead of yielding XMo.P.
    /// </summary>
    private sealed class IsEvaluator : EqualEvaluator
    {
      protected override bool IsNullResult(XMP left,XMP right)
      {
        return false;
      }
    }
    private sealed class IsNotEvaluator : NotEqualEvaluator
    {
      protected override bool IsNullResult(XMP left,XMP right)
      {
        return false;
      }
    }
    private sealed class LikeEvaluator : Evaluator
    {
      public LikeEvaluator(string escape)
      {
        this.escape=escape;
      }
      private string EscapeRegex(string text)
      {
        return RegexSpecialChars.Replace(text,"\\$0");
      }
      /// <summary>
      /// Finds the first escape+wildcard pair and counts the escape characters running back from
      /// it. An odd count means that wildcard is escaped: the text before it has its wildcards
      /// replaced, the wildcard itself is kept literal without its escape, and the rest is
      /// processed recursively. With no pair, or an even count, every occurrence is replaced.
      /// </summary>
      private string ReplaceWildcard(string text,string wildcard,string replacement)
      {
        int escapes=0;
        int position=text.IndexOf(escape+wildcard);
        Int32 index=position;
        for(;index>=0;)
        {
          if(!llC.P(text,index,index+1).Equals(escape))
            break ;
          ++escapes;
          --index;
        }
        if(escapes%2>0)
        {
          string head=llC.P(text,0,position);
          string tail=ReplaceWildcard(llC.X(text,position+2),wildcard,replacement);
          return head.Replace(wildcard,replacement)+wildcard+tail;
        }
        return text.Replace(wildcard,replacement);
      }
      /// <summary>
      /// Metacharacters are escaped first so that the .* and . inserted for % and _ keep their
      /// regex meaning. The result is anchored, so ab% becomes ^ab.*$.
      /// </summary>
      private string ToRegex(string text)
      {
        text=EscapeRegex(text);
        text=ReplaceWildcard(text,"%",".*");
        text=ReplaceWildcard(text,"_",".");
        // Undoes the escaping EscapeRegex added to [, ] and ^, so they keep their regex meaning.
        // For example a[bc]% becomes ^a[bc].*$.
        text=text.Replace(escape+"[","[");
        text=text.Replace(escape+"]","]");
        text=text.Replace(escape+"^","^");
        string result="^"+text+"$";
        return result;
      }
      public override void OnPrepare(XMy left,XMy right)
      {
        XMP value;
        bool isConstant;
        // A constant pattern is compiled once here. Otherwise Compare builds it from each right
        // value.
        if(isConstant=right.wJ())
        {
          value=right.Ax(null);
          BuildPattern(value);
          compiled=true;
        }
      }
      private void BuildPattern(XMP value)
      {
        bool isNull;
        if(isNull=value==null||value.wc())
        {
          pattern=null;
          return;
        }
        string text=value.wL().ToString();
        string expression=ToRegex(text);
        RegexOptions options=RegexOptions.Singleline;
        // Matching ignores case when the context's fr holds.
        if(Context().fr())
          options|=RegexOptions.IgnoreCase;
        pattern=new Regex(expression,options);
      }
      protected override bool IsNullResult(XMP left,XMP right)
      {
        // Only a null left value gives XMo.P here. A null right value leaves pattern null, and
        // Compare then returns XMo.P.
        return left.wc();
      }
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        if(!compiled)
          BuildPattern(right);
        if(pattern==null)
          return XMo.P;
        return pattern.IsMatch(left.wL().ToString())?XMo.S:XMo.c;
      }
      private Regex pattern;
      private string escape;
      private bool compiled;
    }
    private sealed class NeverEvaluator : Evaluator
    {
      protected override bool IsNullResult(XMP left,XMP right)
      {
        return false;
      }
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return XMo.c;
      }
    }
    private class InEvaluator : Evaluator
    {
      protected override bool IsNullResult(XMP left,XMP right)
      {
        return false;
      }
      /// <summary>
      /// A right value that is not an XMw contains nothing. Otherwise it scans the items until one
      /// compares equal through rO.
      /// </summary>
      protected virtual bool Contains(XMP value,XMP list,Xoe context)
      {
        if(!(list is XMw))
          return false;
        lXr<XMP> items=((XMw)list).n();
        try 
        {
          while(items.MoveNext())
          {
            if(items.Current.rO(value,context)==0)
              return true;
          }
        }
        finally 
        {
          if(items!=null)
            ((System.IDisposable)items).Dispose();
        }
        return false;
      }
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        // A null left value gives XMo.c rather than XMo.P.
        return left.wc()||!Contains(left,right,context)?XMo.c:XMo.S;
      }
    }
    private sealed class SubqueryInEvaluator : InEvaluator
    {
      /// <summary>
      /// Only a null subquery result yields XMo.P, and membership is decided by the Xdy's ep.
      /// </summary>
      protected override bool IsNullResult(XMP left,XMP right)
      {
        return right.wc();
      }
      protected override bool Contains(XMP value,XMP list,Xoe context)
      {
        return((Xdy)list).ep(value);
      }
    }
    private sealed class NotInEvaluator : InEvaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        // A null left value gives XMo.c here too, the same as a match.
        return left.wc()||Contains(left,right,context)?XMo.c:XMo.S;
      }
    }
    private sealed class UnknownEvaluator : Evaluator
    {
      protected override XMo Compare(XMP left,XMP right,Xoe context)
      {
        return XMo.P;
      }
    }
  }
}
