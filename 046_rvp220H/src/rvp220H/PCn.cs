/*
 * Reads table rows in batches of this.i and keeps an iterator in a state store between calls. The
 * key is "ITERATOR" plus the "@AggregateKey" option. When a stored state exists and EnablePaging
 * is off, Xc continues from it. Otherwise it fills U with column names, types, URI and limit. With
 * paging on, it runs the read through Q.tB with this as the eCP argument. With paging off, it
 * creates, configures and stores a new reader, then reads its first batch. Of, from eCP, calls
 * Q.sk.
 */
using System;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic.Devices;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Data.Common;
using System.Xml.Xsl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Threading;
using System.Management;
using System.ServiceModel.Channels;
using EvdeFen;


namespace rvp220H {
    internal class PCn : PCS, ell, eCP {
        
        public void Xc(CWh context) {
            this.l(context);
            string aggregateKey = ShP.yP(this.U.jE("@AggregateKey"), "");
            bool enablePaging = ShP.yO(this.U.jE("EnablePaging"), false);
            eKP stateStore = ((eKP)(this.Q.jY("StateStore")));
            string iteratorKey = ("ITERATOR" + aggregateKey);
            edM state = ((edM)(stateStore.Mt(iteratorKey)));
            if ((state != null && !enablePaging)) {
                this.o(state.v, stateStore, iteratorKey);
            }
            else {
                this.U.cY("pushrowsnext", (enablePaging ? "FALSE" : "TRUE"));
                eYK table = this.gof.D();
                CSe[] columns = SoS.m(((Sgu)(this.E)), this.E.ht(), ShP.yP(this.Q.jp("SchemaName"), this.E.hk()), table.n());
                string requestedUri = this.Q.jp("URI");
                // When no "URI" input is given, the first column's "other:uri" is used. On that
                // path columns must not be empty, or the index throws.
                string uri = ((requestedUri != null) ? requestedUri : columns[0].BL("other:uri"));
                int columnIndex = 0;
                for (; (columnIndex < columns.Length); columnIndex++) {
                    CSe column = columns[columnIndex];
                    this.U.cY("colname#", column.x());
                    this.U.cY("datatype#", eMv.K(column.o()));
                }
                this.U.cY("ColumnsFromRSD", ShP.hj(this.HasSchemaColumns(table)));
                this.U.cY("URI", uri);
                this.U.cY("query:table", table.BU().D());
                // limit is H() plus K() floored at 0, and it is set only when P() exists and its
                // Bt() is null. For example, H 10 and K -1 give "10", while H 10 and K 5 give
                // "15".
                if (((this.gof != null) 
                            && ((this.gof.P() != null) 
                            && (this.gof.P().Bt() == null)))) {
                    this.U.cY("limit", (this.gof.P().H() + System.Math.Max(this.gof.P().K(), 0)).ToString());
                }
                if (enablePaging) {
                    this.Q.tB("MELMETRO.CSVV3OPS.CSVREAD", this.U, this);
                }
                else {
                    edM newState = new edM();
                    newState.v = this.Q.NR("MELMETRO.CSVV3OPS.CSVREAD", this.U);
                    // With an i of 100, sk receives 500. Timeout defaults to 120 through ShP.yR.
                    newState.v.sk((this.i * 5));
                    newState.v.sp(1);
                    newState.v.sa(ShP.yR(this.Q.jp("Timeout"), 120));
                    stateStore.kp(iteratorKey, newState);
                    this.o(newState.v, stateStore, iteratorKey);
                }
            }
        }
        
        /// <summary>
        /// Calls reader.sf(Q) while fewer than this.i rows are done and reader.sO() holds. An SFC
        /// removes the stored iterator before being rethrown, so the next call builds a fresh
        /// reader.
        /// </summary>
        public void o(ISl reader, eKP stateStore, string iteratorKey) {
            try {
                int rowCount = 0;
                for (; ((rowCount < this.i) 
                            && reader.sO()); rowCount++) {
                    reader.sf(this.Q);
                }
            }
            catch (SFC ex) {
                stateStore.Mk(iteratorKey);
                throw ex;
            }
        }
        
        public void Of(IlW a) {
            this.Q.sk();
        }
        
        /// <summary>
        /// Returns false both when edj finds no columns and when it throws.
        /// </summary>
        private bool HasSchemaColumns(eYK table) {
            edj schemaReader = new edj(this.E, null);
            try {
                CSe[] columns = schemaReader.LO(null, null, table.n());
                bool hasColumns = (columns.Length > 0);
                return hasColumns;
            }
            catch (System.Exception ) {
                return false;
            }
        }
        
        public string XL() {
            string a = null;
            return a;
        }
    }
}
