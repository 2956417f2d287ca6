/*
 * Holds one state object behind a getter and setter.
 */
namespace DataProviderSettings {
    internal interface IStateHolder {
        object GetState();
        void SetState(object ob);
    }
}
