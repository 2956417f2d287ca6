/*
 * Updates one existing Google Data entry by sending an Atom entry with a PUT to its edit link. The
 * entry is either the caller's entry parameter used verbatim, or the current entry fetched with a
 * GET and patched in place by string replacement of its content, title and subtitle. Both requests
 * go through perform_request with the same service URL and edit link, and an IOException from
 * either is rethrown as RSBException. On success it sets success to true and passes the PUT
 * response to doneAction.
 */
using System;
using System.Text;
using System.IO;

namespace rgo150m
{
    /// <summary>
    /// Updates an existing entry.
    /// </summary>
    class Rsb150ServerGoogleDataUpdate : Rsb150ServerGoogleData, InterfaceEvdeFenODBCCommand
    {
        public void process(EvdeFenODBCProcedureParams iApiParams)
        {
            // On the JVM path only, string parameters are charset-converted before any of them is
            // read.
            Boolean lBool = !Utilities.isJVM();

            if (!lBool) { // JVM encoding conversions
                Utilities.convertStringParamsCharset(iApiParams, null);
            }

            apiParams = iApiParams;

            // The service URL comes from the service parameter and is used for both the GET and
            // the PUT.
            string colls_url = getServiceURL(iApiParams, iApiParams.getStringParam("service"));
            string lAtomEntry = null;
            string lString = null;
            Boolean lBoolean;

            // If the entry parm was not passed then build it.
            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("entry"));

            // A non-empty entry parameter is sent as is; content, title and subtitle are then
            // ignored.
            if (!lBoolean) {
                lAtomEntry = iApiParams.getStringParam("entry");
            } else {
                try
                {
                    // lString is still null if this call throws, so the catch below wraps the
                    // IOException itself.
                    lString = perform_request(Rsb150ServerGoogleApps.RSB_GET, null, colls_url, iApiParams.getStringParam("editlink"));
                }
                catch (IOException e)
                {
                    lBoolean = Utilities.isNullOrEmpty(lString);

                        if (!lBoolean) {
                            throw new RSBException(lString);
                        } else {
                            throw new RSBException(e);
                        }
                }

                // The parser is set to return nodes, cache content and use "/" as its separator
                // before the fetched XML is loaded. count, getName and getNode then walk its nodes
                // by 0-based index.
                Xpath lXPath = new Xpath();

                lXPath .setReturnXPathNode(true);
                lXPath.config("CacheContent=true");
                lXPath.setXML(lString);
                lXPath.setPathSeperator("/");

                int total = lXPath.count();

                // For each node named content, title or subtitle (case-insensitive), the text from
                // getNode(i) followed by that closing tag is replaced in the raw XML by the new
                // value. A parameter left empty keeps the old text. String.Replace swaps every
                // occurrence, but including the closing tag in the search text keeps a title
                // change from touching a subtitle that has the same text.
                for (int i = 0; i < total; i++)
                {
                    lBoolean = !lXPath.getName(i).ToLower().Equals("content");
                    if (!lBoolean) {
                        lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("content"));
                        if (!lBoolean) {
                            // Content is inserted as given, without escaping, so any markup in it
                            // stays markup. Title and subtitle are escaped with
                            // SecurityElement.Escape, so "A & B" becomes "A &amp; B".
                            lString = lString.Replace(lXPath.getNode(i) + "</content>", iApiParams.getStringParam("content") + "</content>");
                        }
                    } else {
                        lBoolean = !lXPath.getName(i).ToLower().Equals("title");
                        if (!lBoolean) {
                            lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("title"));
                            if (!lBoolean) {
                                lString = lString.Replace(lXPath.getNode(i) + "</title>", System.Security.SecurityElement.Escape(iApiParams.getStringParam("title")) + "</title>");
                            }
                        } else {
                            lBoolean = !lXPath.getName(i).ToLower().Equals("subtitle");
                            if (!lBoolean) {
                                lBoolean = Utilities.isNullOrEmpty(iApiParams.getStringParam("subtitle"));
                                if (!lBoolean) {
                                    lString = lString.Replace(lXPath.getNode(i) + "</subtitle>", System.Security.SecurityElement.Escape(iApiParams.getStringParam("subtitle")) + "</subtitle>");
                                }
                            }
                        }
                    } 
                }
                
                lAtomEntry = lString;
            }

            // Reset so the catch below cannot see the GET response; a failed PUT is wrapped from
            // the IOException.
            lString = null;

            try
            {
                lString = perform_request(Rsb150ServerGoogleApps.RSB_PUT, lAtomEntry, colls_url, iApiParams.getStringParam("editlink"));
            }
            catch (IOException e)
            {
                lBoolean = Utilities.isNullOrEmpty(lString);

                    if (!lBoolean) {
                        throw new RSBException(lString);
                    } else {
                        throw new RSBException(e);
                    }
            }

            // success is set only after the PUT has returned without an exception.
            iApiParams.setProperty("success", "true");

            doneAction(iApiParams, "Entry updated", null, lString);
        }

        public string getInfo()
        {
            // Concatenates the shared fragments from both base classes, then this operation's
            // inputs and outputs. editlink is marked required, and entry is described as
            // overriding the other entry fields, which is how process treats it.
            StringBuilder lBuilder = new StringBuilder();

            lBuilder.Append("<rsb:info desc='Update an existing entry.'>");
            lBuilder.Append(Rsb150ServerGoogleApps.US);
            lBuilder.Append(Rsb150ServerGoogleData.US_SERVICE);
            lBuilder.Append(Rsb150ServerGoogleApps.US_CLIENTLOGINTOKEN);
            lBuilder.Append(Rsb150ServerGoogleApps.US_OAUTH_PARAMS);
            lBuilder.Append(Rsb150ServerGoogleApps.US_OAUTH_SECRET);
            lBuilder.Append(Rsb150ServerGoogleApps.US_OAUTH_KEY);
            lBuilder.Append(Rsb150ServerGoogleData.less);
            lBuilder.Append(Rsb150ServerGoogleData.frequency);
            lBuilder.Append(Rsb150ServerGoogleData.input_schemata);
            lBuilder.Append(Rsb150ServerGoogleData.common_inputs);
            lBuilder.Append(Rsb150ServerGoogleApps.US_LANGUAGE);

            // Input(s)
            lBuilder.Append("<input  name=authorname     desc='The name of the author of the entry. Note that not all Google services support this.' />");
            lBuilder.Append("<input  name=authoremail    desc='The author&apos;s email address. Note that not all Google services support this.' />");
            lBuilder.Append("<input  name=editlink       desc='The edit link of the entry to update. This can be obtained from the googleDataSearch operation.' required='true' />");
            lBuilder.Append("<input  name=title          desc='The title of the entry.' />");
            lBuilder.Append("<input  name=content        desc='The content of the entry.' />");
            lBuilder.Append("<input  name=contenttype    desc='The type of the content (TEXT, HTML, or XHTML).' values='TEXT,HTML,XHTML' default='TEXT' />");
            lBuilder.Append("<input  name=subtitle       desc='The subtitle of the entry.'  />");
            lBuilder.Append("<input  name=entry          desc='The atom entry to insert. If this is provided the other entry elements are ignored.' />");

            // Output(s)
            lBuilder.Append("<output name=author_name    desc='The entry author&apos;s name.' />");
            lBuilder.Append("<output name=author_email   desc='The entry author&apos;s email.' />");
            lBuilder.Append("<output name=content        desc='The content for this entry.' />");
            lBuilder.Append("<output name=title          desc='The title for this entry.' />");
            lBuilder.Append("<output name=success        desc='Boolean indication of successful insert.' />");
            lBuilder.Append("<output name=updated        desc='The date and time this entry was last updated.' />");
            lBuilder.Append("<output name=*              desc='Other output is determined by the service being accessed.' />");

            lBuilder.Append("</rsb:info>");

            string lString = lBuilder.ToString();

            return lString;
        }
    }
}
