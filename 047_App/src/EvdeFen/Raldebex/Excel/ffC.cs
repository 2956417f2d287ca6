/*
 * Owns one open pDw package and hands out parsers for its parts. Each factory builds a fresh
 * reader over the same package and passes the shared syncRoot, so every parser made here shares
 * one lock object. The package is opened from a path with k or from a stream with C before any
 * parser is made, and N closes and drops it.
 */
namespace EvdeFen.Raldebex.Excel
{
    internal sealed class ffC : pDf
    {
        private pDw package;
        private object syncRoot;
        
        public ffC(object syncRoot)
        {
            this.syncRoot = syncRoot;
            this.package = new pDw(this, syncRoot);
        }

        public void k(string path)
        {
            this.package.my(path);
            this.package.Qx();
        }
        
        public void N()
        {
            if (this.package != null)
            {
                // W runs before Dispose, and nulling the field makes a second N call do nothing.
                this.package.W();
                this.package.Dispose();
                this.package = null;
            }
        }
        
        public fRZ A()
        {
            ffb reader = new ffk(this.package);
            fRZ workbook = new fRZ(reader, this.syncRoot);
            return workbook;
        }
        
        public ffD D(string sheetName, lxi<string> tableParts)
        {
            ffb reader = new ffk(this.package);
            ffD tables = new ffD(reader, this.syncRoot, sheetName, tableParts);
            return tables;
        }

        public ffl S(string sheetNumber)
        {
            // Sheet relationships are found by number, so '3' gives
            // xl/worksheets/_rels/sheet3.xml.rels.
            string relsPath = "xl/worksheets/_rels/sheet" + sheetNumber + ".xml.rels";
            ffb reader = new ffk(this.package);
            ffl relationships = new ffl(reader, this.syncRoot, relsPath);
            return relationships;
        }
        
        public fff e(string partName, ffi handler)
        {
            // Unlike the other factories, this one uses an ffj reader, selects the part here and
            // passes handler on to fff.
            ffb reader = new ffj(this.package);
            reader.JJm(partName);
            fff sheet = new fff(reader, this.syncRoot, handler);
            return sheet;
        }
        
        public ffp l()
        {
            ffb reader = new ffk(this.package);
            ffp sharedStrings = new ffp(reader, this.syncRoot);
            return sharedStrings;
        }
        
        public ffl h()
        {
            ffb reader = new ffk(this.package);
            ffl relationships = new ffl(reader, this.syncRoot);
            return relationships;
        }
        
        public ffo W()
        {
            ffb reader = new ffk(this.package);
            ffo styles = new ffo(reader, this.syncRoot);
            return styles;
        }
        
        public void C(oSR stream)
        {
            this.package.N(stream);
            this.package.Qx();
        }
        
        /// <summary>
        /// Exposes the package object itself, so callers share its open state.
        /// </summary>
        public pDw I()
        {
            pDw result = this.package;
            return result;
        }

        public void Ks(int a, string[] c)
        {  }

        public void Jw(byte[] a, string c, long f, int g)
        {  }

        public void Ko(string[] a, bool[] c)
        {  }

        public void Jm(string a, int c, int f, string g, bool[] i)
        {  }

        public void Kx(int a, bool[] c)
        {  }

        public void nU(int a)
        {  }
    }
}
