/*
 * Script runner whose constructors pass an optional ScriptHandler to the base class; RunScript
 * calls p with the title and then S.
 */
namespace AccessDataProvider
{
    internal class ScriptRunner : ScriptRunnerBase
    {
        public ScriptRunner()
            : this(((ScriptHandler)(null)))
        {
        }
        
        public ScriptRunner(ScriptHandler driver)
            : base(((IScriptRunner)(driver)))
        {
        }
        
        public void RunScript(string num_title)
        {
            this.p(num_title);
            this.S();
        }
    }
}
