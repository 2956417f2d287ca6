namespace EvdeFen.ODBC.Salesforce {
    using EvdeFen.BaseConnector;

    /// <summary>
    /// Describes a join between two tables of a query.
    /// </summary>
    internal class SalesforceJoinInfo {
        public TableReference Left;
        public TableReference Right;
        public JoinExpression Condition;
        public string LeftField;
        public string RightField;
        public SalesforceJoinInfo Next;
        public bool IsInner = false;
        public bool IsParentToChild = false;
        public bool IsVisited = false;
    }
}
