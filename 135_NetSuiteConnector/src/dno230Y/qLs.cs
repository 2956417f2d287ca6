namespace dno230Y
{
    /// <summary>
    /// A count processor that handles NetSuite's response.
    /// </summary>
    internal class qLs : fX
    {
        /// <summary>
        /// The number of records returned.
        /// </summary>
        public int h = 0;
        /// <summary>
        /// The starting record position.
        /// </summary>
        public int m = 0;
        /// <summary>
        /// The total number of matched records.
        /// </summary>
        public int R = 0;
        /// <summary>
        /// The URL used to retrieve more rows from NetSuite.
        /// </summary>
        public string J = null;
        /// <summary>
        /// Are more records available.
        /// </summary>
        public bool W = false;
        /// <summary>
        /// Is the next link href the last link.
        /// </summary>
        private bool lastLink = false;

        public qLs(hKf r) : base(r)
        {
        }

        /// <summary>
        /// Handle an element.
        /// </summary>
        public override void LU(string r)
        {
            string resquery = ame.ToString();
            try
            {
                if (resquery.Equals("/json/count"))
                {
                    h = wn.s(r, h);
                }
                else if (resquery.Equals("/json/offset"))
                {
                    this.m = wn.s(r, this.m);
                }
                else if (resquery.Equals("/json/totalResults"))
                {
                    this.R = wn.s(r, this.R);
                }
                else if (resquery.Equals("/json/hasMore"))
                {
                    W = wn.ee(r, W);
                }
                else if (resquery.Equals("/json/links/rel"))
                {
                    string rel = "";
                    rel = wn.eu(r, rel);
                    if (wn.er(rel, "\"last\""))
                    {
                        lastLink = true;
                    }
                }
                else if (resquery.Equals("/json/links/href") && lastLink)
                {
                    J = wn.eu(r, J);
                    lastLink = false;
                }
            }
            catch (System.Exception)
            {
            }
            base.LU(r);
        }
    }
}
