/*
 * Matches a WrappedNode whose inner node is a Like comparison. It returns an Or of the whole
 * wrapped node and an Is test of the comparison's U() operand against NullLiteral. Every other
 * node goes to base.RewriteNode.
 */
namespace ApiScript.Translation {
   internal sealed class ArrayTypeTransformer : RequestBuilder {
         protected override Expression2 RewriteNode(Expression2 node) {
               if (node is WrappedNode && ((WrappedNode)node).s() is BinaryExpression && ((BinaryExpression)((WrappedNode)node).s()).t() == ExpressionOperator.Like) {
                     BinaryExpression nullCheck = new BinaryExpression(((BinaryExpression)((WrappedNode)node).s()).U(), ExpressionOperator.Is, (Expression)NullLiteral);
                     return new ConditionalPredicate(node, JoinKind.Or, nullCheck);
               }
               return base.RewriteNode(node);
         }
         public ArrayTypeTransformer() {
         }
         private static LiteralExpression NullLiteral = new LiteralExpression(TypedValue.b());
   }
}
