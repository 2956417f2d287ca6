using System;

namespace ExcelOnline.Settings
{
    /// <summary>
    /// <para>See the help file for detailed information on this class.</para>
    /// </summary>
    internal sealed class RowsetValidator : QueryPlan {

        /// <summary>
        /// Recorded issues are grouped by kind. A kind can appear with an empty list when the
        /// element passed in was null.
        /// </summary>
        internal ColumnIndexMap<IssueKind, IssueList<object>> issuesByKind = new ColumnIndexMap<IssueKind, IssueList<Object>>();

        private PlanStatus state = PlanStatus.c;

        ///<summary> 
        ///<para> 
        ///Initializes a new instance of this class.
        ///</para>
        ///</summary>
        public RowsetValidator(
            QueryRequest request) {
            // All analysis happens once, here in the constructor; State and Issues only report the
            // results.
            Analyze(request);
        }

        ///<summary> 
        ///<para> 
        ///Query mode as determined during initialization.
        ///</para>
        ///</summary>
        public PlanStatus State() {
            PlanStatus result = state;
            return result;
        }

        ///<summary> 
        ///<para> 
        ///Unused portion of the query; always null.
        ///</para>
        ///</summary>
        public QueryRequest Source() {
            QueryRequest result = null;
            return result;
        }

        ///<summary> 
        ///<para> 
        ///Unused AddTable entries; always null.
        ///</para>
        ///</summary>
        public IssueList<object> Rows() {
            IssueList<object> result = null;
            return result;
        }

        ///<summary> 
        ///<para>
        ///Unused AddParameter entries; always null.
        ///</para>
        ///</summary>
        public ColumnIndexMap<object, object> Lookup() {
            ColumnIndexMap<object, object> result = null;
            return result;
        }

        ///<summary> 
        ///<para> 
        ///Component elements in the inbound SQL query.
        ///</para>
        ///</summary>
        public ColumnIndexMap<IssueKind, IssueList<object>> Issues() {
            ColumnIndexMap<IssueKind, IssueList<object>> result = issuesByKind;
            return result;
        }

        ///<summary>
        ///<para> 
        ///Initializes an SQL query.
        ///</para>
        ///<para> 
        ///Performs the query processing logic, called once from the constructor.
        ///</para>
        ///</summary>
        ///<param name="request">
        ///Request to service.
        ///</param>
        private void Analyze(QueryRequest request) {
            ExpressionWrapper select = request != null ? request.X() : null;
            // A null request leaves the state at c with no issues recorded.
            if (request != null && select.o() != null) {
                QueryNode from = select.o();
                if (from is IDefinition) {
                    IDefinition fromTerm = (IDefinition)from;
                    // In a multi-relation FROM, each relation that is not local forces state B and
                    // is recorded under wY.
                    ColumnEnumerator<SelectItem> relationIter = fromTerm.R().H();
                    try {
                        while (relationIter.MoveNext()) {
                            SelectItem relation = relationIter.Current;
                            if (IsLocalRelation(relation) == false) {
                                SetState(PlanStatus.B);
                                AddElement(relation, IssueKind.wY);
                            }
                        }
                    } finally {
                        if (relationIter != null) {
                            relationIter.Dispose();
                        }
                    }
                }
                else {
                    if (IsLocalRelation(from.hZ()) == false) {
                        SetState(PlanStatus.B);
                        AddElement(from.hZ(), IssueKind.wY);
                    }
                }
                // Any join clause at all marks the query as B; joins are never handled locally.
                ColumnCollection<IJoinClause> columnIter = from.wQ();
                ColumnEnumerator<IJoinClause> columnIter2 = columnIter.H();
                try {
                    while (columnIter2.MoveNext()) {
                        IJoinClause column = columnIter2.Current;
                        SetState(PlanStatus.B);
                        AddElement(column, IssueKind.b);
                    }
                } finally {
                    if (columnIter2 != null) {
                        columnIter2.Dispose();
                    }
                }
                // A WHERE condition that cannot be evaluated locally sets state C. It records a
                // wY-free entry of kind g with a null element, so the g key exists even when its
                // list is empty.
                if (from.wY() != null) {
                    if (IsLocalExpression(from.wY()) == false) {
                        SetState(PlanStatus.C);
                        AddElement(null, IssueKind.g);
                    }
                }
                if (from.wx() != null) {
                    ColumnEnumerator<IExpression2> exprIter = from.wx().H();
                    try {
                        while (exprIter.MoveNext()) {
                            IExpression2 expr = exprIter.Current;
                            SetState(PlanStatus.C);
                            AddElement(expr, IssueKind.c);
                        }
                    } finally {
                        if (exprIter != null) {
                            exprIter.Dispose();
                        }
                    }
                }
                if (from is IDefinition && ((IDefinition)from).k() != null) {
                    SetState(PlanStatus.C);
                    AddElement(null, IssueKind.I);
                }
                if (from.wh() != null) {
                    ColumnEnumerator<IAttribute> pairIter = from.wh().H();
                    try {
                        while (pairIter.MoveNext()) {
                            IAttribute pair = pairIter.Current;
                            SetState(PlanStatus.C);
                            AddElement(pair, IssueKind.f);
                        }
                    } finally {
                        if (pairIter != null) {
                            pairIter.Dispose();
                        }
                    }
                }
                // Each clause that is present below moves the state toward C, unless the state is
                // already B.
                if (from.u() != null) {
                    SetState(PlanStatus.C);
                    AddElement(from.u(), IssueKind.PA);
                }
                if (from.n() != null) {
                    SetState(PlanStatus.C);
                    AddElement(from.n(), IssueKind.am);
                }
            }
        }

        ///<summary>
        ///<para> 
        ///Internal routine; evaluates a relation.
        ///</para>
        ///<para>
        ///Called from Analyze
        ///</para> 
        ///</summary>
        ///<param name="relation">
        ///Relation to inspect.
        ///</param>
        ///<returns>
        ///<para> 
        ///True if the relation can be handled locally.
        ///</para>
        ///</returns>
        private bool IsLocalRelation(SelectItem relation) {
            bool result;
            // A relation is local only when both Va() and VF() are false.
            if (relation.Va() == true) {
                result = false;
            }
            else {
                if (relation.VF() == true) {
                    result = false;
                }
                else {
                    result = true;
                }
            }
            return result;
        }

        ///<summary>
        ///<para> 
        ///Internal routine; evaluates an expression.
        ///</para>
        ///<para>
        ///Called from Analyze
        ///</para> 
        ///</summary>
        ///<param name="node">
        ///Expression to inspect.
        ///</param>
        ///<returns>
        ///<para>
        ///True if the expression could possibly ever be handled locally.
        ///</para>
        ///</returns>
        private bool IsLocalExpression(IHavingClause node) {
            bool result;
            if (node is IBinaryExpression) {
                IBinaryExpression binaryNode = (IBinaryExpression)node;
                // Only the binary operator LFq.c is split; any other binary operator is treated as
                // not local.
                if (LFq.c != binaryNode.L()) {
                    result = false;
                }
                else {
                    bool leftCol = true;
                    bool rightCol = true;

                    IExpression2 leftExpr = binaryNode.R();
                    if (leftExpr is IHavingClause) {
                        leftCol = IsLocalExpression((IHavingClause)leftExpr);
                    }
                    IExpression2 rightExpr = binaryNode.k();
                    if (rightExpr is IHavingClause) {
                        rightCol = IsLocalExpression((IHavingClause)rightExpr);
                    }

                    // When exactly one side is not local, that side is recorded and the query is
                    // marked C, but the whole expression still counts as local. It fails only when
                    // both sides fail.
                    if (!leftCol && !rightCol) {
                        result = false;
                    }
                    else {
                        if (!leftCol) {
                            AddElement(leftExpr, IssueKind.g);
                            SetState(PlanStatus.C);
                        }
                        else {
                            if (!rightCol) {
                                AddElement(rightExpr, IssueKind.g);
                                SetState(PlanStatus.C);
                            }
                        }
                        result = true;
                    }
                }
            }
            else {
                if (node is IComparisonExpression) {
                    IComparisonExpression parameter = (IComparisonExpression)node;
                    // Only comparisons of kind Les.d or Les.id, or those whose text is "PREDICT
                    // TRUE", are local. Nodes that are neither binary nor comparison are assumed
                    // local.
                    if ((Les.d == parameter.A())
                        || (Les.id == parameter.A())
                        || "PREDICT TRUE".Equals(parameter.n())) {
                        result = true;
                    }
                    else {
                        result = false;
                    }
                }
                else {
                    result = true;
                }
            }
            return result;
        }

        ///<summary>
        ///<para> 
        ///Resets query mode.
        ///</para>
        ///</summary>
        ///<param name="newIndex">
        ///New mode.
        ///</param>
        private void SetState(PlanStatus newIndex) {
            // Precedence is B over C over c: once state is B, it never drops back to C or c, and
            // once it is C, it never drops to c. Any other value is always assigned.
            if (newIndex == PlanStatus.C) {
                if (state == PlanStatus.B) {
                    return;
                }
            }
            else {
                if (newIndex == PlanStatus.c) {
                    if (state == PlanStatus.B || state == PlanStatus.C) {
                        return;
                    }
                }
            }
            state = newIndex;
        }

        ///<summary>
        ///<para> 
        ///Internal routine; stores a component element.
        ///</para>
        ///</summary>
        ///<param name="element">
        ///Element to store.
        ///</param>
        ///<param name="newIndex">
        ///Key for storing the element.
        ///</param>
        private void AddElement(object element, IssueKind newIndex) {
            IssueList<Object> existing;
            if (issuesByKind.ContainsKey(newIndex) == false) {
                existing = new IssueList<Object>();
                issuesByKind.n(newIndex, existing);
            }
            else {
                existing = issuesByKind.E(newIndex);
            }
            // The key is created even for a null element, so the existence of the key alone can
            // signal that an issue occurred.
            if (element != null) {
                existing.Add(element);
            }
        }
    }
}
