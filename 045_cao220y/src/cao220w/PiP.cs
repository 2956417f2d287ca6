/*
 * Rewrites query expression trees before the base YRP lf passes see them. Calls whose name starts
 * with "fn " get UCASE, LCASE, TIMESTAMPADD and TIMESTAMPDIFF renamed, and their SQL_TSI_ interval
 * argument replaced by a plain part name. Comparisons may first have a CAST-to-time pattern
 * unwrapped; then any operand that Pig.L resolves to an L_ date literal is replaced with bounds
 * from that literal's pQ and pe. The expression overload reads q without a null check, so G must
 * run before lf.
 */
using System;
using System.Web;
using System.Resources;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Data.Common;
using EvdeFen.Raldebex.AzureTables;
using cao220w;
namespace cao220w {
  internal class PiP:YRP {
    /// <summary>
    /// Holds the connection whose settings gate the rewrites; it is also handed to Pig.L. Instances
    /// made by V start without it.
    /// </summary>
    protected internal YWP q;
    public void G(YWP connection) {
      q=connection;
    }
    /// <summary>
    /// Renames only when q.Hv(PQh.Login,true) holds and the expression is a PVP whose B() holds.
    /// Every other expression goes to base.lf unchanged.
    /// </summary>
    protected override Pei lf(Pei expression) {
      string name;
      string function;
      Peg<PeD> arguments;
      Pei result;
      if(q.Hv(PQh.Login,true)) {
        if(expression is PVP&&((PVP)expression).B()) {
          name=expression.r();
          function="";
          arguments=((PVP)expression).n();
          if(name.StartsWith("fn ")) {
            // The function name is taken by gZJ.j from index 3, the length of "fn ". The two
            // TIMESTAMP functions also get their first argument rewritten, so DATEADD and DATEDIFF
            // receive a part name such as day instead of SQL_TSI_DAY.
            function=gZJ.j(name,"fn ".Length,name.Length);
            if(YTT.aR("UCASE",function))
              function="UPPER";
              else if(YTT.aR("LCASE",function))
              function="LOWER";
              else if(YTT.aR("TIMESTAMPADD",function)) {
              function="DATEADD";
              this.MapIntervalName(arguments);
            }
            else if(YTT.aR("TIMESTAMPDIFF",function)) {
              function="DATEDIFF";
              this.MapIntervalName(arguments);
            }
          }
          // The call is rebuilt with the new name, its original t() and F() values, and the same
          // arguments object, which MapIntervalName may already have changed in place. When
          // YTT.pj(function) holds, the original expression is kept.
          if(!YTT.pj(function))
            expression=new PVP(function,expression.t(),arguments,((PVP)expression).F());
        }
      }
      // base.lf runs whether or not a rename happened.
      result=base.lf(expression);
      return result;
    }

    /// <summary>
    /// Only PeV comparisons are rewritten. The PowerBI step runs first, only when the
    /// EnablePowerBICriteriaModifier setting is on (it defaults to false), so K sees the unwrapped
    /// CAST operand.
    /// </summary>
    protected override Peh lf(Peh criteria) {
      Peh result;
      if(criteria is PeV) {
        if(q!=null&&q.He("EnablePowerBICriteriaModifier",false))
          criteria=PiP.ModifyPowerBICriteria((PeV)criteria);
        criteria=this.K((PeV)criteria);
      }
      result=base.lf(criteria);
      return result;
    }

    /// <summary>
    /// Replaces an L_ date literal on either side of &lt;, &gt; or = with concrete bounds. Other
    /// operators, and comparisons with no recognised literal, come back as the same object. Pig.L
    /// throws when a matched literal has an unusable argument.
    /// </summary>
    protected internal virtual Peh K(PeV comparison) {
      PhC op=comparison.V();
      PeD left=comparison.K();
      PeD right=comparison.L();
      PeD firstBound=null;
      PeD secondBound=null;
      bool leftIsLiteral=false;
      bool rightIsLiteral=false;
      Peh replacement=null;
      Pil literal;
      PeV lower;
      PeV upper;
      Peh result;
      // For <, a literal on the left becomes its pe with <= and one on the right becomes its pQ
      // with < kept. So L_THIS_MONTH < col turns into pe() <= col, and col < L_THIS_MONTH turns
      // into col < pQ().
      if(op==PhC.LessThan) {
        if(left is PVP) {
          literal=Pig.L((PVP)left,this.q);
          if(literal!=null) {
            firstBound=literal.pe();
            leftIsLiteral=true;
          }
        }
        if(right is PVP) {
          literal=Pig.L((PVP)right,this.q);
          if(literal!=null) {
            secondBound=literal.pQ();
            rightIsLiteral=true;
          }
        }
        if(leftIsLiteral&&!rightIsLiteral)
          replacement=new PeV(firstBound,PhC.LessThanOrEquals,comparison.c(),right,comparison.s());
          else if(!leftIsLiteral&&rightIsLiteral)
          replacement=new PeV(left,op,comparison.c(),secondBound,comparison.s());
          else if(leftIsLiteral&&rightIsLiteral)
          replacement=new PeV(firstBound,PhC.LessThanOrEquals,comparison.c(),secondBound,comparison.s());
      }
      else if(op==PhC.GreaterThan) {
        // For >, a left literal becomes its pQ with > kept, and a right literal becomes its pe
        // with >=. So col > L_LAST_WEEK turns into col >= Pii's pe().
        if(left is PVP) {
          literal=Pig.L((PVP)left,this.q);
          if(literal!=null) {
            firstBound=literal.pQ();
            leftIsLiteral=true;
          }
        }
        if(right is PVP) {
          literal=Pig.L((PVP)right,this.q);
          if(literal!=null) {
            secondBound=literal.pe();
            rightIsLiteral=true;
          }
        }
        if(leftIsLiteral&&!rightIsLiteral)
          replacement=new PeV(firstBound,op,comparison.c(),right,comparison.s());
          else if(!leftIsLiteral&&rightIsLiteral)
          replacement=new PeV(left,PhC.GreaterThanOrEquals,comparison.c(),secondBound,comparison.s());
          else if(leftIsLiteral&&rightIsLiteral)
          replacement=new PeV(firstBound,PhC.GreaterThanOrEquals,comparison.c(),secondBound,comparison.s());
      }
      else if(op==PhC.Equals) {
        // For =, the literal's pQ and pe bracket the other operand: col = L_TODAY turns into col
        // >= PiM.pQ() AND col < PiM.pe(), joined in a PeW. A literal on both sides throws.
        if(left is PVP) {
          literal=Pig.L((PVP)left,this.q);
          if(literal!=null) {
            firstBound=literal.pQ();
            secondBound=literal.pe();
            leftIsLiteral=true;
          }
        }
        if(right is PVP) {
          literal=Pig.L((PVP)right,this.q);
          if(literal!=null) {
            firstBound=literal.pQ();
            secondBound=literal.pe();
            rightIsLiteral=true;
          }
        }
        if(leftIsLiteral&&!rightIsLiteral) {
          lower=new PeV(right,PhC.GreaterThanOrEquals,comparison.c(),firstBound,comparison.s());
          upper=new PeV(right,PhC.LessThan,comparison.c(),secondBound,comparison.s());
          replacement=new PeW(lower,PVV.AND,upper);
        }
        else if(!leftIsLiteral&&rightIsLiteral) {
          lower=new PeV(left,PhC.GreaterThanOrEquals,comparison.c(),firstBound,comparison.s());
          upper=new PeV(left,PhC.LessThan,comparison.c(),secondBound,comparison.s());
          replacement=new PeW(lower,PVV.AND,upper);
        }
        else if(leftIsLiteral&&rightIsLiteral)
          throw new Exception(PJB.x("Equals is not supported in date literals.",new object[] { }));
      }
      if(replacement!=null)
        result=replacement;
        else
        result=comparison;
      return result;
    }

    /// <summary>
    /// Makes a fresh instance of modifier's runtime type through its parameterless constructor, and
    /// returns null for null. q is not carried over, so G must be called on the copy.
    /// </summary>
    public static PiP V(PiP modifier) {
      PiP result;
      if(modifier==null)
        result=null;
        else
        result=(PiP)Activator.CreateInstance(modifier.GetType());
      return result;
    }

    /// <summary>
    /// Unwraps a CAST on the left when it has at least two arguments and YJi.O(cast)[0] is 6. The
    /// right side must be a POi, or a PVY list of them, whose n() starts with "1899-12-30 ". The
    /// left then becomes the CAST's first argument, and each right value becomes CAST(text after
    /// that prefix, 'TIME'). Any other right-hand shape returns the comparison untouched.
    /// </summary>
    private static PeV ModifyPowerBICriteria(PeV comparison) {
      PeD left=comparison.K();
      PeD right=comparison.L();
      PVP cast;
      Peg<PeD> castArguments;
      PVY list;
      PeD[] items;
      int i;
      PeD item;
      PeV result;
      if(left is PVP&&YTT.aR("CAST",((PVP)left).r())&&(right is POi||right is PVY)) {
        cast=(PVP)left;
        if(cast.n().V()>=2&&YJi.O(cast)[0]==6) {
          left=cast.n().j(0);
          if(right is POi&&((POi)right).n().StartsWith("1899-12-30 ")) {
            castArguments=new Peg<PeD>();
            // Substring(11) drops the 11-character "1899-12-30 " prefix, so "1899-12-30 08:15:00"
            // becomes "08:15:00".
            castArguments.Add(new POi(POT.String,((POi)right).n().Substring(11)));
            castArguments.Add(new POi(POT.String,"TIME"));
            right=new PVP("CAST",castArguments);
          }
          else if(right is PVY) {
            list=(PVY)right;
            items=new PeD[list.F().Length];
            for(i=0;i<list.F().Length;i++) {
              item=list.F()[i];
              if(item is POi&&((POi)item).n().StartsWith("1899-12-30 ")) {
                castArguments=new Peg<PeD>();
                castArguments.Add(new POi(POT.String,((POi)item).n().Substring(11)));
                castArguments.Add(new POi(POT.String,"TIME"));
                items[i]=new PVP("CAST",castArguments);
              }
              else {
                // One item that does not fit abandons the whole rewrite, so a list is never half
                // converted.
                return comparison;
              }
            }
            right=new PVY(items);
          }
          else {
            return comparison;
          }
          // The rebuilt comparison keeps the original operator and its c() and s() values.
          comparison=new PeV(left,comparison.V(),comparison.c(),right,comparison.s());
        }
      }
      result=comparison;
      return result;
    }

    /// <summary>
    /// When the first argument is a PVh whose V() is one of nine SQL_TSI_ names, it is replaced
    /// with a POT.String POi holding the matching part name. The list is changed in place, and lf
    /// relies on this when it rebuilds the call. Unknown names, and empty or null lists, leave the
    /// arguments alone.
    /// </summary>
    private void MapIntervalName(Peg<PeD> arguments) {
      string interval;
      string name;
      if(arguments!=null&&arguments.V()>0&&arguments.j(0) is PVh) {
        interval=((PVh)arguments.j(0)).V();
        name="";
        if(YTT.aR(interval,"SQL_TSI_FRAC_SECOND"))
          name="millisecond";
          else if(YTT.aR(interval,"SQL_TSI_SECOND"))
          name="second";
          else if(YTT.aR(interval,"SQL_TSI_MINUTE"))
          name="minute";
          else if(YTT.aR(interval,"SQL_TSI_HOUR"))
          name="hour";
          else if(YTT.aR(interval,"SQL_TSI_DAY"))
          name="day";
          else if(YTT.aR(interval,"SQL_TSI_WEEK"))
          name="week";
          else if(YTT.aR(interval,"SQL_TSI_MONTH"))
          name="month";
          else if(YTT.aR(interval,"SQL_TSI_QUARTER"))
          name="quarter";
          else if(YTT.aR(interval,"SQL_TSI_YEAR"))
          name="year";
        if(!YTT.pj(name))
          arguments.d(0,new POi(POT.String,name));
      }
    }

  }
}
