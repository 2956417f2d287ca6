/*
 * Operation base whose ExecuteRequest applies Jira connection settings, calls the overridable
 * GetColumnName hook, then stores an empty column map as the request's result.
 */
namespace JiraConnector
{
	internal abstract class JiraSimpleOperation : JiraTableBase, ExecutableOperation
	{
		public virtual void ExecuteRequest(OperationRequest request)
		{
			ApplyConnectionSettings(request);
			GetColumnName();

			StateHelper.SetResult(request, new RouteMap<string, ResultColumn>(), new object());
		}
		public override void CreateDependencies()
		{
		}
		public virtual void GetColumnName()
		{
		}

		public string GetPrefix()
		{
			string func_result = "";
			return func_result;
		}
	}
}
