/*
 * Public callable unit: Invoke with a Script and args, Combine IResultSource arrays, plus name,
 * priority, capacity, size and three status checks.
 */
namespace Ado.Email {
    public interface ProviderFunction {
        object Invoke(Script script, object[] args);
        IResultSource Combine(IResultSource[] items);
        string GetName();
        int GetPriority();
        int GetCapacity();
        int GetSize();
        bool IsEnabled();
        bool IsReady();
        bool IsValid();
    }
}
