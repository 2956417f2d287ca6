/*
 * Checks a connection by running one GET for a single sys_id from sys_db_object, built from the
 * request's BaseUrl and read at /json/result; GetDescription returns null.
 */
namespace QueryRewriting
{
	internal class DatabaseObjectProbe : CommandBase, ICommand
	{
		// Methods
		public void ValidateConnection(ExecutionContext context)
		{
			Initialize(context);
			Request.SetProperty("jsonPath", "/json/result");
			Request.SetProperty("requesttype", "GET");
			Request.SetProperty("url", (Request.GetProperty("BaseUrl") + "sys_db_object?sysparm_limit=1&sysparm_fields=sys_id"));
			context.RunTask(((ICommand)(new ServiceNowRequest(Context))), Request);
		}

		public string GetDescription()
		{
			string description = null as string;
			return description;
		}
	}
}
