/*
 * Creates a TResult from a build context; the type parameter fixes what gets built.
 */
namespace AccessDataProvider {
    internal interface IFactory<TResult> {
        TResult Create(BuildContext context);
    }
}
