/*
 * Exposes common entity metadata: name, kind, system flag, id, flags, aliases, owner and
 * description.
 */
namespace AccessDataProvider {
    internal interface IEntityBase {
        string GetName();
        EntityKind GetKind();
        bool IsSystem();
        int GetId();
        int GetFlags();
        ResultList<string> GetAliases();
        string GetOwner();
        string GetDescription();
    }
}
