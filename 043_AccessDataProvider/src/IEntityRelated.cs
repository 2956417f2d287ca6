/*
 * Adds a related entity name and a relation type to extended entities.
 */
namespace AccessDataProvider {
    internal interface IEntityRelated : IEntityExtended, IEntityBase {
        string GetRelatedName();
        string GetRelationType();
    }
}
