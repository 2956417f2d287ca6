/*
 * Decides whether two value rows match.
 */
namespace AccessDataProvider {
    internal interface IPairMatcher {
        bool Matches(IValueRow left, IValueRow right);
    }
}
