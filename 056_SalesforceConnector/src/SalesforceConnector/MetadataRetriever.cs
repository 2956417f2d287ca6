/*
 * Builds a Metadata API retrieve request, polls its status and saves the returned zip.
 * RetrieveMetadata loops: while SafeStringUtil.Pd holds for the "id" option it writes a retrieve
 * envelope, otherwise it sends checkRetrieveStatus for that id. Each pass runs a
 * MetadataDeployStatusOperation with this object as the IQueryProgress; CollectRecord puts rows
 * into zipResults, and the loop reads those rows and then clears the list. ReadManifestTypes
 * registers this object with a BatchPayload reader, and the element callbacks turn each manifest
 * types element into a "key=value;key=value" line that BuildUnpackagedXml expands back into XML.
 */
using System;

namespace SalesforceConnector {
    internal class MetadataRetriever : IOperation, IQueryProgress, MGA {
        /// <summary>
        /// One flattened line per manifest types element. ReadManifestTypes recreates this list on
        /// each call, and only OnElementEnd adds to it.
        /// </summary>
        private ItemList<string> manifestLines;
        /// <summary>
        /// Builder for the types element being read. It is replaced at each types start, so
        /// members, name and text callbacks need a types start before them.
        /// </summary>
        private QueryTextBuilder lines;
        /// <summary>
        /// Rows gathered during one retrieve or status call. The loop below reads them and clears
        /// the list before the next pass.
        /// </summary>
        private ResultList zipResults = new ResultList();

        public MetadataRetriever() {

        }

        public void RetrieveMetadata(IExecutionContext context) {
            IOptionBag eClient = context.Ih();
            ConfigProvider connection = (ConfigProvider)context.Ar("connection");

            SafeStringUtil.yz(context.IY(), eClient, false);

            SessionConfigurator.ApplyConnectionSettings(context, eClient);

            // Poll delay in milliseconds, doubled after each wait that happens: 1000, then 2000,
            // then 4000.
            int iSleep = 1000;
            do {
                // The first pass builds the full retrieve request. Once a row's id is stored (see
                // the end of the loop), later passes poll by that id instead.
                if (SafeStringUtil.Pd(eClient.Gk("id"))) {

                    QueryTextBuilder sbMessage = new QueryTextBuilder();
                    sbMessage.GD("<retrieve xmlns=\"http://soap.sforce.com/2006/04/metadata\">");

                    sbMessage.GD("<retrieveRequest>");
                    // The same apiversion setting also fills the version element of the unpackaged
                    // block.
                    sbMessage.GD("<apiVersion>").GD(connection.sG("apiversion")).GD("</apiVersion>");

                    if (!SafeStringUtil.Pd(eClient.Gk("packageNames"))) {
                        sbMessage.GD("<packageNames>").GD(eClient.Gk("packageNames")).GD("</packageNames>");
                    }

                    // false is passed as the default when SinglePackage is not given.
                    sbMessage.GD("<singlePackage>").GD(SalesforceCommand.GetBoolText(eClient, "SinglePackage", false)).GD("</singlePackage>");

                    if (!SafeStringUtil.Pd(eClient.Gk("specificFiles"))) {
                        if (!(SafeStringUtil.Pd(eClient.Gk("packageNames")) && !SafeStringUtil.yH(eClient.Gk("SinglePackage"), false))) {
                            throw ErrorMessages.CreateException("", "When setting 'SpecificFiles' parameter, 'PackageNames' must be set to null and 'SinglePackage' must be set to true.", new object[0]);
                        }
                        sbMessage.GD("<specificFiles>").GD(eClient.Gk("specificFiles")).GD("</specificFiles>");
                    }

                    // Without a ManifestLocation, ReadManifestTypes supplies the single line
                    // "members=*;name=CustomObject".
                    sbMessage.GD(BuildUnpackagedXml(ReadManifestTypes(eClient.Gk("ManifestLocation")), connection.sG("apiversion")));

                    sbMessage.GD("</retrieveRequest>");

                    sbMessage.GD("</retrieve>");

                    eClient.Ts("query", sbMessage.ToString());
                    // The path differs per request kind: retrieveResponse here,
                    // checkRetrieveStatusResponse when polling.
                    eClient.Ts("repeatelementpath", "/Envelope/Body/retrieveResponse/result");
                } else {
                    eClient.Ts("repeatelementpath", "/Envelope/Body/checkRetrieveStatusResponse/result");
                    // includeZip is true because the success branch below reads the zipFile field
                    // of the status row.
                    eClient.Ts("query", "<checkRetrieveStatus xmlns=\"http://soap.sforce.com/2006/04/metadata\"><asyncProcessId>" + eClient.Gk("id") + "</asyncProcessId><includeZip>true</includeZip></checkRetrieveStatus>");
                }
                // This object is passed as the IQueryProgress, and its CollectRecord fills
                // zipResults, which the loop below reads.
                context.NM((IOperation)new MetadataDeployStatusOperation(), eClient, (IQueryProgress)this);

                for (int i = 0; i < zipResults.j(); ++i) {
                    IResultRow mFileProp = (IResultRow)zipResults.GA(i);
                    // Only rows with an id take part. Their id is stored at the end of this block,
                    // which keeps the do-while running.
                    if (!SafeStringUtil.Pd(mFileProp.L("id"))) {
                        if (!SafeStringUtil.Pd(mFileProp.L("status"))) {
                            // On "succeeded", the zipFile field is written to retrieveResults.zip
                            // under DownloadLocation when one is set; for example, a
                            // DownloadLocation of /tmp gives /tmp/retrieveResults.zip. The method
                            // then returns Success and FullPath as output.
                            if (SafeStringUtil.yA(mFileProp.L("status"), "succeeded")) {
                                string sFileLocation = "retrieveResults.zip";
                                if (!SafeStringUtil.Pd(context.AX("DownloadLocation"))) {
                                    sFileLocation = context.AX("DownloadLocation") + "/" + sFileLocation;
                                }
                                FileBytes.p(context, SafeStringUtil.GW(mFileProp.L("zipFile")), sFileLocation, 2);

                                FileReader uriFile = new FileReader(sFileLocation);

                                context.IN().GN(false);
                                context.su("Success", mFileProp.L("status"));
                                context.su("FullPath", uriFile.Xi());
                                context.IM();
                                return;
                            }
                            if (SafeStringUtil.yA(mFileProp.L("status"), "failed")) {
                                context.IN().GN(false);
                                context.su("Success", mFileProp.L("status"));
                                context.IM();
                            }
                        }

                        try {
                            if (SafeStringUtil.Pd(context.AX(""))) {
                                System.Threading.Thread.Sleep(iSleep);
                                iSleep *= 2;
                            }
                        } catch (Exception) {

                        }
                        // Storing the returned id switches the next pass to checkRetrieveStatus.
                        eClient.Ts("id", mFileProp.L("id"));
                    }
                }

                // Cleared each pass so rows from one call are not read again on the next poll.
                zipResults.Clear();
            } while (!SafeStringUtil.Pd(eClient.Gk("id")));
        }

        /// <summary>
        /// Expands each "key=value;key=value" line into one types element and then adds the API
        /// version. For example, "members=*;name=CustomObject" becomes
        /// &lt;types&gt;&lt;members&gt;*&lt;/members&gt;&lt;name&gt;CustomObject&lt;/name&gt;&lt;/types&gt;.
        /// </summary>
        private string BuildUnpackagedXml(string[] typeLines, string apiVersion) {

            QueryTextBuilder sbForm = new QueryTextBuilder();

            sbForm.GD("<unpackaged>");

            for (int i = 0; i < typeLines.Length; ++i) {
                sbForm.GD("<types>");
                string line = typeLines[i];
                foreach (string entry in SafeStringUtil.kH(line, ';')) {
                    string[] keyVal = SafeStringUtil.kH(entry, '=');
                    sbForm.GD("<").GD(keyVal[0]).GD(">").GD(keyVal[1]).GD("</").GD(keyVal[0]).GD(">");
                }
                sbForm.GD("</types>");
            }

            sbForm.GD("<version>").GD(apiVersion).GD("</version>");

            sbForm.GD("</unpackaged>");

            string sMessage = sbForm.ToString();

            return sMessage;
        }

        /// <summary>
        /// Returns the type lines for the unpackaged block: a CustomObject wildcard when
        /// SafeStringUtil.Pd holds for the location, otherwise the lines gathered while the
        /// manifest file is read.
        /// </summary>
        private string[] ReadManifestTypes(string manifestLocation) {

            if (SafeStringUtil.Pd(manifestLocation)) {
                string[] defaultLine = { "members=*;name=CustomObject" };
                return defaultLine;
            }

            FileReader manifestFile = new FileReader(manifestLocation);
            // Both FileReader checks must pass; otherwise the error names the path returned by Xi.
            if (!(manifestFile.K() && manifestFile.XK())) {
                throw ErrorMessages.CreateException("", "Should provide a valid retrieve manifest for unpackaged content. Looking for " + manifestFile.Xi(), new object[0]);
            }

            // Reset before reading, so each call returns only this manifest's lines.
            manifestLines = new ItemList<string>();
            BatchPayload reader = new BatchPayload();

            reader.n(this);
            reader.j(false);
            reader.O(false);
            reader.nv(manifestLocation);
            // Returns what OnElementEnd appended for each closing types element.
            return SafeStringUtil.GN(manifestLines);
        }

        /// <summary>
        /// Adds the row of each incoming record to zipResults for the polling loop.
        /// </summary>
        public void CollectRecord(IOptionBag record) {

            IResultRow mFileProp = ((IResultSource)record).a();

            zipResults.Add(mFileProp);
        }

        public string GetCurrentSection() {
            string sErrorMessage = null;
            return sErrorMessage;
        }

        public void OnBegin(string data) {
        }

        public void OnEnd(string entryName) {
        }

        public void OnProgress(int count, string entryName) {
        }

        public void OnWarning(string entryName, string[] details) {
        }

        public void OnInfo(string fileName) {
        }

        public void OnError(string fileName) {
        }

        public void OnDebug(string fileName) {
        }

        public void OnMessageBegin(string name, string message) {
        }

        public void OnMessageEnd(string name, string message) {
        }

        /// <summary>
        /// Starts a fresh line at each types element and writes a "members=" or "name=" prefix
        /// before the element text. A ";" separator goes in first once lines.p() is above zero, so
        /// members followed by name yields "members=*;name=CustomObject".
        /// </summary>
        public void OnElementStart(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {

            if (SafeStringUtil.yA(localName, "types")) {
                lines = new QueryTextBuilder();
            }
            if (SafeStringUtil.yA(localName, "members")) {
                if (lines.p() > 0) {
                    lines.GD(";");
                }
                lines.GD("members=");
            }
            if (SafeStringUtil.yA(localName, "name")) {
                if (lines.p() > 0) {
                    lines.GD(";");
                }
                lines.GD("name=");
            }
        }

        public void AppendText(string data) {

            // Element text goes right after the prefix written by OnElementStart.
            lines.GD(data);
        }

        public void OnElementEnd(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {

            // Closing a types element commits the built line to manifestLines.
            if (SafeStringUtil.yA(localName, "types")) {
                manifestLines.Add(lines.ToString());
            }
        }
    }
}
