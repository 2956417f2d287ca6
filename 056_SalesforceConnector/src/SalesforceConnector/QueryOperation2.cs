/*
 * Runs a SOAP query or queryAll against the session's ServerUrl and writes the records it returns.
 * Execute checks that a query is present, opens the session and builds the envelope. The header
 * XML is assembled in order: optional query options, then the session header, then the optional
 * AllOrNone and call-options headers. A result writer is then chosen, the request is sent, and
 * rows are emitted once the response has been read.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SalesforceConnector
{
	class QueryOperation2 : SalesforceSoapClient, IOperation
	{
		public string GetErrorText()
		{
			string error = null;

			return error;
		}

		public void Execute(IExecutionContext context)
		{
			string header;
			string repeatElementPath;
			string lowerQuery;
			bool archiveMode;
			IResultWriter writer;
			bool passthrough;

			var query = context.AX("query");

			// The QueryException is thrown before any session or envelope work is done.
			if (SafeStringUtil.Pd(query))
			{
				throw ErrorMessages.CreateException("QueryException", "The 'query' input attribute must be specified.");
			}

			base.m = context;
			header = null;
			repeatElementPath = null;

			// The lowercased copy is used only for the substring tests. Only the exact spacing
			// "isdeleted = true" or "isarchived = true" switches to queryAll.
			lowerQuery = context.AX("query").ToLower();
			archiveMode = SafeStringUtil.yH(context.AX("ArchiveMode"), false);

			this.EnsureSession(context);
			this.EnvelopeWriter = new SoapRequestBuilder(context);

			EnvelopeWriter.SetNamespaceUri(this.GetNamespaceUri(context));
			EnvelopeWriter.SetLocation("");

			EnvelopeWriter.SetEndpointUrl(ServerUrl);

			// This is the only way to select isDeleted and isArchived columns
			if (archiveMode || lowerQuery.Contains("isdeleted = true") || lowerQuery.Contains("isarchived = true"))
			{
				EnvelopeWriter.SetOperationName("queryAll");
				// queryAll always uses this fixed records path. The RepeatElementPath override
				// applies only to query.
				repeatElementPath = "/Envelope/Body/queryAllResponse/result/records";
			}
			else
			{
				EnvelopeWriter.SetOperationName("query");
				repeatElementPath = SafeStringUtil.yi(context.AX("RepeatElementPath"), "/Envelope/Body/queryResponse/result/records");
			}

			if (!SafeStringUtil.Pd(context.AX("batchsize")))
			{
				header = EnvelopeWriter.GetHeaderXml();
				// The batchsize value is inserted as text into the QueryOptions header.
				header = header + "<QueryOptions><batchSize>" + context.AX("batchsize") + "</batchSize></QueryOptions>";
				EnvelopeWriter.SetHeaderXml(header);
			}

			EnvelopeWriter.AddElement("queryString", context.AX("query"));

			EnvelopeWriter.AddDefaultNamespace(this.GetNamespaceUri(context));

			// Add the session header.
			header = EnvelopeWriter.GetHeaderXml();
			// The session header is appended after any QueryOptions that were added above.
			header = header + this.BuildSessionHeader(context, this.SessionId);

			// Add AllOrNone Header
			if (!SafeStringUtil.Pd(context.AX("AllOrNone")) && SafeStringUtil.yH(context.AX("AllOrNone"), false))
			{
				header = header + "<AllOrNoneHeader><allOrNone>" + SafeStringUtil.yH(context.AX("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
			}

			// CallOptions header
			if (!SafeStringUtil.Pd(context.AX("calloptionsclient")))
			{
				header = header + this.BuildCallOptions(context, context.AX("calloptionsclient"));
			}

			EnvelopeWriter.SetHeaderXml(header);

			passthrough = SafeStringUtil.yH(context.AX(""), false);

			if (passthrough)
			{
				writer = this.CreatePassthroughOutput();
			}

			else
			{
				// The parser's field handling is configured from the alias, aggregate and XML
				// field settings. Each of those steps runs only when its value is not null.
				var sfw = new QueryResultParser(context);
				sfw.SetAttributeSpec(context.AX("aliasmapping"));

				if (context.AX("aggregatedfields") != null)
				{
					sfw.AddIncludedFields(context.AX("aggregatedfields"));
				}

				if (context.AX("aggregatecompoundfieldsformat") != null)
				{
					sfw.ApplyModeOption(context.AX("aggregatecompoundfieldsformat"));
				}

				if (context.AX("xmlaggregatedfields") != null)
				{
					sfw.AddExcludedFields(context.AX("xmlaggregatedfields"));
				}

				sfw.SetAllowQueryMore(SafeStringUtil.yH(context.AX("pushRowsNextInItem"), false));

				sfw.SetErrorHandler(((IConnection)context.Ar("connection")).TM());
				sfw.SetBasePath(repeatElementPath);

				bool join = ValueParser.ParseBool(context.AX("IsJoin"));
				// Join mode switches the parser to record mode, passes it the field types from
				// JoinTables, and enables collecting according to isC2pInnerJoin.
				if (join)
				{
					sfw.SetRecordMode(true);
					sfw.ParseFieldTypes(context.AX("JoinTables"));
					sfw.SetCollecting(ValueParser.ParseBool(context.AX("isC2pInnerJoin")));
				}

				writer = sfw;
			}

			EnvelopeWriter.SetResponseWriter(writer);
			EnvelopeWriter.SendRequest(SafeStringUtil.yH(context.AX(""), false));
			// Rows are emitted only after the request has completed and the writer has taken in
			// the response.
			writer.EmitOutputRows();

			G = EnvelopeWriter.GetResponseParts();
			D = EnvelopeWriter.GetBinaryResponse();
			EnvelopeWriter.Reset();
		}
	}

}
