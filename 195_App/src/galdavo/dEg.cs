/*
 * Runs an INFER query for a bucket, with optional scope and collection, and turns the answer into
 * schema rows, child table rows or both, as the "mode" setting says. Response bytes go through a
 * decoder into a JSON reader that calls back Er, Ea and EF here. A small state machine picks out
 * each "Flavor" value and each "properties" object, and each "properties" object is handed to a
 * fresh InferPropertiesParser. After each flavor is finished, its columns, types and child tables
 * are added to parallel lists. rs then picks one flavor, all of them, or one per group value and
 * writes the rows through the context.
 */
using System;
using System.Globalization;
using System.Data.Sql;
using System.Data.SqlTypes;

namespace galdavo {
    class dEg : dEF, galdavo.SP, galdavo.IW, galdavo.dc, galdavo.mu {
        private dIE schemaColumns = null;
        private dIE childTableColumns = null;
        private string childSeparator;
        private string periodsSeparator;
        private bool flattenObjects;
        private int flattenArrays;
        private bool ignoreChildAggregates;
        private bool numericStrings;
        private InferPropertiesParser flavorParser;
        private Im jsonParser;
        private xd decoder;
        /// <summary>
        /// States: 1 is at the top level, 2 awaits a Flavor value, 3 is inside "properties", 4 is
        /// inside "errors", 5 awaits an error "msg" value and 6 follows an error.
        /// </summary>
        private int state;
        private bool allFlavors;
        private bool schemaMode;
        private bool childTablesMode;
        /// <summary>
        /// The grouped branches read flavors, columnTypes, columnPaths and childTables at the same
        /// index. So they depend on each flavor adding one entry to every list, in the same order.
        /// </summary>
        private bOy<bOy<dEz>> flavors;
        private bOy<IOF<string, string>> columnTypes;
        private bOy<IOF<string, string>> columnPaths;
        private bOy<IOF<string, dEK>> childTables;
        public string mq() {
            string rv = "";
            return rv;
        }
        public void rs(ISW context) {
            w(context);
            o("Infer","bucket");
            o("Infer","mode");
            ignoreChildAggregates = xF.NV((string)context.yU("IgnoreChildAggregates"), false);
            allFlavors = xF.NV((string)context.yU("allflavors"), false);
            numericStrings = xF.NV((string)context.yU("NumericStrings"), true);
            // The "mode" value is lowered and split on commas, so "Schema,Child_Tables" turns on
            // both outputs; any other entries are ignored.
            string[] modes = xF.xW(((string)context.yU("mode")).ToLower(),',');
            schemaMode = false;
            childTablesMode = false;
            foreach (string mode in modes) {
                if(mode.Equals("schema")) {
                    schemaMode=true;
                }
                if(mode.Equals("child_tables")) {
                    childTablesMode=true;
                }
            }
            // Data flows from v to the decoder, then through D to jsonParser, which then raises
            // the Er, Ea and EF events on this object.
            decoder = new xd("UTF-8",this);
            jsonParser=new Im();
            jsonParser.j(this);
            jsonParser.c(false);
            jsonParser.o(false);
            // The bracket option makes "{", "[", "}" and "]" arrive as names, and the nested
            // parsers rely on them.
            jsonParser.u("FireEventsOnBrackets=True");
            jsonParser.u("CacheContent=false");
            state=1;
            this.flavors=new bOy<bOy<dEz>>();
            this.columnTypes=new bOy<IOF<string,string>>();
            this.columnPaths=new bOy<IOF<string,string>>();
            this.childTables=new bOy<IOF<string,dEK>>();
            flattenObjects = xF.NV((string)context.yU("FlattenObjects"),true);
            flattenArrays = xF.NG(context.yU("FlattenArrays"), 0);
            childSeparator = (string)context.yU("ChildSeparator");
            periodsSeparator = (string)context.yU("PeriodsSeparator");
            // The keys stored here as 0 to 6 match the order of the values each schema row adds in
            // AddSchemaRows.
            this.schemaColumns = new dIE();
            this.schemaColumns.H((object)"@isschema",0);
            this.schemaColumns.H((object)dEF.b,1);
            this.schemaColumns.H((object)dEF.H,2);
            this.schemaColumns.H((object)"ColumnName",3);
            this.schemaColumns.H((object)"DataTypeName",4);
            this.schemaColumns.H((object)dEF.r,5);
            this.schemaColumns.H((object)dEF.dfu,6);
            // The keys stored here as 0 to 5 match the order of the values each child table row
            // adds in AddChildTableRows.
            this.childTableColumns = new dIE();
            this.childTableColumns.H((object)dEF.T,0);
            this.childTableColumns.H((object)dEF.b,1);
            this.childTableColumns.H((object)dEF.H,2);
            this.childTableColumns.H((object)dEF.W,3);
            this.childTableColumns.H((object)dEF.r,4);
            this.childTableColumns.H((object)dEF.x,5);
            string bucket = (string)context.yU("bucket");
            string scope = (string)context.yU("scope");
            string collection = (string)context.yU("collection");

            ddI sb = new ddI();
            // Example: bucket "b", scope "s", a sample size of "1000", "5" sample values and a
            // similarity metric of "0.6" give INFER `b`.`s` WITH
            // {"sample_size":1000,"num_sample_values":5,"similarity_metric":0.6}.
            sb.sF("INFER `").sF(EscapeIdentifier(bucket)).sF("`");
            if (!xF.xu(scope)) {
                sb.sF(".`").sF(EscapeIdentifier(scope)).sF("`");
            }
            if (!xF.xu(collection)) {
                sb.sF(".`").sF(EscapeIdentifier(collection)).sF("`");
            }
            sb.sF(" WITH {\"sample_size\":").sF(FormatNumericOption("InferSampleSize", (string)context.yU("InferSampleSize"))).sF(",");
            sb.sF("\"num_sample_values\":").sF(FormatNumericOption("InferNumSampleValues", (string)context.yU("InferNumSampleValues"))).sF(",");
            sb.sF("\"similarity_metric\":").sF(FormatNumericOption("InferSimilarityMetric", (string)context.yU("InferSimilarityMetric"))).sF("}");
            string query = sb.ToString();
            // An Fm whose message says the keyspace holds no documents, or that no random entry
            // could be read, ends rs quietly with no rows. Any other Fm is rethrown.
            try {
                this.R(query, this);
            } catch (Fm ex) {
                string msg = ex.Message;
                if (msg.Contains("has no documents") || msg.Contains("No documents found")) {
                    return;
                }
                if(msg.Contains("Error getting random entry from keyspace")) {
                    return;
                }
                throw;
            }
            // groupBy comes from all collected flavors; when it is null, the ungrouped branches
            // below apply.
            string groupBy = dEz.u(this.flavors);
            if (schemaMode) {
                AddSchemaRows(context,groupBy);
            }
            if (childTablesMode) {
                this.AddChildTableRows(context,groupBy);
            }
        }
        /// <summary>
        /// Doubles each backtick, so "a`b" becomes "a``b" inside the quoted identifier; null is
        /// returned as null.
        /// </summary>
        private static string EscapeIdentifier(string name) {
            return name == null ? name : name.Replace("`", "``");
        }
        /// <summary>
        /// Parses with the invariant culture and rejects null, unparsable, NaN and infinite values.
        /// Otherwise it writes the number back in round-trip form, so " 1e3 " becomes "1000".
        /// </summary>
        private static string FormatNumericOption(string option, string value) {
            double number;
            if (value == null || !double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || double.IsNaN(number) || double.IsInfinity(number)) {
                throw new Fm("Couchbase", "Invalid numeric value for " + option + ": [" + value + "]");
            }
            return number.ToString("R", CultureInfo.InvariantCulture);
        }
        private string[] GetColumnNames(IOF<string,string> map) {
            string[] rv = xF.xM<string>(map);
            return rv;
        }
        private string[] GetChildTableNames(IOF<string,dEK> map) {
            string[] rv = xF.xM<dEK>(map);
            return rv;
        }
        /// <summary>
        /// With allFlavors, every flavor's columns are written. Without it and with no groupBy,
        /// only the first flavor's columns are written, and nothing is written when there are none.
        /// With a groupBy, one flavor per distinct group value is written. A column with no
        /// recorded shape gets an empty path value.
        /// </summary>
        private void AddSchemaRows(ISW context, string groupBy) {
            int i;
            if (this.allFlavors) {
                for(i=0;i<this.columnTypes.ty();i++) { 
                    IOF<string, string> types = this.columnTypes.lG(i);
                    IOF<string, string> paths = this.columnPaths.lG(i);
                    string[] names = this.GetColumnNames(types);
                    foreach (string name in names) {
                        dIF row = new dIF();
                        row.Add("true");
                        row.Add("");
                        row.Add("");
                        row.Add(name);
                        row.Add(types.N(name));
                        if (paths.ContainsKey(name)) {
                            row.Add((string)paths.N(name));
                        }
                        else {
                            row.Add((string)"");
                        }
                        row.Add(name);
                        dJu record;
                        record=context.sq();
                        record.Wq(true);
                        record.Wy(this.schemaColumns);
                        record.WW(row);
                        context.ss();
                    }
                }
            }
            else if(groupBy==null && this.columnTypes.ty()>0) {
                IOF<string,string> types=this.columnTypes.lG(0);
                IOF<string,string> paths=this.columnPaths.lG(0);
                string[] names=this.GetColumnNames(types);
                foreach (string name in names) {
                    dIF row=new dIF();
                    row.Add("true");
                    row.Add("");
                    row.Add("");
                    row.Add(name);
                    row.Add(types.N(name));
                    if(paths.ContainsKey(name)) {
                        row.Add((string)paths.N(name));
                    } else {
                        row.Add((string)"");
                    }
                    row.Add(name);
                    dJu record;
                    record=context.sq();
                    record.Wq(true);
                    record.Wy(this.schemaColumns);
                    record.WW(row);
                    context.ss();
                } 
            } else if (groupBy!=null){
                // The map keeps the first flavor for each group value. Later flavors with the same
                // value, and flavors where dEz.w gives null, are skipped.
                IOF<string,dEz> map=new IOF<string,dEz>();
                for(i=0;i<this.flavors.ty();i++) {
                    bOy<dEz> flavor=this.flavors.lG(i);
                    var groupValue=dEz.w(flavor,groupBy);
                    if(groupValue==null) {
                        continue;
                    }
                    if(map.ContainsKey(groupValue.w())) {
                        continue;
                    }
                    map.d(groupValue.w(),groupValue);
                    IOF<string,string> types = this.columnTypes.lG(i);
                    IOF<string,string> paths = this.columnPaths.lG(i);
                    string[] names=this.GetColumnNames(types);
                    foreach(string name in names) {
                        dIF row = new dIF();
                        row.Add("true");
                        row.Add(dEF.L(groupValue.ToString()));
                        row.Add(groupValue.w());
                        row.Add(name);
                        row.Add(types.N(name));
                        if(paths.ContainsKey(name)) {
                            row.Add((string)paths.N(name));
                        } else {
                            row.Add((string)"");
                        }
                        row.Add(name);
                        dJu record;
                        record=context.sq();
                        record.Wq(true);
                        record.Wy(this.schemaColumns);
                        record.WW(row);
                        context.ss();
                    }
                }
            }
        }
        /// <summary>
        /// Chooses flavors by the same three rules as AddSchemaRows, but writes each flavor's child
        /// tables instead of its columns.
        /// </summary>
        private void AddChildTableRows(ISW context, string groupBy) {
            int i;
            if (this.allFlavors) {
                for(i=0;i<this.childTables.ty();i++) { 
                    IOF<string, dEK> tables = this.childTables.lG(i);
                    string[] names = this.GetChildTableNames(tables);
                    foreach (string name in names) {
                        dEK table = tables.N(name);
                        dIF row = new dIF();
                        row.Add("true");
                        row.Add("");
                        row.Add("");
                        row.Add(table.K);
                        row.Add(table.E);
                        // The F flag set by AddChildTable is written as the text "true" or
                        // "false".
                        row.Add(table.F ? "true" : "false");
                        dJu record;
                        record=context.sq();
                        record.Wq(true);
                        record.Wy(this.childTableColumns);
                        record.WW(row);
                        context.ss();
                    }
                }
            }
            else if(groupBy==null && this.childTables.ty()>0) {
                IOF<string,dEK> tables=this.childTables.lG(0);
                string[] names=this.GetChildTableNames(tables);
                foreach (string name in names) {
                    dEK table = tables.N(name);
                    dIF row=new dIF();
                    row.Add("true");
                    row.Add("");
                    row.Add("");
                    row.Add(table.K);
                    row.Add(table.E);
                    row.Add(table.F ? "true" : "false");
                    dJu record;
                    record=context.sq();
                    record.Wq(true);
                    record.Wy(this.childTableColumns);
                    record.WW(row);
                    context.ss();
                } 
            } else if (groupBy!=null){
                IOF<string,dEz> map=new IOF<string,dEz>();
                for(i=0;i<this.flavors.ty();i++) {
                    bOy<dEz> flavor=this.flavors.lG(i);
                    var groupValue=dEz.w(flavor,groupBy);
                    if(groupValue==null) {
                        continue;
                    }
                    if(map.ContainsKey(groupValue.w())) {
                        continue;
                    }
                    map.d(groupValue.w(),groupValue);
                    IOF<string, dEK> tables = this.childTables.lG(i);
                    string[] names = this.GetChildTableNames(tables);
                    foreach (string name in names) {
                        dEK table = tables.N(name);
                        dIF row = new dIF();
                        row.Add("true");
                        row.Add(dEF.L(groupValue.ToString()));
                        row.Add(groupValue.w());
                        row.Add(table.K);
                        row.Add(table.E);
                        row.Add(table.F ? "true" : "false");
                        dJu record;
                        record=context.sq();
                        record.Wq(true);
                        record.Wy(this.childTableColumns);
                        record.WW(row);
                        context.ss();
                    }
                }
            }
        }
        /// <summary>
        /// Only kind 1 reaches the decoder. A decoding exception is stored in f instead of being
        /// thrown, and f keeps the first failure.
        /// </summary>
        public void v(int kind, byte[] data, int offset, int length) {
            if(kind==1) {
                try {
                    decoder.w(data,offset,length);
                } catch (System.Exception ex) {
                    if(f==null) {
                        f=new Fm("Couchbase","Failure when decoding server response: "+xF.Pi(ex));
                    }
                }
            }
        }
        /// <summary>
        /// Top-level keys choose what follows. "Flavor" awaits its value, "properties" starts a new
        /// parser, and "errors" watches for "msg".
        /// </summary>
        public void Er(string s) {
            switch (state) {
                case 1:
                    if (s.Equals("Flavor")) {
                        state = 2;
                    } else if (s.Equals("properties")) {
                        // Each "properties" object gets a new parser, so no column or table data
                        // carries over between flavors.
                        flavorParser = new InferPropertiesParser(periodsSeparator, childSeparator, flattenObjects, flattenArrays, ignoreChildAggregates, numericStrings);
                        state = 3;
                    } else if (s.Equals("errors")) {
                        state = 4;
                    }
                    break;
                case 3:
                    flavorParser.Er(s);
                    break;
                case 4:
                    if (s.Equals("msg")) {
                        state = 5;
                    }
                    break;
            }
        }
        public void Ea(string s) {
            switch (state) {
                case 3:
                    flavorParser.Ea(s);
                    // Finish must run before the getters, so that default types and shapes are in
                    // place when the results are added to the lists.
                    if(flavorParser.IsDone()) {
                        flavorParser.Finish();
                        columnPaths.Add(flavorParser.GetColumnPaths());
                        columnTypes.Add(flavorParser.GetColumnTypes());
                        childTables.Add(flavorParser.GetChildTables());
                        flavorParser = null;
                        state=1;
                    }
                    break;
            }
        }
        /// <summary>
        /// In state 2 the Flavor value is added to flavors. In state 5 the first error message is
        /// kept in f, and state 6 then matches no case, so later events are ignored.
        /// </summary>
        public void EF(string s) {
            switch(state) {
                case 2:
                    flavors.Add(dEz.j(s));
                    state=1;
                    break;
                case 3:
                    flavorParser.EF(s);
                    break;
                case 5:
                    state=6;
                    if(f==null) {
                        f=new Fm("Couchbase","Error recevied from server: "+s);
                    }
                    break;
            }
        }
        public void Ea(string name, string value) {
            // Records an Fm when a header that xF.No matches with "content-type" does not mention
            // "json"; an earlier error already in f is kept.
            if(xF.No(name,"content-type") && !value.Contains("json")) {
                if(f==null) {
                    f=new Fm("Couchbase","Invalid JSON markup. Expected json, but instead found ["+value+"]");
                }
            }
        }
        public void EE(int code, string message) {
            // A non-zero code becomes an Fm named by that code, unless an error is already stored.
            if(code!=0 && f==null) {
                f=new Fm(""+code,message);
            }
        }
        public void EF(int code, string message) {
        }
        public void Ev(string text) {
        }
        public void En(string text) {
        }
        public void D() {
        }
        public void i() {
        }
        public void EK(int code, string message) {
        }
        public void q(string text, int code, string message) {
        }
        public void J(int code) {
        }
        public void y(int code, string text, string message) {
        }
        public void Ev(string text, bool[] flags) {
        }
        public void F(string first, string second, string third, string fourth, string fifth, bool flag) {
        }
        public void v(byte[] data, string first, string second, string third, bool[] flags) {
        }
        public void Z(string text) {
        }
        public void EK(int code) {
        }
        public void W(string text, int code, string message) {
        }
        public void D(char[] buffer, int offset, int count) {
            // Decoded characters go straight to jsonParser, which raises the events handled above.
            jsonParser.b(buffer, offset, count);
        }
    }
}
