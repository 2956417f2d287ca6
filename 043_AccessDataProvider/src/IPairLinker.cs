/*
 * Links another pair node onto this one.
 */
namespace AccessDataProvider {
    internal interface IPairLinker : IPairNode {
        void Link(IPairNode node);
    }
}
