/*
 * Lists the records of one object type deleted between two dates, through the SOAP getDeleted
 * call. uN checks the three required inputs, logs in or reuses a given session, writes the request
 * body and sends it. It then parses the buffered response at the deletedRecords path.
 * HandleResponseRecord gathers each parsed record's Id and DeletedDate into deletedRecords. uN
 * writes the output rows only after the whole response has been read.
 */
using System;


namespace SalesforceConnector
{
	internal class DeletedRecordsQuery : SalesforceSoapClient, IOperation, IBulkResultListener
	{
		/// <summary>
		/// Filled during parsing by HandleResponseRecord and read by uN once parsing has returned.
		/// </summary>
		private ResultList<DeletedRecord> deletedRecords = new ResultList<DeletedRecord>();
		/// <summary>
		/// Immutable pair of the Id and DeletedDate strings taken from one parsed record.
		/// </summary>
		public sealed class DeletedRecord
		{
			private string id;
			private string deletedDate;

			public DeletedRecord(string id, string deletedDate)
			{
				this.id = id;
				this.deletedDate = deletedDate;
			}

			public string GetId()
			{
				return id;
			}

			public string GetDeletedDate()
			{
				return deletedDate;
			}
		}

		public string GetRequestName() {
			string rv = null;

			return rv;
		}

		/// <summary>
		/// Invoke the GetDeleted operation
		/// </summary>
		///
		/// <param name="wd">Information regarding the operation or procedure to
		/// execute along with access to input and output values.</param>
		public void uN(IExecutionContext wd)
		{
			// Each missing input stops the call before any login or request takes place.
			if (SafeStringUtil.Pd(wd.AX("objecttype"))) {
				throw ErrorMessages.CreateException("QueryException", "The 'objecttype' input attribute must be specified.", new object[0]);
			}
			if (SafeStringUtil.Pd(wd.AX("startdate"))) {
				throw ErrorMessages.CreateException("QueryException", "The 'startdate' input attribute must be specified.", new object[0]);
			}
			if (SafeStringUtil.Pd(wd.AX("enddate"))) {
				throw ErrorMessages.CreateException("QueryException", "The 'enddate' input attribute must be specified.", new object[0]);
			}
			m = wd;
			EnvelopeWriter = new SoapRequestBuilder(wd);

			// The given session is used only when both sessionid and serverurl are present;
			// otherwise Login supplies them.
			if (SafeStringUtil.Pd(wd.AX("sessionid")) || SafeStringUtil.Pd(wd.AX("serverurl")))
			{
				Login(wd);
			} else {
				this.ServerUrl = wd.AX("serverurl");
				SessionId = wd.AX("sessionid");
			}
			// Buffering lets GetResponseText return the full reply for parsing below.
			EnvelopeWriter.SetBufferResponse(true);
			EnvelopeWriter.SetNamespaceUri(GetNamespaceUri(wd));
			EnvelopeWriter.SetEndpointUrl(ServerUrl);

			EnvelopeWriter.SetOperationName("getDeleted");
			EnvelopeWriter.SetHeaderXml(BuildSessionHeader(wd, SessionId));
			WriteCallOptions(wd, EnvelopeWriter, wd.AX("calloptionsclient"));
			QueryTextBuilder body = new QueryTextBuilder();
			body.GD("<sObjectType>");
			body.GD(wd.AX("objecttype"));
			body.GD("</sObjectType>");
			body.GD("<startDate>");
			// Both dates are reparsed and written in the yyyy-MM-dd'T'HH:mm:ssZ pattern before
			// being placed in the body.
			body.GD(DateFormatter.t(wd.AX("startDate")).hB().ho("yyyy-MM-dd'T'HH:mm:ssZ"));
			body.GD("</startDate>");
			body.GD("<endDate>");
			body.GD(DateFormatter.t(wd.AX("endDate")).hB().ho("yyyy-MM-dd'T'HH:mm:ssZ"));
			body.GD("</endDate>");
			EnvelopeWriter.AddRawContent(body.ToString());
			EnvelopeWriter.SendDefault();

			SoapResponseReader responseStreamer = new SoapResponseReader(wd);
			responseStreamer.U("text/xml; charset=utf-8");
			// Registers this instance, so HandleResponseRecord sees each record found at the path
			// given to i.
			responseStreamer.v(this);
			String response = EnvelopeWriter.GetResponseText();
			responseStreamer.i(response, "/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords");
			IOptionBag staging = wd.IN();
			staging.Ge("*");
			// One output row per collected record, in the order the records were parsed.
			foreach (DeletedRecord del in this.deletedRecords) {
			    wd.su("Id", del.GetId());
				wd.su("DeletedDate", del.GetDeletedDate());
				wd.IM();
			}

		}
		/// <summary>
		/// Stores the values only; no output is written here.
		/// </summary>
		public void HandleResponseRecord(IExecutionContext wd)
		{
			string id = wd.IN().Gk("Id");
			string deletedDate = wd.IN().Gk("DeletedDate");

			this.deletedRecords.Add(new DeletedRecord(id, deletedDate));
		}
	}
}
