/*
 * Script host that also exposes a ScriptContext through GetContext.
 */
namespace DataProvider
{
	internal interface IExtendedScriptHost : IScriptHost
	{
		ScriptContext GetContext();
	}
}
