/*
 * Fetches the per-component details of a metadata deployment by sending a checkDeployStatus
 * request with includeDetails for the JobId attribute through MetadataDeployStatusOperation. The
 * repeat element path points at the result details node, and ReceiveRecord emits one output row
 * for each record the status operation returns.
 */
using System;

namespace SalesforceConnector
{
	internal class DeployDetailsOperation : IOperation, IQueryProgress
	{
		private ResultList results = new ResultList();
		private IExecutionContext context = null;

		public void Execute(IExecutionContext context)
		{
			this.context = context;
			IOptionBag options = context.CreateOptions();
			SafeStringUtil.CopyAttributes(
				context.GetAttributes(),
				options,
				false);
			SessionConfigurator.ApplyConnectionSettings(context, options);
			if (SafeStringUtil.IsNullOrEmpty(options.Get("JobId"))) {
				ErrorMessages.CreateException(
					"",
					SafeStringUtil.Format("The attribute {0} is required by {1}.", "JobId", "DeployDetails"));
			}
			options.Set("repeatelementpath", "/Envelope/Body/checkDeployStatusResponse/result/details");
			options.Set("query", "<checkDeployStatus xmlns=\"http://soap.sforce.com/2006/04/metadata\"><asyncProcessId>" + options.Get("JobId") + "</asyncProcessId><includeDetails>true</includeDetails></checkDeployStatus>");
			options.Set("deployDetails", "true");
			context.Run(
				(IOperation) (new MetadataDeployStatusOperation()),
				options,
				(IQueryProgress) (this));
		}

		/// <summary>
		/// The record is not stored; each callback only triggers EmitRow on the context saved in
		/// Execute.
		/// </summary>
		public void ReceiveRecord(IOptionBag record)
		{
			this.context.EmitRow();
		}

		public String GetEndpointPath()
		{
			String path = null;

			return path;
		}
	}
}
