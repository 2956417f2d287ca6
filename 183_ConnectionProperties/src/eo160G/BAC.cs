/*
 * Evaluates one comparison condition node against a left and a right operand value. The
 * constructor picks one ConditionEvaluator subclass from the node's comparison operator; a BoS
 * node gets the subquery variant instead. DQ later prepares that evaluator with the left operand
 * G() and the right operand A(). Both hk and hJ send every value pair through it. The result is
 * BAR.C when the comparison holds, BAR.g when it fails and BAR.i when it is unknown, and Y renders
 * the condition as text.
 */
using System;

namespace eo160G {
  internal class BAC : BAX, BAg, BAB {
    private Bov conditionNode;
    private BAC.ConditionEvaluator evaluator;
    private string sourceName;
    private bool forced;

    /// <summary>
    /// The table name is taken once here and stays null when the source or its table is absent; oL
    /// then falls back to the base answer and op returns null.
    /// </summary>
    public BAC(Bov condition, BAg parent, Boz source, bool isForced) : base(condition.A(), parent){
      conditionNode = condition;
      Da(condition);
      BHp table = source == null ? null : source.P();
      sourceName = table == null ? null : table.x();
      forced = isForced;
      // Subquery conditions are checked first, so a BoS node gets SubqueryInEvaluator whatever K()
      // reports. Equal and Equivalent share EqualEvaluator, and an operator not listed falls to
      // UnknownEvaluator.
      if (O()) {
        evaluator = new BAC.SubqueryInEvaluator();
      } else {
        BMo comparison = conditionNode.K();
        if (comparison == BMo.Equal || comparison == BMo.Equivalent) {
          evaluator = new BAC.EqualEvaluator();
        } else if (comparison == BMo.GreaterThan) {
          evaluator = new BAC.GreaterThanEvaluator();
        } else if (comparison == BMo.GreaterThanOrEqual) {
          evaluator = new BAC.GreaterOrEqualEvaluator();
        } else if (comparison == BMo.LessThan) {
          evaluator = new BAC.LessThanEvaluator();
        } else if (comparison == BMo.LessThanOrEqual) {
          evaluator = new BAC.LessOrEqualEvaluator();
        } else if (comparison == BMo.NotEqual) {
          evaluator = new BAC.NotEqualEvaluator();
        } else if (comparison == BMo.Is) {
          evaluator = new BAC.NullSafeEqualEvaluator();
        } else if (comparison == BMo.IsNotNull) {
          evaluator = new BAC.NotNullEvaluator();
        } else if (comparison == BMo.Like) {
          evaluator = new BAC.LikeEvaluator();
        } else if (comparison == BMo.In) {
          evaluator = new BAC.InEvaluator();
        } else if (comparison == BMo.NotIn) {
          evaluator = new BAC.NotInEvaluator();
        } else {
          evaluator = new BAC.UnknownEvaluator();
        }
      }
    }

    public BMo b() {
      return conditionNode.K();
    }

    public bool O() {
      return conditionNode is BoS;
    }

    /// <summary>
    /// The evaluator must be prepared before any hk call, since LikeEvaluator compiles its pattern
    /// only in Initialize.
    /// </summary>
    public override void DQ(BXB context) {
      base.DQ(context);
      evaluator.Prepare(this, context, G(), A());
    }

    public override bool oQ() {
      return true;
    }

    public override bool oB() {
      return base.oB() || forced;
    }

    public override bool oL() {
      return sourceName != null || base.oL();
    }

    public override string op() {
      return sourceName;
    }

    /// <summary>
    /// Only a subquery condition whose right operand is a BpY gets custom text: the formatted left
    /// expression, a space, then the list from nE. When that list is null, the BXd also carries a
    /// fixed result of false and the text IN (NULL). Every other condition uses the formatter's
    /// rendering of the whole node and carries no fixed result.
    /// </summary>
    internal BXd Y(BXX context) {
      if (O()) {
        BAM operand = A();
        if (operand is BpY) {
          System.Nullable<bool> result = default(System.Nullable<bool>);
          string list = ((BpY)operand).nE(context);
          if (list == null) {
            result = new System.Nullable<bool>(false);
            list = "IN (NULL)";
          }
          gBg builder = new gBg();
          BMX formatter = BMX.G();
          builder.fn(formatter.Gt(conditionNode.Y()));
          builder.fn(" ").fn(list);
          return new BXd(builder.ToString(), result);
        }
      }
      return new BXd(BMX.G().Gc(conditionNode));
    }

    protected override BwI hk(BwI left, BwI right) {
      return evaluator.Evaluate(left, right);
    }

    protected override BwI hJ(BwI left, BwI right) {
      return hk(left, right);
    }

    private static char EscapeChar = '\\';

    /// <summary>
    /// Matches the regex metacharacters that LikeEvaluator escapes before it maps LIKE wildcards to
    /// regex syntax.
    /// </summary>
    private static System.Text.RegularExpressions.Regex RegexSpecialChars = new System.Text.RegularExpressions.Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

    private abstract class ConditionEvaluator {
      private bool alwaysMatch = false;

      protected abstract BAR Compare(BwI left, BwI right);

      protected virtual bool IsUnknown(BwI left, BwI right) {
        return left.on() || right.on();
      }

      /// <summary>
      /// A match fixed during Prepare wins for every value. Otherwise the unknown check runs before
      /// Compare, so Compare only sees pairs that the (possibly overridden) IsUnknown accepted.
      /// </summary>
      public BAt Evaluate(BwI left, BwI right) {
        BAt result;
        if (alwaysMatch) {
          result = BAR.C;
        } else if (this.IsUnknown(left, right)) {
          result = BAR.i;
        } else {
          result = this.Compare(left, right);
        }
        return result;
      }

      public void Prepare(BAM node, BXB context, BAM left, BAM right) {
        Initialize(context, left, right);
        // The shortcut applies only when either operand reports nS() and the owning node neither
        // has a source (oL) nor is a criterion (oB). In that case Evaluate returns BAR.C for any
        // input.
        alwaysMatch = (left.nS() || right.nS()) && (!node.oL() && !node.oB());
      }

      public virtual void Initialize(BXB context, BAM left, BAM right) {
      }
    }

    private sealed class GreaterThanEvaluator : BAC.ConditionEvaluator {

      protected override BAR Compare(BwI left, BwI right) {
        return left.Dn(right) > 0 ? BAR.C : BAR.g;
      }
    }

    private sealed class GreaterOrEqualEvaluator : BAC.ConditionEvaluator {

      protected override BAR Compare(BwI left, BwI right) {
        return left.Dn(right) >= 0 ? BAR.C : BAR.g;
      }
    }

    private class EqualEvaluator : BAC.ConditionEvaluator {

      protected override BAR Compare(BwI left, BwI right) {
        return left.Dn(right) == 0 ? BAR.C : BAR.g;
      }
    }

    private sealed class NotEqualEvaluator : BAC.ConditionEvaluator {

      protected override BAR Compare(BwI left, BwI right) {
        return left.Dn(right) == 0 ? BAR.g : BAR.C;
      }
    }

    private sealed class LessThanEvaluator : BAC.ConditionEvaluator {

      protected override BAR Compare(BwI left, BwI right) {
        return left.Dn(right) < 0 ? BAR.C : BAR.g;
      }
    }

    private sealed class LessOrEqualEvaluator : BAC.ConditionEvaluator {

      protected override BAR Compare(BwI left, BwI right) {
        return left.Dn(right) <= 0 ? BAR.C : BAR.g;
      }
    }

    /// <summary>
    /// Reuses the equality test but never reports unknown, so operands flagged by on() still reach
    /// Dn instead of yielding BAR.i.
    /// </summary>
    private sealed class NullSafeEqualEvaluator : BAC.EqualEvaluator {

      protected override bool IsUnknown(BwI left, BwI right) {
        return false;
      }
    }

    private sealed class NotNullEvaluator : BAC.ConditionEvaluator {

      protected override bool IsUnknown(BwI left, BwI right) {
        return false;
      }

      /// <summary>
      /// The right value is ignored: a left value reporting on() gives BAR.g, anything else gives
      /// BAR.C.
      /// </summary>
      protected override BAR Compare(BwI left, BwI right) {
        return left.on() ? BAR.g : BAR.C;
      }
    }

    private sealed class LikeEvaluator : BAC.ConditionEvaluator {
      private System.Text.RegularExpressions.Regex pattern;

      private string EscapeRegex(string text) {
        return BAC.RegexSpecialChars.Replace(text, "\\$0");
      }

      /// <summary>
      /// Example: a_b% becomes ^a.b.*$. [xy]% is first escaped to \[xy\]%, then the bracket escapes
      /// are undone, giving ^[xy].*$, so brackets and ^ pass through as regex syntax.
      /// </summary>
      private string LikeToRegex(string like) {
        like = this.EscapeRegex(like);
        like = like.Replace("%", ".*");
        like = like.Replace("_", ".");
        like = like.Replace(string.Concat(BAC.EscapeChar, "["), "[");
        like = like.Replace(string.Concat(BAC.EscapeChar, "]"), "]");
        like = like.Replace(string.Concat(BAC.EscapeChar, "^"), "^");
        return "^" + like + "$";
      }

      public override void Initialize(BXB context, BAM left, BAM right) {
        // The pattern is compiled once from the right operand here, so Compare ignores the right
        // value it receives. A right operand that fails oR() or reports on() stops preparation
        // with an exception.
        if (!(right.oR() && !right.on())) {
          throw new System.Exception("Absent LIKE pattern");
        }
        string like = right.oo().ToString();
        string regex = LikeToRegex(like);
        pattern = new System.Text.RegularExpressions.Regex(regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
      }

      protected override bool IsUnknown(BwI left, BwI right) {
        return left.on();
      }

      protected override BAR Compare(BwI left, BwI right) {
        return pattern.IsMatch(left.oo().ToString()) ? BAR.C : BAR.g;
      }
    }

    private class InEvaluator : BAC.ConditionEvaluator {

      protected override bool IsUnknown(BwI left, BwI right) {
        return false;
      }

      /// <summary>
      /// A right value that is not a BAw contains nothing. Otherwise each element is compared with
      /// Dn, and the first zero result ends the scan.
      /// </summary>
      protected virtual bool Contains(BwI value, BwI list) {
        if (!(list is BAw)) {
          return false;
        }
        gYX<BwI> it = ((BAw)list).N();
        try {
          while (it.MoveNext()) {
            if (it.Current.Dn(value) == 0) {
              return true;
            }
          }
        } finally {
          if (it != null) ((IDisposable)it).Dispose();
        }
        return false;
      }

      /// <summary>
      /// A left value reporting on() never matches, so it yields BAR.g rather than unknown.
      /// </summary>
      protected override BAR Compare(BwI left, BwI right) {
        return left.on() || !this.Contains(left, right) ? BAR.g : BAR.C;
      }
    }

    private sealed class SubqueryInEvaluator : BAC.InEvaluator {

      /// <summary>
      /// Unknown only when the subquery result itself reports on(); membership is answered by the
      /// BpB rather than by scanning elements.
      /// </summary>
      protected override bool IsUnknown(BwI left, BwI right) {
        return right.on();
      }

      protected override bool Contains(BwI value, BwI list) {
        return ((BpB)list).H(value);
      }
    }

    private sealed class NotInEvaluator : BAC.InEvaluator {

      /// <summary>
      /// Inverts membership but still gives BAR.g for a left value reporting on(), so such a value
      /// satisfies neither IN nor NOT IN.
      /// </summary>
      protected override BAR Compare(BwI left, BwI right) {
        return left.on() || this.Contains(left, right) ? BAR.g : BAR.C;
      }
    }

    private sealed class UnknownEvaluator : BAC.ConditionEvaluator {

      protected override BAR Compare(BwI left, BwI right) {
        return BAR.i;
      }
    }
  }
}
