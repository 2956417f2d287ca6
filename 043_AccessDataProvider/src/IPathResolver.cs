/*
 * Resolves a formula tree into a path result.
 */
namespace AccessDataProvider {
    internal interface IPathResolver {
        PathResult Resolve(IFormulaTree tree);
    }
}
