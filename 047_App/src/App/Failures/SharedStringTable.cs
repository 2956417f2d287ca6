/*
 * Keeps a list of shared-string items and fills it in two ways. AddItem wraps one plain string,
 * while the element handlers build items from parsed SpreadsheetML, tracking whether they are in
 * plain text, a phonetic rPh block or a rich r run. Each run's text and formatting attributes go
 * into the item's Properties under keys suffixed with the run number, and the joined text becomes
 * its Tag. BuildSharedStringsXml writes only each Tag. The handlers read attributes through the
 * lookup set by AttachStringLookup, so it must be attached before parsing starts.
 */
using Microsoft.VisualBasic;
using System;

namespace App.Failures
{
    /*
	* Implements the shared strings table
	*
	* @access	private
	*/
    internal class SharedStringTable
    {
        /// <summary>
        /// Attribute source for GetAttribute; only the first AttachStringLookup call sets it, and
        /// later calls are ignored.
        /// </summary>
        private StringLookup stringLookup;
        /// <summary>
        /// 0 outside any run, 1 inside rPh, 2 inside r; decides which t texts count and which
        /// property elements are recorded.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Item under construction between si start and si end, and null otherwise, so a t must
        /// only end inside an si.
        /// </summary>
        private FontTable currentItem = null;
        /// <summary>
        /// Run number used in property keys; reset to -1 for each si.
        /// </summary>
        private int runIndex = 0;
        private ObjectList items = null;
        /// <summary>
        /// Charset given to each new item; SetCharset only affects items created afterwards.
        /// </summary>
        private int charset = 0;

        /*
		* Constructor
		*
		* @access	public
		*/
        public SharedStringTable()
        {
            this.items = new ObjectList();
        }
        /*
		* Return the string identified by the supplied index
		*
		* @access	public
		*/
        public FontTable GetItem(int index)
        {
            FontTable item = (FontTable)this.items.a(index);

            return item;
        }
        /*
		* Add an SST to the list and return its index
		*
		* @access	public
		*/
        public int AddItem(string value)
        {
            int index;

            FontTable item = new FontTable(charset);

            item.Tag = value;
            item.CachedFonts = value;


            // The value of O() before Add is returned as the index, and GetItem reads by that same
            // index through a; items built by parsing are added with no index returned.
            index = this.items.O();
            this.items.Add(item);

            return index;
        }
        /*
		* Sets the default character set
		*
		* @access	public
		*/
        public void SetCharset(int value)
        {
            this.charset = value;
        }
        /*
		* Export all SST's
		*
		* @access	public
		*/
        public string BuildSharedStringsXml()
        {
            XmlBuilder builder = new XmlBuilder();
            builder.Bn("<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"");

            // uniqueCount is set from items.O(); each item writes only its Tag, passed through
            // CellUtil.xI, inside si/t, so the run formatting in Properties is not exported.
            builder.Bn(CellUtil.x(" uniqueCount=\"{0}\">", new string[] { CellUtil.I(this.items.O()) }));
            for (int index = 0; index <= this.items.O() - 1; index++)
            {
                builder.Bn("<si><t>");


                FontTable item = (FontTable)this.items.a(index);

                builder.Bn(CellUtil.xI(item.Tag));
                builder.Bn("</t></si>");
            }
            builder.Bn("");

            string xml;
            xml = builder.ToString();
            return xml;
        }
        /*
		* Empty the shared strings
		*
		* @access	public
		*/
        public void ClearItems()
        {
            this.items.Clear();
        }
        /*
		* Sets the XML handler
		*
		* @access	public
		*/
        public void AttachStringLookup(StringLookup lookup)
        {
            if (this.stringLookup == null)
            {
                this.stringLookup = lookup;
            }
        }
        /*
		* Called when an element start is recognized
		*
		* @access	protected
		*/
        protected internal void OnStartElement(string name)
        {
            // For each si, runIndex starts at -1, so the first r or plain t becomes run 0.
            if (name.Equals("si"))
            {
                this.currentItem = new FontTable(this.charset);
                this.runIndex = -1;
                this.state = 0;
            }
            else if (name.Equals("rPh"))
            {
                this.state = 1;
            }
            else if (name.Equals("r"))
            {
                this.state = 2;
                this.runIndex++;
            }
            else if (name.Equals("t"))
            {
                // A t in plain state counts as its own run; inside r, the r has already advanced
                // runIndex, and inside rPh nothing advances.
                if (this.state == 0)
                {
                    this.runIndex++;
                }
            }

            // Properties are recorded only inside r, keyed as name_run: bold on the second run
            // with no val is stored as b_1 = true.
            if (this.state == 2)
            {
                // These keep val only when it is present.
                if (name.Equals("rFont") || name.Equals("charset") || name.Equals("family") || name.Equals("shadow") || name.Equals("condense") || name.Equals("extend") || name.Equals("sz") || name.Equals("vertAlign") || name.Equals("scheme"))
                {
                    string value = this.GetAttribute("val");
                    if (value != null)
                    {
                        this.currentItem.Properties.h(name + "_" + this.runIndex, this.GetAttribute("val"));
                    }
                }
                else if (name.Equals("b") || name.Equals("i") || name.Equals("strike") || name.Equals("outline"))
                {

                    string value;
                    value = this.GetAttribute("val");
                    this.currentItem.Properties.h(name + "_" + this.runIndex, value == null ? "true" : value);
                }
                else if (name.Equals("color"))
                {
                    // Only the rgb attribute of color is kept, under color_rgb_N; other color
                    // attributes leave nothing.
                    string rgb = this.GetAttribute("rgb");
                    if (rgb != null)
                    {
                        this.currentItem.Properties.h("color_rgb_" + this.runIndex, rgb);
                    }
                }
                else if (name.Equals("u"))
                {
                    string value;
                    value = this.GetAttribute("val");
                    // A u without val means single underline.
                    this.currentItem.Properties.h(name + "_" + this.runIndex, value == null ? "single" : value);
                }
            }
        }
        /*
		* Called when an element end is recognized
		*
		* @access	protected
		*/
        protected internal void OnEndElement(string name, string text)
        {
            if (name.Equals("si"))
            {
                // count holds the last run number, not the total: three r runs give 2, one plain t
                // gives 0, and an si with no t or r gives -1.
                this.currentItem.Properties.h("count", "" + this.runIndex);
                this.items.Add(this.currentItem);
                this.currentItem = null;
                this.state = 0;
            }
            else if (name.Equals("t"))

            {
                // Text inside rPh (state 1) is skipped, so phonetic readings stay out of Tag.
                if (this.state == 0 || this.state == 2)
                {
                    if (this.currentItem.Tag == null)
                    {
                        this.currentItem.Tag = CellUtil.xk(text);
                    }
                    else

                    {
                        this.currentItem.Tag = this.currentItem.Tag + CellUtil.xk(text);
                    }
                    // Each run's text is also stored on its own, as t_0, t_1 and so on, while Tag
                    // holds them joined.
                    this.currentItem.Properties.h("t_" + this.runIndex, CellUtil.xk(text));
                }
            }
            else if (name.Equals("r"))
            {
                this.state = 0;
            }
            else if (name.Equals("rPh"))
            {
                this.state = 0;
            }
        }
        /*
		* Returns the required element attribute's value
		*
		* @access	private
		*/
        private string GetAttribute(string name)
        {
            // Scans every attribute from 0 to h()-1, comparing name with U(index); with duplicates
            // the last match wins, and null means absent. With no lookup attached, calling h()
            // throws NullReferenceException.
            int count = this.stringLookup.h();

            string value = null;
            for (int index = 0; index <= count - 1; index++)
            {
                if (name.Equals(this.stringLookup.U(index)))
                {
                    value = this.stringLookup.T(index);
                }
            }
            return value;
        }
    }
}
