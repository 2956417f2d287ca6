/*
 * Script handler whose constructors pass an optional ScriptSource, null by default, to the base
 * handler as its IScriptHandler.
 */
namespace AccessDataProvider
{
    internal class DefaultScriptLoader : ScriptHandlerBase
    {
        public DefaultScriptLoader()
            : this(((ScriptSource)(null)))
        {
        }
        
        public DefaultScriptLoader(ScriptSource driver)
            : base(((IScriptHandler)(driver)))
        {
        }
    }
}
