/*
 * Rewrite options that push no filter. IsPushableFilter hands every filter to pp and returns
 * false, IsMongoFieldNode always returns false, and group expressions are never path-separator
 * fields. SchemaAwareRewriter uses it for sources matched by TableReference.Find that have no r().
 */
namespace ApiScript.Translation {
   internal sealed class PassthroughRewriter : DefaultOptions {
         protected internal override bool IsPushableFilter(Expression filter) {
               pp(filter);
               return false;
         }
         public override TranslationResult BindRequest(ExecutionRequest request) {
               pM(RewriteOutcome.Default);
               return base.BindRequest(request);
         }
         protected internal override bool IsPathSeparatorField(Document field) {
               if (field is GroupExpression) {
                     return false;
               }
               return base.IsPathSeparatorField(field);
         }
         protected internal override bool IsMongoFieldNode(Expression node) {
               return false;
         }
         public PassthroughRewriter() {
         }
   }
}
