/*
 * Extends JdL with data-model options: elements under excluded paths are skipped, and id and
 * parent-id columns are added to records. The setters fix generateIds, idColumn, namingMode,
 * delimiter, parentName, dataModel and excludedPaths before parsing. The uD and up overrides keep
 * skipDepth in step so that nothing inside an excluded element reaches the base class. vy hands
 * buffered records to vN, which declares id columns and the naming prefix P before calling
 * base.vN, and fs forces a last vy.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace dvo220Y {
    internal class YeZ : JdL {
        private bool generateIds=true;
        private string idColumn="_id";
        private int namingMode=0;
        private string delimiter=":"; //Column name delimiter
        private string parentName=null;
        private int dataModel=0; // 0 document, 1 flattened documents, 2 relational
        private gMZ<string,string> excludedPaths=null;
        private bool cleared=false;
        /// <summary>
        /// Holds the id column names added so far, each listed once. A() returns this list itself
        /// rather than a copy, and vu empties it.
        /// </summary>
        private nRJ<string> idColumns=new nRJ<string>();
        private nRJ<string> parentIdColumns=new nRJ<string>();
        /// <summary>
        /// Counts the excluded elements that are currently open; while it is above zero, neither
        /// base.uD nor base.up runs.
        /// </summary>
        private int skipDepth=0;
        internal string P="";
        internal string igq=null;
        public YeZ(goQ c) : base(c) {
        }
        public override void vu(nRJ<string> c) {
            base.vu(c);
            if(c.xu()==0) {
                ((Jdi)this).F.Clear();
                cleared=true;
            }
            this.idColumns.Clear();
            // PARENTTABLES naming survives vu only in the flattened-documents model; every other
            // model resets namingMode to 0.
            if(dataModel!=1) {
                namingMode=0;
            }
        }
        public override void fs() {
            eWP row;
            if(base.Q&&base.H.P()&&enj.T()!=null) {
                enj=enj.T();
            }
            vy(true);
            // In the relational model, when E is 0, H.i() is false and H.Q() has entries, one
            // extra row is emitted. Its value list is sized to H.Q() and its column map is H.Q()
            // itself.
            if(dataModel==2&&E==0&&!base.H.i()&&base.H.Q().S()>0) {
                row=emq.Ey();
                row.Es(true);
                row.Eg(new enZ(base.H.Q().S()));
                row.Et(base.H.Q());
                if(base.e==null) {
                    emq.Ek();
                }
                else {
                    base.e.kI(emq);
                }
            }
            base.fs();
        }
        public nRJ<string> A() {
            nRJ<string> c=this.idColumns;
            return c;
        }
        public nRJ<string> Q() {
            nRJ<string> c=parentIdColumns;
            return c;
        }
        public void j(bool c) {
            generateIds=c;
        }
        public void U(string c) {
            if(Jve.Nj(c)) {
                return;
            }
            this.idColumn=c;
        }
        public void b(string c) {
            c=c.ToUpper();
            if(c.Equals("PARENTTABLES")) {
                namingMode=1;
            }
            else {
                namingMode=0;
            }
        }
        public void e(string c) {
            delimiter=c;
        }
        public void L(string c) {
            string path;
            if(Jve.Nj(c)) {
                return;
            }
            path=JdY.T(c,true);
            parentName=egR.F(path,path.LastIndexOf('/')+1);
        }
        public void X(string c) {
            c=c.ToUpper();
            if(c.Equals("RELATIONAL")) {
                dataModel=2;
            }
            else if(c.Equals("FLATTENEDDOCUMENTS")) {
                dataModel=1;
            }
            else {
                dataModel=0;
            }
        }
        public void d(gMZ<string,string> c) {
            // A null or empty map turns exclusion off, because uD tests only for null.
            if(c==null || c.Y() == 0) {
                excludedPaths=null;
                return;
            }
            excludedPaths=c;
        }
        public override void uD(string uri,string qName,string name,bool empty) {
            if(((JdY)this).v==null) {
                try {
                    // Exclusion applies only in the relational model and only while H.P() holds. A
                    // qName with a colon after position 0 has emt built by egR.F from the position
                    // after that colon; any other qName is used whole. For example, qName "item"
                    // with H.U() giving "/root" is looked up as "/root/item".
                    if(excludedPaths!=null && this.dataModel==2 && base.H.P()) {
                        if(qName.IndexOf(':') > 0) {
                            this.emt=egR.F(qName,qName.IndexOf(':') + 1);
                        }
                        else {
                            this.emt=qName;
                        }
                        if(excludedPaths.ContainsKey(base.H.U()+"/"+this.emt)) {
                            this.skipDepth++;
                        }
                    }
                    if(this.skipDepth>0) {
                        return;
                    }
                    base.uD(uri,qName,name,empty);
                }
                catch (System.Exception ex) {
                    ((JdY)this).v=ex;
                }
            }
        }
        public override void up(string uri,string qName,string name,bool empty) {
            if(((JdY)this).v==null) {
                try {
                    // While skipping, the closing name is checked against the same key. Only a
                    // match lowers skipDepth, so nested exclusions with the same name unwind in
                    // pairs. D is set to false and emi.X(0) is called in place of base.up.
                    if(this.skipDepth>0) {
                        if(qName.IndexOf(':') > 0) {
                            this.emt=egR.F(qName,qName.IndexOf(':') + 1);
                        }
                        else {
                            this.emt=qName;
                        }
                        if(excludedPaths.ContainsKey(base.H.U()+"/"+this.emt)) {
                            this.skipDepth--;
                        }
                        ((Jdi)this).D=false;
                        emi.X(0);
                        return;
                    }
                    base.up(uri,qName,name,empty);
                }
                catch (System.Exception ex) {
                    ((JdY)this).v=ex;
                }
            }
        }
        protected internal override void vy(bool force) {
            // Runs when forced, or when enj.T() is null, enj.Q() holds and enj.e() has reached
            // base.M entries. In the relational model with ids on, an enj without Q() but with a
            // non-empty R() goes to vN by itself. Otherwise, when Q() holds, each entry of enj.e()
            // goes through vN. enj.c() follows in either case.
            if(force||(enj.T()==null&&enj.Q()&&enj.e().o()>=base.M)) {
                E=0;
                if(dataModel==2&&generateIds&&!enj.Q()&&!Jve.Nj(enj.R())) {
                    this.vN(enj);
                }
                else if(enj.Q()) {
                    egW<Jde> records=enj.e();
                    for(int i=0; i<records.o(); i++) {
                        this.vN(records.Y(i));
                    }
                }
                enj.c();
            }
        }
        protected internal override void vN(Jde record) {
            int slash;
            string parentIdColumn;
            string column;
            // igq is taken from the first record's R() up to its last slash, and P is what follows
            // igq and that slash. For example, "/root/orders/order" gives igq "/root/orders" and P
            // "order". While igq is cached, each R() must be longer than igq.
            if(namingMode==1) {
                if(igq==null) {
                    slash=record.R().LastIndexOf('/');
                    if(slash>0) {
                        igq=record.R().Substring(0,slash);
                    }
                    else {
                        igq="";
                    }
                }
                P=record.R().Substring(igq.Length+1);
                if(base.Y) {
                    if(P.Equals(JdY.o)) {
                        P=egR.F(igq,igq.LastIndexOf('/')+1);
                    }
                    else if(P.EndsWith("/"+JdY.o)) {
                        P=egR.e(P,0,P.Length-2);
                    }
                }
                // An empty P falls back to "xml". Jve.JF is then given P, "/" and the delimiter,
                // and the delimiter is appended so that P ends with it.
                if(P.Length==0) {
                    P="xml";
                }
                P=Jve.JF(P,"/",delimiter)+delimiter;
            }
            if(generateIds) {
                if(dataModel==2) {
                    // With parentName "orders" and idColumn "_id", the parent column is
                    // "orders_id". Both columns are declared under record.R() with no value.
                    if(!Jve.Nj(parentName)) {
                        parentIdColumn=parentName+this.idColumn;
                        base.H.U(record.R()+"/"+parentIdColumn,parentIdColumn,null);
                        if(!parentIdColumns.Contains(parentIdColumn)) {
                            parentIdColumns.Add(parentIdColumn);
                        }
                    }
                    base.H.U(record.R()+"/"+this.idColumn,this.idColumn,null);
                    if(!this.idColumns.Contains(this.idColumn)) {
                        this.idColumns.Add(this.idColumn);
                    }
                }
                else if(dataModel==1) {
                    // Flattened ids are named per table: P plus idColumn under PARENTTABLES
                    // naming, otherwise the parent element name, the delimiter and idColumn.
                    if(namingMode==1) {
                        column=P+this.idColumn;
                    }
                    else {
                        column=this.ParentElementName(record.R())+delimiter+this.idColumn;
                    }
                    base.H.U(record.R()+"/"+this.idColumn,column,null);
                    if(!this.idColumns.Contains(column)) {
                        this.idColumns.Add(column);
                    }
                }
            }
            base.vN(record);
            if(record.T()==null||record.T().T()==null) {
                igq=null;
            }
            P="";
        }
        protected internal override void D(string path,Jdg column,gMZ<string,int> indexes,gMZ<string,int> counts,gMZ<string,egk> values,int level) {
            int index;
            if(dataModel==2) {
                // A column whose K() is missing from indexes counts as -1. When that index equals
                // Jde.elv and F lists the column, the column is left out.
                index=indexes.ContainsKey(column.K())?indexes.T(column.K()):-1;
                if(index==Jde.elv&&((Jdi)this).F.Contains(column.K())) {
                    return;
                }
            }
            base.D(path,column,indexes,counts,values,level);
        }
        protected internal override void tl(string name,string value) {
            if(namingMode==1) {
                base.H.o(name,P,null,value);
                return;
            }
            base.tl(name,value);
        }
        private string ParentElementName(string path) {
            // When base.Y holds and the last segment equals JdY.o, the segment before it is used;
            // an empty result becomes "xml".
            int slash=path.LastIndexOf('/');
            string name=egR.F(path,slash+1);
            if(base.Y&&name.Equals(JdY.o)) {
                path=egR.e(path,0,slash);
                slash=path.LastIndexOf('/');
                name=egR.F(path,slash+1);
            }
            if(Jve.Nj(name)) {
                return "xml";
            }
            return name;
        }
    }
}
