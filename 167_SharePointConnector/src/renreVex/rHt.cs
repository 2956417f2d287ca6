/*
 * Uploads one document to a library and can then set metadata on the new item. Ln builds the
 * upload parameters from the query and runs them through uY with an rHY instance and this object
 * as the callback. to copies the outcome, including the new item's ID, into the query's output
 * row. Only when an ID has arrived through to does Ln pair the MetadataName and MetadataValue
 * inputs and pass them to rHw.U for that item.
 */
using System;

namespace renreVex
{
    internal class rHt : ob, FU
    {
        /// <summary>
        /// Assigned only in to; Ln checks it with bw.QV before the metadata step.
        /// </summary>
        private string itemId = "";
        /// <summary>
        /// Decides whether to copies the ID and document identity fields into the output besides
        /// "result".
        /// </summary>
        private bool returnId = false;
        private pQU currentQuery;
        internal static char[] b;
        public void to(pJw row)
        {
            psb result = ((pJn)(row)).W();
            // "result" is always copied; the remaining fields only when ReturnID was requested.
            this.currentQuery.Kc("result", result.D("result"));
            this.itemId = result.D("ID");
            if ((this.returnId))
            {
                this.currentQuery.Kc("ID", this.itemId);
                this.currentQuery.Kc("_dlc_DocId", result.D("_dlc_DocId"));
                this.currentQuery.Kc("_dlc_DocIdUrl", result.D("_dlc_DocIdUrl"));
                this.currentQuery.Kc("vti_author", result.D("vti_author"));
                this.currentQuery.Kc("vti_etag", result.D("vti_etag"));
                this.currentQuery.Kc("FileRef", result.D("FileRef"));
            }
            this.currentQuery.Fz();
        }


        public string tV()
        {
            string result = null;
            return result;
        }


        public void Ln(pQU query)
        {
            this.currentQuery = query;
            string library = query.iB("Library");
            Jt connection = ((Jt)(query.@in("connection")));
            // The library value, converted by rHw.W, is stored on the connection as "_subsite"
            // before the upload.
            connection.dA("_subsite", rHw.W(library));
            pJw parameters = nrn.v();
            int metadataNameCount = query.iw("MetadataName");
            int metadataValueCount = query.iw("MetadataValue");
            this.returnId = bw.YE(query.iB("ReturnID"), false);
            if ((this.returnId))
            {
                parameters.SF("ReturnID", "True");
            }
            string file = query.iB("File");
            string fileContent = query.iB("FileContent");
            // A pQs value for File is also handed over as "FileUploadStream".
            object fileValue = rHw.r(query, "File");
            if ((fileValue is pQs))
            {
                query.Kn("FileUploadStream", fileValue);
            }
            // Either File or FileContent must be given; the error uses code "500".
            if (((bw.QV(fileContent)) && (bw.QV(file))))
            {
                throw new Ym("500", "One of File or FileContent must be specified.");
            }
            parameters.SF("File", file);
            parameters.SF("FileContent", fileContent);
            parameters.SF("Library", library);
            parameters.SF("list", library);
            parameters.SF("Name", query.iB("Name"));
            parameters.SF("operationname", "spsUploadDocument");
            ((pQI)(query)).uY(new rHY(), parameters, this);

            // Metadata is applied only when the upload returned an ID and at least one
            // MetadataName was given, and the counts of names and values must match.
            if ((!(bw.QV(this.itemId)) && (metadataNameCount != 0)))
            {
                if ((metadataNameCount != metadataValueCount))
                {
                    throw rtw.J("SharePoint Exception", "Each MetadataName must have a corresponding MetadataValue.", new object[0]);
                }
                pwl<string, string> metadata = new pwl<string, string>();
                // A single MetadataName may hold several names split by rHw.Q, which must pair
                // one-to-one with the split values. If Ym is thrown, the raw name and value are
                // stored as one pair.
                if ((metadataNameCount == 1))
                {
                    try
                    {
                        string[] names = rHw.Q(query, query.iB("MetadataName"));
                        string[] values = rHw.Q(query, query.iB("MetadataValue"));
                        if ((names.Length != values.Length))
                        {
                            throw rtw.J("SharePoint Exception", "Each MetadataName must have a corresponding MetadataValue.", new object[0]);
                        }
                        int index;
                        for (index = 0; (index < names.Length); index++)
                        {
                            metadata.T(names[index], values[index]);
                        }
                    }
                    catch (Ym)
                    {
                        metadata.T(query.iB("MetadataName"), query.iB("MetadataValue"));
                    }
                }
                else
                {
                    int index;
                    // With several MetadataName entries, each is paired with the MetadataValue at
                    // the same position.
                    for (index = 0; (index < metadataNameCount); index++)
                    {
                        metadata.T(query.KB("MetadataName", index), query.KB("MetadataValue", index));
                    }
                }
                rHw.U(query, library, metadata, this.itemId);
            }
        }
    }
}
