/*
 * Pairs a decision node with a condition operator and a Mode, and merges two such entries through
 * a static 8 by 8 table of combinators. Each operator maps to a table index: LessThan is 0 through
 * IsNotNull at 6, and anything else is 7. CombineWith sets the level on both nodes, then uses the
 * first entry's index as the row and the second's as the column. Each combinator returns zero, one
 * or two entries depending on how the two nodes compare, and each reversed variant runs its base
 * with the arguments swapped. EntryComparer orders entries by held value, then by operator index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting {
  internal class NodeEntry:ValueHolder<DecisionNode> {
    private readonly ConditionOperator kind;
    private readonly Mode mode;
    /// <summary>
    /// Filled once by the static constructor; rows follow the first entry's GetTableIndex and
    /// columns the second's.
    /// </summary>
    private static NodeEntry.Combinator[][] combinators;
    public NodeEntry(DecisionNode node,ConditionOperator conditionKind,Mode entryMode):base(node) {
      kind=conditionKind;
      mode=entryMode;
    }
    public ConditionOperator GetKind() {
      ConditionOperator result=kind;
      return result;
    }
    /// <summary>
    /// True when this entry's mode is ordered at or after minimum according to Mode's CompareTo.
    /// </summary>
    public bool IsLevelAtLeast(Mode minimum) {
      bool result=(mode.CompareTo(minimum)>=0);
      return result;
    }
    public DecisionNode GetNode() {
      DecisionNode result=GetValue();
      return result;
    }
    public NodeEntry[] CombineWith(NodeEntry other,int newLevel,IWriterCursor cursor) {
      NodeEntry[] result=Combinator.Dispatch(this,other,newLevel,cursor);
      return result;
    }
    /// <summary>
    /// Returns null for non-root expressions. For a root, a non-null GetNodeB wins. Otherwise a
    /// VariableExpression is built from SqlValue.F() when the held object is empty, or else from
    /// the held count and held object with no format options.
    /// </summary>
    public Expression GetPattern() {
      ColumnExpression2 expression=GetNode().GetValue();
      bool check=expression.IsRoot();
      Expression pattern;
      if (!check)  {
        pattern=null;
      }
      else {
        pattern=expression.GetNodeB();
        check=(pattern==null);
        if (!check) {
        }
        else {
          pattern=expression.IsHeldObjectEmpty()?new VariableExpression(SqlValue.F()):new VariableExpression(new SqlValue(expression.GetHeldCount(),expression.GetHeldObject(),(FormatOptions)null));
        }
      }
      return pattern;
    }
    /// <summary>
    /// Gives the row and column order of the combinators table; every operator not listed shares
    /// index 7.
    /// </summary>
    public int GetTableIndex() {
      int index;
      switch(kind) {
        case ConditionOperator.LessThan: {
            index=0;
            break;
          }
        case ConditionOperator.LessThanOrEqual: {
            index=1;
            break;
          }
        case ConditionOperator.Equal: {
            index=2;
            break;
          }
        case ConditionOperator.GreaterThanOrEqual: {
            index=3;
            break;
          }
        case ConditionOperator.GreaterThan: {
            index=4;
            break;
          }
        case ConditionOperator.IsNull: {
            index=5;
            break;
          }
        case ConditionOperator.IsNotNull: {
            index=6;
            break;
          }
        default: {
            index=7;
            break;
          }
      }
      return index;
    }
    /// <summary>
    /// Example: Equal against LessThan (row 2, column 0) uses KeepIfLess, so the Equal entry
    /// survives only when its node compares below the other's. Row 7 and column 7 always keep both
    /// entries. An IsNull row drops comparison partners but keeps a second IsNull. The IsNotNull
    /// row keeps the other entry, so IsNotNull with LessThan leaves the LessThan entry. Comparison
    /// rows drop an IsNull partner and keep themselves against IsNotNull.
    /// </summary>
    static NodeEntry() {
      combinators=new NodeEntry.Combinator[][] {
        new NodeEntry.Combinator[] { KeepMinimumCopy.Instance5,KeepMinimumTieFirstReversed.Instance22,KeepIfLessReversed.Instance17,KeepBothIfLessReversed.Instance9,KeepBothIfLessBranchReversed.Instance11,KeepNone.Instance19,KeepFirst.Instance21,KeepBoth.Instance },
        new NodeEntry.Combinator[] { KeepMinimumTieFirst.Instance18,KeepMinimum.Instance3,KeepIfNotGreaterReversed.Instance15,MergeOnEqualReversed.Instance27,KeepBothIfGreater.Instance28,KeepNone.Instance19,KeepFirst.Instance21,KeepBoth.Instance },
        new NodeEntry.Combinator[] { KeepIfLess.Instance16,KeepIfNotGreater.Instance14,KeepIfEqual.Instance,KeepIfNotLess.Instance12,KeepIfGreater.Instance6,KeepNone.Instance19,KeepFirst.Instance21,KeepBoth.Instance },
        new NodeEntry.Combinator[] { KeepBothIfLess.Instance8,MergeOnEqual.Instance26,KeepIfNotLessReversed.Instance25,KeepMaximum.Instance2,KeepMinimumTieSecond.Instance13,KeepNone.Instance19,KeepFirst.Instance21,KeepBoth.Instance },
        new NodeEntry.Combinator[] { KeepBothIfLessBranch.Instance10,KeepBothIfGreaterReversed.Instance29,KeepIfGreaterReversed.Instance7,KeepMinimumTieSecondReversed.Instance23,KeepMaximumCopy.Instance4,KeepNone.Instance19,KeepFirst.Instance21,KeepBoth.Instance },
        new NodeEntry.Combinator[] { KeepNoneCopy.Instance20,KeepNoneCopy.Instance20,KeepNoneCopy.Instance20,KeepNoneCopy.Instance20,KeepNoneCopy.Instance20,KeepFirst.Instance21,KeepNoneCopy.Instance20,KeepBoth.Instance },
        new NodeEntry.Combinator[] { KeepSecond.Instance24,KeepSecond.Instance24,KeepSecond.Instance24,KeepSecond.Instance24,KeepSecond.Instance24,KeepNone.Instance19,KeepSecond.Instance24,KeepBoth.Instance },
        new NodeEntry.Combinator[] { KeepBoth.Instance,KeepBoth.Instance,KeepBoth.Instance,KeepBoth.Instance,KeepBoth.Instance,KeepBoth.Instance,KeepBoth.Instance,KeepBoth.Instance }
      };
    }
    public sealed class EntryComparer:System.Collections.Generic.IComparer<NodeEntry> {
      private readonly IWriterCursor cursor;
      public EntryComparer(IWriterCursor writerCursor) {
        cursor=writerCursor;
      }
      /// <summary>
      /// Reference-equal entries give 0. Otherwise held objects decide, and ties fall back to the
      /// difference of table indexes. Example: LessThan (0) against Equal (2) on the same value
      /// gives -2, so the LessThan entry sorts first.
      /// </summary>
      public int Compare(NodeEntry first,NodeEntry second) {
        ColumnExpression2 firstExpression,secondExpression;
        int comparison,result;
        bool check=!(first==second);
        if (!check) {
          result=0;
        }
        else {
          firstExpression=first.GetNode().GetValue();
          secondExpression=second.GetNode().GetValue();
          comparison=firstExpression.CompareHeldObject(secondExpression,cursor);
          result=(comparison==0?first.GetTableIndex()-second.GetTableIndex():comparison);
        }
        return result;
      }
    }
    protected abstract class Combinator {
      protected abstract NodeEntry[] Combine(NodeEntry first,NodeEntry second);
      /// <summary>
      /// An int.MinValue level skips both SetLevel calls and the table and returns the two entries
      /// unchanged. Otherwise both nodes get the level before the chosen combinator compares them.
      /// </summary>
      public static NodeEntry[] Dispatch(NodeEntry first,NodeEntry second,int level,IWriterCursor cursor) {
        NodeEntry[] result;
        bool check=(level!=int.MinValue);
        if (!check)  {
          result=new NodeEntry[] { first,second };
        }
        else {
          first.GetNode().SetLevel(level,cursor);
          second.GetNode().SetLevel(level,cursor);
          result=combinators[first.GetTableIndex()][second.GetTableIndex()].Combine(first,second);
        }
        return result;
      }
    }
    /// <summary>
    /// Returns both entries in their given order; this is the base of most combinators and the rule
    /// for row 7 and column 7.
    /// </summary>
    protected class KeepBoth:NodeEntry.Combinator {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result;
        {
          result=new NodeEntry[] { first,second };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance=new NodeEntry.KeepBoth();
    }
    /// <summary>
    /// Used for Equal against Equal: keeps only the first entry when the nodes compare equal, and
    /// any difference yields an empty result.
    /// </summary>
    protected sealed class KeepIfEqual:NodeEntry.Combinator {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison!=0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance=new NodeEntry.KeepIfEqual();
    }
    /// <summary>
    /// Used for GreaterThanOrEqual against GreaterThanOrEqual: keeps the first entry when it
    /// compares greater or equal, else the second; a tie keeps the first.
    /// </summary>
    protected class KeepMaximum:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        {
          result=new NodeEntry[] { (comparison>=0?first:second) };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance2=new NodeEntry.KeepMaximum();
    }
    /// <summary>
    /// Used for LessThanOrEqual against LessThanOrEqual: keeps the first entry when it compares
    /// less or equal, else the second; a tie keeps the first.
    /// </summary>
    protected class KeepMinimum:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        {
          result=new NodeEntry[] { (comparison<=0?first:second) };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance3=new NodeEntry.KeepMinimum();
    }
    /// <summary>
    /// Behaves exactly like KeepMaximum and fills the GreaterThan against GreaterThan cell.
    /// </summary>
    protected sealed class KeepMaximumCopy:NodeEntry.KeepMaximum {
      public static NodeEntry.Combinator Instance4=new NodeEntry.KeepMaximumCopy();
    }
    /// <summary>
    /// Behaves exactly like KeepMinimum and fills the LessThan against LessThan cell.
    /// </summary>
    protected sealed class KeepMinimumCopy:NodeEntry.KeepMinimum {
      public static NodeEntry.Combinator Instance5=new NodeEntry.KeepMinimumCopy();
    }
    /// <summary>
    /// Used for Equal against GreaterThanOrEqual: keeps the first entry unless it compares below
    /// the second, in which case nothing is kept.
    /// </summary>
    protected class KeepIfNotLess:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison<0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance12=new NodeEntry.KeepIfNotLess();
    }
    /// <summary>
    /// Used for Equal against LessThanOrEqual: a comparison of 1 gives an empty result, while 0 or
    /// -1 keeps the first entry.
    /// </summary>
    protected class KeepIfNotGreater:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison>0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance14=new NodeEntry.KeepIfNotGreater();
    }
    /// <summary>
    /// Used for Equal against GreaterThan: keeps the first entry only when it compares strictly
    /// above the second.
    /// </summary>
    protected class KeepIfGreater:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison<=0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance6=new NodeEntry.KeepIfGreater();
    }
    /// <summary>
    /// Used for Equal against LessThan: keeps the first entry only when it compares strictly below
    /// the second.
    /// </summary>
    protected class KeepIfLess:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison>=0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance16=new NodeEntry.KeepIfLess();
    }
    /// <summary>
    /// KeepIfNotLess with the entries swapped: the second entry survives unless it compares below
    /// the first.
    /// </summary>
    protected sealed class KeepIfNotLessReversed:NodeEntry.KeepIfNotLess {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance25=new NodeEntry.KeepIfNotLessReversed();
    }
    /// <summary>
    /// Used for GreaterThanOrEqual (row 3) against LessThanOrEqual (column 1). Equal nodes collapse
    /// into one new Equal entry in Loose mode on the first node. If the first compares below the
    /// second, both entries are kept; if above, nothing is kept.
    /// </summary>
    protected class MergeOnEqual:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry merged;
        NodeEntry[] result;
        bool check=(comparison==0);
        if (!check) {
          NodeEntry[] remaining;
          if (comparison>=0) {
            remaining=new NodeEntry[0];
          }
          else {
            remaining=new NodeEntry[] { first,second };
          }
          result=remaining;
        }
        else {
          merged=new NodeEntry(first.GetNode(),ConditionOperator.Equal,Mode.Loose);
          result=new NodeEntry[] { merged };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance26=new NodeEntry.MergeOnEqual();
    }
    /// <summary>
    /// Keeps the entry whose node compares greater, and the second on a tie: a comparison of -1 or
    /// 0 keeps the second, and 1 keeps the first.
    /// </summary>
    protected class KeepMinimumTieSecond:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison<=0) {
          result=new NodeEntry[] { second };
        }
        else {
          result=new NodeEntry[] { first };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance13=new NodeEntry.KeepMinimumTieSecond();
    }
    /// <summary>
    /// Used for GreaterThanOrEqual against LessThan: keeps both entries when the first compares
    /// strictly below the second, otherwise nothing.
    /// </summary>
    protected class KeepBothIfLess:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison>=0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first,second };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance8=new NodeEntry.KeepBothIfLess();
    }
    /// <summary>
    /// KeepIfNotGreater with the entries swapped: the second entry survives unless it compares
    /// above the first.
    /// </summary>
    protected sealed class KeepIfNotGreaterReversed:NodeEntry.KeepIfNotGreater {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance15= new NodeEntry.KeepIfNotGreaterReversed();
    }
    /// <summary>
    /// MergeOnEqual with the arguments swapped, so a merged entry takes the second entry's node,
    /// and kept entries come back as second, then first.
    /// </summary>
    protected sealed class MergeOnEqualReversed:NodeEntry.MergeOnEqual {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance27= new NodeEntry.MergeOnEqualReversed();
    }
    /// <summary>
    /// Used for LessThanOrEqual against GreaterThan: keeps both entries when the first compares
    /// strictly above the second, otherwise nothing.
    /// </summary>
    protected class KeepBothIfGreater:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison<=0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first,second };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance28= new NodeEntry.KeepBothIfGreater();
    }
    /// <summary>
    /// Keeps the first entry only when it is strictly below the second; a tie or a greater first
    /// keeps the second.
    /// </summary>
    protected class KeepMinimumTieFirst:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        {
          result=new NodeEntry[] { (comparison<0?first:second) };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance18= new NodeEntry.KeepMinimumTieFirst();
    }
    /// <summary>
    /// KeepIfGreater with the entries swapped: the second entry is kept only when it compares
    /// strictly above the first.
    /// </summary>
    protected sealed class KeepIfGreaterReversed:NodeEntry.KeepIfGreater {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance7= new NodeEntry.KeepIfGreaterReversed();
    }
    /// <summary>
    /// KeepMinimumTieSecond with the entries swapped: keeps whichever node compares greater, and
    /// the first on a tie.
    /// </summary>
    protected sealed class KeepMinimumTieSecondReversed:NodeEntry.KeepMinimumTieSecond {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance23= new NodeEntry.KeepMinimumTieSecondReversed();
    }
    /// <summary>
    /// KeepBothIfGreater with the entries swapped: both are kept, as second then first, when the
    /// second compares strictly above the first.
    /// </summary>
    protected sealed class KeepBothIfGreaterReversed:NodeEntry.KeepBothIfGreater {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance29= new NodeEntry.KeepBothIfGreaterReversed();
    }
    /// <summary>
    /// Same rule as KeepBothIfLess (both entries only when the first is strictly below the second);
    /// used for GreaterThan (row 4) against LessThan (column 0).
    /// </summary>
    protected class KeepBothIfLessBranch:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        int comparison=first.GetNode().CompareWith(second.GetNode());
        NodeEntry[] result;
        if (comparison>=0) {
          result=new NodeEntry[0];
        }
        else {
          result=new NodeEntry[] { first,second };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance10= new NodeEntry.KeepBothIfLessBranch();
    }
    /// <summary>
    /// KeepIfLess with the entries swapped: the second entry is kept only when it compares strictly
    /// below the first.
    /// </summary>
    protected sealed class KeepIfLessReversed:NodeEntry.KeepIfLess {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance17= new NodeEntry.KeepIfLessReversed();
    }
    /// <summary>
    /// KeepBothIfLess with the entries swapped: both are kept, as second then first, when the
    /// second is strictly below the first.
    /// </summary>
    protected sealed class KeepBothIfLessReversed:NodeEntry.KeepBothIfLess {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance9= new NodeEntry.KeepBothIfLessReversed();
    }
    /// <summary>
    /// KeepMinimumTieFirst with the entries swapped: keeps the second entry when it is strictly
    /// below the first, otherwise the first.
    /// </summary>
    protected sealed class KeepMinimumTieFirstReversed:NodeEntry.KeepMinimumTieFirst {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance22= new NodeEntry.KeepMinimumTieFirstReversed();
    }
    /// <summary>
    /// KeepBothIfLessBranch with the entries swapped; used for LessThan (row 0) against GreaterThan
    /// (column 4).
    /// </summary>
    protected sealed class KeepBothIfLessBranchReversed:NodeEntry.KeepBothIfLessBranch {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=base.Combine(second,first);
        return result;
      }
      public static NodeEntry.Combinator Instance11= new NodeEntry.KeepBothIfLessBranchReversed();
    }
    /// <summary>
    /// Always returns an empty array; used for comparison rows against IsNull and for IsNotNull
    /// against IsNull.
    /// </summary>
    protected class KeepNone:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result=new NodeEntry[0];
        return result;
      }
      public static NodeEntry.Combinator Instance19= new NodeEntry.KeepNone();
    }
    /// <summary>
    /// Gives the same empty result as KeepNone and fills most of the IsNull row.
    /// </summary>
    protected sealed class KeepNoneCopy:NodeEntry.KeepNone {
      public static NodeEntry.Combinator Instance20= new NodeEntry.KeepNoneCopy();
    }
    /// <summary>
    /// Keeps only the first entry whatever the nodes are; used for comparisons against IsNotNull
    /// and for IsNull against IsNull.
    /// </summary>
    protected sealed class KeepFirst:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result;
        {
          result=new NodeEntry[] { first };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance21= new NodeEntry.KeepFirst();
    }
    /// <summary>
    /// Keeps only the second entry and fills the IsNotNull row except against IsNull and in the
    /// last column.
    /// </summary>
    protected sealed class KeepSecond:NodeEntry.KeepBoth {
      protected override NodeEntry[] Combine(NodeEntry first,NodeEntry second) {
        NodeEntry[] result;
        {
          result=new NodeEntry[] { second };
        }
        return result;
      }
      public static NodeEntry.Combinator Instance24= new NodeEntry.KeepSecond();
    }
  }
}
