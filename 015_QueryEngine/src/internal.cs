/*
 * Defines expression nodes that carry an OrderSpec and describe themselves as result columns.
 * ExpressionBase passes its OrderSpec to Visit before storing it, and builds a ColumnInfo2 from
 * the node's qualified name, key and column name. LogicalExpression is an AND/OR node. When
 * resolved, it folds the values already known for its two operands into its own value. It reports
 * itself as required, and as writable and qualified through its optional reference condition.
 */
using System;
using System.Security.Cryptography;
using System.Web;

namespace QueryEngine {
  internal abstract class ExpressionBase : QueryExpressionBase, IQueryElement, ChainLink, IElementNode, IValueNode, INodeItem {
    private OrderSpec condition;
    public abstract IReferenceCondition GetExpression();
    public ExpressionBase(string a,IElementNode c,OrderSpec g) : base(a,(IElementNode)c) {
      this.Visit(g);
      this.condition=g;
    }
    /// <summary>
    /// Position a is used for the column, and a missing qualified name becomes an empty string,
    /// which fills two of the fields.
    /// </summary>
    protected override ColumnDefinition CreateColumnInfo(int a,int c) {
      string g=this.GetQualifiedName();
      if (g == null) {
        g="";
      }
      ColumnDefinition m=new ColumnInfo2(a,"","",g,g,this.GetKey(),this.GetColumnName(),3,0,1,0,0,false,false,false,true,true,false,false,null,null,null);
      return m;
    }
    public OrderSpec GetOptions() {
      OrderSpec a=this.condition;
      return a;
    }
  }
  internal class LogicalExpression : ExpressionBase,IElementNode,IValueNode {
    private LogicalOperator operatorKind;
    private bool isKey;
    private IReferenceCondition reference=null;
    /// <summary>
    /// The operator is taken from the pair term, which also serves as the base OrderSpec.
    /// </summary>
    public LogicalExpression(IPairTerm a,IElementNode c,IReferenceCondition g,bool m) : base("LOGICAL",c,(OrderSpec)a) {
      this.operatorKind=a.H();
      this.reference=g;
      this.isKey=m;
    }
    public override IReferenceCondition GetExpression() {
      IReferenceCondition a=this.reference;
      return a;
    }
    public LogicalOperator GetOperatorKind() {
      LogicalOperator a=this.operatorKind;
      return a;
    }
    /// <summary>
    /// Operands come from d() and M(). With both values known, they are combined. With one known,
    /// it decides the node only when it is LogicalRules.s for AND or LogicalRules.H for OR.
    /// Otherwise, or with neither known, no value is set here.
    /// </summary>
    public override void Resolve(ISchemaTable a) {
      base.Resolve(a);
      INodeItem c=this.d().GetValueOrNull();
      INodeItem g=this.M().GetValueOrNull();
      if (c != null || g != null) {
        if (c != null && g != null) {
          this.SetValueCore(this.CombineOperands(c,g));
        }
        else {
          INodeItem m=c != null ? c : g;
          if ((this.GetOperatorKind()==LogicalOperator.And && m.Equals(LogicalRules.s)) || (this.GetOperatorKind()==LogicalOperator.Or && m.Equals(LogicalRules.H))) {
            this.SetValueCore(m);
          }
        }
      }
    }
    protected override INodeItem CombineOperands(INodeItem a,INodeItem c) {
      INodeItem g;
      if (this.GetOperatorKind()==LogicalOperator.And) {
        g=LogicalRules.t(a,c);
      }
      else if (this.GetOperatorKind()==LogicalOperator.Or) {
        g=LogicalRules.U(a,c);
      }
      else {
        // Any operator other than AND or OR fails the assertion and falls back to LogicalRules.o.
        Assert.L(false,"Not expected logical operator " + this.operatorKind);
        g=LogicalRules.o;
      }
      return g;
    }
    protected override INodeItem CombineOperandsAlt(INodeItem a,INodeItem c) {
      INodeItem g=this.CombineOperands(a,c);
      return g;
    }
    public override bool IsKey() {
      bool a=base.IsKey() || this.isKey;
      return a;
    }
    public override bool IsRequired() {
      bool a=true;
      return a;
    }
    public override bool IsWritable() {
      bool a=this.reference != null || base.IsWritable();
      return a;
    }
    public override string GetQualifiedName() {
      // Null when there is no reference or its C() is null; otherwise C().p().
      string a=this.reference==null ? null : this.reference.C()==null ? null : this.reference.C().p();
      return a;
    }
  }
}
