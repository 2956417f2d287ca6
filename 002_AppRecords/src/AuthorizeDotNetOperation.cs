/*
 * Builds and sends an Authorize.Net XML API request for one of five named operations and turns the
 * response rows into results. Execute copies the connection settings into the request bag and
 * obtains column metadata into results. It then rejects filters on non-searchable columns, picks a
 * request builder by the operation name, and sets the XPath values used to read the result code
 * and errors before handing off to OperationRunner.J with this object. Each builder reads its
 * filter values from context.Pd() and wraps its body around the shared merchantAuthentication
 * block. Finish runs per response row, raising the common error message if one is present and
 * adding pass-through values.
 */
namespace App.Records
{
    using System;
    using System.Security;

    internal class AuthorizeDotNetOperation : OperationBase, IDescribable
    {
        /// <summary>
        /// Set at the start of Execute; every builder and Finish read it, so none of them can run
        /// before Execute has stored it.
        /// </summary>
        private IOperationContext context;
        /// <summary>
        /// Column metadata rows from the context.cj call in Execute; each row supplies "columnname"
        /// and "other:searchable", and the same array is handed to OperationRunner.J.
        /// </summary>
        internal IParameterBag[] results;
        /// <summary>
        /// Request values to repeat on every response row as "pxml:" plus the key; recreated empty
        /// on each Execute and filled only by BuildTransactionListRequest.
        /// </summary>
        private ValueMap<string, string> passThrough;

        /// <summary>
        /// Rejects a filter that names a column whose searchable flag is false. Two maps are keyed
        /// by the lower-cased column name: one holds the flag (ValueConverter.NN with false as its
        /// second argument), the other the name as written, which is used in the message. Names
        /// from context.Pd().Ph() that match no column pass. Example: a column "BatchId" marked not
        /// searchable and a filter name "BATCHID" both lower to "batchid", which is found with flag
        /// false, so the exception reads "BatchId is not a searchable column...".
        /// </summary>
        private void ValidateSearchableColumns(IParameterBag parameters)
        {
            ValueMap<string, bool> dictionary = new ValueMap<string, bool>();
            ValueMap<string, string> dictionary2 = new ValueMap<string, string>();
            for (int i = 0; i < this.results.Length; i++)
            {
                dictionary.I(this.results[i].jL("columnname").ToLower(), ValueConverter.NN(this.results[i].jL("other:searchable"), false));
                dictionary2.I(this.results[i].jL("columnname").ToLower(), this.results[i].jL("columnname"));
            }
            string[] strArray = this.context.Pd().Ph();
            for (int j = 0; j < strArray.Length; j++)
            {
                string key = strArray[j].ToLower();
                // The column set is keyed in lower case, so the flag and display name are read
                // with the lowered key.
                if (dictionary.ContainsKey(key.ToLower()) && !dictionary.n(key))
                {
                    throw new OperationException("AuthorizeDotNetADO", dictionary2.n(key) + " is not a searchable column and thus cannot be specified in a Where clause.");
                }
            }
        }

        /// <summary>
        /// Returns the merchantAuthentication fragment shared by all four request builders;
        /// SecurityElement.Escape turns XML-special characters in the login id and key into
        /// entities so they cannot break the markup.
        /// </summary>
        private string BuildAuthentication(IParameterBag parameters)
        {
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<merchantAuthentication>");
            builder.jF("<name>" + SecurityElement.Escape(parameters.jL("loginid")) + "</name>");
            builder.jF("<transactionKey>" + SecurityElement.Escape(parameters.jL("transactionkey")) + "</transactionKey>");
            builder.jF("</merchantAuthentication>");
            return builder.ToString();
        }

        public string Describe()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<rsb:info                                desc='Performs a SELECT (get) on the desired Authorize.Net object.' >");
            builder.jF("<ns prefix=authorizedotnetops name=http://www.melmetro.com/ns?AuthorizeDotNetOps/v1/>");
            builder.jF("<input name='LoginID'                    desc='The Authorize.Net Transaction Details API Login Id. The Login Id is provided by Authorize.Net and is used to authenticate to the Authorize.Net Transaction Details API.' />");
            builder.jF("<input name='TransactionKey'             desc='The Authorize.Net Transaction Details API Transaction Key. The TransactionKey is generated on the Account page of the Authorize.Net website and is used to authenticate to the Authorize.Net Transaction Details API.' />");
            builder.jF("<input name='URL'                        desc='The URL of the Authorize.Net Transaction Details web service.' />");
            builder.jF("<input name='Operation'                  desc='The Authorize.Net API operation to be called.' />");
            builder.jF("<input name='RepeatElement'              desc='The XML path of the repeated element. e.g /getBatchStatisticsResponse/batch' required=true' />");
            builder.jF("<input name='SubRepeatElement'           desc='The XML path of the sub repeated element (ie a line item). e.g /getBatchStatisticsResponse/batch/statistics/statistic' />");
            builder.jF("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
            builder.jF("<output name='*'                         desc='Entities may be returned with many values.' />");
            builder.jF("</rsb:info>");
            return builder.ToString();
        }

        /// <summary>
        /// Converts a filter value to the "yyyy-MM-dd'T'HH:mm:ss" form written into the settlement
        /// date elements; an OperationException from DateValue.E is replaced by one that quotes the
        /// rejected value.
        /// </summary>
        private static string FormatDate(string value)
        {
            DateValue date = null;
            try
            {
                date = DateValue.E(value);
            }
            catch (OperationException)
            {
                throw new OperationException("AuthorizeDotNetOps", "Invalid Datetime format specified in WHERE clause (" + value + ")");
            }
            return date.H("yyyy-MM-dd'T'HH:mm:ss");
        }

        /// <summary>
        /// Throws unless ValueConverter.NL of BatchId with "" as its second argument has a non-zero
        /// length; the same id is escaped into the batchId element.
        /// </summary>
        private string BuildBatchStatisticsRequest(IParameterBag parameters)
        {
            if (ValueConverter.NL(this.context.Pd().jL("BatchId"), "").Length == 0)
            {
                throw new OperationException("AuthorizeDotNetOps", "BatchId must be specified to retrieve the statistics for a batch.");
            }
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<getBatchStatisticsRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");
            builder.jF(this.BuildAuthentication(parameters));
            builder.jF("<batchId>" + SecurityElement.Escape(this.context.Pd().jL("BatchId")) + "</batchId>");
            builder.jF("</getBatchStatisticsRequest>");
            return builder.ToString();
        }

        /// <summary>
        /// Same pattern as the batch statistics builder, but requires TransId and writes it into
        /// transId.
        /// </summary>
        private string BuildTransactionDetailsRequest(IParameterBag parameters)
        {
            if (ValueConverter.NL(this.context.Pd().jL("TransId"), "").Length == 0)
            {
                throw new OperationException("AuthorizeDotNetOps", "TransId must be specified to retrieve the details for a transaction.");
            }
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<getTransactionDetailsRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");
            builder.jF(this.BuildAuthentication(parameters));
            builder.jF("<transId>" + SecurityElement.Escape(this.context.Pd().jL("TransId")) + "</transId>");
            builder.jF("</getTransactionDetailsRequest>");
            return builder.ToString();
        }

        /// <summary>
        /// The order matters: the context is stored before any builder runs, results and
        /// passThrough are ready before validation and the builders, and all request values are in
        /// parameters before OperationRunner.J.
        /// </summary>
        public void Execute(IOperationContext context)
        {
            this.context = context;
            IParameterBag parameters = this.context.Pc();
            ConnectionInfoHelper.CopyConnectionInfo(this.context, parameters);
            IParameterBag query = ((ILanguageService)this.context.PO("language.service")).Pc("_query");
            // When ValueConverter.qA accepts the "test" value, the table is the query's table name
            // in lower case; otherwise "test" itself names the table, which is how
            // UnsettledTransactionListOperation selects "unsettledtransactionlist".
            if (ValueConverter.qA(parameters.jL("test")))
            {
                parameters.cg("query:table", query.jL("table").ToLower());
            }
            else
            {
                parameters.cg("query:table", parameters.jL("test"));
            }
            parameters.cg("useIRSBXmlBase", "TRUE");
            parameters.cg("getallelements", "TRUE");
            parameters.cg("useArrays", "TRUE");
            // A new map here keeps values from an earlier Execute on the same instance out of new
            // rows.
            this.passThrough = new ValueMap<string, string>();
            this.results = this.context.cj(new ResponseCollector(), parameters);
            // Runs before the operation check, so a non-searchable filter fails even when no
            // operation is configured.
            this.ValidateSearchableColumns(parameters);
            // Names match case-insensitively, e.g. "GetBatchStatistics" lowers to
            // "getbatchstatistics". A non-empty name matching none of the five sets none of data,
            // resultcodexpath, resultsuccesscode or errormsgxpath, and only the common settings
            // below are added.
            string s = ValueConverter.NL(this.context.Pe("operation"), "");
            if (s.Length == 0)
            {
                throw new OperationException("AuthorizeDotNetOps", "An Operation must be specified within the rsd file.");
            }
            if (s.ToLower().Equals("getbatchstatistics"))
            {
                parameters.cg("data", this.BuildBatchStatisticsRequest(parameters));
                parameters.cg("resultcodexpath", "/getBatchStatisticsResponse/messages/resultCode");
                parameters.cg("resultsuccesscode", "Ok");
                parameters.cg("errormsgxpath", "/getBatchStatisticsResponse/messages/message/text");
            }
            else if (s.ToLower().Equals("getsettledbatchlist"))
            {
                parameters.cg("data", this.BuildSettledBatchListRequest(parameters));
                parameters.cg("resultcodexpath", "/getSettledBatchListResponse/messages/resultCode");
                parameters.cg("resultsuccesscode", "Ok");
                parameters.cg("errormsgxpath", "/getSettledBatchListResponse/messages/message/text");
            }
            else if (s.ToLower().Equals("gettransactiondetails"))
            {
                parameters.cg("data", this.BuildTransactionDetailsRequest(parameters));
                parameters.cg("resultcodexpath", "/getTransactionDetailsResponse/messages/resultCode");
                parameters.cg("resultsuccesscode", "Ok");
                parameters.cg("errormsgxpath", "/getTransactionDetailsResponse/messages/message/text");
            }
            else if (s.ToLower().Equals("gettransactionlist"))
            {
                parameters.cg("data", this.BuildTransactionListRequest(parameters));
                parameters.cg("resultcodexpath", "/getTransactionListResponse/messages/resultCode");
                parameters.cg("resultsuccesscode", "Ok");
                parameters.cg("errormsgxpath", "/getTransactionListResponse/messages/message/text");
            }
            else if (s.ToLower().Equals("getunsettledtransactionlist"))
            {
                parameters.cg("data", this.BuildUnsettledTransactionListRequest(parameters));
                parameters.cg("resultcodexpath", "/getUnsettledTransactionListResponse/messages/resultCode");
                parameters.cg("resultsuccesscode", "Ok");
                parameters.cg("errormsgxpath", "/getUnsettledTransactionListResponse/messages/message/text");
            }
            // Set for every operation: the text at /ErrorResponse/messages/message/text is mapped
            // to the CommonErrorMsg attribute, which Finish checks on each row.
            parameters.cg("attr#1", "/ErrorResponse/messages/message/text");
            parameters.cg("attrname#1", "CommonErrorMsg");
            parameters.cg("method", "POST");
            parameters.cg("contenttype", "text/xml");
            OperationRunner.J(this.context, this.results, parameters, this);
        }

        /// <summary>
        /// Requires BatchId like the statistics builder, and also stores it in passThrough so that
        /// Finish adds it to every row as "pxml:BatchId".
        /// </summary>
        private string BuildTransactionListRequest(IParameterBag parameters)
        {
            if (ValueConverter.NL(this.context.Pd().jL("BatchId"), "").Length == 0)
            {
                throw new OperationException("AuthorizeDotNetOps", "BatchId must be specified to retrieve a transaction list for a batch.");
            }
            this.passThrough.I("BatchId", this.context.Pd().jL("BatchId"));
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<getTransactionListRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");
            builder.jF(this.BuildAuthentication(parameters));
            builder.jF("<batchId>" + SecurityElement.Escape(this.context.Pd().jL("BatchId")) + "</batchId>");
            builder.jF("</getTransactionListRequest>");
            return builder.ToString();
        }

        /// <summary>
        /// Has no required filter. includeStatistics is written only when ValueConverter.NN of
        /// IncludeStatistics with false as its second argument gives true. Each settlement date
        /// element is written only when ValueConverter.qA does not accept its value, and it goes
        /// through FormatDate, so an unparseable date stops the request with that method's message.
        /// </summary>
        private string BuildSettledBatchListRequest(IParameterBag parameters)
        {
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<getSettledBatchListRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");
            builder.jF(this.BuildAuthentication(parameters));
            if (ValueConverter.NN(this.context.Pd().jL("IncludeStatistics"), false))
            {
                builder.jF("<includeStatistics>true</includeStatistics>");
            }
            if (!ValueConverter.qA(this.context.Pd().jL("FirstSettlementDate")))
            {
                builder.jF("<firstSettlementDate>" + FormatDate(this.context.Pd().jL("FirstSettlementDate")) + "</firstSettlementDate>");
            }
            if (!ValueConverter.qA(this.context.Pd().jL("LastSettlementDate")))
            {
                builder.jF("<lastSettlementDate>" + FormatDate(this.context.Pd().jL("LastSettlementDate")) + "</lastSettlementDate>");
            }
            builder.jF("</getSettledBatchListRequest>");
            return builder.ToString();
        }

        /// <summary>
        /// Called with each response row. A non-empty CommonErrorMsg aborts with that text before
        /// any pass-through values are added; otherwise each passThrough key is copied as "pxml:"
        /// plus the key, and then context.Pv() is called.
        /// </summary>
        public void Finish(IParameterBag row)
        {
            if (ValueConverter.NL(row.jL("CommonErrorMsg"), "").Length > 0)
            {
                throw new OperationException("AuthorizeDotNetOps", ValueConverter.NL(row.jL("CommonErrorMsg"), ""));
            }
            IRowIterator iterator = this.passThrough.R();
            while (iterator.PY())
            {
                string key = ValueConverter.ql(iterator.PN());
                row.cg("pxml:" + key, this.passThrough.n(key));
            }
            this.context.Pv();
        }

        /// <summary>
        /// Sends only the authentication block; this operation reads no filter values.
        /// </summary>
        private string BuildUnsettledTransactionListRequest(IParameterBag parameters)
        {
            XmlBuilder builder = new XmlBuilder();
            builder.jF("<getUnsettledTransactionListRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");
            builder.jF(this.BuildAuthentication(parameters));
            builder.jF("</getUnsettledTransactionListRequest>");
            return builder.ToString();
        }
    }
}
