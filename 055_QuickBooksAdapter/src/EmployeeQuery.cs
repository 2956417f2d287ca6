/*
 * Looks up one employee by id or, when no id is given, by name. ProcessRequest prepares an
 * EmployeeRecord with WarningCodes=500 and ET. QueryById then runs HW between two v calls and
 * passes the record to ReadEmployee on success.
 */
using System;

namespace QuickBooksAdapter
{
	internal class EmployeeQuery : EmployeeMapper, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			EmployeeRecord request = new EmployeeRecord();
			request.eH("WarningCodes=500");
			this.ET(context, request);
			this.QueryById(context, request);
		}

		public string GetResponseSuffix()
		{
			string suffix = "";
			return suffix;
		}

		private void QueryById(RequestContext context, EmployeeRecord request)
		{
			string id = context.DZ("id");
			string name = context.DZ("name");
			if (StringHelper2.No(id) && StringHelper2.No(name))
			{
				throw QueryErrorFactory.CreateBadRequest("500", "Either id or name must be provided.", new object[0]);
			}
			this.v(context, "EmployeeQuery", null);
			try
			{
				// The id wins when both id and name are present; ee gets the name only when no id
				// is present.
				if (!StringHelper2.No(id))
					request.es(context.DZ("id"));
				else
					request.ee(context.DZ("name"));
				this.HW(request);
			}
			catch (System.Exception ex)
			{
				throw new ProcessingException(ex);
			}
			finally
			{
				this.v(context, null, request.HK());
			}
			this.Y(context, "EmployeeQuery", null);
			this.ReadEmployee(context, request);
		}
	}
}
