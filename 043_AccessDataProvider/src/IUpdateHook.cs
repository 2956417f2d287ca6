/*
 * Declares the OnUpdate callback that several hook interfaces declare again.
 */
namespace AccessDataProvider {
    internal interface IUpdateHook {
        void OnUpdate();
    }
}
