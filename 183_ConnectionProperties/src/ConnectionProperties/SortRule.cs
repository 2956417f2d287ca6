/*
 * Uses the same four-step chain as RenameRule, with the ShapeStep set to
 * EliminateSortedSchemaTables. It runs only when DeclarationFinder saw a StructDecl.
 */
namespace ConnectionProperties
{
    internal sealed class SortRule : NormalizationRule
    {
        public SortRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.EliminateSortedSchemaTables, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // This step is innermost; each following constructor receives the transform built
            // before it, and U is called on the MarkStep.
            TransformBase transform = new ShapeStep(RuleKind.EliminateSortedSchemaTables, null, this.errors);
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
                act.AV(obj);
            }
            catch (System.Exception item)
            {
                this.errors.Add(item);
            }
            // A failed visit still returns the struct flag as far as it was set, and the exception
            // is already in the error list.
            return obj.HasStruct();
        }
    }
}
