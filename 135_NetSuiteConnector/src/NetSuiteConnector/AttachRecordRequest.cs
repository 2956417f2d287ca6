/*
 * Builds a SOAP detach request from the version input and two record references, sends it, and
 * hands the reply to a SearchResultHandler. config is assigned before the RequireField checks run.
 * The body comes from a template, with every value XML-escaped. The envelope URL is set twice:
 * first to the service URL, then to the port URL just before Send.
 */
using System.Security;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class AttachRecordRequest : RequestBase, IRecordHandler {
		public string GetLabel() {
			string label = "";
			return label;
		} // method.

		public void Execute(ConfigSource source) {
			config = source;
			RequireField("webservicesurl");
			RequireField("DetachFromInternalId");
			RequireField("DetachFromRecordType");
			RequireField("AttachmentInternalId");
			RequireField("AttachmentRecordType");

			Initialize();
			EnvelopeBuilder.SetUrl(GetServiceUrl());
			EnvelopeBuilder.SetOperation("detach");
			EnvelopeBuilder.SetNamespace(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", source.GetInput("nsversion")));


			// Placeholders: {0} version, {1} and {2} the record detached from, {3} and {4} the
			// detached record. Each value is XML-escaped before formatting.
			string template = @"    <detach xmlns=""urn:messages_{0}.platform.webservices.netsuite.com"">
      <detachReference xsi:type=""platformCore:AttachBasicReference"">
        <platformCore:detachFrom xsi:type=""platformCore:RecordRef"" platformCore:type=""{1}"" platformCore:internalId=""{2}""/>
        <platformCore:detachedRecord xsi:type=""platformCore:RecordRef""  platformCore:type=""{3}"" platformCore:internalId=""{4}""/>
      </detachReference>
    </detach>
";
			// The argument order must match the template: version, then the type and internal id
			// of the record detached from, then the type and id of the detached record.
			EnvelopeBuilder.SetBody(string.Format(template, new object[5] {SecurityElement.Escape(source.GetInput("nsversion")), SecurityElement.Escape(source.GetInput("detachFromRecordType")), SecurityElement.Escape(source.GetInput("detachFromInternalId")), SecurityElement.Escape(source.GetInput("attachmentRecordType")), SecurityElement.Escape(source.GetInput("attachmentInternalId"))}));
			EnvelopeBuilder.SetUrl(GetPortUrl());

			string response = EnvelopeBuilder.Send();

			SearchResultHandler handler = new SearchResultHandler(source);
			ItemList2<string> statusPaths = new ItemList2<string>();

			// Status detail nodes under the detach write response are registered as status paths.
			// The write response itself becomes the result path, which Start receives along with
			// the raw reply.
			statusPaths.Add("/envelope/body/detachresponse/writeresponse/status/statusdetail");

			handler.SetStatusPaths(statusPaths);

			ItemList2<string> resultPaths = new ItemList2<string>();

			resultPaths.Add("/envelope/body/detachresponse/writeresponse");
			
			handler.Start(response, resultPaths);

		} // method.	

	} // class.
} // namespace.
