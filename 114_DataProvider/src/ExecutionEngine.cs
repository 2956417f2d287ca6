/*
 * Registers named scripts with a language and source, and executes script text with a timeout,
 * returning a ScriptResult.
 */
namespace DataProvider
{
	internal interface ExecutionEngine
	{
		void Register(string name, string language, string source);
		ScriptResult Execute(string script, int timeout);
	}
}
