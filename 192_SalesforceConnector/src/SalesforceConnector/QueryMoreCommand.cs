/*
 * Fetches the next page of a SOAP query with queryMore. After checking that querylocator and query
 * are set, it builds the SOAP headers, picks a record source, runs the call with that source as
 * listener, and stores the raw responses. For joins, the reader is seeded with parent rows and
 * headers stored in the query metadata under keys formatted from rows@next. Those entries are
 * removed afterwards whether or not the call succeeds.
 */
namespace SalesforceConnector
{
	// Fetches the next page of a query through the SOAP queryMore call.
	internal class QueryMoreCommand : SoapRequestBase, IOperation
	{
		public string GetNextPageKey()
		{
			return null;
		}

		public void Execute(IStatementContext context)
		{
			if (DataUtils.sg(context.Dx("querylocator")))
			{
				throw ErrorMessages.CreateException("QueryException", "The 'querylocator' input attribute must be specified.", new object[0]);
			}
			if (DataUtils.sg(context.Dx("query")))
			{
				throw ErrorMessages.CreateException("QueryException", "The 'query' input attribute must be specified.", new object[0]);
			}

			V = context;
			string header = null;
			SoapServiceClient client = new SoapServiceClient(context);
			client.SetSoapNamespace(SoapRequestBase.GetApiNamespace(context));
			client.SetRequestTag("");
			client.SetOperationName("queryMore");
			// A batchsize value adds a QueryOptions header carrying that batch size.
			if (!DataUtils.sg(context.Dx("batchsize")))
			{
				header = client.GetHeaderText();
				header = header + "<QueryOptions><batchSize>" + context.Dx("batchsize") + "</batchSize></QueryOptions>";
				client.SetHeaderText(header);
			}
			SoapRequestBase.WriteHeader(context, client, context.Dx("calloptionsclient"));
			client.AddHeaderElement("queryLocator", context.Dx("querylocator"));
			client.AddDefaultNamespace(SoapRequestBase.GetApiNamespace(context));
			// The header text is read again so that the session header follows everything added
			// above.
			header = client.GetHeaderText();
			header += SoapRequestBase.GetSessionHeader(context);
			if (!DataUtils.sg(context.Dx("AllOrNone")) && DataUtils.Ar(context.Dx("AllOrNone"), false))
			{
				header = header + "<AllOrNoneHeader><allOrNone>" + DataUtils.Ar(context.Dx("AllOrNone"), false) + "</allOrNone></AllOrNoneHeader>";
			}
			client.SetHeaderText(header);

			string rowsKey = DataUtils.TT(QueryResultReader.ParentRowFormat, context.Dx("rows@next"));
			string rowsDictKey = DataUtils.TT(QueryResultReader.ParentRowDictFormat, context.Dx("rows@next"));
			bool outputXml = DataUtils.Ar(context.Dx(""), false);

			IRecordSource source;
			if (outputXml)
			{
				source = BuildQueryOptions();
			}
			else
			{
				QueryResultReader reader = new QueryResultReader(context);
				reader.p(context.Dx("aliasmapping"));
				reader.SetPathPrefix("/Envelope/Body/queryMoreResponse/result/records");
				reader.SetStripControlChars(SoapRequestBase.GetRemoveBom(context));
				reader.SetDecodeText(SoapRequestBase.GetRemovePrivateChar(context));
				reader.SetSkipLocator(DataUtils.Ar(context.Dx("pushRowsNextInItem"), false));
				// Join mode loads the parent rows and column headers stored in the query metadata,
				// when present.
				bool isJoin = ValueParser.ParseBool(context.Dx("IsJoin"));
				if (isJoin)
				{
					reader.L(true);
					reader.ParseSettings(context.Dx("JoinTables"));
					reader.SetRecordsOnly(ValueParser.ParseBool(context.Dx("isC2pInnerJoin")));
					object rows = QueryMetadata.uI(QueryMetadata.Ak(context), rowsKey);
					if (rows != null)
					{
						reader.X((ResultList)rows);
					}
					object rowDict = QueryMetadata.uI(QueryMetadata.Ak(context), rowsDictKey);
					if (rowDict != null)
					{
						reader.SetHeaders((PropertyCollection)rowDict);
					}
				}
				source = reader;
			}

			try
			{
				client.SetListener(source);
				client.ExecuteInternal(DataUtils.Ar(context.Dx(""), false));
				source.uj();
				this.F = client.GetRawResponses();
				this.S = client.GetResponseBytes();
			}
			finally
			{
				// Removing the entries here means each stored join state is used by one queryMore
				// call at most.
				QueryMetadata.Ak(context).FE(rowsKey);
				QueryMetadata.Ak(context).FE(rowsDictKey);
				client.ResetState();
			}
		}
	}
}
