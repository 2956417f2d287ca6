/*
 * Builds a document from one control record and a tree of data segments, sends it through the base
 * call machinery, and keeps per-document state that gy clears. gJ checks that segments exist and
 * then uses dia to choose the asynchronous or the synchronous path. Each path names its call with
 * X and finds its control and data table parameters by name. It fills the control record from the
 * fields of y and writes every segment depth first through AddDataRecords. All field writes go
 * through SetFieldValue. Qy reads and writes the settings this class owns and passes other names
 * to the base class.
 */
using rys220G;

namespace rys220G {
    internal partial class HRJ : HRl {
        /// <summary>
        /// gy calls this before base.gy. dhy goes to -1, so w(dhy) fails and V returns an empty
        /// string until dhy is set again. dif and k go back to true, and W and v go back to false.
        /// </summary>
        private void ResetIDocState() {
            dhy = -1;
            dia = 0;
            did = false;
            die = false;
            dif = true;
            k = true;
            W = false;

            v = false;
            dib = 0;
            i = 0;
            h.K();
            dic.h();
            y.e();
            e();
            dhw.T();

            // E is released through QJ and Qt. An IOException from either becomes HdA code 841,
            // and the finally block clears E even then. That exception also leaves gy before
            // base.gy runs.
            if (E != null) {
                try {
                    E.QJ();
                    E.Qt();
                } catch (System.IO.IOException ex) {
                    throw new HdA(841, "Error when closing output stream: " + ex.Message);
                } finally {
                    E = null;
                }
            }
        }

        /// <summary>
        /// Does nothing here; Hdo overrides it to pass data on to djf.
        /// </summary>
        public virtual void Ql(byte[] data) {
        }

        public override int gy() {
            ResetIDocState();
            return base.gy();
        }

        /// <summary>
        /// True only for 0 through dhx.q() - 1, so the -1 set by the reset gives false.
        /// </summary>
        protected internal bool w(int index) {
            if (index < 0 || index >= dhx.q()) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has no range check of its own, so callers such as V test w(dhy) first.
        /// </summary>
        protected internal HRZ r() {
            return dhx.q(dhy);
        }

        protected internal int Y() {
            return dhz.w();
        }

        protected internal void e() {
            dhz.L();
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0 to Y() - 1.
        /// </summary>
        protected internal HRZ K(int index) {
            if (index < 0 || index >= Y()) {
                return null;
            }
            return dhz.b(index);
        }

        public string V() {
            if (w(dhy)) {
                return r().b();
            }
            return "";
        }

        /// <summary>
        /// An empty document is refused with HdA 847. A dia of 0 selects the asynchronous path, and
        /// that path is refused when p() is true; any other dia value goes the synchronous way.
        /// </summary>
        public virtual void gJ() {
            if (Y() == 0) {
                throw new HdA(847, "Data record is empty.");
            }
            if (p() && dia == 0) {
                throw new HdA(847, "TransferMode must be set to Sync when using SOAP.");
            }

            if (dia == 0) {
                SendAsynchronous();
            } else {
                SendSynchronous();
            }
        }

        /// <summary>
        /// Sets up the call named IDOC_INBOUND_ASYNCHRONOUS, fills its control table and then its
        /// data table, and finishes with K().
        /// </summary>
        private void SendAsynchronous() {
            T(1);
            X("IDOC_INBOUND_ASYNCHRONOUS");
            base.V();

            // Linear search over the base.r() table parameters. f(i) selects each one so that oD()
            // can be compared with the wanted name, and the break leaves the match selected for
            // the record writes that follow.
            int i = 0;
            while (i < base.r()) {
                f(i);
                if (this.b(oD(), "IDOC_CONTROL_REC_40") == 0) {
                    break;
                }
                i++;
            }
            // The name is tested again because the loop also ends after the last parameter when
            // nothing matched.
            if (this.b(oD(), "IDOC_CONTROL_REC_40") != 0) {
                throw new HdA(847, "Table parameter IDOC_CONTROL_REC_40 not found.");
            }

            AddControlRecord();
            // The data table is looked up only when there are segments; gJ has already refused the
            // case where Y() is 0.
            int count = Y();
            if (count > 0) {
                int tableIndex = 0;
                while (tableIndex < base.r()) {
                    f(tableIndex);
                    if (this.b(oD(), "IDOC_DATA_REC_40") == 0) {
                        break;
                    }
                    tableIndex++;
                }
                if (this.b(oD(), "IDOC_DATA_REC_40") != 0) {
                    throw new HdA(847, "Table parameter IDOC_DATA_REC_40 not found.");
                }
                // Each top-level segment starts with parent number 0 and level 1; AddDataRecords
                // then writes its children.
                for (int recordIndex = 0; recordIndex < Y(); recordIndex++) {
                    AddDataRecords(this.K(recordIndex), 0, 1);
                }
            }
            this.K();

        }

        /// <summary>
        /// Follows the same steps as SendAsynchronous with different parameter names. It also sets
        /// PI_DO_COMMIT to X and reads the returned parameters after K().
        /// </summary>
        private void SendSynchronous() {
            T(0);
            X("IDOC_INBOUND_SINGLE");
            base.V();
            N("PI_DO_COMMIT", "X");
            int i = 0;
            while (i < base.r()) {
                f(i);
                if (this.b(oD(), "PI_IDOC_CONTROL_REC_40") == 0) {
                    break;
                }
                i++;
            }
            if (this.b(oD(), "PI_IDOC_CONTROL_REC_40") != 0) {
                throw new HdA(847, "Structure parameter PI_IDOC_CONTROL_REC_40 not found.");
            }

            AddControlRecord();
            int count = Y();
            if (count > 0) {
                int tableIndex = 0;
                while (tableIndex < base.r()) {
                    f(tableIndex);
                    if (this.b(oD(), "PT_IDOC_DATA_RECORDS_40") == 0) {
                        break;
                    }
                    tableIndex++;
                }
                if (this.b(oD(), "PT_IDOC_DATA_RECORDS_40") != 0) {
                    throw new HdA(847, "Table parameter PT_IDOC_DATA_RECORDS_40 not found.");
                }
                for (int recordIndex = 0; recordIndex < count; recordIndex++) {
                    AddDataRecords(this.K(recordIndex), 0, 1);
                }
            }
            this.K();
            bool failed = false;

            // Checks every returned parameter in dhe. PE_IDOC_NUMBER is stored through y.e, and
            // PE_ERROR_PRIOR_TO_APPLICATION equal to X marks the send as failed.
            for (int parameterIndex = 0; parameterIndex < dhe.G(); parameterIndex++) {
                HdZ parameter = (HdZ)dhe.N(parameterIndex);
                if (this.b(parameter.M(), "PE_IDOC_NUMBER") == 0) {
                    this.y.e(parameter.h());
                } else if (this.b(parameter.M(), "PE_ERROR_PRIOR_TO_APPLICATION") == 0 && this.b(parameter.h(), "X") == 0) {
                    failed = true;
                }
            }

            // The failure is reported through Og with code 847 rather than thrown, so the method
            // still returns normally.
            if (failed) {
                Og(847, "Sync send IDoc failed.");
            }
        }

        /// <summary>
        /// Writes one row for segment and then, recursively, rows for each child, so rows come in
        /// pre-order with every parent before its children. For example, if oo() gives 3, this row
        /// gets SEGNUM 4, and each child is called with parent number 4 and level + 1.
        /// </summary>
        private void AddDataRecords(HRZ segment, int parentNumber, int level) {
            HgW segmentData = new HgW();
            int segmentNumber = this.oo();
            // Before any field is written, a receives segmentNumber + 1 and X receives
            // segmentNumber, the same pattern as a(1), X(0) in AddControlRecord.
            a(segmentNumber + 1);
            X(segmentNumber);
            // W holds the FixNonUnicodeChar setting and is passed to the segment before the
            // segment fills segmentData. That text is then replaced by the result of HdK.e.
            segment.I(W);
            segment.K(segmentData);
            segmentData.e(HdK.e(segmentData.gE()));
            // Fields are matched by name in the order oU() lists them; fields whose names are not
            // listed here are not set.
            for (int i = 0; i < oU().G(); i++) {
                HgW fieldName = new HgW();
                fieldName.e(((Hdl)oU().N(i)).Y());
                if (fieldName.f("SEGNAM")) {
                    SetFieldValue(i, C(segment));
                }
                else if (fieldName.f("MANDT")) {
                    SetFieldValue(i, this.y.Be());
                }
                else if (fieldName.f("DOCNUM")) {
                    SetFieldValue(i, this.y.K());
                }
                else if (fieldName.f("SEGNUM")) {
                    HgW numberText = new HgW();
                    numberText.U(segmentNumber + 1);
                    SetFieldValue(i, numberText.gE());
                }
                else if (fieldName.f("PSGNUM")) {
                    HgW parentText = new HgW();
                    parentText.U(parentNumber);
                    SetFieldValue(i, parentText.gE());
                }
                else if (fieldName.f("HLEVEL")) {
                    HgW levelText = new HgW();
                    levelText.U(level);
                    SetFieldValue(i, levelText.gE());
                }
                else if (fieldName.f("SDATA")) {
                    SetFieldValue(i, segmentData.gE());
                }
            }
            for (int i = 0; i < segment.w(); i++) {
                AddDataRecords(segment.b(i), segmentNumber + 1, level + 1);
            }
        }

        /// <summary>
        /// Writes the single control record, taking each matching field from the same-named member
        /// of y, with a(1) and X(0) in place of the row counter used for data segments.
        /// </summary>
        private void AddControlRecord() {
            a(1);
            X(0);

            for (int i = 0; i < oU().G(); i++) {
                HgW fieldName = new HgW();
                fieldName.e(((Hdl)oU().N(i)).Y());
                if (fieldName.f("TABNAM")) {
                    SetFieldValue(i, this.y.eg());
                }
                else if (fieldName.f("MANDT")) {
                    SetFieldValue(i, this.y.Be());
                }
                else if (fieldName.f("DOCNUM")) {
                    SetFieldValue(i, this.y.K());
                }
                else if (fieldName.f("DOCREL")) {
                    SetFieldValue(i, this.y.f());
                }
                else if (fieldName.f("STATUS")) {
                    SetFieldValue(i, this.y.eU());
                }
                else if (fieldName.f("DIRECT")) {
                    SetFieldValue(i, this.y.w());
                }
                else if (fieldName.f("OUTMOD")) {
                    SetFieldValue(i, this.y.BU());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.N());
                }
                else if (fieldName.f("TEST")) {
                    SetFieldValue(i, this.y.et());
                }
                else if (fieldName.f("IDOCTYP")) {
                    SetFieldValue(i, this.y.Z());
                }
                else if (fieldName.f("CIMTYP")) {
                    SetFieldValue(i, this.y.S());
                }
                else if (fieldName.f("MESTYP")) {
                    SetFieldValue(i, this.y.BI());
                }
                else if (fieldName.f("MESCOD")) {
                    SetFieldValue(i, this.y.Ba());
                }
                else if (fieldName.f("MESFCT")) {
                    SetFieldValue(i, this.y.BS());
                }
                else if (fieldName.f("STD")) {
                    SetFieldValue(i, this.y.ew());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.eK());
                }
                else if (fieldName.f("STDMES")) {
                    SetFieldValue(i, this.y.ex());
                }
                else if (fieldName.f("SNDPOR")) {
                    SetFieldValue(i, this.y.eI());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.eQ());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.ey());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.el());
                }
                else if (fieldName.f("SNDSAD")) {
                    SetFieldValue(i, this.y.em());
                }
                else if (fieldName.f("SNDLAD")) {
                    SetFieldValue(i, this.y.ec());
                }
                else if (fieldName.f("RCVPOR")) {
                    SetFieldValue(i, this.y.Bf());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.BZ());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.BK());
                }
                else if (fieldName.f("")) {
                    SetFieldValue(i, this.y.BN());
                }
                else if (fieldName.f("RCVSAD")) {
                    SetFieldValue(i, this.y.eP());
                }
                else if (fieldName.f("RCVLAD")) {
                    SetFieldValue(i, this.y.Bw());
                }
                else if (fieldName.f("CREDAT")) {
                    SetFieldValue(i, this.y.I());
                }
                else if (fieldName.f("CRETIM")) {
                    SetFieldValue(i, this.y.U());
                }
                else if (fieldName.f("REFINT")) {
                    SetFieldValue(i, this.y.ee());
                }
                else if (fieldName.f("REFGRP")) {
                    SetFieldValue(i, this.y.eB());
                }
                else if (fieldName.f("REFMES")) {
                    SetFieldValue(i, this.y.ea());
                }
                else if (fieldName.f("ARCKEY")) {
                    SetFieldValue(i, this.y.a());
                }
                else if (fieldName.f("SERIAL")) {
                    SetFieldValue(i, this.y.eS());
                }
            }
        }

        /// <summary>
        /// L always receives the value; p receives the same value too when a() is true.
        /// </summary>
        private void SetFieldValue(int index, string value) {
            Hdl field = (Hdl)oU().N(index);
            field.L(value);
            if (a()) {
                field.p(value);
            }
        }

        /// <summary>
        /// Chooses the text written to SEGNAM. It uses segment.T() when dif (UseSegmentType) is off
        /// or when U of segment.b() is not positive, and segment.b() otherwise.
        /// </summary>
        protected internal string C(HRZ segment) {
            return (!dif || ((HRx)this).U(segment.b()) <= 0) ? segment.T() : segment.b();
        }

        /// <summary>
        /// A known setting name is read when N() is true, which returns its current value as text,
        /// and is written otherwise. Booleans are turned into text by string concatenation, so true
        /// reads back as "True". Unknown names go to the base class, and handled writes return an
        /// empty string.
        /// </summary>
        protected internal override string Qy(HdN setting) {
            if (setting.D("Encoding")) {
                if (setting.N()) {
                    return P.gE();
                }

                P.e(setting.q());
            }

            else if (setting.D("SegmentType")) {
                // SegmentType can only be read; a write falls through to the empty-string return.
                if (setting.N()) {
                    return V();
                }
            }

            else if (setting.D("UseSegmentType")) {
                if (setting.N()) {
                    return dif + "";
                }

                dif = setting.K();
            }

            else if (setting.D("SegmentTrimEnd")) {
                if (setting.N()) {
                    return k + "";
                }

                k = setting.K();
            }

            else if (setting.D("FixNonUnicodeChar")) {
                if (setting.N()) {
                    return W + "";
                }

                W = setting.K();
            }

            else if (setting.D("PreserveStartWS")) {
                if (setting.N()) {
                    return v + "";
                }

                v = setting.K();
            }

            else {
                return base.Qy(setting);
            }
            return "";
        }
    }
}
