/*
 * Sends a Salesforce Metadata API retrieve request, polls it until the archive is ready, then
 * saves the zip and writes one output row with Success and FullPath. RetrieveMetadata loops over
 * passes. A pass whose row id passes DataUtils.sg builds a retrieve request from the row settings
 * and a manifest. Other passes poll checkRetrieveStatus with the id stored by the previous pass.
 * Replies reach the shared statuses list through CollectResult, and each pass reads and then
 * clears that list. The manifest is either a fixed CustomObject entry or is parsed from a
 * package.xml, where StartElement, AppendText and EndElement build one ';'-joined string per types
 * element for BuildManifestXml.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SalesforceConnector
{
    /// <summary>
    /// Retrieves metadata components and downloads them as a zip archive.
    /// </summary>
    /// 
    internal class MetadataRetriever : IOperation, IBulkResultListener, LK
    {
        /// <summary>
        /// The type entries read from the manifest
        /// </summary>
        /// 
        private ObjectList<string> manifestTypes = null;
        /// <summary>
        /// The type entry being read from the manifest
        /// </summary>
        /// 
        private SqlBuilder currentType = null;
        /// <summary>
        /// The statuses we have retrieved
        /// </summary>
        /// 
        private ResultList statuses = new ResultList();

        /// <summary>
        /// Constructor
        /// </summary>
        /// 
        public MetadataRetriever()
        {
        }

        /// <summary>
        /// Starts a Retrieve call and polls its status until the archive can be downloaded.
        /// </summary>
        /// 
        /// <param name="cmd">The command to execute.</param>
        public void RetrieveMetadata(IStatementContext cmd)
        {
            IResultRow row = cmd.xN();
            ConnectionHandle conn = (ConnectionHandle)cmd.DZ("connection");
            DataUtils.hv(cmd.xa(), row, false);
            ConnectionConfigurator.BuildConnectionProperties(cmd, row);

            // Wait before the next poll, in milliseconds. It doubles after each wait, so
            // successive waits are 1000, 2000, 4000 ms and so on.
            int sleepTime = 1000;
            // The loop condition is the negation of the branch test below, so once an id is stored
            // every further pass takes the polling branch. The method leaves the loop early only
            // through the return on success or the throw on another finished status.
            do
            {
                if (DataUtils.sg(row.RP("id")))
                {
                    // Build the retrieve object for retrieving metadata
                    var retrieve = new SqlBuilder();
                    retrieve.Rb("<retrieve xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
                    retrieve.Rb("<retrieveRequest>");

                    retrieve.Rb("<apiVersion>").Rb(conn.wP("apiversion")).Rb("</apiVersion>");
                    if (!DataUtils.sg(row.RP("packageNames")))
                    {
                        retrieve.Rb("<packageNames>").Rb(row.RP("packageNames")).Rb("</packageNames>");
                    }
                
                    retrieve.Rb("<singlePackage>").Rb(SalesforceDataLoader.GetBoolSettingText(row, "SinglePackage", false)).Rb("</singlePackage>");

                    if (!DataUtils.sg(row.RP("specificFiles")))
                    {
                        // specificFiles is accepted only with the packageNames and SinglePackage
                        // values the message names. The check runs before any request is sent, so
                        // a bad combination fails without contacting the server.
                        if (!(DataUtils.sg(row.RP("packageNames")) && DataUtils.Ar(row.RP("SinglePackage"), false)))
                        {
                            throw ErrorMessages.CreateException("", "When setting 'SpecificFiles' parameter, 'PackageNames' must be set to null and 'SinglePackage' must be set to true.");                        
                        }
                        retrieve.Rb("<specificFiles>").Rb(row.RP("specificFiles")).Rb("</specificFiles>");
                    }

                    // The manifest entries become the unpackaged element, stamped with the same
                    // apiversion as the request.
                    retrieve.Rb(BuildManifestXml(GetManifestEntries(row.RP("ManifestLocation")), conn.wP("apiversion")));
                    retrieve.Rb("</retrieveRequest>");
                    retrieve.Rb("</retrieve>");

                    // Make the retrieve request
                    row.FZ("query", retrieve.ToString());
                    // repeatelementpath names the response element that holds each result row. It
                    // differs between retrieve and checkRetrieveStatus replies.
                    row.FZ("repeatelementpath", "/Envelope/Body/retrieveResponse/result");
                }
                else
                {
                    row.FZ("repeatelementpath", "/Envelope/Body/checkRetrieveStatusResponse/result");
                    // includeZip is true so the finished status carries the zipFile content used
                    // at the download step.
                    row.FZ("query", "<checkRetrieveStatus xmlns=\"http://soap.sforce.com/2006/04/metadata\"><asyncProcessId>" + 
                        row.RP("id") + "</asyncProcessId><includeZip>true</includeZip></checkRetrieveStatus>");
                }

                // This object is passed as the listener, and CollectResult appends each result row
                // to statuses, which the loop below reads.
                cmd.wS(new DeployStatusRequest(), row, this);

                for (int i = 0; i < statuses.m(); i++)
                {
                    ResultRow msg = (ResultRow)statuses.A(i);
                    if (!DataUtils.sg(msg.r("id")))
                    {
                        // Only a status that is done and carries a status value ends the method.
                        // Other statuses fall through to the wait and keep their id for the next
                        // poll.
                        if (DataUtils.Ar(msg.r("done"), false) && !DataUtils.sg(msg.r("status")))
                        {
                            string status = msg.r("status");

                            if (DataUtils.AM(status, "succeeded"))
                            {
                                // Construct local path
                                string downloadLocation = "retrieveResults.zip";
                                // The file name is fixed and DownloadLocation only adds a
                                // directory prefix, e.g. C:/out gives C:/out/retrieveResults.zip.
                                if (!DataUtils.sg(cmd.Dx("DownloadLocation")))
                                {
                                    downloadLocation = cmd.Dx("DownloadLocation") + "/" + downloadLocation;
                                }

                                // Download
                                ContentEncoder.p(cmd, DataUtils.Lm(msg.r("zipFile")), downloadLocation, 2);

                                // Set output row
                                var finalFile = new LocalFile(downloadLocation);
                                cmd.xo().RI(false);
                                cmd.Fj("Success", "true");
                                cmd.Fj("FullPath", finalFile.A());
                                cmd.xI();
                                return;
                            }
                            else
                            {
                                // Any finished status other than succeeded throws. The reply's
                                // errorMessage is passed first to DataUtils.AL, with the formatted
                                // status text as the second argument.
                                throw new SoapFaultException("MetadataRetrieve", DataUtils.AL(msg.r("errorMessage"), DataUtils.TT("Metadata retrieval failed with status: {0}", status)));
                            }
                        }

                        try
                        {
                            // The wait depends on the HttpTestFile connection setting. When this
                            // test fails there is no sleep and sleepTime never grows.
                            if (DataUtils.sg(conn.wP("HttpTestFile")))
                            {
                                System.Threading.Thread.Sleep(sleepTime);
                                sleepTime *= 2;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Storing the returned id makes the next pass send checkRetrieveStatus for
                        // this process instead of a new retrieve.
                        row.FZ("id", msg.r("id"));
                    }
                }

                // Clearing keeps rows from this pass from being handled again on the next one,
                // which would repeat the wait, the download or the throw.
                statuses.Clear();
            } while (!DataUtils.sg(row.RP("id")));
        }

        /// <summary>
        /// Build the retrieve manifest
        /// </summary>
        /// 
        /// <param name="manifest">List of manifest items</param>
        /// <param name="completeVersion">The metadata version to use for all components</param>
        private string BuildManifestXml(string[] manifest, string completeVersion)
        {
            SqlBuilder strBldr = new SqlBuilder();
            strBldr.Rb("<unpackaged>");
            // Each manifest entry becomes one types element, e.g. "members=*;name=CustomObject"
            // renders as <types><members>*</members><name>CustomObject</name></types>.
            for (int i = 0; i < manifest.Length; i++)
            {
                strBldr.Rb("<types>");
                foreach (string comp in DataUtils.SL(manifest[i], ';'))
                {
                    string[] parts = DataUtils.SL(comp, '=');
                    // parts[0] is the element name and parts[1] its content, written in the order
                    // the pairs appear in the entry.
                    strBldr.Rb("<").Rb(parts[0]).Rb(">").Rb(parts[1]).Rb("</").Rb(parts[0]).Rb(">");
                }
                strBldr.Rb("</types>");
            }

            strBldr.Rb("<version>").Rb(completeVersion).Rb("</version>");
            strBldr.Rb("</unpackaged>");

            return strBldr.ToString();
        }

        /// <summary>
        /// Build the manifest based on the ManifestLocation option
        /// </summary>
        /// 
        /// <param name="manifestLocation">The package.xml for specific components to retrieve.  If not set, CustomObjects are retrieved</param>
        /// <returns>String array of retrieve items.  Each item is a ';' delimited list of key values pairs delimited by '='</returns>
        private string[] GetManifestEntries(string manifestLocation)
        {
            string[] manifest;

            // When manifestLocation passes this test, only the wildcard CustomObject entry is
            // retrieved.
            if (DataUtils.sg(manifestLocation))
            {
                manifest = new string[] { "members=*;name=CustomObject" };
            }
            else
            {
                LocalFile doc = new LocalFile(manifestLocation);
                if (!doc.e() || !doc.GF())
                {
                    throw ErrorMessages.CreateException("", "Should provide a valid retrieve manifest for unpackaged content. Looking for " + doc.A());
                }

                // A fresh list is needed because EndElement appends to manifestTypes once per
                // types element. The list is then copied into the returned array.
                manifestTypes = new ObjectList<string>();
                MergeResponseParser pHandler = new MergeResponseParser();
                pHandler.G(this);
                pHandler.U(false); pHandler.p(false);
                pHandler.Ge(manifestLocation);
                manifest = DataUtils.vu(manifestTypes);
            }
            return manifest;
        }

        #region callback methods
        public void CollectResult(IResultRow r)
        {
            // Each row passes through IHeaderOptions.L before being stored. statuses is shared
            // with RetrieveMetadata, which reads it after each call and clears it.
            var rw = ((IHeaderOptions)r).L();

            statuses.Add(rw);
        }

        public string GetDefaultText()
        {
            string fileName = null;
            return fileName;
        }

        public void HandleBegin(string value){}
        public void HandleEnd(string value){}
        public void HandleAttribute(int value, string name){}
        public void HandleArray(string value, string[] p2){}
        public void HandleText(string value){}
        public void HandleName(string value){}
        public void HandleValue(string value){}
        public void HandleProperty(string uri, string localName){}
        public void HandleKeyValue(string uri, string localName){}
        public void StartElement(string uri, string localName, string qName, bool atts)
        {
            // A types element starts a new entry, and members or name elements open a key=value
            // pair. A ';' goes before the pair when currentType.X() is positive, so
            // <members>Account</members><name>CustomObject</name> yields
            // members=Account;name=CustomObject.
            if (DataUtils.AM(localName, "types"))
            {
                currentType = new SqlBuilder();
            }

            if (DataUtils.AM(localName, "members"))
            {
                if (currentType.X() > 0)
                {
                    currentType.Rb(";");
                }
                currentType.Rb("members=");
            }

            if (DataUtils.AM(localName, "name"))
            {
                if (currentType.X() > 0)
                {
                    currentType.Rb(";");
                }
                currentType.Rb("name=");
            }
        }
        public void AppendText(string value)
        {
            // Element text is appended to whichever pair StartElement opened last. currentType is
            // created only by a types start tag, so this relies on the text arriving inside a
            // types element.
            currentType.Rb(value);
        }
        public void EndElement(string uri, string localName, string qName, bool atts)
        {
            // Closing types completes and records the entry. Closing members or name adds nothing,
            // because the separator for the next pair comes from StartElement.
            if (DataUtils.AM(localName, "types"))
            {
                manifestTypes.Add(currentType.ToString());
            }
        }

        #endregion
    }
}
