/*
 * Detaches a contact from another record. It requires that record's internal id and type plus the
 * contact's internal id, formats a detach body in which the detached record's type is fixed to
 * contact, sends it, and passes the reply to a SearchResultHandler. This template also declares
 * the platformCore namespace inline, using the same version number.
 */
using System.Security;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class DetachRecordRequest : RequestBase, IRecordHandler {
		public string GetLabel() {
			string label = "";
			return label;
		} // method.

		public void Execute(ConfigSource source) {
			config = source;
			RequireField("webservicesurl");
			RequireField("DetachFromInternalId");
			RequireField("DetachFromRecordType");
			RequireField("ContactInternalId");

			Initialize();
			EnvelopeBuilder.SetUrl(GetServiceUrl());
			EnvelopeBuilder.SetOperation("detach");
			EnvelopeBuilder.SetNamespace(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", source.GetInput("nsversion")));


			// Placeholders: {0} is the version and is used for both the messages and core
			// namespaces, {1} and {2} are the internal id and type of the record detached from,
			// and {3} is the contact's internal id.
			string template = @"    <detach xmlns=""urn:messages_{0}.platform.webservices.netsuite.com"">
      <detachReference xsi:type=""platformCore:DetachBasicReference""
      xmlns:platformCore=""urn:core_{0}.platform.webservices.netsuite.com"">
        <platformCore:detachFrom internalId=""{1}"" type=""{2}"" xsi:type=""platformCore:RecordRef"">
             </platformCore:detachFrom>
      <platformCore:detachedRecord internalId=""{3}"" type=""contact"" xsi:type=""platformCore:RecordRef""/>
      </detachReference>
    </detach>
";
			// Every value is escaped with SecurityElement.Escape, so a character such as & or < in
			// an id becomes an entity reference instead of breaking the body.
			EnvelopeBuilder.SetBody(string.Format(template, new object[4] {SecurityElement.Escape(source.GetInput("nsversion")), SecurityElement.Escape(source.GetInput("DetachFromInternalId")), SecurityElement.Escape(source.GetInput("DetachFromRecordType")), SecurityElement.Escape(source.GetInput("ContactInternalId"))}));
			EnvelopeBuilder.SetUrl(GetPortUrl());

			string response = EnvelopeBuilder.Send();

			SearchResultHandler handler = new SearchResultHandler(source);
			ItemList2<string> statusPaths = new ItemList2<string>();

			// Status detail elements are registered as status paths and the write response as the
			// result path before Start parses the raw reply.
			statusPaths.Add("/envelope/body/detachresponse/writeresponse/status/statusdetail");

			handler.SetStatusPaths(statusPaths);

			ItemList2<string> resultPaths = new ItemList2<string>();

			resultPaths.Add("/envelope/body/detachresponse/writeresponse");
			
			handler.Start(response, resultPaths);

		} // method.	

	} // class.
} // namespace.
