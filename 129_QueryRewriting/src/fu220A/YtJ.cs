/*
 * Carries out an insert, update or delete for one table by sending a JSON-output POST or DELETE
 * request and reporting the results to L. eN is the entry point: M resolves the target URL, column
 * map and object name. k then builds the request in g, sends it through C and writes the results
 * in J. While the response is read, Yl stores rows through AddRow; when n.M() holds, it keeps only
 * rows whose objectname matches objectName.
 */
using System;
namespace fu220A
{
    class YtJ : YpM, QY, vD
    {
        /*  Request Functions */
        public void eN(cra request)
        {
            M(request);
            k();
        }
        public void k()
        {
            g();
            C((QY)din, dii, this, p);
            J();
        }
        public void g()
        {
            cvn data = this.n.h();
            // In this mode, the row data is replaced by a single description taken from T() and
            // passed through pf.Jd with "{}," and an empty string.
            if (this.n.M())
            {
                data.Clear();
                string description = this.T();
                description = pf.Jd(description, "{},", "");
                data.C("description", description);
            }
            // DELETE is used only for a delete outside that mode; everything else, including a
            // delete in that mode, goes out as POST.
            base.g = ((n.w()).Equals(WOp.Delete) && !this.n.M()) ? "DELETE" : "POST";
            r = l + this.n.f();
            // Joins with & when the path already has a query, otherwise with ?, so jobs?x=1
            // becomes jobs?x=1&output_mode=json.
            r += r.Contains("?") ? "&" : "?";
            r += "output_mode=json";
            dii.bY("postdata", YpM.C(data));
            dii.bY("repeatElementXpath", L.ic(ME.rk(n.w()) + "RepeatElementXPath"));
            y();
        }
        public void J()
        {
            // A delete always reports one affected row; other operations report how many rows Yl
            // collected.
            L.dG().bY("@affectedrows", "" + ((n.w()).Equals(WOp.Delete) ? 1 : rows.Vd()));
            L.dU();
            cvX<cQJ> enumerator = rows.I();
            try
            {
                while (enumerator.MoveNext())
                {
                    cQJ row = enumerator.Current;
                    L.dG().iK(null);
                    L.dG().iG(true);
                    L.dG().ia(row.te());
                    L.dG().iO(row.tY());
                    L.dU();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }
        public void M(cra request)
        {
            tQ(request);
            r = l + this.n.f();
            foreach (WuI column in dij.g())
            {
                ME.X(column, columnMap, "other:internalname");
            }
            objectName = ME.VE(this.n.v().Va(), "ObjectName");
            if (pf.DY(objectName))
            {
                objectName = ME.VG(this.n.v().VO(), "ObjectName");
            }
        }
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string YO()
        {
            string result = "";
            return result;
        }
        /*  End of Request Functions */
        /*  Response Functions */
        cXs<string, string> columnMap = new cXs<string, string>();
        WhI<cQJ> rows = new WhI<cQJ>();
        string objectName = null;
        public void Yl(cQJ row)
        {
            // Only the first row sets dir and maps its columns through columnMap; later rows leave
            // both alone.
            if (dir == null)
            {
                dir = (cvn)row.te();
                ME.Vq(dir, columnMap);
            }
            if (this.n.M())
            {
                string name = row.id("objectname");
                if (pf.vH(name, objectName))
                {
                    AddRow();
                }
            }
            else
            {
                AddRow();
            }
        }
        void AddRow()
        {
            cQJ row = L.dO();
            row.iG(true);
            pf.JZ(L.dG(), row, false);
            rows.Add(row);
            L.iQ(null);
        }
        /*  End of Response Functions */
    }
}
