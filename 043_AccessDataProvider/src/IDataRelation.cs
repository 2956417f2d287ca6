/*
 * Describes a link between a primary and a foreign table: their column lists, enforcement, cascade
 * rules, one-to-one status and join direction.
 */
namespace AccessDataProvider {
    internal interface IDataRelation {
        string GetName();
        IResultRow GetPrimaryTable();

        ResultList<IDataColumn> GetPrimaryColumns();
        IResultRow GetForeignTable();

        ResultList<IDataColumn> GetForeignColumns();
        bool IsEnforced();
        bool CascadeUpdates();
        bool CascadeDeletes();
        bool IsOneToOne();
        bool IsLeftJoin();
        bool IsRightJoin();
    }
}
