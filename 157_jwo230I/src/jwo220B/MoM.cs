/*
 * Extends Ul to reshape an XML response while it is processed. An ID element is renamed to the
 * value of its "type" entry, and a repeated typed ID path within one row is dropped. Chosen paths
 * can be ignored, tracked or skipped, and a page count in the response triggers requests for later
 * pages. The first path given to qf marks the row, and the per-row state in seenColumns is cleared
 * there. K and M keep inResponseResults and totalPages current so that M can act when a Page
 * element closes.
 */
namespace jwo220B
{
    using System;

    class MoM : Ul
    {
        private string idTypeName = null;
        private string trackedPath = null;
        private string rowPath = null;
        private string skippedPath = null;
        /// <summary>
        /// Paths of typed ID columns already passed on in the current row. It is cleared whenever
        /// the row path starts.
        /// </summary>
        private JSY<string, string> seenColumns = new JSY<string, string>();
        private JSY<string, string> ignoredPaths = null;
        private qqW pageProvider = null;
        private bool inResponseResults = false;
        private bool fetchAllPages = true;
        /// <summary>
        /// Stays -1 until a Total_Pages element inside Response_Results closes, and while it is -1
        /// the page loop in M does not run.
        /// </summary>
        private int totalPages = -1;

        public MoM(JGI context, bool fetchPages) : base(context)
        {
            this.pageProvider = (qqW)context.aS("pageprovider");
            this.fetchAllPages = fetchPages;
        }

        public override void qf(qCC<string> paths)
        {
            if ((paths != null) && (paths.CW() > 0))
            {
                this.rowPath = paths.YI(0);
            }

            base.qf(paths);
        }

        public void p(string path)
        {
            this.trackedPath = path;
        }

        public void B(string path)
        {
            this.skippedPath = path;
        }

        protected internal override void qW(string text)
        {
            string path = this.amp.ToString();

            if ((this.ignoredPaths == null) || !this.ignoredPaths.ContainsKey(path))
            {
                if (path.Equals(this.trackedPath))
                {
                    this.a.g(path);
                }

                // A typed ID path is passed on only the first time it appears in a row. On a
                // repeat, idTypeName is cleared and base.qW is skipped, so the value is dropped.
                if ((this.idTypeName != null) && this.amg.ContainsKey(path))
                {
                    if (!this.seenColumns.ContainsKey(path))
                    {
                        this.seenColumns.A(path, "");
                        this.idTypeName = null;
                    }
                    else
                    {
                        this.idTypeName = null;
                        return;
                    }
                }

                base.qW(text);
            }
        }

        public void m(string path)
        {
            if (this.ignoredPaths == null)
            {
                this.ignoredPaths = new JSY<string, string>();
            }

            this.ignoredPaths.A(path, path);
        }

        public override void K(string namespaceUri, string name, string localName, bool isEmpty)
        {
            if (name.Equals("wd:Response_Results"))
            {
                this.inResponseResults = true;
            }

            name = this.MapStartName(name);

            base.K(namespaceUri, name, localName, isEmpty);

            string path = this.amp.ToString();

            // Reaching the row path starts a new row, so duplicate tracking starts over.
            if ((this.rowPath != null) && this.rowPath.Equals(path))
            {
                this.seenColumns.Clear();
            }
        }

        public override void M(string namespaceUri, string name, string localName, bool isEmpty)
        {
            if (name.Equals("wd:Response_Results"))
            {
                this.inResponseResults = false;
            }

            if (this.inResponseResults && name.Equals("wd:Total_Pages"))
            {
                try
                {
                    this.totalPages = tx.Ys(this.amn.ToString(), -1);
                }
                catch (Exception)
                {
                }
            }
            else if (this.inResponseResults && name.Equals("wd:Page"))
            {
                try
                {
                    int page = tx.Ys(this.amn.ToString(), -1);

                    // Pages 2 to totalPages are requested through qV only when page 1 closes and
                    // fetchAllPages is set. For example, a totalPages of 3 requests "2" and "3".
                    // Total_Pages must close before Page for this to run, and exceptions are
                    // swallowed.
                    for (int nextPage = 2; (this.fetchAllPages && (page == 1)) && (nextPage <= this.totalPages); nextPage++)
                    {
                        this.pageProvider.qV("" + nextPage);
                    }
                }
                catch (Exception)
                {
                }
            }

            // The closing ID tag gets the same replacement name as its opening tag, taken from
            // idTypeName.
            name = this.MapEndName(name);
            base.M(namespaceUri, name, localName, isEmpty);
        }

        private string MapStartName(string name)
        {
            if (name.Equals("ID") || name.Equals("wd:ID"))
            {
                // When an entry named "type" is found through G, its value becomes both the
                // element name and idTypeName. For example, <ID type="Employee_ID"> is handled as
                // Employee_ID. With no such entry the name stays ID.
                for (int index = 0; index < this.G.p(); index++)
                {
                    string attributeName = this.G.j(index);

                    if (attributeName.Equals("type"))
                    {
                        name = this.idTypeName = this.G.n(index);
                        break;
                    }
                }
            }

            string result = name;

            return result;
        }

        private string MapEndName(string name)
        {
            if ((name.Equals("ID") || name.Equals("wd:ID")) && (this.idTypeName != null))
            {
                name = this.idTypeName;
            }

            string result = name;

            return result;
        }

        protected internal override void ql()
        {
            string path = this.amp.ToString();

            // base.ql is skipped only when the current path equals skippedPath.
            if ((this.skippedPath == null) || !path.Equals(this.skippedPath))
            {
                base.ql();
            }
        }
    }
}
