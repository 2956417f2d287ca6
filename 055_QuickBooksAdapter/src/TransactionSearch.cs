/*
 * Runs a transaction search by building the qbXML request text by hand and then turning the
 * response into rows. ProcessRequest puts a TransactionQueryRq inside a QBXML envelope whose
 * version comes from the request. It lets Ef apply filters to an AddressRecord, fills the query
 * body either from an id or from fV, sends it through that record's g, and passes the response
 * string to FillResults. FillResults walks the TransactionQueryRs records and writes fifteen
 * fields per record into the RequestContext. ReadXmlValue turns any failed read into an empty
 * string.
 */
namespace QuickBooksAdapter
{
    using System;

    /// <summary>
    /// Standalone model for the Transaction search family, since it is polymorphic.
    /// </summary>
    internal class TransactionSearch : BaseRequestBuilder, IRequestHandler
    {
        #region 変数宣言
        private static String ENTITY_NAME = "searchtransactions";
        #endregion

        #region IDataServiceModel member
        public void ProcessRequest(RequestContext inValues)
        {
            // The same AddressRecord receives the filters from Ef, sends the request text, and is
            // handed to VV afterwards.
            AddressRecord qb = new AddressRecord();
            qb.f("WarningCodes=500");

            // Grab the version for the QBXML.
            String requestedXMLVersion = inValues.DZ("");
            fl(requestedXMLVersion, 4.0);

            // assemble a transaction-specific query!
            String requestString = "<?xml version=\"1.0\" ?>" +
                "<?qbxml version=\"" + requestedXMLVersion + "\"?>" +
                "<QBXML>" +
                "<QBXMLMsgsRq onError=\"stopOnError\">" +
                "<TransactionQueryRq>";
            // The request text is finished only inside this block; any failure while filtering
            // becomes a ProcessingException, and in that case no query is sent.
            try
            {
                // Set any filters that were required!
                Ef(inValues, qb);

                /* Set the remaining filters! */
                // Check for the transaction id!
                String id = inValues.DZ("id");
                // With an id, only g("", id) fills the query body and maxresults is never read; Ef
                // still acts on qb, not on the request text.
                if (!StringHelper2.No(id))
                {
                    requestString = requestString + g("", id);
                }
                else
                {
                    int maxResults = 0;
                    if (!StringHelper2.No(inValues.DZ("maxresults")))
                    {
                        // maxResults stays 0 when the request has no maxresults; a value that
                        // fails to convert ends in the catch below.
                        maxResults = (int)BoolFormatter.Y(inValues.DZ("maxresults"));
                    }
                    // Encode the rest!
                    requestString = requestString + fV(inValues, maxResults);
                }

                // complete the request
                requestString = requestString + "</TransactionQueryRq>" +
                    "</QBXMLMsgsRq>" +
                    "</QBXML>";
            }
            catch (Exception e)
            {
                throw new ProcessingException(e);
            }

            // Perform the query and receive the result!
            String xmlResult = qb.g(requestString);
            // The response is held in xmlResult before VV(qb, null) runs, and only that string is
            // parsed by FillResults.
            VV(qb, null);
            // process the result!
            FillResults(inValues, xmlResult);
        }

        public String GetDescription()
        {
            String ncTypeCheck = "";
            return ncTypeCheck;
        }
        #endregion

        #region メソッド
        /// <summary>
        /// This method parses the qbXML response and
        /// build the appropriate output data structures.
        /// </summary>
        /// <param name="inValues"></param>
        /// <param name="requestResult"></param>
        internal void FillResults(RequestContext inValues, String requestResult)
        {
            // make a new wrapper from the request results
            AddressRecord ReqWapper = new AddressRecord();
            // EnforceMaxLength=False is set before B receives the response text.
            ReqWapper.f("EnforceMaxLength=False");
            ReqWapper.B(requestResult);

            // info
            String rootNode = "/QBXML/QBXMLMsgsRs/TransactionQueryRs/";
            // numRecords comes from i() after q(rootNode). Records are read from 1 to numRecords,
            // and each index goes into the path; for example, the second TxnID is read from
            // /QBXML/QBXMLMsgsRs/TransactionQueryRs/[2]/TxnID.
            ReqWapper.q(rootNode);
            int numRecords = ReqWapper.i();
            for (int i = 1; i <= numRecords; i++)
            {
                // Every field goes through ReadXmlValue, so an exception while reading one field
                // gives an empty value for that field and does not stop the loop.
                inValues.yw("id", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/TxnID"));
                inValues.yw("timecreated", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/TimeCreated"));
                inValues.yw("timemodified", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/TimeModified"));

                String type = ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/TxnType");
                inValues.yw("type", type);

                inValues.yw("entity", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/EntityRef/FullName"));
                inValues.yw("entityid", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/EntityRef/ListID"));
                inValues.yw("accountname", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/AccountRef/FullName"));
                inValues.yw("accountid", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/AccountRef/ListID"));
                inValues.yw("date", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/TxnDate"));

                String refnum = ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/RefNumber");
                inValues.yw("referencenumber", refnum);

                inValues.yw("amount", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/Amount"));
                inValues.yw("currencyname", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/CurrencyRef/FullName"));
                inValues.yw("currencyid", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/CurrencyRef/ListID"));
                inValues.yw("exchangerate", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/ExchangeRate"));
                inValues.yw("memo", ReadXmlValue(ReqWapper, rootNode + "[" + i + @"]/Memo"));

                // FI is called once per record, after its fifteen yw calls.
                inValues.FI();
            }
        }
        /// <summary>
        /// Calls q(path) and then returns t(); any exception returns an empty string, so the caller
        /// cannot tell a failed read from an empty value.
        /// </summary>
        internal String ReadXmlValue(AddressRecord ReqWapper, String path)
        {
            try
            {
                ReqWapper.q(path);
                return ReqWapper.t();
            }
            catch (Exception e)
            {
                return "";
            }
        }
        #endregion
    }
}
