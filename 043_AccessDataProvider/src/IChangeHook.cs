/*
 * Combines flag and update hooks; each of the three interfaces declares OnUpdate, and one public
 * method satisfies them all.
 */
namespace AccessDataProvider {
    internal interface IChangeHook : IFlagHook, IUpdateHook {
        void OnUpdate();
    }
}
