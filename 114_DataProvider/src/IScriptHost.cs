/*
 * Script host that creates named child hosts and executes script text with a timeout.
 */
namespace DataProvider
{
	internal interface IScriptHost
	{
		IScriptHost CreateChild(string name);
		ScriptResult Execute(string script, int timeout);
	}
}
