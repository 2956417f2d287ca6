using System;


using rxo220B.Utilities;

namespace rxo220B {
    ///
    /// This class provides the parser for the workbook xml file (xl/workbook.xml).
    /// It can be used to return information of sheets in the XLSX file.
    /// <p>
    /// The information includes "Sheet Name" in xlsx, "sheetId", "relationId".
    ///
    /// The file like this:
    /// <workbook xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main" xmlns:r="http://schemas.openxmlformats.org/officeDocument/2006/relationships">
    /// <sheets>
    /// <sheet name="Feuil1" sheetId="1" r:id="rId1" />
    /// <sheet name="Feuil2" sheetId="2" r:id="rId2" />
    /// </sheets>
    /// </workbook>
    ///
    internal class fDx : fDC, fDE, fDV, fDi {

        ///
        /// string table
        ///
        private RoE<string> sheetNames;
        private RoE<string> sheetIds;
        private RoE<string> relationIds;

        ///
        /// workbook information data container
        ///
        private fbi workbookInfo;
        private string definedName;
        private string localSheetId;
        private string hiddenFlag;

        ///
        /// DateSystem
        /// true - 1904-January-01
        /// false - 1900-January-01
        ///
        private bool date1904 = false;

        ///
        /// default constructor
        ///
        /// @param xlsxManager
        ///
        public fDx(fbu xlsxManager, object objParser) : base(xlsxManager, objParser) {

            ///
            /// get entry input stream
            ///
            this.m.JJd("xl/workbook.xml");

            ///
            /// string buffer
            ///
            this.sheetNames = new RoE<string>();
            this.sheetIds = new RoE<string>();
            this.relationIds = new RoE<string>();

            ///
            /// workbook data container
            ///
            this.workbookInfo = new fbi(this);
            this.workbookInfo.S = true;
            this.workbookInfo.R(this);
        }
        ///
        /// Get sheet relation Id according by the sheet name
        ///
        /// @param name
        ///            The sheet name.
        /// @return Sheet relation Id.
        /// @throws FastxlsException
        ///
        public string k(string name) {
            if (pEG.ry(name)) {
                throw new fkZ(553, "You must specify a sheet name");
            }
            // Names are stored in upper case, so lookups are case-insensitive.
            int i = sheetNames.IndexOf(name.ToUpper());
            if (i > -1) {
                // The three lists are filled together for each sheet, so one index addresses the
                // name, id and relation id.
                return this.relationIds.Y(i);
            } else {
                throw new fkZ(553, "Sheet not exist: " + name);
            }
        }

        ///
        /// fire start element
        ///
        /// @param name
        ///            The element's qname.
        ///
        public override void UB(string name, bool containAttributes) {
            ///
            /// Just define the sheet name
            /// e.g. <sheet name="Feuil1" sheetId="1" r:id="rId1" />
            ///
            if (name.Equals("sheet")) {
                // The name is decoded before upper-casing. Duplicate names keep both entries, and
                // lookups find the first.
                this.sheetNames.Add(fbE.xR(hkl.VO("name")).ToUpper());
                this.sheetIds.Add(hkl.VO("sheetId"));
                // The relationship attribute is read by its local name "id", without its namespace
                // prefix.
                this.relationIds.Add(hkl.VO("id"));
                return;
            }
			if (name.Equals("workbookPr")) {
				// The value "1" or "true" switches the workbook to the 1904 date system.
				string date1904Value = hkl.VO("date1904");
				if ("1".Equals(date1904Value) || "true".Equals(date1904Value)) {
					date1904 = true;
					this.workbookInfo.e = true;
				}
				return;
			}
            if (name.Equals("definedName")) {
                definedName = hkl.VO("name");
                localSheetId = hkl.VO("localSheetId");
                hiddenFlag = hkl.VO("hidden");
                // Collecting starts here so the defined name's formula text is gathered until its
                // end tag.
                q = true;
            }
        }

        ///
        /// fire end element
        ///
        /// @param name
        ///            The element's name
        ///
        public override void UV(string name, bool containAttributes) {
            ///
            /// Add the defined name unless it is hidden
            ///
            if (name.Equals("definedName")) {
                // Names marked hidden="1" are dropped.
                if (!"1".Equals(hiddenFlag)) {
                    this.workbookInfo.v(fbE.xR(definedName), fbE.xR(base.V.ToString()), true, localSheetId);
                }
                q = false;
                // The buffer is cleared so the next defined name starts empty.
                base.V.Y(0);
            }
        }

        public string v(string name) {
            string result = this.workbookInfo.M(name);
            return result;
        }

        public bool b() {
            return date1904;
        }

        public int JJw(string name) {
            int i = sheetNames.IndexOf(name.ToUpper());
            try {
                if (i > -1) {
                    // A non-numeric sheetId yields -1, as does an unknown name.
                    return pEG.Do(this.sheetIds.Y(i), -1);
                }
            }
            catch (Exception) {
            }
            return -1;
        }

        public string JJy(int sheetId) {
            int i = this.sheetIds.IndexOf(System.Convert.ToString(sheetId));
            if (i > -1) {
                return sheetNames.Y(i);
            } else {
                return "";
            }
        }

        public string JJE(int index) {
            if (index < 0 || index >= this.sheetIds.e()) {
                return "";
            } else {
                return sheetNames.Y(index);
            }
        }

        public int JJf(int sheet) {
            // These are the last zero-based row and column indexes of a worksheet.
            return 1048575;
        }

        public int JJH(int sheet) {
            return 16383;
        }

        public object pn(int sheet, int row, int column) {
            object result = null;
            return result;
        }

        public void Kw(int sheet, int row, int column, string value) {
        }

        public void Ky(int sheet, int row, int column, int value) {
        }

        public object JJc(object[] args) {
            object result = null;
            return result;
        }

        public void pr(string name, string value, string[] args) {
        }
    }
}
