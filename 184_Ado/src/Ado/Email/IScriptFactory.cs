/*
 * Public factory that builds scripts from a ScriptContext or from a name, count and text, with
 * Register and a TableRef check.
 */
namespace Ado.Email {
    public interface IScriptFactory {
        ProviderFunction CreateScript(ScriptContext context);
        ProviderFunction CreateScriptFrom(string name, int count, string text);
        void Register(ProviderFunction function);
        bool Check(TableRef table, ScriptContext context);
    }
}
