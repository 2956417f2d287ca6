/*
 * Rewrites a NotEqual comparison whose value from comparison.j() has ValueKind.String into an Or
 * of the original comparison and an Is test of comparison.U() against NullLiteral. Non-binary
 * nodes go to base.RewriteNode. Binary nodes that do not match are returned as they are and are
 * not handed to base.RewriteNode.
 */
using System;
namespace ApiScript.Translation {
   using System;
   internal sealed class ArrayNodeUnwrapper : RequestBuilder {
         protected override Expression2 RewriteNode(Expression2 node) {
               if (!(node is BinaryExpression)) {
                     return base.RewriteNode(node);
               }
               BinaryExpression comparison = (BinaryExpression)node;
               if (comparison.t() == ExpressionOperator.NotEqual && comparison.j().RJ()) {
                     TypedValue value = comparison.j().Rq();
                     if (value.t() == ValueKind.String) {
                           BinaryExpression nullCheck = new BinaryExpression(comparison.U(), ExpressionOperator.Is, (Expression)NullLiteral);
                           return new ConditionalPredicate(comparison, JoinKind.Or, nullCheck);
                     }
               }
               return comparison;
         }
         public ArrayNodeUnwrapper() {
         }
         /// <summary>
         /// One shared literal serves as the Is operand in every rewritten node.
         /// </summary>
         private static LiteralExpression NullLiteral = new LiteralExpression(TypedValue.b());
   }
}
