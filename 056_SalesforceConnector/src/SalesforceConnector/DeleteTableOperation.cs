/*
 * Deletes the Salesforce custom object behind a DDL table target by sending a deleteMetadata
 * request through MetadataCommand with method delete. The object name is resolved with the
 * friendly-name setting and lowercased. Targets whose type name is not TABLE are rejected with
 * error 300 before any request is sent.
 */
using System;

namespace SalesforceConnector
{
	internal class DeleteTableOperation : SalesforceCommand, IOperation, IQueryProgress
	{
		public void Execute(IExecutionContext context)
		{
			Initialize(context);
			if (!("TABLE".Equals(query.GetTargetType().GetName()))) {
				throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.");
			}
			QueryTextBuilder builder = new QueryTextBuilder();
			String objectName = SalesforceCommand.ResolveConceptualName(
				this.useFriendlyNames,
				connection,
				query.GetTarget().GetName()).ToLower();
			builder.Append("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			builder.Append("<type>CustomObject</type>");
			builder.Append("<fullName>" + objectName + "</fullName>");
			builder.Append("</deleteMetadata>");
			requestOptions.Set("soapbody", builder.ToString());
			requestOptions.Set("method", "delete");
			context.Run(
				(IOperation) (new MetadataCommand()),
				requestOptions,
				(IQueryProgress) (this));
		}

		public void ReceiveRecord(IOptionBag record)
		{
		}

		public String GetEndpointPath()
		{
			String path = "";

			return path;
		}
	}
}
