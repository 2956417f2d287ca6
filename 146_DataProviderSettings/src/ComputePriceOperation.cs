/*
 * Builds an SData computePrice request for the dispatcher's current item and maps the returned
 * totals to output attributes. Execute copies the inputs and connection settings into its own
 * value tree and adds the service URL, the response mappings and an Atom entry body. It then hands
 * that tree to SendRequestOperation, with this object as handler. BuildComputePriceRequest turns
 * the comma-separated commodity and quantity inputs into indexed keys, and BuildRequestFields
 * turns each key into an XML path, a value and an optional uuid for the body.
 */
using System;

namespace DataProviderSettings {
    class ComputePriceOperation : SDataEntryProcessor, IPathProvider, IHandler {

        /// <summary>
        /// Nothing is sent for any operationName other than computePrice, which is compared
        /// case-insensitively. Dispatcher and Request are kept on the instance because
        /// BuildComputePriceRequest and AddItem read them later.
        /// </summary>
        public void Execute(IEntryTree request) {
            this.Dispatcher = request;

            this.Request = this.Dispatcher.CreateValueTree();
            this.Request.Merge(this.Dispatcher.GetInputs());
            ConnectionConfig.ApplyConnectionSettings(this.Dispatcher, this.Request);

            this.Connection = (SageConnection)request.GetObject("connection");
            String operationName = (this.Dispatcher.GetInput("operationName"));

            if (KeywordHelper.EqualsIgnoreCase(operationName, "computePrice")) {
                this.Request.Set("operation", "INSERT");
                this.Request.Set("storedProcedure", "computeprice");
                String url = KeywordHelper.IfNull(this.Request.Get("URL"), "");
                url = url + ((url.LastIndexOf("/") != url.Length - 1) ? "/" : "") + "computePrice/$service/computePrice";
                this.Request.Set("URL", url);

                // Paths and attribute names alternate because SendRequestOperation pairs the i-th
                // XMLResponsePath with the i-th XMLResponseAttrName and throws when the counts
                // differ. Keep the two lines of each pair together.
                this.Request.Set("XMLResponsePath#", "/entry/payload/computePrice/request/netTotal");
                this.Request.Set("XMLResponseAttrName#", "NetTotal");
                this.Request.Set("XMLResponsePath#", "/entry/payload/computePrice/request/profitTotal");
                this.Request.Set("XMLResponseAttrName#", "ProfitTotal");
                this.Request.Set("XMLResponsePath#", "/entry/payload/computePrice/request/grossTotal");
                this.Request.Set("XMLResponseAttrName#", "GrossTotal");
                this.Request.Set("XMLResponsePath#", "/entry/payload/computePrice/request/taxTotal");
                this.Request.Set("XMLResponseAttrName#", "TaxTotal");
                this.Request.Set("XMLResponsePath#", "/entry/payload/computePrice/request/discountTotal");
                this.Request.Set("XMLResponseAttrName#", "DiscountTotal");
                // The body is built before the invoke because SendRequestOperation posts postdata
                // unchanged when storedProcedure is computeprice. In that case it also leaves out
                // the responseXml output.
                this.Request.Set("postdata", this.BuildComputePriceRequest());
                this.Dispatcher.InvokeWithHandler(new SendRequestOperation(), this.Request, this);
            }
        }

        /// <summary>
        /// This is the handler role given to InvokeWithHandler, and it only pushes the dispatcher's
        /// current row. It relies on Execute having set Dispatcher.
        /// </summary>
        public void AddItem(IValueTree props) {
            //Processing is done in SendRequestOperation
            this.Dispatcher.Push();
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public String GetDescription()
        {
            String pre = null;
            return pre;
        }

        /// <summary>
        /// Maps each service key to a path under /entry/sdata:payload/crm: followed by EntityName.
        /// For tradingaccount and commodity#N keys, the value moves into Uuid and Value is emptied,
        /// so the body carries it as an sdata:uuid attribute. quantity#N keeps its value as element
        /// text. For example, commodity#1 with "C7" gives
        /// ".../crm:computePrice/request/pricingDocumentLines/pricingDocumentLine[1]/commodity"
        /// with Value "" and Uuid "C7". A key that matches none of these cases gets the bare entity
        /// path, and an error reading a value is rethrown as a ProviderException.
        /// </summary>
        private IndexedStringList<RequestField> BuildRequestFields(ColumnMap<String, String> oMapService) {
            IndexedStringList<RequestField> lOut = new IndexedStringList<RequestField>();
            String sType = ("crm:");
            IMetaObject eIter = oMapService.Keys();
            while (eIter.HasNext()) {
                String k = (String)eIter.Next();
                String lXml = ("/entry/sdata:payload/" + sType + this.EntityName);
                String v = null;
                try {
                    v = oMapService.Get(k);
                }
                catch (Exception t) {
                    throw new ProviderException("", ErrorHelper.GetMessage(t));
                }
                String sExtraKeyVal = "";
                if (KeywordHelper.EqualsIgnoreCase(k, "tradingaccount")) {
                    lXml = (lXml + ("/" + k));
                    sExtraKeyVal = v;
                    v = "";
                }
                else if (KeywordHelper.StartsWith(k, "commodity", true)) {
                    lXml = (lXml + ("/pricingDocumentLines/pricingDocumentLine[" + StringHelper2.Split(k, "#")[1] + "]/commodity"));
                    sExtraKeyVal = v;
                    v = "";
                }
                else if (KeywordHelper.StartsWith(k, "quantity", true)) {
                    lXml = (lXml + ("/pricingDocumentLines/pricingDocumentLine[" + StringHelper2.Split(k, "#")[1] + "]/quantity"));
                    sExtraKeyVal = "";
                }
                StringBuffer xml = new StringBuffer();
                xml.Append(lXml);
                String value = KeywordHelper.IfNull(v, "");

                lOut.Add(new RequestField(xml.ToString(), value, sExtraKeyVal));
            }
            return lOut;
        }

        /// <summary>
        /// This method sets EntityName, which BuildRequestFields reads, so the order of the two
        /// matters. Commodities and quantities are paired by position: "A,B" with "2,5" gives
        /// commodity#0=A, quantity#0=2, commodity#1=B and quantity#1=5, while "A,B" with "2" throws
        /// a 500 error. Each uuid attribute is written before its element value, and an empty
        /// response element is added last.
        /// </summary>
        public String BuildComputePriceRequest() {
            ColumnMap<String, String> mapService = new ColumnMap<String, String>();
            this.EntityName = ("computePrice/request");

            mapService.Put("tradingAccount", this.Dispatcher.GetCurrentItem().Get("tradingAccount"));
            String commodity = this.Dispatcher.GetCurrentItem().Get("commodity");
            String quantity = KeywordHelper.IfNull(this.Dispatcher.GetCurrentItem().Get("quantity"), "");
            String[] commodities = StringHelper2.Split(commodity, ",");
            String[] quantities = StringHelper2.Split(quantity, ",");
            if (commodities.Length != quantities.Length) {
                throw ErrorFactory.Create("500", "The number of quantities does not match the number of commodities entered.");
            }
            else {
                for (int i = 0; i < commodities.Length; i++) {
                    mapService.Put("commodity#" + i, commodities[i]);
                    mapService.Put("quantity#" + i, quantities[i]);
                }
            }
            XmlBuilder xmlDocument = new XmlBuilder();
            xmlDocument.SetIndented(false);
            xmlDocument.AddElement("/entry");
            xmlDocument.SetValue("/entry@xmlns:sdata", "http://schemas.sage.com/sdata/2008/1");
            xmlDocument.SetValue("/entry@xmlns:crm", "http://schemas.sage.com/crmErp/2008");
            xmlDocument.SetValue("/entry@xmlns:sc", "http://schemas.sage.com/sc/2009");
            xmlDocument.SetValue("/entry@xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            xmlDocument.SetValue("/entry@xmlns", "http://www.w3.org/2005/Atom");
            xmlDocument.SetValue("entry/sdata:payload/crm:computePrice@xmlns", "http://schemas.sage.com/crmErp/2008");

            IndexedStringList<RequestField> lOutTa = BuildRequestFields(mapService);
            for (int i = 0; i < lOutTa.Count(); i++) {
                if (!KeywordHelper.IsNullOrEmpty(lOutTa.Get(i).Uuid)) {
                    xmlDocument.SetValue(lOutTa.Get(i).Path + "@sdata:uuid", lOutTa.Get(i).Uuid);
                }
                xmlDocument.SetValue(lOutTa.Get(i).Path, lOutTa.Get(i).Value);
            }
            xmlDocument.AddElement("entry/sdata:payload/crm:computePrice/response");
            String xml = xmlDocument.ToString();
            return xml;
        }

        /// <summary>
        /// Holds one body field: its XML path, its element text, and the value written as its
        /// sdata:uuid attribute, which is empty when there is none.
        /// </summary>
        private sealed class RequestField {
            public String Path;
            public String Value;
            public String Uuid;

            public RequestField(String path, String val, String extraKey) {
                this.Path = path;
                this.Value = val;
                this.Uuid = extraKey;
            }
        }
    }
}
