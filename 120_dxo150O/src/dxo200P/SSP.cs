/*
 * Fetches one report resource from the Reports endpoint, checks its date-range options and turns
 * the response into output rows in two passes over the same text. A emits at most one TitleData
 * row, taken from the first Header row. u then emits one row per repeat element, with cell
 * attributes and rowtype. The column count S is set once, from the first parsed row, by the
 * private DN. The private De then uses S to write each cells_cell value into cro by index. OR
 * either defers to the base when crp is set or adds nextPage before Dx.
 */
using System;
using System.Web;
using evdefen.sqlserver.client;
using evdefen.sqlserver.api;

namespace dxo200P {
    internal class SSP : SSO, DD, SF {
        /// <summary>
        /// j lists the report options copied from the request. Its three date names are skipped in
        /// the copy loop because vM adds them earlier in yyyy-MM-dd form.
        /// </summary>
        public static String[] j = new String[] { "Date", "fromDate", "toDate", "PaymentsOnly", "contactId", "bankAccountId", "periods", "timeframe", "standardlayout", "trackingOptionID", "trackingOptionID1", "trackingOptionID2", "trackingCategoryID", "trackingCategoryID2" };
        public String vH() {
            String result = "";
            return result;
        }

        public void vM(RGR input) {
            // The base DN is named because the private DN of this class takes an Rcx and computes
            // the column count instead.
            base.DN(input);
            OMl<String> qss = new OMl<String>();
            if (Fe.Dq(this.crn)) {
                throw new vx("XeroOpsReceiveReport", "Resource must be set.");
            }
            String url;
            url = "https://api.xero.com/api.xro/2.0/Reports/" + this.crn;
            var requestInfo = input.DF();
            requestInfo.lx(input.DS());
            // The ProfitAndLoss checks go through Db, which tests for null. The BalanceSheet check
            // below uses Fe.Dq on the same keys.
            if (Fe.hW(this.crn, "ProfitAndLoss")) {
                Db(requestInfo);
            }
            if (Fe.hW(this.crn, "BalanceSheet")) {
                Boolean periods = !Fe.Dq(requestInfo.lS("periods"));
                Boolean timeframe = !Fe.Dq(requestInfo.lS("timeframe"));
                if ((periods && !timeframe) || (timeframe && !periods)) {
                    throw new vx("ReceiveReport", "Periods and Timeframe must be provided together");
                }
            }
            // All three dates pass through vy.T and the yyyy-MM-dd pattern before Fe.Dk.
            if (!Fe.Dq(input.wU("Date"))) {
                qss.Add(("Date=" + Fe.Dk(vy.T(requestInfo.lS("Date"), false, true).ON("yyyy-MM-dd"))));
            }
            if (!Fe.Dq(requestInfo.lS("fromDate"))) {
                qss.Add(("fromDate=" + Fe.Dk(vy.T(requestInfo.lS("fromDate"), false, true).ON("yyyy-MM-dd"))));
            }
            if (!Fe.Dq(requestInfo.lS("toDate"))) {
                qss.Add(("toDate=" + Fe.Dk(vy.T(requestInfo.lS("toDate"), false, true).ON("yyyy-MM-dd"))));
            }
            // Example: with fromDate and periods set, the date block adds fromDate first. This
            // loop then adds periods and skips fromDate, because its upper-case form is FROMDATE.
            foreach (String name in SSP.j) {
                String upperName = name.ToUpper();
                if (upperName.Equals("DATE") || upperName.Equals("FROMDATE") || upperName.Equals("TODATE")) {
                    continue;
                }
                if (!Fe.Dq(requestInfo.lS(name))) {
                    qss.Add((name + "=" + Fe.Dk(requestInfo.lS(name))));
                }
            }
            // Entries join as ?a&b&c: "&" goes before every entry after the first, so a single
            // entry gives just ?a.
            if (qss.yw() > 0) {
                url += "?";
                for (Int32 i = 0; i < (qss.yw())
            ; i++) {
                    if (i > 0) {
                        url += "&";
                    }
                    url += qss.xk(i);
                }
            }
            // base.De is named because the private De of this class would instead write cells_cell
            // columns based on S.
            base.De(requestInfo);
            var req = new RT(requestInfo);
            req.wo(url);
            req.m("application/xml");
            req.g(this.h(url, "GET"));
            this.p(req, crn, true);
            var oi = new RG(req);
            RN responseBuffer;
            responseBuffer = new RN();
            oi.X(responseBuffer);
            // A vx from D sets b and goes to Y. Because the catch has no return, the buffer text
            // is still parsed by A and u afterwards.
            try {
                try {
                    oi.D();
                } catch (vx ex) {
                    b = true;
                    this.Y(input, ex, responseBuffer.h(), oi.b());
                }
            } finally {
                oi.e();
            }
            String response;
            response = responseBuffer.h();
            this.A(response, input);
            this.u(response, input);
        }

        public void OS(OMl<Rcx> rows) {
        }

        /// <summary>
        /// When crp is off, crt counts the rows handled here. If O is positive, nextPage becomes O
        /// + 1. If R is zero or more, nextPage is then set again from the JournalNumber of
        /// input.DM(), so that value wins when both hold.
        /// </summary>
        public void OR(RGR input) {
            if (this.crp) {
                base.OR(input);
            }
            else {
                this.crt++;
                if (this.O > 0) {
                    input.Fb("nextPage", Fe.Dj(this.O + 1));
                }
                if (this.R >= 0) {
                    input.Fb("nextPage", input.DM().lS("JournalNumber"));
                }
                input.Dx();
            }
        }

        /// <summary>
        /// Parses with TitleRepeatElement as the repeat (empty by default) and resets S to -1 so
        /// the first row sets it through DN. It stops at the first row whose rowtype is "Header"; a
        /// response without such a row yields no title row.
        /// </summary>
        private void A(System.String response, RGR input) {
            System.String titleRepeat = Fe.hD(input.wU("TitleRepeatElement"), "");
            MM parser = new MM(input);
            parser.m((SF)(this));
            parser.T(response, null, titleRepeat, true);
            this.S = -1;
            foreach (Rcx row in parser.m().g()) {
                if (this.S == -1) {
                    this.DN(row);
                }
                if (Fe.hW(row.lS("rowtype"), "Header")) {
                    this.De(row);
                    input.Fb("rowtype", "TitleData");
                    // The header row is pushed only when SkipReportHeader is exactly "false".
                    if (Fe.hW(input.wU("SkipReportHeader"), "false")) {
                        input.Fb("pushRow", "true");
                    }
                    // CopyInputColumn names a column whose current value on input is written back
                    // under the same name before Dx.
                    System.String copyColumn = input.wU("CopyInputColumn");
                    if (!Fe.Dq(copyColumn)) {
                        input.Fb(copyColumn, input.wU(copyColumn));
                    }
                    input.Dx();
                    break;
                }
            }
        }

        /// <summary>
        /// Second pass over the same response, using RowsRepeatElement. Every parsed row is output
        /// with pushRow "true" whatever SkipReportHeader says, and the column count S set during A
        /// is reused.
        /// </summary>
        private void u(System.String response, RGR input) {
            String rowsRepeat = Fe.hD(input.wU("RowsRepeatElement"), "");
            MM parser = new MM(input);
            parser.m((SF)(this));
            parser.T(response, null, rowsRepeat, true);
            foreach (Rcx row in parser.m().g()) {
                this.De(row);
                input.Fb("attribute_id", row.lS("cells_cell_attributes_attribute_id"));
                input.Fb("attribute_value", row.lS("cells_cell_attributes_attribute_value"));
                input.Fb("rowtype", row.lS("rowtype"));
                input.Fb("pushRow", "true");
                String copyColumn = input.wU("CopyInputColumn");
                if (!Fe.Dq(copyColumn)) {
                    input.Fb(copyColumn, input.wU(copyColumn));
                }
                input.Dx();
            }
        }

        /// <summary>
        /// Example: the names cells_cell_1_value and cells_cell_3_value give maxIndex 3 and S 4, so
        /// De reads cells_cell_value, then cells_cell_1_value through cells_cell_3_value. A vx from
        /// Fe.hh is swallowed and leaves maxIndex unchanged; with no usable names, S is 1.
        /// </summary>
        private void DN(Rcx row) {
            String[] names = row.lv("cells_cell_*_value");
            Int32 maxIndex = 0;
            for (Int32 i = 0; i < (names).Length
            ; i++) {
                String name = names[i];
                const String prefix = "cells_cell_";
                Int32 lastUnderscore = name.LastIndexOf('_');
                String indexText = RDj.n(name, prefix.Length, lastUnderscore);
                try {
                    Int32 index = Fe.hh(indexText, 0);
                    if (index > maxIndex) {
                        maxIndex = index;
                    }
                } catch (vx) {
                }
            }
            this.S = (maxIndex + 1);
        }

        /// <summary>
        /// Column 0 has no index in its name, unlike the others; each value goes to cro under
        /// column_value at position i.
        /// </summary>
        private void De(Rcx row) {
            for (Int32 i = 0; i < (this.S)
            ; i++) {
                String columnName = i == 0 ? "cells_cell_value" : ("cells_cell_" + i + "_value");
                String value = row.lS(columnName);
                this.cro.Sc("column_value", value, i);
            }
        }

        /// <summary>
        /// Example: toDate alone fails, toDate with periods and timeframe passes without fromDate,
        /// and periods without timeframe fails. The tests use null, so an empty string counts as
        /// provided.
        /// </summary>
        private void Db(Rcx row) {
            String fromDate = row.lS("fromDate");
            String toDate = row.lS("toDate");
            String periods = row.lS("periods");
            String timeframe = row.lS("timeframe");
            Boolean hasFrom = (fromDate != null), hasTo = (toDate != null), hasPeriods = (periods != null), hasTimeframe = (timeframe != null);
            if ((hasPeriods && !hasTimeframe) || (hasTimeframe && !hasPeriods)) {
                throw new vx("XeroReceiveReport", "Periods and Timeframe must be provided together.");
            }
            if (!hasFrom && hasTo && !hasPeriods) {
                throw new vx("XeroReceiveReport", "When using ToDate, FromDate must be provided too");
            }
        }
        /// <summary>
        /// crt is the row count kept by OR. O and R start at -1, a value at which both nextPage
        /// branches in OR are skipped.
        /// </summary>
        protected internal Int32 crt = 0;
        protected internal Int32 O = -1;
        protected internal Int32 R = -1;

        /// <summary>
        /// S is the report column count set by DN; A resets it to -1 so the first parsed row
        /// computes it again.
        /// </summary>
        protected internal Int32 S;
    }
}
