/*
 * Registers names and keeps an active flag and entry per execution.
 */
namespace DataProviderSettings {
    internal interface IRegistry {
        void Register(string name);
        void SetActive(IExecution execution, bool active);
        RegistryEntry GetEntry(IExecution execution);
    }
}
