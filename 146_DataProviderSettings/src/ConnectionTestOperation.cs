/*
 * Tests a connection by fetching at most one trading account through JsonResponseOperation with
 * the merged connection settings. On success it sets the success output to true and pushes a row.
 * Any exception is rethrown as a ProviderException "Connection failed" carrying the original
 * message.
 */
using System;

namespace DataProviderSettings
{
    class ConnectionTestOperation : IPathProvider
    {
        public String GetDescription()
        {
            String pre = null;
            return pre;
        }
        public void Execute(IEntryTree request) {
            // creds
            IValueTree props = request.CreateValueTree();
            props.Merge(request.GetInputs());
            ConnectionConfig.ApplyConnectionSettings(request, props);

            // URL
            StringBuffer url = new StringBuffer();

            url.Append(KeywordHelper.IfNull(props.Get("url"), ""));
            bool def = url.LastIndexOf("/") != url.Length() - 1;
            if (def)
            {
                url.Append("/");
            }
            url.Append("tradingAccounts?select=&count=1");

            try {
                props.Set("URL", url.ToString());
                props.Set("RepeatElement", "/json/$resources/");
                request.Invoke(new JsonResponseOperation(), props);
                // done
                request.SetOutput("success", "true");
                request.Push();
            }
            catch (Exception t) {
                throw new ProviderException("Connection failed", t.Message);
            }
        }
    }
}
