/*
 * Wraps a column expression as a decision node that has a lazily set level and a one-time shift to
 * its parent expression. Nodes are ordered through a shared IOrderedCursor, which NodeComparer
 * implements. NodeComparer compares root expressions by held object and other expressions by owner
 * alias and then node text, ignoring case. Its same-item matching is on by default, and
 * CompareStrict turns it off for a single call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting {
  internal class DecisionNode:ValueHolder<ColumnExpression2> {
    /// <summary>
    /// Set by the first SetValue(int) call, so the parent shift happens at most once per node.
    /// </summary>
    private bool adjusted;
    private readonly IOrderedCursor comparer;
    private int hashCode=-1;
    /// <summary>
    /// int.MinValue means unset; LoadLevel and SetLevel write the level only while it is unset.
    /// </summary>
    private int level=int.MinValue;
    public DecisionNode(ColumnExpression2 expression,IOrderedCursor nodeComparer):base(expression) {
      comparer=nodeComparer;
    }
    public virtual DecisionNode GetLow() {
      DecisionNode result=this;
      return result;
    }
    public virtual DecisionNode GetHigh(){
      DecisionNode result=this;
      return result;
    }
    /// <summary>
    /// If FindMetaData returns null, the level stays unset and a later call tries the lookup again.
    /// </summary>
    public void LoadLevel(TableMetaDataResolver resolver) {
      ColumnExpression2 expression;
      expression=GetValue();
      bool check=(level!=int.MinValue);
      if (!check) {
        ColumnInfo2 info=resolver.FindMetaData(expression);
        check=!(info==null);
        if (check) {
          level=info.m();
        }
      }
    }
    public int GetLevel() {
      int result=level;
      return result;
    }
    public void SetLevel(int newLevel,IWriterCursor writerCursor) {
      ColumnExpression2 expression;
      // An already set level, or an int.MinValue argument, leaves the node unchanged.
      bool check=(level==int.MinValue&&newLevel!=int.MinValue);
      if (!check) {
      }
      else {
        level=newLevel;
        expression=GetValue();
        // If the level differs from the held count, the expression, level and cursor go to
        // NodeBase.W, and the object held by its result is passed to ClearHeldObject; the cast
        // throws if the expression is not an IObjectHolder2.
        check=(newLevel==expression.GetHeldCount());
        if (!check) {
          IObjectHolder2 holder=NodeBase.W((IObjectHolder2)expression,newLevel,writerCursor);
          expression.ClearHeldObject(holder.GetHeldObject());
        }
      }
    }
    /// <summary>
    /// Lowers the parent's node index by offset (e.g. index 7 with offset 3 gives 4), then holds
    /// the parent in place of the expression.
    /// </summary>
    public void SetValue(int offset) {
      ColumnExpression2 expression,parent;
      bool check=!adjusted;
      if (!check) {
      }
      else {
        adjusted=true;
        expression=GetValue();
        parent=expression.GetNodeParent();
        parent.SetNodeIndex(parent.GetNodeIndex()-offset);
        this.SetValue(parent);
      }
    }
    public string GetLabel() {
      string result=GetValue().GetNodeOwner().GetAlias();
      return result;
    }
    public bool IsLeaf() {
      bool result=GetValue().IsRoot();
      return result;
    }
    public int CompareWith(DecisionNode other) {
      int result=comparer.Compare(this,other);
      return result;
    }
    /// <summary>
    /// The finally block restores same-item matching even if Compare throws, so the shared comparer
    /// never stays in strict mode.
    /// </summary>
    public int CompareStrict(DecisionNode other) {
      comparer.Sort();
      try {
        return comparer.Compare(this,other);
      }
      finally {
        comparer.Reset();
      }
    }
    public override int GetHashCode() {
      int result;
      bool check;
      check=(hashCode!=-1);
      if (!check) {
        check=IsLeaf();
        if (!check) {
          // Computed once and never for leaf nodes, which keep -1; lowercasing makes names that
          // differ only in case hash alike.
          hashCode=(GetValue().GetNodeOwner().GetAlias()+GetValue().GetNodeText()).ToLower().GetHashCode();
        }
      }
      result=hashCode;
      return result;
    }
    /// <summary>
    /// Equal when both nodes are roots or both are not, and the strict comparison finds no
    /// difference; a null or other object is never equal.
    /// </summary>
    public override bool Equals(object other) {
      DecisionNode node=other as DecisionNode;
      bool result=((this)==other||(node!=null&&IsLeaf()==node.IsLeaf()&&CompareStrict(node)==0));
      return result;
    }
    public sealed class NodeComparer:IOrderedCursor,System.Collections.Generic.IComparer<DecisionNode> {
      private IWriterCursor cursor;
      private bool matchSameItems;
      public NodeComparer(IWriterCursor writerCursor) {
        cursor=writerCursor;
        Reset();
      }
      private int CompareNames(ColumnExpression2 first,ColumnExpression2 second) {
        int ownerResult=StringUtil.CompareIgnoreCase(first.GetNodeOwner().GetAlias(),second.GetNodeOwner().GetAlias());
        int result=(ownerResult==0?StringUtil.CompareIgnoreCase(first.GetNodeText(),second.GetNodeText()):ownerResult);
        return result;
      }
      /// <summary>
      /// The same reference gives 0, and two roots compare by held object. Otherwise the names
      /// decide, and a nonzero name result becomes 0 when same-item matching is on and the cursor's
      /// IsSameItem agrees. Example: aliases "T" and "t" with texts "A" and "a" already give 0 by
      /// name.
      /// </summary>
      public int Compare(DecisionNode first,DecisionNode second) {
        ColumnExpression2 firstExpression,secondExpression;
        int nameResult,result;
        bool check=!(first==second);
        if (!check) {
          result=0;
        }
        else {
          firstExpression=first.GetValue();
          secondExpression=second.GetValue();
          check=!firstExpression.IsRoot()||!secondExpression.IsRoot();
          if (!check) {
            result=firstExpression.CompareHeldObject(secondExpression,cursor);
          }
          else {
            nameResult=CompareNames(firstExpression,secondExpression);
            check=!(nameResult==0);
            if (!check) {
              result=0;
            }
            else {
              result=(this.matchSameItems&&cursor.IsSameItem(firstExpression,secondExpression)?0:nameResult);
            }
          }
        }
        return result;
      }
      public void Reset() {
        this.matchSameItems=true;
      }
      public void Sort() {
        this.matchSameItems=false;
      }
    }
  }
}
