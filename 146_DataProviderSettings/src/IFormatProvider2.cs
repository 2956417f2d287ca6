/*
 * Public function definition: invoked with a context and arguments, resolved from argument
 * lookups, described by name, argument range, return type code, and aggregate, deterministic and
 * pushable flags.
 */
namespace DataProviderSettings {
    public interface IFormatProvider2 {
        object Invoke(FunctionContext context, object[] args);
        IMemberLookup Resolve(IMemberLookup[] args);
        string GetName();
        int GetMinArgs();
        int GetMaxArgs();
        int GetReturnType();
        bool IsAggregate();
        bool IsDeterministic();
        bool IsPushable();
    }
}
