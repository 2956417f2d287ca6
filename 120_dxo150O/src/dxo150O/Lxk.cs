/*
 * Writes an operation's output rows as plain XML with no Atom feed structure. The root element is
 * named after odata:title, each row becomes one element typed InternalContainerSchemaTitleOutput,
 * and each output column becomes a child. HG picks up the title, container and operation, and Kz
 * opens the root on the first row and appends rows. Ha closes the root and sends the rest, or
 * answers 204 when the operation declares no output columns. WriteResponse sends the buffer every
 * 151 rows and at the end.
 */
using System;

namespace dxo150O {
    sealed class Lxk : LxW, LxN {
        private static string Indent = "  ";

        private static string DoubleIndent = Indent + Indent;

        private LNm buffer = new LNm();

        /// <summary>
        /// True once the prolog and root element are written; Ha closes the root only then.
        /// </summary>
        private bool started = false;

        private LOC operation = null;

        private string title = "";

        private string container = "";

        /// <summary>
        /// Rows buffered since the last send.
        /// </summary>
        private int pendingRows = 0;

        /// <summary>
        /// Writes an XML error body and sends it with status 400; any exception raised meanwhile is
        /// swallowed.
        /// </summary>
        public void vu(LOW context, CodedException error) {
            try {
                context.N("").vS("Content-Type", "application/xml;charset=utf-8");
                this.buffer.nD("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.buffer.nD("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                this.buffer.nD(Lxk.Indent + "<code>" + LDC.Q(error.i()) + "</code>\r\n");
                this.buffer.nD(Lxk.Indent + "<message xml:lang=\"en-US\">" + LDC.Q(error.N()) + "</message>\r\n");
                this.buffer.nD("</error>");
                this.WriteResponse(context, 400);
            }
            catch (Exception exception) {
            }
        }

        /// <summary>
        /// With no output columns the status becomes 204, and whatever is buffered is still sent.
        /// </summary>
        public void Ha(LOW context) {
            if (this.started) {
                this.buffer.nD("</" + this.title + ">");
            }
            if (this.operation.bjk.R() <= 0) {
                this.WriteResponse(context, 204);
                return;
            }
            this.Flush(context);
        }

        /// <summary>
        /// Reads settings only when the context result has odata:title. The operation is the last
        /// bex item or, when that list is empty, the result of the _opname lookup.
        /// </summary>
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

        public void Kz(LOW context, LVs row) {
            if (!this.started) {
                this.buffer.nD("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.buffer.nD("<" + this.title + " xmlns=\"http://www.w3.org/2005/Atom\" ");
                this.buffer.nD("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" >\r\n");
                this.started = true;
            }
            string typeName = string.Concat(new string[] { "\"Internal", this.container, "Schema.", this.title, "Output\"" });
            this.buffer.nD(Lxk.Indent + "<element m:type=" + typeName + ">\r\n");
            for (int i = 0; i < this.operation.bjk.R(); i++) {
                LDV column = (LDV)this.operation.bjk.i(i);
                string name = column.I;
                string value = row.g(name);
                if (value != null) {
                    this.buffer.nD(Lxk.DoubleIndent + "<" + name + ">");
                    this.buffer.nD(LDC.Q(value));
                    this.buffer.nD("</" + name + ">\r\n");
                }
                else {
                    this.buffer.nD(Lxk.DoubleIndent + "<" + name + " m:null=\"true\"/>\r\n");
                }
            }
            this.buffer.nD(Lxk.Indent + "</element>\r\n");
            this.pendingRows++;
            if (this.pendingRows > 150) {
                this.Flush(context);
                this.pendingRows = 0;
            }
        }

        /// <summary>
        /// Sends the buffer with status 200, which takes effect only when no error status is set.
        /// </summary>
        protected internal void Flush(LOW context) {
            this.WriteResponse(context, 200);
        }

        /// <summary>
        /// Applies the status only when the current one is below 400, so a 400 from vu is never
        /// lowered. It then encodes the buffer, writes it to the context stream and clears it, even
        /// when there is no stream. Failures become a CodedException.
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
