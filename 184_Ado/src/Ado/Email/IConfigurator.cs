/*
 * Contract applying a SchemaSource to a ProcedureMetadata in one void call.
 */
namespace Ado.Email {
    internal interface IConfigurator {
        void Configure(ProcedureMetadata metadata, SchemaSource source);
    }
}
