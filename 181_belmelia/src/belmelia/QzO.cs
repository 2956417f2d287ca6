/*
 * Extends the JSON parser to collect next-page links while parsing and to append them as an extra
 * field on the last row.
 */
namespace belmelia
{
    using System;

    using belmelia;

    internal class QzO : dd, vz
    {
        private QTT nextLinks;
        public string x;
        public int w;
        private bool closed;
        private bool acceptEmptyNextLink;

        public QzO(QQU settings)
            : base(settings)
        {
            this.nextLinks = new QTT();
            this.x = null;
            this.w = 0;
            this.closed = false;
            this.acceptEmptyNextLink = true;
        }

        /// <summary>
        /// Runs only when some link exists and ahv holds rows. For example, nested links a and b
        /// plus a top-level x of c give "rabbithole=a|b|c", while x alone gives "c". The last row
        /// is padded with nulls up to ahu.c(), the same count passed with "meta:nextpage", so the
        /// link lands at that index.
        /// </summary>
        public void A()
        {
            // With acceptEmptyNextLink true, an empty x still counts as a link; with it false, x
            // must hold text.
            bool hasNextLink = this.acceptEmptyNextLink ? (this.x != null) : !rH.Le(this.x);
            bool skip = (this.nextLinks.i() <= 0 && !hasNextLink) || this.ahv.F() <= 0;
            if (!skip)
            {
                this.nextLinks.BK((this.nextLinks.i() > 0 && hasNextLink) ? "|" + this.x : (hasNextLink ? this.x : ""));
                int rowCount = ((QON) this.ahv.M()).F();
                while (rowCount < this.ahu.c())
                {
                    ((QON) this.ahv.M()).Add(null);
                    rowCount++;
                }
                this.ahu.F("meta:nextpage", this.ahu.c());
                ((QON) this.ahv.M()).Add(this.nextLinks.ToString());
            }
            this.w = this.ahv.F();
            this.t();
        }

        public void fI(string token)
        {
            // A link at one of the four top-level paths becomes x. One found deeper is appended to
            // nextLinks, the first after "rabbithole=" and later ones after "|".
            bool isNextLink = (token.Equals("__next") || token.Equals("odata.nextLink")) || (token.Equals("@odata.nextLink") || token.Equals("NextPageLink"));
            if (isNextLink)
            {
                string path = this.aia.ToString();
                bool isTopLevel = (path.Equals("/json/d/__next") || path.Equals("/json/odata.nextLink")) || (path.Equals("/json/@odata.nextLink") || path.Equals("/json/NextPageLink"));
                if (isTopLevel)
                {
                    this.x = this.ahz.ToString();
                }
                else
                {
                    this.nextLinks.BK((this.nextLinks.i() > 0) ? "|" : "rabbithole=").BK(this.ahz.ToString());
                }
            }
            // closed records a "}" seen while ail is set; r reports it.
            if (this.ail && "}".Equals(token))
            {
                this.closed = true;
            }
            base.fI(token);
        }

        public bool r()
        {
            bool result = this.closed;
            return result;
        }

        public void j(bool value)
        {
            this.acceptEmptyNextLink = value;
        }
    }
}
