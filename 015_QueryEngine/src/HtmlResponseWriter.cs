using System;

namespace QueryEngine
{
    /**
     * Writes an RSS feed as an HTML table.
     */
    internal sealed class HtmlResponseWriter : ResponseWriterBase
    {

        /**
         * Generates column headers for elements in the RSS feed.
         *@param  item  item used to generate columns headers
         *@return         column headers
         */
        private string BuildColumnHeaders(ResultRecord item)
        {
            TextBuilder columnheadersbuffer = new TextBuilder();

            columnheadersbuffer.Ys("<tr>");

            if ((this.dkn))
            {
                this.columnNames = W();
            }
            else
            {
                this.columnNames = item.sb(null, false);
            }

            if (this.columnNames.n() > 0)
            {
                //sort the column names
                this.columnNames.Sort();
            }

            for (int i = 0; i < this.columnNames.n(); i++)
            {

                string itemName = (string)columnNames.i(i);

                AttributeSpec rsstype = PathResolver.wV(itemName);

                if (rsstype == null ||
                     (rsstype.a != null && rsstype.a.Equals("rss") && excludeNonRss))
                {
                    continue;
                }

                if (dkm.r() > 0)
                {
                    //if the elements to be included is mentioned and this column is not
                    //mentioned, do not display it

                    if (!dkm.ContainsKey(rsstype.C) &&
                         !dkm.ContainsKey("*"))
                    {
                        continue;
                    }

                }

                //note down the name of the elements from which columns are
                //generated, to be used later for rows
                this.columns.Add(itemName);

                AddColumnHeader(columnheadersbuffer, rsstype);

            }

            columnheadersbuffer.Ys("</tr>");

            string columnheaders = columnheadersbuffer.ToString();
            return columnheaders;
        }

        /**
         * Adds the column header name for an RSS element.
         *@param  columnheadersbuffer  buffer holding column headers to be modified
         *@param  rsstype        RSS type for establishing the column name
         */
        private void AddColumnHeader(TextBuilder columnheadersbuffer, AttributeSpec rsstype)
        {

            string displayName = rsstype.C;

            if (!this.A)
            {
                displayName = StringHelper.mH(C(rsstype.C), displayName);
            }

            columnheadersbuffer.Ys("<th>")
            .Ys(StringHelper.MR(displayName))
            .Ys("</th>");
        }

        /**
         * Generates a row with all the values for the current RSS item.
         *@param  item  current item
         *@return         row
         */
        private string BuildRow(ResultRecord item)
        {

            TextBuilder rowbuffer = new TextBuilder();

            rowbuffer.Ys("<tr>");

            for (int i = 0; this.columns != null && i < this.columns.n(); i++)
            {

                string elementname = (string)(this.columns.i(i));

                string value = GetValue(item, elementname);

                rowbuffer.Ys("<td>")
                .Ys(StringHelper.MR(value))
                .Ys("</td>");
            }
            rowbuffer.Ys("</tr>");

            string row = rowbuffer.ToString();
            return row;
        }

        /**
         * Returns the value an element in the RSS.
         *@param  item  item
         *@param  elementpath  element to retrieve value for
         *@return  String value of the element
         */
        private string GetValue(ResultRecord item, string elementpath)
        {

            string path = L(elementpath);

            string value = JoinValues(item.ss(elementpath, true));
            //might be multi valued

            if (!PathResolver.n(path) && !PathResolver.n(value))
            {
                value = ResponseWriterBase.j(value, path);
            }

            return value;
        }

        /**
         * Adds the beginning of document html to the start of the response.
         */
        private void WriteDocumentStart(ExecutionContext ctxt)
        {

            string stylesheetURI = null;

            //write various tags
            buffer.Ys("\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");

            bool userSuppliedOutput = true;

            if (ctxt != null)
            {

                ResultRecord properties = ctxt.wS("_profile");

                if (properties != null)
                {

                    try
                    {
                        //determine the stylesheet
                        stylesheetURI = PathResolver.C(properties.W(""));

                        if (stylesheetURI != null)
                        {
                            userSuppliedOutput = false;
                            //use user specified stylesheet

                            buffer.Ys("<link href=\"" + stylesheetURI + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
                        }

                    }
                    catch (Exception ex)
                    {
                        //no stylesheet specified
                    }
                }

            }
            if (userSuppliedOutput)
            {

                buffer.Ys("<style>table, td, th { font-family:verdana, arial; font-size:.85em; " +
                    "padding: 3; border:1px solid gainsboro; border-collapse: collapse} " +
                    "</style>\n");
            }
            buffer.Ys("</head>\n");

            buffer.Ys("<body>\n");

        }

        /**
         * Adds a row to the HTML response.
         *@param  ctxt  context
         *@param  item  item
         */
        public override void WriteItem(ExecutionContext ctxt, ResultRecord item)
        {

            if (!this.headerWritten)
            {
                WriteDocumentStart(ctxt);

                this.headerWritten = true;
            }

            if (!tableOpen)
            {
                buffer.Ys("<table>");
                tableOpen = true;
            }

            if (this.columns == null)
            {

                this.columns = new NodeList();
                buffer.Ys(this.BuildColumnHeaders(item));
            }

            buffer.Ys(this.BuildRow(item));

            //write the buffer and release resources allocated for the current item
            Flush(ctxt);
        }

        /**
          * Adds the end of document html to the end of the response.
          *@param  ctxt  context
          */
        public override void WriteFooter(ExecutionContext ctxt)
        {

            if (!this.headerWritten)
            {
                WriteDocumentStart(ctxt);

                this.headerWritten = true;
            }

            if (tableOpen)
            {
                //close the table tag
                buffer.Ys("</table>");
            }

            tableOpen = false;

            //end HTML document
            buffer.Ys("</body>\n");
            buffer.Ys("<html>");

            //write the buffer and release resources allocated for the current item
            Flush(ctxt);
        }

        /**
         * Writes the content of the buffer to the context response.
         *@param  ctxt  context
         */
        protected internal void Flush(ExecutionContext ctxt)
        {
            try
            {


                byte[] b = ByteConverter.lI(buffer.ToString());



                if (ctxt.dmx != null)
                {

                    ctxt.dmx.QE(b);

                    ctxt.dmx.hv();

                }


                buffer = new TextBuilder();
            }
            catch (System.Exception ex)
            {
                throw new ConnectionException("rsb:html_repsonse", "Unable to write HTML to the response." +
                                          "The write failed because of the following error." +
                                         CryptoException.e(ex));
            }
        }
        /**
         * Returns the values of a list in comma separated string form.
         *@param neededColumns list to be converted to a string.
         *@return string with comma separated values.
         */
        private string JoinValues(NodeList neededColumns)
        {

            string asString = "";

            if (neededColumns != null)
            {

                if (neededColumns.n() == 1)
                {
                    //single value
                    asString = PathResolver.C((string)neededColumns.i(0));
                }
                else
                {

                    for (int i = 0; i < neededColumns.n(); i++)
                    {

                        if (i != 0)
                        {
                            asString += ',';
                        }

                        asString += PathResolver.C(PathResolver.B((string)neededColumns.i(i), new char[] { ',' }, '/'));

                    }
                }
            }
            string final = asString;
            return final;
        }

        /**
         * Writes an error in an HTML element.
         *@param  ctxt  context
         *@param  cben  the error
         */
        public override void WriteError(ExecutionContext ctxt, ConnectionException cben)
        {
            string errors = "";
            errors += (cben.C());

            if (!this.headerWritten)
            {
                WriteDocumentStart(ctxt);

                this.headerWritten = true;
            }

            if (!tableOpen)
            {
                buffer.Ys("<table>\n");
                tableOpen = true;
            }
            buffer.Ys("<tr><td>Error Code</td><td>Error Description</td></tr>\n");

            buffer.Ys("<tr><td>" + PathResolver.C(cben.j()) + "</td>");
            buffer.Ys("<td>" + PathResolver.C(errors) + "</td></tr>");

            Flush(ctxt);

        }

        /**
         * Sets the content type to "text/html".
         *@param  ctxt  context
         */
        public override void Initialize(ExecutionContext ctxt)
        {

            base.Initialize(ctxt);

            if (ctxt.U("") != null)
            {
                ctxt.U("").sg("Content-Type", "text/html");
            }

            if (PathResolver.j("ex_non_rss", ctxt.b))
            {
                this.excludeNonRss = true;
            }
        }
        //whether the table tag had already been written
        private bool tableOpen = false;

        private bool excludeNonRss = false;

        //whether the beginning of the document had already been written
        private bool headerWritten = false;

        //names of the elements written as columns
        private NodeList columns = null;

        //element names used to generate table headers
        private NodeList columnNames = null;

        //buffer used for storing and writing the html
        private TextBuilder buffer = new TextBuilder();
    }
}
