/*
 * Updates an employee. Handle configures the record and UpdateEmployee runs the round trip. It
 * requires an id, queries the employee and applies the employee fields from the inputs. It sends a
 * modify request, then applies custom fields and reads the employee back for output. Both
 * submissions are logged, with the request XML in a finally, and any failure is rethrown wrapped
 * in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class EmployeeUpdateHandler : EmployeeMapper, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			EmployeeRecord employee = new EmployeeRecord();
			try
			{
				this.ConfigureEmployee(context, employee);
				this.UpdateEmployee(context, employee);
			}
			catch (System.Exception error)
			{
				throw new ProcessingException(error);
			}
		}
		public string GetQueryName()
		{
			string name = "";
			return name;
		}
		private void UpdateEmployee(RequestContext context, EmployeeRecord employee)
		{
			// An empty id raises a bad-request error naming Employee before anything is logged or
			// sent.
			string id = context.GetInput("id");
			bool condition = !StringHelper2.IsNullOrEmpty(id);
			if (!condition)
			{
				string code = "500";
				string message = "Please enter the ID of the {0} you want to update.";
				object[] args = new object[1];
				args[0] = "Employee";
				throw QueryErrorFactory.CreateBadRequest(code, message, args);
			}
			// IncludeRetElements is set on the record only when given, before QueryById.
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				employee.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			this.LogRequest(context, "EmployeeQuery", (string)null);
			System.Exception failure;
			try
			{
				employee.QueryById(id);
				this.SubmitEmployee(employee);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, employee.GetRequestXml());
			}
			this.LogResponse(context, "EmployeeQuery", employee.GetResponseXml());
			// ApplyEmployeeFields runs after the query response is logged, so Modify uses the
			// loaded record with the inputs applied.
			this.ApplyEmployeeFields(context, employee);
			this.LogRequest(context, "EmployeeMod", (string)null);
			try
			{
				employee.Modify();
				this.SubmitEmployee(employee);
			}
			catch (System.Exception error)
			{
				failure = error;
				throw new ProcessingException(failure);
			}
			finally
			{
				this.LogRequest(context, (string)null, employee.GetRequestXml());
			}
			this.LogResponse(context, "EmployeeMod", (string)null);
			// ApplyCustomFields and then ReadEmployee run only when both submissions succeeded.
			this.ApplyCustomFields(context, employee);
			this.ReadEmployee(context, employee);
		}
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
	}
}
