using System;


using rxo220B.Utilities;

namespace rxo220B {
    ///
    /// 	This class provides the parser for sharedString xml file (named xl/sharedStrings.xml).
    /// The file like this:
    /// <sst count="7" uniqueCount="7" xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main">
    ///  <si><t>Simple string cell</t></si>
    ///  <si><t>Complete Ttutorial</t></si>
    ///  <si><t>SAX</t></si>
    ///  <si><t>DOM</t></si>
    ///  <si><t>SAXMark</t></si>
    ///  <si><t>Developing For Excel using C#</t></si>
    ///  <si><t>SAXMark2007</t></si>
    /// </sst>
    ///
    internal class fDm : fDC {

        ///
        /// Shared String workbook
        ///
        private fGb sharedStrings = null;

        ///
        /// 	Constructor for SharedStringsParser
        ///
        public fDm(fbu xlsxManager, object objParser) : base(xlsxManager, objParser) {
            ///
            /// get entry input stream
            ///
            this.m.JJd("xl/sharedStrings.xml");
            sharedStrings = new fGb();
        }

        public string N(int index) {
            string result = this.sharedStrings.A(index).t;
            return result;
        }

        public string A(int index) {
            string result = this.sharedStrings.A(index).A();
            return result;
        }

        public void l(int index) {
            this.sharedStrings.e(index);
        }

        ///
        /// Pass the start element to the shared string table.
        ///
        /// @param name The element's qname.
        /// @param containAttributes
        /// @throws Exception
        ///
        public override void UB(string name, bool containAttributes) {
            // Every start tag goes to the string table along with the helper, so it can read
            // attributes.
            this.sharedStrings.l(hkl);
            this.sharedStrings.u(name);
            q = true;
        }

        public override void UV(string name, bool containAttributes) {
            this.sharedStrings.l(hkl);
            // At each end tag the collected text goes to the table, and the buffer is cleared for
            // the next element.
            this.sharedStrings.F(name, V.ToString());
            q = false;
            V.Y(0);
        }
    }
}
