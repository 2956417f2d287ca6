/*
 * Base for operators that wrap one inner node. Text, parameters, child-row checks, column lookup
 * and row and value rewriting are all forwarded to that node, and subclasses only post-process the
 * rewritten row and value through two abstract hooks. AttachChild must set the inner node before
 * any forwarding call, because the forwarding methods other than ResolveColumn use it without a
 * null check.
 */
namespace Compression {
 internal abstract class DelegatingOperator : QueryOperator {
     private OperatorNode inner;

     private ItemList<OperatorNode> children;

     protected DelegatingOperator (string d, NodeOptions h) : base (d, h) {
     }

     protected NodeOptions GetInnerNode () {
      NodeOptions d = inner;
      return d;
     }

     /// <summary>
     /// Only the second argument is kept. Dropping the cached list makes GetChildNodes rebuild it
     /// around the new inner node.
     /// </summary>
     public override void AttachChild (OperatorNode d, OperatorNode h) {
         inner = h;
         children = null;
     }

     /// <summary>
     /// Builds the one-element list on first use and reuses it until the next AttachChild; with no
     /// inner node yet, it returns null.
     /// </summary>
     public override ItemList<OperatorNode> GetChildNodes () {
      ItemList<OperatorNode> d;
      bool h = children == null;
      if (! h) {
          d = children;
      } else {
          h = inner == null;
          if (! h) {
              children = new ItemList<OperatorNode> ();
              children.Add (inner);
          }
          d = children;
      }
      return d;
     }

     public override bool HasChildRows () {
      bool d = inner.HasChildRows ();
      return d;
     }

     public override string GetText () {
      string d = inner.GetText ();

      return d;
     }

     public override void ApplyParameters (CompositionState d) {
      inner.ApplyParameters (d);
     }

     protected override IEntryKey RewriteRow (ParameterSet d) {
      IEntryKey h = RewritePredicate (inner.nK (d));
      return h;
     }

     protected abstract IEntryKey RewritePredicate (IEntryKey p0);

     public override IEntryKey RewriteValue (ParameterSet d) {
         IEntryKey h = RewriteOutputPredicate (inner.RewriteValue (d));
         return h;
     }

     protected override ColumnInfo ResolveColumn (int d, int h) {
     ColumnInfo l = inner == null ? w (d) : inner.CU (d, h);
     return l;
     }

     protected abstract IEntryKey RewriteOutputPredicate (IEntryKey p0);
 }
}
