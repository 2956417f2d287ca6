/*
 * Reports whether a single flag is set.
 */
namespace AccessDataProvider {
    internal interface IFlagProvider {
        bool IsSet();
    }
}
