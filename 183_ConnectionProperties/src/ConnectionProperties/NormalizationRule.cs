using System;

namespace ConnectionProperties
{
    /// <summary>
    /// Base for every phase: Process calls Apply only when Matches accepts the node, and all phases
    /// of one run share the same context and error list.
    /// </summary>
    internal abstract class NormalizationRule
    {
        protected internal readonly RuleKind kind;

        protected internal readonly ScopeContext context;

        protected internal readonly ItemList2<Exception> errors;

        /// <summary>
        ///     Runs the normalization phase on the node when the phase applies to it.
        /// </summary>
        /// <param name="act">The node to normalize.</param>
        public void Process(ParameterSetSource act)
        {
            if (this.Matches(act))
            {
                this.Apply(act);
            }
        }

        protected internal abstract void Apply(ParameterSetSource act);

        protected internal abstract bool Matches(ParameterSetSource act);

        /// <summary>
        ///     Initializes a new instance of the <see cref="T:ConnectionProperties.NormalizationRule" /> class.
        /// </summary>
        /// <param name="kind">The normalization phase.</param>
        /// <param name="spp">
        ///     The <see cref="T:ConnectionProperties.ScopeContext" /> instance that is passed to the phase.
        /// </param>
        /// <param name="errors">A set of errors that occurred during normalization.</param>
        protected internal NormalizationRule(RuleKind kind, ScopeContext spp, ItemList2<Exception> errors)
        {
            this.kind = kind;
            this.context = spp;
            this.errors = errors;
        }

        /// <summary>
        /// True for an element node with at least one column and a non-null second value; most
        /// phases require this before casting to ElementNode.
        /// </summary>
        protected internal static bool IsBareNode(ParameterSetSource act)
        {
            return act is ElementNode node && node.ut().F() != 0 && node.uG() != null;
        }

        protected internal static bool IsNamedRef(ParameterSetSource act)
        {
            // CreateRowMarker is accepted even with zero columns, unlike the other two types.
            return (act is LiteralNode || act is MarkerNode || act is CreateRowMarker) && ((act.ut().F() != 0 || act is CreateRowMarker) && act.uG() != null);
        }

        public RuleKind GetKind()
        {
            return this.kind;
        }
    }
}
