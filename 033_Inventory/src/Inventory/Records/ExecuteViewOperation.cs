/*
 * Dispatches view operations by name. CreateOperation maps an operation name to its view activity,
 * and Run prepares parameters and runs that activity with results collected into Rows. EmitViewIds
 * then copies each collected view to the output with a combined id. Ids take the form list|viewid;
 * Run splits them on input and EmitViewIds joins them on output.
 */
using System;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Diagnostics;

namespace Inventory.Records
{
	internal class ExecuteViewOperation : ListOperationBase, IActivity, IListHost
	{	
		/// <summary>
		/// Row cap read from the query in Run; -1 means no limit was given.
		/// </summary>
		int limit = -1;
		

		/// <summary>
		/// Matches the four view operation names exactly, case included, and returns a new activity
		/// for each call. Any other name raises a MappingException naming it.
		/// </summary>
		public static IActivity CreateOperation(string operationName)
		{
			IActivity operation = null;
			if (operationName.Equals("spsListViews"))
			{
				operation = new ListViewsOperation();
			}
			else if (operationName.Equals("spsAddView"))
			{
				operation = new AddViewOperation();
			}
			else if (operationName.Equals("spsUpdateView"))
			{
				operation = new UpdateViewOperation();
			}
			else if (operationName.Equals("spsDeleteView"))
			{
				operation = new DeleteViewOperation();
			}
			else
			{
				throw new MappingException("operation", "The operation [" + operationName + "] has not been mapped.");
			}
			return operation;
		}
		
		public void Run(ActivityContext context)
		{
			this.Prepare(context);
			string operationName = context.gU("operationname");
			// The earlier page's rows@next value is passed to the activity as nextpage.
			this.Parameters.SR("nextpage", this.Parameters.gR("rows@next"));
			if (!ListUtil.KX(context.gU("id")))
			{
				// An id must split on '|' into exactly two parts, list and view id. For example,
				// 'Tasks|abc' gives list Tasks and viewid abc; any other part count is rejected.
				string[] idParts = ListUtil.ua(context.gU("id"), "|");
				if (idParts.Length != 2)
				{
					throw ErrorFactory.t("SharePoint Exception",  "Invalid Id.");
				}
				this.Parameters.SR("list", idParts[0]);
				this.Parameters.SR("viewid", idParts[1]);
			}

			this.Rows.Clear();
			((ActivityRunner)context).kg(CreateOperation(operationName), this.Parameters, this);
			// The limit is read only after the activity has already run.
			LanguageService language = (LanguageService) context.gg("language.service");
			ParameterBag query = language.WJ("_query");
			if (query != null)
			{
				if (!ListUtil.KX(query.gR("limit")))
				{
					this.limit = ListUtil.KL(query.gR("limit"));
				}
			}

			
			this.EmitViewIds();
		}
		
		/// <summary>
		/// Copies each view row into a new output row and adds sps:id joined from its list and
		/// viewid, the reverse of the split in Run.
		/// </summary>
		public void EmitViewIds()
		{
			for (int index = 0; index < this.Rows.x(); index++)
			{
				DataRow view = (DataRow) this.Rows.u(index);
				DataRow output = ((IRowFactory) this.Context.Wk()).a();
				output.h(view.o());
				this.Context.Uc("sps:id", view.u("list") + "|" + view.u("viewid"));
				this.Context.WS();
			}
		}		
		
		public string DescribeOperation()
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.gA("<rsb:info                     desc='Executes a stored procedure.'>");
			builder.gA("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			builder.gA("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.gA("<output name='id'             desc='Id of the returned entity.' />");
			builder.gA("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.gA("</rsb:info>");
			string description = builder.ToString();
			return description;
		}
		
		/// <summary>
		/// Appends each collected item to Rows as a DataRow.
		/// </summary>
		public void CollectRow(ParameterBag item)
		{
			DataRow row = ((IRowFactory) item).a();
			this.Rows.Add(row);
		}
		

	}
}
