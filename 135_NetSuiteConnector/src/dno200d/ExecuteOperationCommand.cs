/*
 * Resolves the operation named by the request's operationname and runs it. eNi and eNF go through
 * F, eAi and request.Mv, with cmp carrying the realm. Every other operation is first checked
 * against the c.FD flags, then run through h while ME collects rows in cmn, and D copies those
 * rows to cmo.
 */
namespace dno200d {

    internal class ExecuteOperationCommand : eAA, LF, qj {
        public void oo(wvy request)
        {
            LF operation = this.C(request.HN("operationname"));

            if (operation is eNi || operation is eNF) {
                this.F(request, false);
                this.cmp.XP("param:realm", this.c.io(evh.g));
                eAi handler = new eAi(this.c);
                handler.iy(request, this.c, this.cmp);
                request.Mv(operation, this.cmp);
            } else {
                this.e(request);

                bool allowFiles = this.c.FD(LG.d);
                bool allowAttachments = this.c.FD(LG.A);
                bool allowModify = this.c.FD(LG.M);
                string deniedOperation = "";

                // eBt needs the files, modify and attachments flags; eBh needs attachments and
                // modify; eBF needs attachments; evz needs files. For instance, eBh with modify
                // off is refused under the name Detach.
                if (operation is eBt && !(allowFiles && allowModify && allowAttachments)) {
                    deniedOperation = "SubmitSoapRequest";
                } else if (operation is eBh && !(allowAttachments && allowModify)) {
                    deniedOperation = "Detach";
                } else if (operation is eBF && !allowAttachments) {
                    deniedOperation = "Attach";
                } else if (operation is evz && !allowFiles) {
                    deniedOperation = "UploadFile";
                }

                if (!Av.ky(deniedOperation)) {
                    throw tP.n(deniedOperation, "The provider does not allow the \"{0}\" operation.", deniedOperation);
                }

                this.cmn.Clear();
                this.h(operation, request, this.cmp, this);
                this.D();
            }
        }

        public void D()
        {
            // Copies every field of each collected row onto cmo, one iR call per value index so
            // that multi-valued fields keep their positions, then calls bt once per row.
            for (int rowIndex = 0; rowIndex < this.cmn.r(); rowIndex++) {
                whK row = this.cmn.I(rowIndex);
                string[] fieldNames = row.Hw("*");

                for (int fieldIndex = 0; fieldIndex < fieldNames.Length; fieldIndex++) {
                    string columnName = fieldNames[fieldIndex];
                    string fieldName = fieldNames[fieldIndex];

                    for (int valueIndex = 0; valueIndex < row.HP(fieldName); valueIndex++) {
                        this.cmo.iR(columnName, row.XL(fieldName, valueIndex), valueIndex);
                    }
                }

                this.cmo.bt();
            }
        }

        public string oJ()
        {
            string metadata = "";
            return metadata;
        }

        public void ME(whK b)
        {
            this.cmn.Add(b);
        }
    }
}
