/*
 * For CreateOrderByExpressions, chains ShapeStep, ParentScopeStep, ArgumentStep and MarkStep, but
 * only on trees in which DeclarationFinder saw a ClassDecl.
 */
namespace ConnectionProperties
{
    internal sealed class RenameRule : NormalizationRule
    {
        public RenameRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.CreateOrderByExpressions, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // The ShapeStep is innermost; each later constructor receives the transform built
            // before it.
            TransformBase transform = new ShapeStep(RuleKind.CreateOrderByExpressions, null, this.errors);
            transform = new ParentScopeStep(transform, this.errors);
            transform = new ArgumentStep(transform, this.errors);
            transform = new MarkStep(transform, this.errors);
            transform.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            DeclarationFinder obj = new DeclarationFinder();
            try
            {
                // The visit may fail partway. The exception is recorded, and the flag shows only
                // what was seen before the failure.
                act.AV(obj);
            }
            catch (System.Exception item)
            {
                this.errors.Add(item);
            }
            // DeclarationFinder sets this flag when its DeclInfo visit meets any ClassDecl.
            return obj.HasClass();
        }
    }
}
