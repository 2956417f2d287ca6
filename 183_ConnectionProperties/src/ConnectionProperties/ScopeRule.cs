/*
 * For ApplyPostOQTransforms, chains a ScopeStep into a CaptureStep and then an ArgumentStep built
 * with true. It runs only when DeclarationFinder found an element node whose P() is true.
 */
namespace ConnectionProperties
{
    internal sealed class ScopeRule : NormalizationRule
    {
        public ScopeRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ApplyPostOQTransforms, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            TransformBase transform = new ScopeStep(null, this.errors);
            transform = new CaptureStep(transform, this.errors);
            // The ArgumentStep is outermost here, unlike the chains that end in a MarkStep.
            transform = new ArgumentStep(transform, this.errors, true);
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
            // Exceptions during the visit are recorded, and the marker flag is returned as far as
            // it was set.
            return obj.HasMarker();
        }
    }
}
