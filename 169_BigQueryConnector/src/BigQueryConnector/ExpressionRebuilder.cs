/*
 * Collects an expression, an optional alias with its flag, and an optional table reference through
 * chained With methods, then Build makes a new node of the same kind. Build dispatches on the
 * runtime type. Call and wrapped nodes change only when an alias is given or y() holds. Column
 * nodes are always rebuilt with the new reference or their own ig(), and a ValueExpr is always
 * rebuilt with the alias. Any other node comes back unchanged.
 */
using System;

namespace BigQueryConnector {
    /// <summary>
    /// Builds modified copies of expression nodes with a new alias or
    /// table reference.
    /// </summary>
    internal sealed class ExpressionRebuilder {
        /// <summary>
        /// Null means no alias was given; every branch of Build tests it before using aliasFlag.
        /// </summary>
        private String alias = null;
        private bool aliasFlag= false;
        private ConditionOperand expression= null;
        /// <summary>
        /// Read only by the ColumnReference and ColumnRef branches; null keeps the node's own ig().
        /// </summary>
        private DatasetReference reference= null;

		/// <summary>
		/// Unlike WithAliasFlag, this always sets the flag to true.
		/// </summary>
		public ExpressionRebuilder WithAlias(string alias) {
            this.alias = alias;
            this.aliasFlag= true;
			ExpressionRebuilder result = this;
			return result;
		}
        public ExpressionRebuilder WithAliasFlag(String alias, bool aliasFlag) {
            this.alias = alias;
            this.aliasFlag= aliasFlag;
			ExpressionRebuilder result = this;
			return result;
        }
        public ExpressionRebuilder WithExpression(ConditionOperand expression) {
            this.expression= expression;
			ExpressionRebuilder result = this;
			return result;
        }
        public ExpressionRebuilder WithReference(DatasetReference reference) {
            this.reference= reference;
			ExpressionRebuilder result = this;
			return result;
        }
        public ConditionOperand Build() {
            ConditionOperand result;
            // AliasedFunctionCall is tested before FunctionCall, and only its branch carries X()
            // into the copy.
            if (expression is AliasedFunctionCall) {
                AliasedFunctionCall call = (AliasedFunctionCall) expression;
                if (alias != null) {
                    result = new AliasedFunctionCall(call.p(), alias, call.h(), aliasFlag,
                            call.N(), call.X());
                } else {
                    // Without an alias, a call for which y() holds is rebuilt without the alias
                    // argument; any other call is returned as the same instance.
                    if (((FunctionCall) expression).y()) {
                        result = new AliasedFunctionCall(((FunctionCall) expression).p(), ((FunctionCall) expression).h(),
                                ((FunctionCall) expression).N(), call.X());
                    } else {
                        result = expression;
                    }
                }
            } else if (expression is FunctionCall) {
                if (alias != null) {
                    result = new FunctionCall(((FunctionCall) expression).p(), alias, ((FunctionCall) expression).h(), aliasFlag, ((FunctionCall) expression)
                            .N());
                } else {
                    if (((FunctionCall) expression).y()) {
                        result = new FunctionCall(((FunctionCall) expression).p(), ((FunctionCall) expression).h(), ((FunctionCall) expression)
                                .N());
                    } else {
                        result = expression;
                    }
                }
            } else if (expression is WrappedExpr) {
                WrappedExpr acstar = (WrappedExpr) expression;
                if (alias != null) {
                    // A new alias takes aliasFlag, as in the other branches.
                    result = new WrappedExpr(alias, (BinaryExpr) acstar.ix(), aliasFlag);
                } else {
                    if (((WrappedExpr) expression).y()) {
                        // With no new alias, the old p() is kept but the flag is set to false.
                        result = new WrappedExpr(acstar.p(), (BinaryExpr) acstar.ix(), false);
                    } else {
                        result = expression;
                    }
                }
            } else if (expression is ColumnReference) {
                result = new ColumnReference(reference != null?reference:((ColumnReference) expression).ig());
            } else if (expression is ColumnRef) {
                if (alias != null) {
                    result = new ColumnRef(reference!=null ? reference : ((ColumnRef) expression).ig(), ((ColumnRef) expression).p(),
                            alias,null, aliasFlag);
                } else {
                    result = new ColumnRef(reference != null ? reference : ((ColumnRef) expression).ig(),
                            ((ColumnRef) expression).p());
                }
            } else if (expression is ValueExpr) {
                // This branch always builds a new node and passes alias even when it is null.
                result = new ValueExpr(alias, (Literal) ((ValueExpr) expression).ix());
            } else {
                result = expression;
            }
            return result;
        }
    }
}
