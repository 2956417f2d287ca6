using System;


namespace rxo220B {
    ///
    /// This class provides the parser for stypes xml file (named xl/styles.xml).
    /// It will fetch "cellXfs" and "numFmts" attributes in this file.
    /// <p>
    /// The file like this:
    /// <?xml version="1.0" encoding="UTF-8" standalone="yes"?>
    /// <styleSheet xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main">
    /// <fonts count="2" x14ac:knownFonts="1">
    ///   <font> <b/> <sz val="11"/> <color theme="1"/> <name val="Calibri"/> <family val="2"/> <scheme val="minor"/> </font>
    ///   <font> <b/> <sz val="18"/> <color theme="4"/> <name val="Bauhaus 93"/> <family val="5"/> <scheme val="minor"/> </font>
    /// </fonts>
    /// <borders count="0" />
    /// <cellStyleXfs count="1">
    ///   <xf numFmtId="0" fontId="0" fillId="0" borderId="0"/>
    /// </cellStyleXfs>
    /// <cellXfs count="14">
    ///   <xf numFmtId="0" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="14" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="165" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="169" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="170" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="164" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="166" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="185" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="167" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="183" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="10" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="184" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="42" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    ///   <xf numFmtId="177" fontId="0" fillId="0" borderId="0" xfId="0" applyNumberFormat="1"/>
    /// </cellXfs>
    /// </styleSheet>
    ///
    internal class fDa : fDC {

        ///
        /// numFmt container
        ///
        private Ron numberFormats = null;

        ///
        /// cellXfs container
        ///
        private RoC cellFormats = null;

        ///
        /// block in StylesParser.
        /// 0 - default style stored in cellXfs.
        /// 1 - local numFmtStencil in numFmts.
        /// 2 - local numFmtStencil in cellXfs.
        ///
        private int block = 0;

        ///
        /// Constructor for StylesParser
        /// @param xlsxManager
        ///
        public fDa(fbu xlsxManager, object objParser) : base(xlsxManager, objParser) {
            this.m.JJd("xl/styles.xml");
            numberFormats = new Ron();
            this.cellFormats = new RoC();
        }

        public override void UB(string name, bool containAttributes) {
            ///
            /// Parse block "cellXfs" and stop in
            ///
            if (name.Equals("cellXfs")) {
                // Block state tells which container a following "numFmt" or "xf" belongs to.
                // Outside both blocks those elements are ignored.
                block = 2;
                return;
            }
            ///
            /// Parse block "numFmts"
            ///
            if (name.Equals("numFmts")) {
                block = 1;
                return;
            }

            ///
            /// Parse "numFmt" in block "numFmts"
            ///
            if (block == 1 && name.Equals("numFmt")) {
                // Custom formats are keyed by their id string.
                numberFormats.S(((object) hkl.VO("numFmtId")), ((object) hkl.VO("formatCode")));
                return;
            }
            ///
            ///            "xf" in block "cellXfs"
            ///            e.g. <xf numFmtId="177" fontId="0" applyNumberFormat="1"/>
            ///
            if (block == 2 && name.Equals("xf")) {
                // xf entries are appended in document order, so the list position is the style
                // index that cells cite in their "s" attribute.
                this.cellFormats.v(((object) hkl.VO("numFmtId")));
            }
        }

        public override void UV(string name, bool containAttributes) {
            ///
            ///            Parse block "cellXfs" and stop in
            ///
            if (name.Equals("cellXfs")) {
                // Leaving either block resets the state, so the "xf" entries of cellStyleXfs are
                // not added to the list.
                block = 0;
                return;
            }
            ///
            ///            Parse block "numFmts"
            ///
            if (name.Equals("numFmts")) {
                block = 0;
                return;
            }
        }

        public string G(int index) {
            string fmtId = (string) this.cellFormats.h(index);
            // A style without numFmtId, or one beyond the list, yields null.
            if (pEG.ry(fmtId)) {
                return null;
            } else {
                // Custom formats defined in numFmts take precedence. Other ids go to fkp,
                // presumably the built-in formats.
                if (numberFormats.ContainsKey(fmtId)) {
                    return (string) numberFormats.D(fmtId);
                } else {
                    return fkp.k(fmtId);
                }
            }
        }
    }
}
