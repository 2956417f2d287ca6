/*
 * Adds an enabled check to an update hook, and declares OnUpdate again.
 */
namespace AccessDataProvider {
    internal interface IFlagHook : IUpdateHook {
        bool IsEnabled();

        void OnUpdate();
    }
}
