/*
 * Creates a new license session.
 */
namespace DataProviderSettings {
    internal interface IFactory {
        LicenseSession CreateSession();
    }
}
