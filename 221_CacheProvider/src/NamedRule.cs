/*
 * Holds a rule name on top of a KeyNode built from a RuleContext. Visit does nothing, so it takes
 * no part in visits, and it clones by copying base state and then the name.
 */
using CacheProvider;

namespace CacheProvider
{
    internal class NamedRule : KeyNode
    {
        private System.String name;

        public NamedRule(System.String ruleName, RuleContext context) : base(context) {
            name = ruleName;
        }

        private NamedRule(RuleContext context) : base(context) {
        }

        public System.String GetName() {
            System.String result = name;
            return result;
        }

        public override void Visit(IMetaVisitor visitor) {
        }

        public override object Clone() {
            // The private constructor starts with a null context, and the copy's state then comes
            // from CopyFrom.
            NamedRule copy = new NamedRule(((RuleContext)(null)));
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }

        protected override void CopyFrom(KeyNode other) {
            base.CopyFrom(other);
            NamedRule source = ((NamedRule)(other));
            name = source.name;
        }
    }

}
