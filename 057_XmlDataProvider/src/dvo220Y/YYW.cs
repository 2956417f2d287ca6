/*
 * Finds the element paths that repeat in an XML stream and reports each one as a one-value
 * repeatelement row. uHx turns the comma-separated options into the object and array switches. The
 * uD override checks each path after base.uD has run, and the up override covers a root that
 * qualifies by itself. EmitRepeatElement sends each row either through emq.Ek or to e.kI. Any
 * exception is stored in v, and both overrides do nothing once v is set.
 */
using System;
using System.Net.Mail;
using System.Net.Mime;
using System.Web;
using System.Data.Common;

namespace dvo220Y {
    internal class YYW : Jdi {
        private bool objectsAsTables=false;
        private bool arraysAsTables=false;
        private egt repeatInfo=new egt();
        protected internal egt u=new egt();
        public YYW(goQ c) : base(c) {
        }
        public override void vu(nRJ<string> c) {
            base.vu(c);
            F.Clear();
            // Each vu call builds a fresh map that puts the repeatelement column at index 0, which
            // is where EmitRepeatElement places its one value.
            repeatInfo=new egt();
            repeatInfo.K("repeatelement",0);
        }
        public void uHx(string c) {
            if(c==null) {
                return;
            }
            // The options are upper-cased first, so "objects,arrays" turns on both switches;
            // unknown entries are ignored.
            string[] options=Jve.Ko(c.ToUpper(),",");
            foreach (  string option in options) {
                if(option.Equals("OBJECTS")) {
                    objectsAsTables=true;
                }
                else if(option.Equals("ARRAYS")) {
                    arraysAsTables=true;
                }
            }
        }
        public override void ky(string c) {
        }
        public override void uD(string uri,string qName,string name,bool empty) {
            string path;
            if(((JdY)this).v==null) {
                try {
                    base.uD(uri,qName,name,empty);
                    if(emh.c(emh.P()-1)>0) {
                        path=eml.ToString();
                        if(emn.ContainsKey(path)||this.arraysAsTables) {
                            EmitRepeatElement(path);
                        }
                    }
                    else if(objectsAsTables&&base.a.Length>0) {
                        EmitRepeatElement(base.a);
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
                    // With objectsAsTables on, a base.a of length zero while emh.P() is 1 reports
                    // the root "/" as a table.
                    if(objectsAsTables&&emh.P()==1) {
                        if(base.a.Length==0) {
                            EmitRepeatElement("/");
                        }
                    }
                }
                catch (System.Exception ex) {
                    ((JdY)this).v=ex;
                }
                base.up(uri,qName,name,empty);
            }
        }
        protected internal override void vq(string c) {
        }
        private void EmitRepeatElement(string path) {
            enZ values=new enZ();
            values.Add(path);
            eWP row=emq.Ey();
            row.Es(true);
            row.Eg(values);
            row.Et(repeatInfo);
            if(e==null) {
                emq.Ek();
            }
            else {
                e.kI(emq);
            }
        }
    }
}
