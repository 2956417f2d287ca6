/*
 * Public visitor contract with one void callback for each kind: TableRef, ProcedureMetadata,
 * ColumnDefinition, ColumnSource and Notice.
 */
namespace Ado.Email {
    public interface IEventVisitor {
        void VisitElement(TableRef element);
        void VisitConfigSource(ProcedureMetadata source);
        void VisitEvent(ColumnDefinition column);
        void VisitMessage(ColumnSource message);
        void VisitNotice(Notice notice);
    }
}
