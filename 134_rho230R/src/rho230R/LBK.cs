/*
 * Joins two conditions with an LHA operator and folds the pair to a TRUE or FALSE LUD once the
 * result is settled. Wn decides whether folding is possible, and Wz builds the value by reading
 * each side through IsKnownTrue and IsKnownFalse. Uq flattens nested LBK trees, so the visitor
 * only receives operands that are LBr but not LBK. Wl rebuilds the tree.
 */
using System;

namespace rho230R
{
  internal sealed class LBK : LBr {
    private readonly LHA comparisonOperator = default(LHA);
    private readonly LBL lhs = null;
    private readonly LBL rhs = null;
    public LBK(LBL lhs, LHA comparisonOperator, LBL rhs)
    {
      this.lhs = lhs;
      this.comparisonOperator = comparisonOperator;
      this.rhs = rhs;
    }
    public override bool Wn()
    {
      bool returnValue = false;
      if (lhs != null && rhs != null)
      {
        // Both sides settled means the pair can be folded. With one side settled, a known FALSE
        // decides And and a known TRUE decides Or. For example, an unsettled lhs and a FALSE rhs
        // under And give true here, and Wz then returns FALSE.
        if (rhs.Wn() && lhs.Wn())
        {
          returnValue = true;
        }
        else if (rhs.Wn())
        {
          if (LHA.And == y())
          {
            returnValue = IsKnownFalse(rhs);
          }
          else if (LHA.Or == y())
          {
            returnValue = IsKnownTrue(rhs);
          }
        }
        else if (lhs.Wn())
        {
          if (LHA.And == y())
          {
            returnValue = IsKnownFalse(lhs);
          }
          else if (LHA.Or == y())
          {
            returnValue = IsKnownTrue(lhs);
          }
        }
      }
      return returnValue;
    }
    public override LUD Wz() {
      LUD returnValue = LUD.s();
      if (Wn()) {
        LUD trueValue = new LUD(LUV.Boolean, "TRUE");
        LUD falseValue = new LUD(LUV.Boolean, "FALSE");
        if (LHA.And == comparisonOperator) {
          // Under And, a settled pair that is neither known FALSE nor known TRUE on both sides
          // keeps the LUD.s() value.
          if ((lhs.Wn() && IsKnownFalse(lhs)) || (rhs.Wn() && IsKnownFalse(rhs))) {
            returnValue = falseValue;
          } else if (lhs.Wn() && IsKnownTrue(lhs) && rhs.Wn() && IsKnownTrue(rhs)) {
            returnValue = trueValue;
          }
        } else if (LHA.Or == comparisonOperator) {
          if ((lhs.Wn() && IsKnownTrue(lhs)) || (rhs.Wn() && IsKnownTrue(rhs))) {
            returnValue = trueValue;
          } else {
            returnValue = falseValue;
          }
        } else {
          returnValue = falseValue;
        }
      }
      return returnValue;
    }
    public override bool aE()
    {
      bool returnValue = false;
      return returnValue;
    }
    public override void aO()
    {
      if (lhs is LBr)
      {
        ((LBr)lhs).aO();
      }
      if (rhs is LBr)
      {
        ((LBr)rhs).aO();
      }
    }
    public LBL g()
    {
      LBL returnValue = lhs;
      return returnValue;
    }
    public LBL J()
    {
      LBL returnValue = rhs;
      return returnValue;
    }
    public LHA y()
    {
      LHA returnValue = comparisonOperator;
      return returnValue;
    }
    public override void Uq(Lij visitor)
    {
      LBL left = g();
      LBL right = J();
      // The LBK test must come first because LBK is itself an LBr. In the other order, nested
      // pairs would go to the visitor instead of being walked. Operands that are not LBr are not
      // visited.
      if (left is LBK)
      {
        ((LBK)left).Uq(visitor);
      }
      else if (left is LBr)
      {
        visitor.UR((LBr)left);
      }
      if (right is LBK)
      {
        ((LBK)right).Uq(visitor);
      }
      else if (right is LBr)
      {
        visitor.UR((LBr)right);
      }
    }
    public override object Wl()
    {
      LBL left = g();
      LBL right = J();
      // Only LBr operands are copied through Wl. Other operands are shared with the original.
      if (left is LBr)
      {
        left = (LBL)((LBr)left).Wl();
      }
      if (right is LBr)
      {
        right = (LBL)((LBr)right).Wl();
      }
      object returnValue = new LBK(left, y(), right);
      return returnValue;
    }
    private static bool IsKnownFalse(LBL condition)
    {
      // Any exception from Wz or B is swallowed, so a failing operand counts as not known FALSE. A
      // null or non-Boolean LUD also gives false.
      bool result = false;
      try {
        LUD td = condition.Wz();
        if (td != null) {
          if (LUV.Boolean == td.P()) {
            result = !td.B(true);
          }
        }
      } catch (Exception) {
      }
      return result;
    }
    private static bool IsKnownTrue(LBL condition)
    {
      bool result = false;
      try {
        LUD td = condition.Wz();
        if (td != null) {
          if (LUV.Boolean == td.P()) {
            result = td.B(false);
          }
        }
      } catch (Exception) {
      }
      return result;
    }
  }
}
