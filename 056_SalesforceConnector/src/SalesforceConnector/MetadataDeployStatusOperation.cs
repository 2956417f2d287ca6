/*
 * Sends a metadata SOAP request built from the 'query' body, with a session header, to the
 * metadata endpoint in order to check a deployment's status. The deployDetails setting chooses the
 * output path. Without it, QueryResultParser streams rows from the repeat element path. With it,
 * the whole response is buffered and handed to MetadataRequest along with a dictionary that maps
 * fixed result paths to column names and a list of the array elements that repeat.
 */
namespace SalesforceConnector
{
	/// <summary>
	/// Checks the status of a deployment.
	/// </summary>

	class MetadataDeployStatusOperation : SalesforceSoapClient, IOperation, IResponseHandler
	{
		// Execute the Checkdeploystatus stored procedure.
		public void Execute(IExecutionContext context)
		{
			string header = null;
			string repeatElementPath = null;

            this.EnsureSession(context);

			// The endpoint set here is replaced below by MetadataServerUrl, so it only matters
			// until that point.
			EnvelopeWriter.SetNamespaceUri("http://soap.sforce.com");
			EnvelopeWriter.SetLocation("");
			EnvelopeWriter.SetEndpointUrl(ServerUrl);

			EnvelopeWriter.SetOperationName("2006/04/metadata/MetadataPortType/retrieveRequest");

			// An explicit metadataServerUrl takes priority. Otherwise the URL is derived from the
			// session's ServerUrl by BuildServiceUrl.
			this.MetadataServerUrl = (!SafeStringUtil.Pd(context.AX("metadataServerUrl")) ? context.AX("metadataServerUrl") : SalesforceSoapClient.BuildServiceUrl(context, this.ServerUrl));
			EnvelopeWriter.SetEndpointUrl(this.MetadataServerUrl);

			repeatElementPath = context.AX("repeatelementPath");

			EnvelopeWriter.SetRawBody(context.AX("query"));
			EnvelopeWriter.AddNamespace("met", "http://soap.sforce.com/2006/04/metadata");

			header = this.EnvelopeWriter.GetHeaderXml();

			// The session header is added after whatever header XML the writer already holds, so
			// any existing header content is kept.
			header = header + "<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>" + this.SessionId + "</sessionId></SessionHeader>";
			EnvelopeWriter.SetHeaderXml(header);

			bool deployDetails = SafeStringUtil.yH(context.AX("deployDetails"), false);

			if (!deployDetails)
			{
				// Rows are emitted only after SendRequest returns. The response parts are then
				// copied to G and D before Reset is called.
				var sfw = new QueryResultParser(context);

				sfw.SetErrorHandler(((IConnection)context.Ar("connection")).TM());
				sfw.SetBasePath(repeatElementPath);
				IResultWriter o = sfw;
				EnvelopeWriter.SetResponseWriter(o);

				EnvelopeWriter.SendRequest(SafeStringUtil.yH(context.AX(""), false));
				o.EmitOutputRows();

				G = EnvelopeWriter.GetResponseParts();
				D = EnvelopeWriter.GetBinaryResponse();
				EnvelopeWriter.Reset();
            }
			else
			{
				// The response is buffered so the whole text can be read back and passed to
				// MetadataRequest.
				EnvelopeWriter.SetBufferResponse(true);
				EnvelopeWriter.SendDefault();
				string name = EnvelopeWriter.GetResponseText();

				var serializer = new MetadataRequest(context);

				serializer.n(this);

				// Each key is a response element path and each value is the output column it
				// fills. The runTestResult totals are single values. The componentFailures and
				// componentSuccesses fields get a prefix because they come from repeating arrays.
				var mapping = new ColumnDictionary();
				// Mapping the NonArray elements.
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/runTestResult/totalTime", "TotalTime");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/runTestResult/numTestsRun", "NumTestsRun");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/runTestResult/numFailures", "NumFailures");

				//Mapping the array of ComponentFailures elements.
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/changed", "ComponentFailures_changed");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/componentType", "ComponentFailures_componentType");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/created", "ComponentFailures_created");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/createdDate", "ComponentFailures_createdDate");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/deleted", "ComponentFailures_deleted");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/fileName", "ComponentFailures_fileName");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/fullName", "ComponentFailures_fullName");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/problem", "ComponentFailures_problem");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/problemType", "ComponentFailures_problemType");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/success", "ComponentFailures_success");

				//Mapping the array of ComponentSuccesses elements.
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/changed", "ComponentSuccesses_changed");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/componentType", "ComponentSuccesses_componentType");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/created", "ComponentSuccesses_created");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/createdDate", "ComponentSuccesses_createdDate");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/deleted/", "ComponentSuccesses_deleted");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/fileName", "ComponentSuccesses_fileName");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/fullName", "ComponentSuccesses_fullName");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/id", "ComponentSuccesses_id");
				mapping.d("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/success", "ComponentSuccesses_success");

				serializer.hq(mapping);

				// Mapping the nested Repeat Element

				var repeatElements = new ItemList<string>();
				// These repeat paths must match the componentFailures and componentSuccesses
				// prefixes used in the mapping above.
				repeatElements.Add("/Envelope/Body/checkDeployStatusResponse/result/details/componentFailures/");
				repeatElements.Add("/Envelope/Body/checkDeployStatusResponse/result/details/componentSuccesses/");

				serializer.hr(repeatElements);
				// The response text is passed last, after the mapping and the repeat elements have
				// been set on the serializer.
				serializer.K(name);
			}
		}

		public void HandleResponseRecord(IExecutionContext context)
		{
			context.IM();
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		public string GetErrorText()
		{
			string error = null;

			return error;
		}
	}

}
