/*
 * Produces one output item per table path, each carrying its path in a "repeatelement" attribute.
 * Exec reads RowScanDepth and DataModel, sets up a Qdv with this object passed to g, and hands the
 * first "uri" input to M. jt counts each call as a row and records each distinct repeatelement
 * path in tables, stopping at a depth limit or a cap. From the collected tables, Exec then pushes
 * items, keeping only top-level paths under the DOCUMENT model.
 */
using MelmeTro;

namespace dwo230R
{
    internal class QdR : Qdd, RSBOperation, Qv
    {
        /// <summary>
        /// Calls jt may record before it stops; zero or negative means no limit. Exec sets it from
        /// RowScanDepth, with 100 passed as the fallback.
        /// </summary>
        internal int rowScanDepth = 0;
        internal int dataModel = 0;
        internal BmU<string> tables = new BmU<string>();
        internal int rowCount = 0;

        public string Info()
        {
            return "";
        }

        public void Exec(RSBContext ctx)
        {
            this.rowScanDepth = KK.Rs(ctx.GetInput("RowScanDepth"), 100);
            string model = KK.Rx(ctx.GetInput("DataModel"), "DOCUMENT").ToUpper();

            // The input is upper-cased first, so any casing of the three names is accepted. Only
            // the DOCUMENT value 0 changes how items are pushed below.
            if (model.Equals("DOCUMENT"))
            {
                dataModel = 0;
            }
            else if (model.Equals("FLATTENEDDOCUMENTS"))
            {
                dataModel = 1;
            }
            else if (model.Equals("RELATIONAL"))
            {
                dataModel = 2;
            }
            else
            {
                throw new RSBException("JSONStreamTablesParser", "Invalid DataModel specified: " + model);
            }

            this.U = new Qdv(ctx);
            this.U.g(this);
            ((Qdv)this.U).W(KK.Rx(ctx.GetInput("tableidentificationoptions"), ""));
            this.U.Y("");
            M(ctx, ctx.GetInput("uri", 0));
            // A failure held in dtu is raised only after M returns, before any item is pushed.
            if (dtu != null)
            {
                throw dtu;
            }

            // When nothing was collected (tables.hK() is 0), "/" becomes the only table if the
            // Qdv's U() returns true; otherwise Exec throws.
            if (tables.hK() == 0)
            {
                if (((Qdv)this.U).U())
                {
                    tables.Add("/");
                }
                else
                {
                    throw new RSBException("XML Parsing", "Unexpected state reached while parsing XML document.");
                }
            }

            RSBItem item;
            if (dataModel == 0)
            {
                string[] elements = tables.o(typeof(string));
                // The DOCUMENT model emits only top-level tables. Elements are processed in KK.BE
                // order, and any element equal to or nested under an already-emitted one is skipped.
                // For example, from "/a", "/a/b" and "/c", only "/a" and "/c" are pushed.
                elements = KK.BE(elements);
                if (elements.Length > 0)
                {
                    // topLevel holds the paths already pushed. It is seeded with the first
                    // element, which is pushed here, so when the loop meets that element again the
                    // equality test skips it and it is not pushed twice.
                    BmU<string> topLevel = new BmU<string>();
                    topLevel.Add(elements[0]);
                    item = ctx.GetOutputItem();
                    item.ClearAttrs("*");
                    item.SetAttr("repeatelement", elements[0]);
                    ctx.PushItem();

                    foreach (string element in elements)
                    {
                        bool isTopLevel = true;
                        jNh<string> pushed = topLevel.M();
                        try
                        {
                            while (pushed.MoveNext())
                            {
                                string prefix = pushed.Current;
                                // A prefix already ending in "/" is used as is, so a pushed "/"
                                // hides every later path. Otherwise "/" is appended, so with "/a"
                                // pushed, "/a/b" is skipped but "/ab" is not.
                                if (element.Equals(prefix) || element.StartsWith(prefix.EndsWith("/") ? prefix : prefix + "/"))
                                {
                                    isTopLevel = false;
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if (pushed != null)
                            {
                                ((System.IDisposable)pushed).Dispose();
                            }
                        }

                        if (isTopLevel)
                        {
                            item = ctx.GetOutputItem();
                            item.ClearAttrs("*");
                            item.SetAttr("repeatelement", element);
                            ctx.PushItem();
                            topLevel.Add(element);
                        }
                    }
                }
            }
            else
            {
                // The flattened and relational models push every collected path in the order it
                // was first recorded, nested ones included.
                for (int i = 0; i < tables.hK(); i++)
                {
                    item = ctx.GetOutputItem();
                    item.ClearAttrs("*");
                    item.SetAttr("repeatelement", tables.iu(i));
                    ctx.PushItem();
                }
            }
        }

        public void jt(RSBContext ctx)
        {
            // Counting happens before the limit check, so with depth 100 the 101st call is the
            // first to call S() and return without recording its path.
            rowCount++;
            if (this.rowScanDepth > 0 && rowCount > this.rowScanDepth)
            {
                S();
                return;
            }

            string element = ctx.GetOutputItem().GetAttr("repeatelement");
            if (!tables.Contains(element))
            {
                tables.Add(element);
                // The cap is checked only after a new path is added; once tables.hK() passes
                // 100000, S() is called and the run fails.
                if (tables.hK() > 100000)
                {
                    S();
                    throw new RSBException("XmlTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
                }
            }
        }
    }
}
