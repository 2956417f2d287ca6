/*
 * Walks a query tree and replaces each owner-qualified named reference that matches an outer
 * reference held by a sub-query item with a literal of that item's value. Owner name and alias are
 * compared through IdentifierUtils.C. Matched items are recorded so that AllMatched can tell
 * whether every item was inlined.
 */
namespace QueryRewriting {
    internal sealed class OuterRefMatcher : BaseRewriter {
        private ValueList<SubQueryItem> items;

        /// <summary>
        /// One slot per item, set to 1 once the item has replaced at least one reference.
        /// </summary>
        private int[] matched;

        public OuterRefMatcher(SubQueryHolder holder) {
            this.items = holder.j();
            this.matched = new int[this.items.lK()];
        }

        protected override SchemaNode Rewrite(SchemaNode node) {
            if (node is NamedReference) {
                NamedReference reference = (NamedReference)node;
                if (reference.GetOwner() != null) {
                    for (int index = 0; index < this.items.lK(); index++) {
                        SubQueryItem item = this.items.RX(index);
                        SchemaNode target = item.k().bX();
                        if (target is NamedReference) {
                            NamedReference outer = (NamedReference)target;
                            if (outer.GetOwner() == null) {
                                continue;
                            }
                            string ownerName = outer.GetOwner().v();
                            string alias = outer.GetAlias();
                            // The first item whose owner and alias both match wins; later items
                            // are not tried for this node.
                            if (IdentifierUtils.C(ownerName, reference.GetOwner().v()) && IdentifierUtils.C(alias, reference.GetAlias())) {
                                IDataValue value = item.JT(null);
                                RowMatch literal = new RowMatch(new LiteralValue(value.GetUnsetIndex(), value.GetRawValue(), null));
                                this.matched[index] = 1;
                                return literal;
                            }
                        }
                    }
                }
            }
            return base.Rewrite(node);
        }

        /// <summary>
        /// With no items the loop never runs and the result is true.
        /// </summary>
        public bool AllMatched() {
            for (int index = 0; index < this.matched.Length; index++) {
                if (this.matched[index] == 0) {
                    return false;
                }
            }
            return true;
        }
    }
}
