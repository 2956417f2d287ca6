/*
 * Rewrites expression trees: function items matching "CONVERT" collapse to one of their O()
 * entries, and column assignments and node settings get this.qualifier attached. Settings that
 * wrap a qualifying CursorSelectStatement are handed to a second instance with nested set, which
 * rewrites that statement through a BatchRequest.
 */
namespace App.Keyed {
    internal class ConvertRewriter : ExpressionRewriter {
        private string qualifier;
        /// <summary>
        /// Set only through the private constructor; when true, column assignments with an Ur() are
        /// rebuilt without it instead of receiving qualified settings.
        /// </summary>
        private bool nested;

        public ConvertRewriter(string qualifier) : this(qualifier, false) {
        }

        private ConvertRewriter(string qualifier, bool nested) {
            this.qualifier = qualifier;
            this.nested = nested;
        }

        protected override IFormatItem Rewrite(IFormatItem item) {
            IFormatItem result;
            if (item is ColumnAssignment) {
                // The value is rewritten first so each rebuilt assignment below carries the
                // rewritten value.
                ExecutionResult value = this.Rewrite(item.UB());
                if (item.Ur() != null) {
                    if (this.nested) {
                        if (item.ML()) {
                            result = new ColumnAssignment(item.b(), item.R(), value);
                        }
                        else {
                            result = new ColumnAssignment(item.b(), value);
                        }
                    }
                    else {
                        NodeSettings settings = item.Ur();
                        // Keeps l() and Y() from the old settings and puts null and the qualifier
                        // in the first two arguments.
                        NodeSettings qualified = new NodeSettings(null, this.qualifier, settings.l(), settings.Y());
                        if (item.ML()) {
                            result = new ColumnAssignment(qualified, item.b(), item.R(), value);
                        }
                        else {
                            result = new ColumnAssignment(qualified, item.b(), value);
                        }
                    }
                }
                else if (!object.ReferenceEquals(value, item.UB())) {
                    if (item.ML()) {
                        result = new ColumnAssignment(item.b(), item.R(), value);
                    }
                    else {
                        result = new ColumnAssignment(item.b(), value);
                    }
                }
                else {
                    result = base.Rewrite(item);
                }
            }
            else {
                result = base.Rewrite(item);
            }
            return result;
        }

        protected override NodeSettings Rewrite(NodeSettings settings) {
            NodeSettings result;
            if (settings.W() == null) {
                // The copy places the qualifier second and leaves the seventh argument null.
                result = new NodeSettings(null, this.qualifier, settings.l(), settings.Y(), settings.q(), settings.h(), null, settings.u());
            }
            else {
                StatementSource source = settings.W();
                if (source is CursorSelectStatement && !ParserHelper.E((CursorSelectStatement)source)) {
                    // The nested instance rewrites the subquery, and the rewritten result is read
                    // back through batch.R().
                    ConvertRewriter rewriter = new ConvertRewriter(this.qualifier, true);
                    BatchRequest batch = new BatchRequest(null, source, SubQueryKind.Derived);
                    rewriter.F(batch);
                    result = new NodeSettings(null, this.qualifier, settings.l(), settings.Y(), settings.q(), settings.h(), batch.R(), settings.u());
                }
                else {
                    result = base.Rewrite(settings);
                }
            }
            return result;
        }

        protected override ExecutionResult Rewrite(ExecutionResult value) {
            ExecutionResult result;
            if (value is IOutputItem) {
                IOutputItem function = (IOutputItem)value;
                // For example, a match whose O().j() is 2 becomes O().W(1); with fewer than two
                // entries it goes to the base rewrite.
                if (StringSplitter.WS(function.b(), "CONVERT") && function.O().j() >= 2) {
                    result = function.O().W(1);
                    return result;
                }
            }
            result = base.Rewrite(value);
            return result;
        }
    }
}
