using System;


using rxo220B.Utilities;

namespace rxo220B {
    ///
    /// This class provides the parser for the workbook relationships xml file (named
    /// xl/_rels/workbook.xml.rels).
    ///
    internal class fDY : fDC {

        ///
        /// Relationship workbook
        ///
        private Ron relationships = null;

        ///
        /// constructor of the relationships parser
        /// @param xlsxManager
        ///
        public fDY(fbu xlsxManager, object objParser) : base(xlsxManager, objParser) {
            this.m.JJd("xl/_rels/workbook.xml.rels");
            relationships = new Ron();
        }

        public override void UB(string name, bool containAttributes) {
            if (name.Equals("Relationship")) {
                ///
                /// Defination "rid" => "target" in HashMap
                ///
                relationships.S(((object) hkl.VO("Id").ToUpper()), ((object) hkl.VO("Target")));
            }
        }

        ///
        /// To Get sheet target
        /// @param rid 	The sheet rid defined in sheet set in workbook [example - "rId1"]
        /// @return = Value of Target [example - "xl/worksheets/sheet1.xml"]
        /// @throws FastxlsException
        ///
        public string F(string rid) {
            if (relationships.ContainsKey(rid.ToUpper())) {
                string tmpTarget = (string) relationships.D(rid.ToUpper());
                // A leading "/" marks a path from the package root. Other targets are relative to
                // "xl/".
                if (tmpTarget.StartsWith("/")) {
                    return RRR.M(tmpTarget, 1);
                } else {
                    return "xl/" + tmpTarget;
                }
            } else {
                // An unknown relation id raises fkZ 553.
                throw new fkZ(553, "Cannot find the target in workbook.xml.rels: " + rid + ".");
            }
        }
    }
}
