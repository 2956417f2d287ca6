/*
 * Reports whether a flag is set.
 */
namespace DataProviderSettings {
    internal interface IFlag {
        bool IsSet();
    }
}
