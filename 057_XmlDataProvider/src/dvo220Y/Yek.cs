/*
 * Decides which repeat-element paths become tables and writes one config row for each chosen path.
 * CC reads RowScanDepth and DataModel, sets up a YYW scanner with vv(this) and runs rB. It then
 * filters the paths collected in g according to the data model. kI receives rows carrying a
 * repeatelement value, counts them in p and collects the distinct paths in g.
 */
using System;
using System.Net.Mail;
using System.Net.Mime;
using System.Web;
using System.Data.Common;

namespace dvo220Y {
    internal class Yek : YeL, JZZ, Jcb {
        public string Cq() {
            string c = "";
            return c;
        }
        public void CC(goQ config) {
            // RowScanDepth defaults to 100. DataModel defaults to DOCUMENT and is matched
            // upper-cased; any other value is rejected with Jsn.
            this.K = Jve.eD(config.av("RowScanDepth"),100);
            string model = Jve.eF(config.av("DataModel"),"DOCUMENT").ToUpper();
            if (model.Equals("DOCUMENT")) {
                j=0;
            } else if (model.Equals("FLATTENEDDOCUMENTS")) {
                j=1;
            } else if (model.Equals("RELATIONAL")) {
                j=2;
            } else {
                throw new Jsn("JSONStreamTablesParser","Invalid DataModel specified: "+model);
            }
            ifu=new YYW(config);
            ifu.vv(this);
            ((YYW)ifu).uHx(Jve.eF(config.av("tableidentificationoptions"),""));
            egt resultPaths=new egt();
            if (!Jve.Nj(config.av("resultcodexpath"))) {
                resultPaths.K(config.av("resultcodexpath"),"resultcodexpath");
            }
            if (!Jve.Nj(config.av("resultsuccesscode"))) {
                resultPaths.K(config.av("resultsuccesscode"),"resultsuccesscode");
            }
            if (!Jve.Nj(config.av("errormsgxpath"))) {
                resultPaths.K(config.av("errormsgxpath"),"errormsgxpath");
            }
            ifu.vf("");
            rB(config,config.kD("uri",0));
            // An exception stored in ifw is thrown before any row is written.
            if (ifw!=null) {
                throw ifw;
            }
            // When no path was found, "/" is used, so g is never empty below and paths[0] exists.
            if (this.g.xu()==0) {
                this.g.Add("/");
            }
            if (j==0) {
                // Skip repeat elements that lie under one that is already selected.
                string[] paths=this.g.i(typeof(string));
                paths=Jve.SB(paths);
                nRJ<string> selected=new nRJ<string>();
                // For example, with "/a/b" kept, "/a/b/c" is dropped but "/a/bc" is kept. paths[0]
                // is written here and then matches itself in the loop, so it appears only once.
                selected.Add(paths[0]);
                eWP row=config.Ey();
                row.EH("*");
                row.vC("repeatelement",paths[0]);
                config.Ek();
                foreach (  string path in paths) {
                    bool isNew=true;
                    egL<string> selectedPaths=selected.S();
                    try {
                        while (selectedPaths.MoveNext()) {
                            if (path.Equals(selectedPaths.Current) || path.StartsWith(selectedPaths.Current.EndsWith("/") ? selectedPaths.Current : selectedPaths.Current + "/")) {
                                isNew=false;
                                break;
                            }
                        }
                    } finally {
                        if (selectedPaths!=null) {
                            ((IDisposable)selectedPaths).Dispose();
                        }
                    }
                    if (isNew) {
                        row=config.Ey();
                        row.EH("*");
                        row.vC("repeatelement",path);
                        config.Ek();
                        selected.Add(path);
                    }
                }
            } else {
                // The other models write every collected path, in the order kI added it to g.
                int index=0;
                for (; index<this.g.xu(); index++) {
                    eWP row=config.Ey();
                    row.EH("*");
                    row.vC("repeatelement",this.g.lq(index));
                    config.Ek();
                }
            }
        }
        public void kI(goQ config) {
            p++;
            // K caps the rows scanned: once p passes K, uus() is called and each later call
            // returns early. A K of 0 or less removes the cap.
            if (K>0&&p>K) {
                uus();
                return;
            }
            string repeatElement=config.Ey().aa("repeatelement");
            if (!this.g.Contains(repeatElement)) {
                this.g.Add(repeatElement);
                if (this.g.xu()>100000) {
                    uus();
                    throw new Jsn("XmlTables","Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
                }   // protect from creating overly many tables
            }
        }
        /// <summary>
        /// K is the RowScanDepth cap, and j is the data model (0 document, 1 flattened documents, 2
        /// relational).
        /// </summary>
        internal int K=0;
        internal int j=0;
        internal nRJ<string> g=new nRJ<string>();
        internal int p=0; // count of repeat elements found this time

    }
}
