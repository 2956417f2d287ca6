/*
 * Pushes an IDoc file through the client from e: IDocFile is required, FileType IDOC or XML sets 0
 * or 1, Mode ASYNC or SYNC sets 0 or 1, then M and SQ run and Result and Message are written to
 * the context.
 */
namespace rys250J
{
    internal class iSk : iSo, AY {
        
        public System.String xn() {
            string result ;
            result = null;
            return result;
        }
        
        public void aY(iej context) {
            iLB client;
            string idocFile;
            string fileType;
            string mode;
            client = this.e(context);
            idocFile = context.RC("IDocFile");
            if (tQ.nd(idocFile)) {
                throw eo.A(new riW("A value for IDoc file must be specified!"));
            }
            client.V(idocFile);
            // IDOC is the fallback passed to tQ.Ec; a value other than IDOC or XML throws.
            fileType = tQ.Ec(context.RC("FileType"), "IDOC");
            if (tQ.Eo(fileType, "IDOC")) {
                client.i(0);
            }
            else {
                if (tQ.Eo(fileType, "XML")) {
                    client.i(1);
                }
                else {
                    throw eo.A(new riW.Hs().l("Unsupported file type [{0}]", fileType).q());
                }
            }
            // Unlike FileType, a Mode other than ASYNC or SYNC throws nothing and leaves r
            // uncalled.
            mode = tQ.Ec(context.RC("Mode"), "ASYNC");
            if (tQ.Eo(mode, "ASYNC")) {
                client.r(0);
            }
            else {
                if (tQ.Eo(mode, "SYNC")) {
                    client.r(1);
                }
            }
            client.M();
            client.SQ();
            // S marks failure; the message then combines f and the B text in the same form as the
            // ERROR format in iSW.
            if (this.S) {
                context.tH("Result", "Failure");
                context.tH("Message", tQ.QQ("ERROR: {0}. Message: {1}", new System.String[] {
                            System.Convert.ToString(this.f),
                            ((iAZ)this).B}));
            }
            else {
                context.tH("Result", "Success");
                context.tH("Message", "Push IDoc success");
            }
            context.oC();
        }
    }
}
