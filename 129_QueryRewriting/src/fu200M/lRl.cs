/*
 * Queues incoming rows and sends one write request for them. Ok calls Y(a), which sets up the
 * unit, records internal column names and resolves ObjectName, and then B. B builds the request in
 * Y(), sends it through s and reports with v. OW copies each accepted incoming row into
 * pendingRows, filtering by objectname when cqa.m() is true. v writes a summary row with
 * @affectedrows followed by one row per queued entry.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// Parameterized batch unit for multirow data modification
    /// </summary>
    internal class lRl : llW, xF, og
    {
        
        private UNB<System.String, System.String> internalNames = new UNB<System.String, System.String>();
        
        /// <summary>
        /// Copies of accepted rows, used for the affected-row count and echoed back by v.
        /// </summary>
        private NQy<Ugt> pendingRows = new NQy<Ugt>();
        
        /// <summary>
        /// Taken from je, or from jM when tN.Iw rejects the first value.
        /// </summary>
        private System.String objectName = null;
        
        /// <summary>
        /// Called internally to create the request object for the unit
        /// </summary>
        public void Ok(UeU a)
        {
            this.Y(a);
            this.B();
        }
        
        /// <summary>
        /// Called internally to initialize the unit
        /// </summary>
        public void B()
        {
            this.Y();
            this.s(j, cpt, this, cpu);
            this.v();
        }
        
        /// <summary>
        /// Called internally to send requests to the remote resource
        /// </summary>
        public void Y()
        {
            UyV data = cqa.g();
            // With cqa.m(), the body is replaced by a single description field made from E() with
            // "{}," passed through tN.FC.
            if (cqa.m())
            {
                data.Clear();
                System.String description = this.E();
                description = tN.FC(description, "{},", "");
                data.E("description", description);
            }
            // DELETE is used only for YzU without cqa.m(); every other case, including YzU with
            // m(), uses POST.
            r = (cps.u().Equals(NeV.YzU) && !cqa.m()) ? "DELETE" : "POST";
            cpv = base.Y + cqa.n();
            // Example: a URL ending in /jobs gets ?output_mode=json, and /jobs?x=1 gets
            // &output_mode=json.
            cpv = cpv + (cpv.Contains("?") ? "&" : "?") + "output_mode=json";
            cpt.qN("postdata", llW.o(data));
            // The setting name is Pg.Lq of the operation followed by RepeatElementXPath.
            cpt.qN("repeatElementXpath", ((llQ)this).W.IV(Pg.Lq(cps.u()) + "RepeatElementXPath"));
            this.g();
        }
        
        /// <summary>
        /// Called internally to interpret responses from the remote resource
        /// </summary>
        public void v()
        {
            Ugt summary = ((llQ)this).W.Fp();
            // YzU always reports 1; every other operation reports pendingRows.jL(), so three
            // queued rows give "3".
            summary.qN("@affectedrows", System.String.Concat(cps.u().Equals(NeV.YzU) ? 1 : pendingRows.jL()));
            ((llQ)this).W.Fq();
            UyB<Ugt> rows = pendingRows.B();
            try
            {
                while (rows.MoveNext())
                {
                    Ugt row = rows.Current;
                    ((llQ)this).W.Fp().IS(null);
                    ((llQ)this).W.Fp().Ic(true);
                    ((llQ)this).W.Fp().Ib(row.FI());
                    ((llQ)this).W.Fp().Ie(row.FF());
                    ((llQ)this).W.Fq();
                }
            }
            finally
            {
                if (rows != null)
                {
                    ((System.IDisposable)(rows)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// Define objects and properties for the request
        /// </summary>
        public void Y(UeU a)
        {
            this.Sr(a);
            cpv = base.Y + cqa.n();
            foreach (NyI column in ((llQ)this).J.t())
            {
                Pg.v(column, this.internalNames, "other:internalname");
            }
            this.objectName = Pg.Ba(cps.B().je(), "ObjectName");
            if (tN.Iw(this.objectName))
            {
                this.objectName = Pg.Bd(cps.B().jM(), "ObjectName");
            }
        }
        
        /// <summary>
        /// Called internally to get the access privileges values of this connection.
        /// </summary>
        public System.String Oy()
        {
            return "";
        }
        
        public void OW(Ugt a)
        {
            if (I == null)
            {
                I = ((UyV)(object)(a.FI()));
                Pg.BC(I, this.internalNames);
            }
            if (cqa.m())
            {
                // Only rows whose objectname tN.MS matches with this.objectName are queued.
                System.String name = a.IL("objectname");
                if (tN.MS(name, this.objectName))
                {
                    this.AddRow();
                }
            }
            else
            {
                this.AddRow();
            }
        }
        
        /// <summary>
        /// Copies the current W.Fp() row into a new row from W.FU(), queues the copy, then calls
        /// W.IA(null).
        /// </summary>
        private void AddRow()
        {
            Ugt row = ((llQ)this).W.FU();
            row.Ic(true);
            tN.FZ(((llQ)this).W.Fp(), row, false);
            this.pendingRows.Add(row);
            ((llQ)this).W.IA(null);
        }
    }
}
