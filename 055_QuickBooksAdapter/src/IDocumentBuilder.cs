/*
 * Extends QueryPlan with factories for record sets and statements, plus accessors for the options,
 * provider factory, plan and Eqv context. Attach binds an ISessionState, and OpenSession returns
 * an ISessionState built from a session and a QuerySource.
 */
namespace QuickBooksAdapter {
    interface IDocumentBuilder : QueryPlan {
        IRecordSet CreateRecordSet(QueryNode node, TableMeta table, FBv condition);
        Statement CreateStatement(ISessionState session, EUE entity, int mode, bool prepared, Ejl schema, TableMeta table);
        KOn GetOptions();
        IProviderFactory GetProviderFactory();
        QueryPlan GetPlan();
        void Attach(ISessionState session);
        Eqv GetContext();
        ISessionState OpenSession(ISessionState session, QuerySource source);
    }
}
