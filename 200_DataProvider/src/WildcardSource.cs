/*
 * Represents a "*" column reference, either bare or qualified by a table, that never counts as
 * resolved and evaluates to the shared NULL value. Cloning rebuilds it through the table-taking
 * constructor and then lets the inherited CopyFrom carry over the rest.
 */
using System;

namespace DataProvider
{

    /// <summary>
    /// A column reference for "*".
    /// </summary>
    internal sealed class WildcardSource : ColumnExpression, IAcceptor
    {
        public WildcardSource() : base("*") { }

        public WildcardSource(QualifiedName table) : base(table, "*") { }

        public override bool Equals(string name) {
            bool matches;
            bool empty = StringUtil.vO(name);

            // Only the exact text "*" matches. Any name that StringUtil.vO reports as empty
            // matches nothing.
            if (!empty) {
                matches = name.Equals("*");
            } else {
                matches = false;
            }

            return matches;
        }

        public override bool IsResolved() {
            bool result = false;
            return result;
        }

        public override SqlValue Evaluate() {
            SqlValue result = SqlValue.GetNullValue();
            return result;
        }

        public override object Clone() {
            WildcardSource copy = new WildcardSource(this.k);
            copy.CopyFrom(this);
            object result = copy;
            return result;
        }
    }
}
