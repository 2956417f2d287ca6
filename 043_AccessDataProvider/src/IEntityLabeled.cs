/*
 * Adds a display label string to base entity metadata.
 */
namespace AccessDataProvider {
    internal interface IEntityLabeled : IEntityBase {
        string GetLabel();
    }
}
