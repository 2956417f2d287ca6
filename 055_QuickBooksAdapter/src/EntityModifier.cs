/*
 * Modifies an entity generically by id. Handle sets parameters, configures an address record and
 * gives TryExecuteQuery the first chance. Only when that returns false does ModifyById query the
 * entity, keep its EditSequence and clear the record. It then rebuilds the record from the
 * objectname and objecttype inputs plus the property tree, sends the modify and hands the result
 * to SendResponse.
 */
using QuickBooksAdapter;
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class EntityModifier : QbRequestProcessor, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			SetParameters(context);
			AddressRecord record = new AddressRecord();
			ConfigureConnection(Parameters, record);
			// A true result from TryExecuteQuery means the request was handled there, and no
			// modify is attempted.
			bool handled = TryExecuteQuery(record);
			if (!handled)
			{
				this.ModifyById(context, record);
			}
		}
		public string GetQueryName()
		{
			string name = "";
			return name;
		}
		protected internal override int GetVersion()
		{
			int version = 1;
			return version;
		}
		protected internal void ModifyById(RequestContext context, AddressRecord record)
		{
			string id = context.GetInput("id");
			// The id is tested directly for null and empty. Either case produces the bad-request
			// error below.
			bool condition = id != null && !id.Equals("");
			if (!condition)
			{
				throw QueryErrorFactory.CreateBadRequest("500", "The id must be specified.", new object[0]);
			}
			this.LogRequest(context, record.GetEntityName() + "Query", (string)null);
			condition = StringHelper2.IsNullOrEmpty(context.GetInput("includeretelements"));
			if (!condition)
			{
				record.SetConfig("IncludeRetElements=" + context.GetInput("includeretelements"));
			}
			try
			{
				record.QueryById(id);
				this.SubmitRequest(record, null);
			}
			catch (System.Exception error)
			{
				throw new ProcessingException(error);
			}
			finally
			{
				this.LogRequest(context, (string)null, record.GetRequestXml());
			}
			this.LogResponse(context, record.GetEntityName() + "Query", record.GetResponseXml());
			string editSequence;
			// EditSequence is read before Clear so that the value returned by the query can be set
			// again on the cleared record. QuickBooks rejects a Mod request without the current
			// EditSequence.
			editSequence = record.GetProperty("EditSequence");
			record.Clear();
			record.SetObjectName(context.GetInput("objectname"));
			record.SetObjectType(context.GetInput("objecttype"));
			// The id property name is built from the object type. For example, objecttype "Vendor"
			// sets "VendorID".
			record.SetProperty(context.GetInput("objecttype") + "ID", id);
			record.SetProperty("EditSequence", editSequence);
			this.BuildPropertyTree(record);
			this.LogRequest(context, record.GetEntityName() + "Mod", (string)null);
			try
			{
				record.Modify();
				this.SubmitRequest(record, null);
			}
			catch (System.Exception error)
			{
				throw new ProcessingException(error);
			}
			finally
			{
				this.LogRequest(context, (string)null, record.GetRequestXml());
			}
			// SendResponse gets false and "Mod". There is no separate LogResponse call for the
			// modify step.
			this.SendResponse(context, record, false, "Mod");
		}
	}
}
