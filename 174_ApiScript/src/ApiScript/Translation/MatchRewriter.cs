/*
 * Rewrite options that SchemaAwareRewriter uses for sources that TableReference.Find matches and
 * that have r() set. BindRequest captures the request's source, order and limit clauses before the
 * base binding. IsPushableFilter relies on those, so BindRequest must run first for each request.
 * A binary filter is pushed only as a column against a literal, and only when TableReference.Find
 * matches neither the column's source nor source.r().U(), and both pass nn().
 */
namespace ApiScript.Translation {
   internal sealed class MatchRewriter : DefaultOptions {
         private QueryShape source;
         private Expression orderClause;
         private Expression limitClause;
         protected internal override bool IsPushableFilter(Expression filter) {
               if (!(filter is BinaryExpression)) {
                     return base.IsPushableFilter(filter);
               }
               BinaryExpression comparison = (BinaryExpression)filter;
               Expression left = comparison.U();
               Expression right = comparison.j();
               if (!(right is LiteralExpression) || !(left is ColumnReference)) {
                     // A filter that is not column-versus-literal goes to pp, and the limit and
                     // order clauses are released as well. The later rejection at the source check
                     // goes to pp without releasing them.
                     pp(comparison);
                     ReleaseClauses();
                     return false;
               }
               ColumnReference column = (ColumnReference)left;
               QueryShape columnSource = column.RN();
               QueryShape joinedSource = this.source.r().U();
               if (TableReference.Find(joinedSource, byj) != null || TableReference.Find(columnSource, byj) != null || !joinedSource.nn() || !columnSource.nn()) {
                     pp(comparison);
                     return false;
               }
               return true;
         }
         public override TranslationResult BindRequest(ExecutionRequest request) {
               QueryDescriptor query = request.OO();
               this.source = query.b().b().RF();
               orderClause = query.b().b().A();
               limitClause = query.b().b().i();
               pM(RewriteOutcome.Default);
               return base.BindRequest(request);
         }
         protected internal override bool IsUnmappedCollection(CollectionNode collection) {
               // A collection that TableReference.Find matches is never reported as unmapped.
               // Other collections are left to the base check.
               if (TableReference.Find(collection.U(), byj) != null) {
                     return false;
               }
               return base.IsUnmappedCollection(collection);
         }
         protected internal override bool IsPathSeparatorField(Document field) {
               // Group expressions are never treated as path-separator fields.
               if (field is GroupExpression) {
                     return false;
               }
               return base.IsPathSeparatorField(field);
         }
         /// <summary>
         /// Releases only the clauses BindRequest captured, each with its own ReleaseReason, and
         /// skips any that are null.
         /// </summary>
         private void ReleaseClauses() {
               if (limitClause != null) {
                     o((object)limitClause, ReleaseReason.LimitNotPushed);
               }
               if (orderClause != null) {
                     o((object)orderClause, ReleaseReason.OrderNotPushed);
               }
         }
         public MatchRewriter() {
         }
   }
}
