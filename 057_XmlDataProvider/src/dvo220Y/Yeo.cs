/*
 * Extends Jdc to generate id values while reading: a root id, sequential ids for each table in the
 * flattened model, and row ids plus parent ids in the relational model. Setters fix generateIds,
 * idColumn, parentXPath and parentName, dataModel and delimiter. The uD override then writes id
 * columns through base.H.U after base.uD runs. K() exports the counters and uHa loads them back,
 * so numbering can continue where an earlier reader stopped. Exceptions in the overrides are
 * stored in v, and the overrides do nothing after that.
 */
using System;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace dvo220Y {
    internal class Yeo : Jdc {
        private bool generateIds=true;
        private string idColumn="_id";
        private string parentXPath="";
        private string parentName=null;
        private int dataModel=0; // 0 document, 1 flattened documents, 2 relational
        private string delimiter=":";
        /// <summary>
        /// tableCounts[i] is the last id given out for table i, and tableNames[i] is that table's
        /// id column name. tableIndexes maps a table's H.U() key to i. Slot 0 is the root in both
        /// models, and slot 1 holds the relational rows.
        /// </summary>
        private int[] tableCounts=new int[12];
        private string[] tableNames=new string[12];
        private gMZ<string,int> tableIndexes=new gMZ<string,int>();
        public Yeo(goQ c) : base(c) {
        }
        public override void vu(nRJ<string> c) {
            base.vu(c);
        }
        public void uHx(bool c) {
            this.generateIds=c;
        }
        public void uHI(string c) {
            if(Jve.Nj(c)) {
                return;
            }
            this.idColumn=c;
        }
        public void uHJ(string c) {
            if(Jve.Nj(c)) {
                return;
            }
            // An empty argument leaves both fields unchanged; otherwise parentName comes from
            // egR.F after the last slash of the JdY.T result.
            parentXPath=JdY.T(c,true);
            this.parentName=egR.F(parentXPath,parentXPath.LastIndexOf('/') +1);
        }
        public void uHM(string c) {
            c=c.ToUpper();
            if(c.ToUpper().Equals("RELATIONAL")) {
                this.dataModel=2;
            }
            else if(c.ToUpper().Equals("FLATTENEDDOCUMENTS")) {
                this.dataModel=1;
            }
            else {
                this.dataModel=0;
            }
        }
        public void uHw(string c) {
            this.delimiter=c;
        }
        /// <summary>
        /// Returns null when ids are off or in the document model. Relational state needs only the
        /// counts, while flattened state also needs the names and the index map.
        /// </summary>
        public Jca K() {
            if(!generateIds) {
                return null;
            }
            if(this.dataModel==2) {
                return new Jca(tableCounts,null,null);
            }
            if(this.dataModel==1) {
                return new Jca(tableCounts,tableNames,tableIndexes);
            }
            return null;
        }
        /// <summary>
        /// Takes the arrays and map from c by reference rather than copying them.
        /// </summary>
        public void uHa(Jca c) {
            if(!generateIds) {
                return;
            }
            if(this.dataModel==2) {
                tableCounts=c.H;
                return;
            }
            if(this.dataModel==1) {
                tableCounts=c.H;
                tableNames=c.dxf;
                tableIndexes=c.dxg;
            }
        }
        public override void ky(string c) {
            if(((JdY)this).v==null) {
                try {
                    base.ky(c);
                }
                catch (System.Exception ex) {
                    ((JdY)this).v=ex;
                }
            }
        }
        public override void uD(string uri,string qName,string name,bool empty) {
            string path;
            string parentPath;
            string parentIdPath;
            int index;
            if(((JdY)this).v==null) {
                try {
                    base.uD(uri,qName,name,empty);
                    // Before H.P() holds, only the relational parent counter moves: it rises each
                    // time eml equals parentXPath.
                    if(!base.H.P()) {
                        if(this.dataModel==2 && eml.ToString().Equals(parentXPath)) {
                            tableCounts[0]++;
                        }
                        return;
                    }
                    if(generateIds) {
                        // The first call with Q set and no root id yet writes "/"+idColumn with
                        // value "1". The column name comes from emd when it maps that path,
                        // otherwise it is "xml"+delimiter+idColumn, such as "xml:_id". The
                        // flattened model also registers table 0 under H.U().
                        if(this.Q && tableCounts[0]<=0) {
                            if(this.dataModel==1) {
                                if(!tableIndexes.ContainsKey(base.H.U())) {
                                    tableIndexes.fH(base.H.U(),0);
                                    tableNames[0]="xml"+delimiter+this.idColumn;
                                }
                                tableCounts[0]=1;
                            }
                            else {
                                tableCounts[0]=1;
                            }
                            path="/"+this.idColumn;
                            if(emd.ContainsKey(path)) {
                                base.H.U(path,(string)emd.T(path),"1");
                            }
                            else {
                                base.H.U(path,"xml"+delimiter+this.idColumn,"1");
                            }
                        }
                        else if(this.dataModel==2) {
                            // Requires U.Y() to equal the length of H.U(). The parent id is the
                            // current tableCounts[0], and the row id is the running
                            // tableCounts[1]. For example, the third row overall, inside the
                            // second parent element, gets _id from 3 and, with parentName
                            // "orders", orders_id from 2, both through Jve.Nd. emd supplies the
                            // column name when it maps the path.
                            if(base.H.P()&&U.Y()==base.H.U().Length) {
                                parentPath=U.ToString();
                                if(!Jve.Nj(this.parentName)) {
                                    parentIdPath=parentPath+"/"+this.parentName+this.idColumn;
                                    if(emd.ContainsKey(parentIdPath)) {
                                        base.H.U(parentIdPath,(string)emd.T(parentIdPath),Jve.Nd(tableCounts[0]));
                                    }
                                    else {
                                        base.H.U(parentIdPath,this.parentName+this.idColumn,Jve.Nd(tableCounts[0]));
                                    }
                                }
                                tableCounts[1]++;
                                path=parentPath+"/"+this.idColumn;
                                if(emd.ContainsKey(path)) {
                                    base.H.U(path,(string)emd.T(path),Jve.Nd(tableCounts[1]));
                                    return;
                                }
                                base.H.U(path,this.idColumn,Jve.Nd(tableCounts[1]));
                                return;
                            }
                        }
                        else if(this.dataModel==1&&U.Y()==base.H.U().Length) {
                            if(!tableIndexes.ContainsKey(base.H.U())) {
                                index=tableIndexes.Y();
                                tableIndexes.fH(base.H.U(),index);
                                // The arrays start with 12 slots, so registering index 12 triggers
                                // GrowTables.
                                if(index >= tableCounts.Length) {
                                    GrowTables();
                                }
                                tableCounts[index]=0;
                                tableNames[index]=base.H.U().Substring(base.H.U().LastIndexOf('/')+1)+delimiter+this.idColumn;
                            }
                            else {
                                index=tableIndexes.T(base.H.U());
                            }
                            tableCounts[index]++;
                            path=U.ToString()+"/"+this.idColumn;
                            if(emd.ContainsKey(path)) {
                                base.H.U(path,(string)emd.T(path),Jve.Nd(tableCounts[index]));
                                return;
                            }
                            base.H.U(path,tableNames[index],Jve.Nd(tableCounts[index]));
                            return;
                        }
                    }
                }
                catch (System.Exception ex) {
                    ((JdY)this).v=ex;
                }
            }
        }
        public override void up(string uri,string qName,string name,bool empty) {
            if(((JdY)this).v==null) {
                try {
                    base.up(uri,qName,name,empty);
                }
                catch (System.Exception ex) {
                    ((JdY)this).v=ex;
                }
            }
        }
        private void GrowTables() {
            // Doubles both arrays, for example from 12 to 24 slots. It copies the entries below
            // tableIndexes.Y()-1, the index uD has just registered and sets itself right after
            // this call.
            int size=tableCounts.Length*2;
            int[] counts=new int[size];
            string[] names=new string[size];
            for(int i=0; i<tableIndexes.Y()-1; i++) {
                counts[i]=tableCounts[i];
                names[i]=tableNames[i];
            }
            tableCounts=counts;
            tableNames=names;
        }
        /// <summary>
        /// Finds the position of column c in H.Q() and returns that entry of H.d(), or that entry's
        /// first value when it is an enZ. Returns null when c is unknown, H.d() is empty or the
        /// position is out of range.
        /// </summary>
        public string uHE(string c) {
            if(base.H.Q().ContainsKey(c)) {
                enZ values=base.H.d();
                if(values.Y()>0) {
                    int index=(int)base.H.Q().T(c);
                    if(index<values.Y()) {
                        if(values.EI(index) is enZ) {
                            return (string)((enZ)values.EI(index)).EI(0);
                        }
                        return (string)values.EI(index);
                    }
                }
            }
            return null;
        }
    }
}
