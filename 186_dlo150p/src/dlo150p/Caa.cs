/*
 * Formats result items as plain text for a console-style response, writing one item at a time. jd
 * must run first, because it sets the layout and column width that formatItem and pad read. Each
 * Ri call rebuilds the header and row text for one item through formatItem, appends them to the
 * shared buffer and flushes that buffer to context.R. itemCount and the column list carry over
 * between calls, so in table layout the first item decides the columns and the header. jl flushes
 * whatever remains, and RW rethrows the error it is given.
 */
namespace dlo150p
{
    using System;
    using System.Web;
    internal sealed class Caa : CoJ, Coa
    {
        /// <summary>
        /// Builds rowText for this item, and in table layout also the header. The names come from
        /// item.OO(null, false) and are sorted, so both layouts list attributes alphabetically
        /// whatever order the item holds them in.
        /// </summary>
        private void formatItem(Cat item)
        {
            ObjectList names = item.OO((string) null, false);
            string[] attributes = new string[names.t()];
            int index = 0;
            while (index < names.t())
            {
                attributes[index] = (string) names.u(index);
                index++;
            }

            Array.Sort<string>(attributes);
            Cfa column;
            if (this.layout == 0)
            {
                // List layout: a banner with the running item number, then one padded "name :
                // value" line for each attribute for which Cff.cc returns a column; other names
                // are left out.
                this.rowText = this.rowText + "\n  ##### Item " + this.itemCount + "#####\n";
                index = 0;
                while (index < attributes.Length)
                {
                    string name = attributes[index];
                    column = Cff.cc(name);
                    if (column != null)
                    {
                        this.rowText = this.rowText + "\n" + this.pad(name) + " : " + this.joinValues(item.OV(name, true));
                    }

                    index++;
                }
            }
            else if (this.columns == null)
            {
                // First item in table layout fixes the column list here. It keeps the attributes
                // that have a column whose K is not "rss", and each header cell uses that column's
                // A text; every later item is printed against this same list.
                this.columns = new ObjectList();
                index = 0;
                while (index < attributes.Length)
                {
                    string name = attributes[index];
                    column = Cff.cc(name);
                    if (column != null && (column.K == null || !column.K.Equals("rss")))
                    {
                        this.columns.Add((object) name);
                        this.header = this.header + this.pad(column.A);
                        this.rowText = this.rowText + this.pad(this.joinValues(item.OV(name, true)));
                        this.columnCount++;
                    }

                    index++;
                }

                // When the filter keeps no column, all attributes are taken instead, without the
                // rss check.
                if (this.columnCount == 0)
                {
                    index = 0;
                    while (index < attributes.Length)
                    {
                        string name = attributes[index];
                        column = Cff.cc(name);
                        this.columns.Add((object) name);
                        this.header = this.header + this.pad(column.A);
                        this.rowText = this.rowText + this.pad(this.joinValues(item.OV(name, true)));
                        this.columnCount++;
                        index++;
                    }
                }
            }
            else
            {
                // Later items in table layout: one padded cell per fixed column, in the first
                // item's order.
                index = 0;
                while (index < this.columns.t())
                {
                    string name = (string) this.columns.u(index);
                    this.rowText = this.rowText + this.pad(this.joinValues(item.OV(name, true)));
                    index++;
                }
            }
        }

        public void Ri(ChJ context, Cat item)
        {
            // Per-item text is cleared here, while itemCount and columns keep their values across
            // calls.
            this.columnCount = 0;
            this.itemCount++;
            this.header = "";
            this.rowText = "";
            this.formatItem(item);
            // The header is written once, before the first row. In list layout it is empty, so a
            // bare newline comes before the first item.
            if (this.itemCount == 1)
            {
                this.buffer.Mj(this.header + "\n");
            }

            this.buffer.Mj(this.rowText + "\n");
            this.flush(context);
        }

        public void jl(ChJ context)
        {
            this.flush(context);
        }

        /// <summary>
        /// Passes the buffer's text through CxS.t and hands the result to context.R when one is
        /// set. The buffer is replaced only after that returns, so on failure the text stays
        /// pending and the error is rethrown as a CodedException.
        /// </summary>
        private void flush(ChJ context)
        {
            try
            {
                byte[] data = CxS.t(this.buffer.ToString());
                if (context.R != null)
                {
                    context.R.jE(data);
                    context.R.bN();
                }

                this.buffer = new Cue();
            }
            catch (System.Exception ex)
            {
                throw new CodedException("rsb:console_repsonse", "Unable to write to the console.The write failed because of the following error." + CxP.p(ex));
            }
        }

        /// <summary>
        /// Gives "" for null and the lone value unchanged for a one-entry list. Otherwise each
        /// value goes through Cff.J with ',' and '/' and the results are joined by commas, so a and
        /// b give Cff.J(a) + "," + Cff.J(b).
        /// </summary>
        private string joinValues(ObjectList values)
        {
            string result = "";
            if (values != null)
            {
                if (values.t() == 1)
                {
                    result = (string) values.u(0);
                }
                else
                {
                    int index = 0;
                    while (index < values.t())
                    {
                        if (index != 0)
                        {
                            result = result + ',';
                        }

                        char[] separators = new char[] { ',' };
                        result = result + Cff.J((string) values.u(index), separators, '/');
                        index++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Text of columnWidth characters or more is cut with Cuo.t(text, 0, columnWidth - 6) and
        /// followed by " ...", which is a cut length of 14 at the default width 20. The text is
        /// then padded to columnWidth, left-aligned in list layout and right-aligned in table
        /// layout.
        /// </summary>
        private string pad(string text)
        {
            if (text.Length > this.columnWidth - 1)
            {
                text = Cuo.t(text, 0, this.columnWidth - 6) + " ...";
            }

            string format = "{0,";
            if (this.layout == 0)
            {
                format = format + "-";
            }

            format = format + this.columnWidth + "}";
            string result = string.Format(format, text);
            return result;
        }

        public void RW(ChJ context, CodedException error)
        {
            throw error;
        }

        /// <summary>
        /// context.bxw.M selects table layout. A width that Cff.v turns into a non-zero number
        /// replaces the current one, and any width below 10 is raised to 10, so "5" becomes 10 and
        /// pad's cut length stays at least 4.
        /// </summary>
        public void jd(ChJ context)
        {
            if (context.bxw.M)
            {
                this.layout = 1;
            }

            string width = context.bxw.bsy;
            if (width != null)
            {
                int parsed = Cff.v(width);
                if (parsed != 0)
                {
                    this.columnWidth = parsed;
                }

                if (this.columnWidth < 10)
                {
                    this.columnWidth = 10;
                }
            }
        }

        private int columnWidth = 20;
        private int layout = 0;
        private int columnCount = 0;
        private ObjectList columns = null;
        private Cue buffer = new Cue();
        private int itemCount = 0;
        private string header = "";
        private string rowText = "";
    }
}
