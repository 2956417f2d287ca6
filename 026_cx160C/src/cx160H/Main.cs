/*
 * Feeds an XML string to cig, handing this instance over through VB, and turns each uri element
 * found directly under a links root element into one row written to Q. Text arrives in Sq and
 * builds up in text, which every start tag clears, while path tracks the current element chain by
 * local name. Failures inside the callbacks are only stored in error, and i raises them once VW
 * returns. Two classes that only hold fields follow.
 */
namespace cx160H {
    using cx.wBC;

    internal class wIy : wIh, al {
        internal wya Q;
        internal aw cig = new aw();
        private string text = "";
        private string path = "";
        private System.Exception error = null;

        public wIy(wya c) {
            Q = c;
        }

        //*
        //* Parse the XML resource.
        //* 
        public void i(string xml) {
            // VB, Vf and VO are called on cig before VW receives the xml, and VB is given this
            // instance, whose n, k and Sq then build the rows.
            cig.VB(this);
            cig.Vf(false);
            cig.VO(false);
            cig.VW(xml);
            // Sq, WriteColumn and WriteRow catch their exceptions into error, which surfaces here:
            // a wyo is rethrown unchanged, and anything else is wrapped in a wyo with code "xml"
            // and the text from wml.FU.
            if (error != null) {
                if (error is wyo) {
                    throw error;
                }
                throw new wyo("xml", wml.FU(error));
            }
        }

        //*
        //* Process all bytes that are read.
        //* 
        public void Sq(byte[] data) {
            try {
                // Once error is set, or text is null, incoming bytes are ignored. Otherwise they
                // are decoded with cid and appended, so one element's text can span several calls.
                // A failure clears text and records the exception.
                if (error == null && text != null) {
                    text += wml.IQ(wml.oG(data, cid));
                }
            } catch (System.Exception ex) {
                text = "";
                error = ex;
            }
        }

        public void VP(string text) {
        }

        public void Vx(string text) {
        }

        public void lJ(int number, string text) {
        }

        public void lU(string text, string[] values) {
        }

        public void Vd(string text) {
        }

        public void VS(string text) {
        }

        public void VV(string text) {
        }

        public void lW(string first, string second) {
        }

        public void lq(string first, string second) {
        }

        //*
        //* Register the start of element.
        //* 
        public void n(string uri, string localName, string name, bool empty) {
            // Each start tag appends '/' plus its name without prefix and clears text, so for
            // <links><uri> path reads "/links/uri" and text holds only what follows the last
            // opened element.
            path = path + "/" + StripPrefix(name);
            text = "";
        }

        //*
        //*  Register end of element
        //* 
        public void k(string uri, string localName, string name, bool empty) {
            // path is cut back at its last '/' before the test, so a uri closing directly under
            // the links root sees "/links". Its text becomes column "links:uri#" and the row is
            // written at once, giving one row per uri.
            path = wUo.F(path, 0, path.LastIndexOf('/'));
            if (path.Equals("/links") && name.Equals("uri")) {
                WriteColumn("links", name, text);
                WriteRow();
            }
        }

        //*
        //* Handle collected oData
        //* 
        private void WriteColumn(string prefix, string name, string columnValue) {
            // Nothing is written after a failure. An empty prefix gives the key "name#", and any
            // other prefix gives "prefix:name#", after the name has lost its prefix and passed
            // through wml.IY.
            try {
                if (error == null) {
                    name = StripPrefix(name);
                    name = wml.IY(name);
                    if (wml.IK(prefix)) {
                        Q.xO(name + "#", columnValue);
                    } else {
                        Q.xO(prefix + ":" + name + "#", columnValue);
                    }
                }
            } catch (System.Exception ex) {
                error = ex;
            }
        }

        //*
        //* Write a collected oData page.
        //* 
        private void WriteRow() {
            // Q.BA runs only while no failure is recorded, and its exception is kept in error.
            try {
                if (error == null) {
                    Q.BA();
                }
            } catch (System.Exception ex) {
                error = ex;
            }
        }

        //*
        //*  Handle xmlns issue.
        //* 
        private string StripPrefix(string name) {
            // wUo.i is given the position just past the first ':', and names without ':' are
            // returned unchanged.
            string result;
            if (name.IndexOf(':') != -1) {
                result = wUo.i(name, name.IndexOf(':') + 1);
            } else {
                result = name;
            }
            return result;
        }
    }

    /// <summary>
    /// Holds three public strings, each starting empty.
    /// </summary>
    internal sealed class wIr {
        public string Q = "";
        public string a = "";
        public string B = "";

        public wIr() {
        }
    }

    /// <summary>
    /// Holds two public strings that start empty and a wUp created with the object.
    /// </summary>
    internal sealed class wIf {
        public string n = "";
        public string q = "";
        public wUp cij = new wUp();

        public wIf() {
        }
    }
}
