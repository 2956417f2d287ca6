/*
 * Public function resolver: from a call, by name, argument count and schema, through registered
 * user functions, and a per-table check.
 */
namespace DataProviderSettings {
    public interface ITypeResolver {
        IFormatProvider2 ResolveFunction(FunctionCall f);
        IFormatProvider2 FindFunction(string name, int argumentCount, string schema);
        void RegisterUserFunction(IFormatProvider2 function);
        bool CanResolve(ClientInfo dt, FunctionCall f);
    }
}
