/*
 * Writes an operation's output rows as verbose OData JSON shaped { d: { results: [ ... ] } }. Each
 * row object opens with a __metadata type of InternalContainerSchemaTitleOutput, followed by one
 * property per output column. HG reads the title, container and operation, and Kz opens the
 * wrapper on the first row and appends rows. Ha closes the wrapper and sends the rest, or answers
 * 204 when there are no output columns. Buffered text is sent every 151 rows and at the end, with
 * the status applied only while it is below 400.
 */
using System;

namespace dxo150O {
    sealed class Lxm : LxW, LxN {
        private static string Indent = "  ";

        private static string Indent2 = Indent + Indent;

        private static string Indent3 = Indent2 + Indent;

        private LNm buffer = new LNm();

        private bool started = false;

        private LOC operation = null;

        private string title = "";

        private string container = "";

        private int pendingRows = 0;

        /// <summary>
        /// Rows written in total; a comma separates every row after the first.
        /// </summary>
        private int rowCount = 0;

        /// <summary>
        /// Writes a JSON error object with escaped code and message and sends it with status 400.
        /// </summary>
        public void vu(LOW context, CodedException error) {
            string code = Lxq.A(error.i());
            string message = Lxq.A(error.N());
            LNm output = this.buffer;
            string[] parts = new string[] { "{ \"error\": { \"code\":\"", code, "\", \"message\":{ \"lang\":\"en-US\", \"value\":\"", message, "\" } } }" };
            output.nD(string.Concat(parts));
            this.WriteResponse(context, 400);
        }

        /// <summary>
        /// Closes results, d and the outer object in that order, and only when a row opened them.
        /// </summary>
        public void Ha(LOW context) {
            if (this.started) {
                LNm output = this.buffer;
                string[] parts = new string[] { "\r\n", Lxm.Indent2, "]\r\n", Lxm.Indent, "}\r\n}" };
                output.nD(string.Concat(parts));
            }
            if (this.operation.bjk.R() <= 0) {
                this.WriteResponse(context, 204);
                return;
            }
            this.Flush(context);
        }

        public void HG(LOW context) {
            LVs result = context.R();
            if (result != null && result.g("odata:title") != null) {
                this.title = result.g("odata:title");
                this.container = result.g("odata:container");
                if (context.I.bex.b() > 0) {
                    LVC lastResult = (LVC)context.I.bex.c();
                    if (lastResult != null) {
                        this.operation = lastResult.R();
                    }
                }
                else {
                    string operationName = result.vX("_opname", false);
                    if (operationName != null) {
                        this.operation = (LOC)context.I.O.x(operationName);
                    }
                }
            }
        }

        /// <summary>
        /// Every non-null value is quoted as a JSON string after Lxq.A escaping, whatever the
        /// column's declared type, and a null is written as null. With container Sales and title
        /// Orders, the type reads InternalSalesSchema.OrdersOutput.
        /// </summary>
        public void Kz(LOW context, LVs row) {
            if (!this.started) {
                this.buffer.nD("{\r\n");
                this.buffer.nD(Lxm.Indent + "\"d\" : {\r\n");
                this.buffer.nD(Lxm.Indent2 + "\"results\": [\r\n");
                this.started = true;
            }
            string typeName = string.Concat(new string[] { "\"Internal", this.container, "Schema.", this.title, "Output\"" });
            if (this.rowCount > 0) {
                this.buffer.nD(",\r\n");
            }
            this.buffer.nD(Lxm.Indent3 + "{ ");
            this.buffer.nD("\"__metadata\":{ \"type\":" + typeName + " }");
            for (int i = 0; i < this.operation.bjk.R(); i++) {
                LDV column = (LDV)this.operation.bjk.i(i);
                string name = column.I;
                string value = row.g(name);
                this.buffer.nD(", \"" + name + "\":");
                if (value != null) {
                    this.buffer.nD(string.Concat("\"", Lxq.A(value), "\""));
                }
                else {
                    this.buffer.nD("null");
                }
            }
            this.buffer.nD(" }");
            this.rowCount++;
            this.pendingRows++;
            if (this.pendingRows > 150) {
                this.Flush(context);
                this.pendingRows = 0;
            }
        }

        protected internal void Flush(LOW context) {
            this.WriteResponse(context, 200);
        }

        /// <summary>
        /// An earlier error status stays because the new status is applied only below 400. The
        /// buffer is encoded, written and flushed to the context stream, then cleared; failures
        /// become a CodedException.
        /// </summary>
        protected internal void WriteResponse(LOW context, int statusCode) {
            try {
                LfA current = LBO.N();
                if (current != null && current.l().C() < 400) {
                    current.l().m(statusCode);
                }
                byte[] bytes = null;
                LxZ output = context.bkg;
                bytes = LkD.h(this.buffer.ToString());
                if (output != null) {
                    output.HX(bytes);
                    output.HK();
                }
                this.buffer.c(0);
            }
            catch (Exception exception) {
                throw new CodedException("mirorel:ds_response", string.Concat("Unable to write an ATOM feed to the response stream.The write failed because of the following error.", LkV.U(exception)));
            }
        }
    }
}
