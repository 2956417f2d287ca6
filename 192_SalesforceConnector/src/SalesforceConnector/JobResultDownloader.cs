/*
 * Downloads the results of a query job from a REST path derived from the SOAP server URL. The
 * results go to one of three places: a FileData output, a stream passed in as stream:FileStream,
 * or a csv file built from LocalPath and FileName. The ResultState chosen at the start decides
 * which. The file case opens its own stream and then joins the stream case, so only two send paths
 * remain. After the outputs are set, context.xI() is called. The finally block releases the call
 * and closes only a stream this method opened.
 */
namespace SalesforceConnector {
using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Security;
using System.IO;
    internal class JobResultDownloader : SoapRequestBase, IOperation, IOperationLogger {

        public string GetDefaultValue() {
            string defaultValue = null;
            return defaultValue;
        }

        public void Execute(IStatementContext context) {
            V = context;
            string jobId = context.Dx("JobId");
            string localPath = context.Dx("LocalPath");
            string encoding = context.Dx("Encoding");
            string fileName = context.Dx("FileName");
            string locator = context.Dx("Locator");
            string maxRecords = context.Dx("MaxRecords");
            ContentStream stream = (ContentStream)context.DZ("stream:FileStream");
            ResultState state;
            string serverUrl;
            UrlBuilder url;
            HttpRequestBuilder request;
            string fullPath;
            FileStore fileStore;
            HttpCall call;
            string data;
            bool ownsStream = false;
            if (DataUtils.sg(jobId)) {
                // A missing JobId throws code 300. The array carries only GetJob, although the
                // message template has two placeholders.
                throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new Object[] {"GetJob"});
            }
            // LocalPath without FileName throws, because the file path cannot be resolved.
            if ((!DataUtils.sg(localPath)
                        && DataUtils.sg(fileName))) {
                throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new Object[] {"FileName"});
            }
            // If DataUtils.sg is true for neither LocalPath nor FileName, the result goes to a
            // file (eap). Otherwise it goes to the supplied stream (eao), or to the FileData
            // output (ean) when no stream was given.
            if (!(DataUtils.sg(localPath)
                        || DataUtils.sg(fileName))) {
                state = ResultState.eap;
            } else {
                if ((stream == null)) {
                    state = ResultState.ean;
                } else {
                    state = ResultState.eao;
                }
            }
            serverUrl = SoapRequestBase.GetServerUrl(V);
            // Everything before "/Soap/" in the server URL is kept. For a server URL of the form
            // <base>/Soap/..., the request goes to
            // <base>/data/v<suffix>/jobs/query/<JobId>/results.
            url = new UrlBuilder((StringHelper.J(serverUrl, 0, serverUrl.IndexOf("/Soap/")) + ("/data/v" + (ConnectionConfigurator.GetSoapUrlSuffix(context) + ("/jobs/query/" + (jobId + "/results"))))));
            // locator and maxRecords become query parameters only when they are present, so the
            // first call can leave both out.
            if (!DataUtils.sg(locator)) {
                url.e("locator", locator);
            }
            if (!DataUtils.sg(maxRecords)) {
                url.e("maxRecords", maxRecords);
            }
            request = new HttpRequestBuilder(context.xa(), QueryMetadata.AO(context));
            request.ce(url.ToString());
            request.e("text/csv");
            request.Oq(("Bearer " + SoapRequestBase.GetSessionId(V)));
            // The opened file stream is marked as owned so that the finally block closes it. The
            // state then switches to eao so the same stream path sends the request. An IOException
            // is rethrown as a code 500 fault.
            if ((state == ResultState.eap)) {
                fullPath = SalesforceDataLoader.ResolveQualifiedName(localPath, fileName, "csv");
                context.Fj("FullPath", fullPath);
                fileStore = DataUtils.vk(context);
                try {
                    stream = (ContentStream)fileStore.Kx(fullPath, "frw", false);
                    ownsStream = true;
                    state = ResultState.eao;
                } catch (IOException e) {
                    throw new SoapFaultException("500", DataUtils.vg(e));
                }
            }
            if ((state == ResultState.eao)) {
                request.hb(stream);
            }
            call = new HttpCall(request);
            try {
                if ((state == ResultState.ean)) {
                    data = new ResponseDecoder().U(call);
                    // When DataUtils.AM matches Encoding against "base64", the data first passes
                    // through DataUtils.Lg.
                    context.Fj("FileData", (DataUtils.AM(encoding, "base64") ? DataUtils.Lg(data) : data));
                } else {
                    call.k();
                }
                // The sforce-locator response header becomes the Locator output, and the Locator
                // input sends it back as the locator parameter.
                context.Fj("Locator", DataUtils.AL(((String)(call.p().s("sforce-locator"))), ""));
                context.Fj("Success", "true");
                context.xI();
            } finally {
                call.u();
                if (ownsStream) {
                    stream.Close();
                }
            }
        }
    }
}
