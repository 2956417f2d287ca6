/*
 * Serves item data over SOAP. Tis gathers items or one fault, and Gt then writes a single envelope
 * holding either a response element with one Item per gathered item or a server fault, and sends
 * it to the context's writer. Tih stores a list of items in cache tables, with entry 0 as meta and
 * later entries as rows, and reads them back into a context. TiL takes the operation name from the
 * call obtained through TEg.S() and emits a WSDL document whose schema lists the request inputs
 * and the Item/Attr response shape.
 */
namespace quatedor {
    using System;
    /// <summary>
    /// Callers pass items with KI and an optional fault with Kh, then call Gt. The output field is
    /// never cleared, so each further Gt appends another envelope to the text that is sent.
    /// </summary>
    internal sealed class Tis : TYV, TYL {
        private ObjectList items = new ObjectList();
        private TOE output = new TOE();
        private TCh handler = new TCh();
        private TOT table = new TOT();
        /// <summary>
        /// Opens the operation element with the fixed operation namespace as its default namespace.
        /// WriteElementEnd must close it with the same name.
        /// </summary>
        private void WriteOperationStart(string name) {
            this.output.Yb('<').Yb(name).Yb(" xmlns='").Yb("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").Yb("'>");
        }
        /// <summary>
        /// Writes the XML declaration and opens Envelope and Body, which WriteEnvelopeEnd closes.
        /// </summary>
        private void WriteEnvelopeStart(TrV context) {
            this.output.Yb("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.output.Yb("<soap:Envelope xmlns:soap='").Yb("http://schemas.xmlsoap.org/soap/envelope/").Yb("'>").Yb("<soap:Body>");
        }
        private void WriteElementEnd(string name) {
            this.output.Yb("</").Yb(name).Yb(">");
        }
        private void WriteEnvelopeEnd() {
            this.output.Yb("</soap:Body></soap:Envelope>");
        }
        /// <summary>
        /// Stores the result of TqC.u(item, false), not the caller's object. Entries are written in
        /// the order they arrive.
        /// </summary>
        public void KI(TrV context, TqC item) {
            TqC copy = TqC.u(item, false);
            this.items.Add((object)copy);
        }
        /// <summary>
        /// A fault set through Kh replaces the whole body, so no items are written once a fault is
        /// recorded. The response element name is TiL.r() plus "Response".
        /// </summary>
        public void Gt(TrV context) {
            this.WriteEnvelopeStart(context);
            string responseName = null;
            if (this.fault == null) {
                responseName = TiL.r() + "Response";
                this.WriteOperationStart(responseName);
                int index = 0;
                for (; index < this.items.x(); index++) {
                    TqC item = (TqC)this.items.S(index);
                    this.WriteItem(item);
                }
                this.WriteElementEnd(responseName);
            } else {
                this.WriteFault();
            }
            this.WriteEnvelopeEnd();
            this.WriteResponse(context);
        }
        /// <summary>
        /// Sends the finished envelope text, through TUO.a, to the context's bxy writer and then
        /// calls GF. With no writer nothing is sent and no error is raised. Any failure is rethrown
        /// as Tdm with a fixed code and the error text from TUU.V.
        /// </summary>
        private void WriteResponse(TrV context) {
            try {
                byte[] data = TUO.a(this.output.ToString());
                Tdr writer = context.bxy;
                if (writer != null) {
                    writer.Gz(data);
                    writer.GF();
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:soap_repsonse", "Unable to write SOAP to the response.The write failed because of the following error." + TUU.V(ex));
            }
        }
        private Tdm fault;
        /// <summary>
        /// Only the last fault passed is kept. Gt checks it, so it must be set before Gt runs.
        /// </summary>
        public void Kh(TrV context, Tdm error) {
            this.fault = error;
        }
        /// <summary>
        /// Writes one Item holding an Attr per attribute name from tR("*"). The names are sorted,
        /// so the order of Attr entries follows the names.
        /// </summary>
        private void WriteItem(TqC item) {
            this.output.Yb("<Item>");
            ObjectList names = item.tR("*");
            if (names.x() > 0) {
                names.Sort();
            }
            int index = 0;
            for (; index < names.x(); index++) {
                this.output.Yb("<Attr>").Yb("<Name");
                string name = (string)names.S(index);
                // A prefixed name such as p:title declares its prefix on the Name element. The
                // namespace is the one item.Yo gives for the prefix, or a fixed default when that
                // is null. A colon at position 0 is not treated as a prefix.
                int colon = name.IndexOf(':');
                if (colon > 0) {
                    string prefix = TOh.N(name, 0, colon);
                    string ns = item.Yo(prefix);
                    if (ns == null) {
                        ns = "http://backend.userland.com/rss2";
                    }
                    this.output.Yb(" xmlns:").Yb(prefix).Yb("='").Yb(ns).Yb("'");
                }
                this.output.Yb(">").Yb(name).Yb("</Name>");
                // Value indexes run from 1 to item.tK(name) inclusive, and each value passes
                // through TCs.l before it is written.
                for (int valueIndex = 1; valueIndex <= item.tK(name); valueIndex++) {
                    string value = TCs.l(item.C(name, valueIndex));
                    this.output.Yb("<Value>").Yb(value).Yb("</Value>");
                }
                this.output.Yb("</Attr>");
            }
            this.output.Yb("</Item>");
        }
        /// <summary>
        /// Reports the fault as a soap:Server fault whose text is the fault's ToString passed
        /// through TCs.l.
        /// </summary>
        private void WriteFault() {
            string message = this.fault.ToString();
            this.output.Yb("<soap:Fault>").Yb("<faultcode>soap:Server</faultcode>").Yb("").Yb(TCs.l(message)).Yb("").Yb("</soap:Fault>");
        }
        public void Gn(TrV context) {
        }
    }
    /// <summary>
    /// Cache reads and writes here turn failures into Tdm with a fixed cache code, keeping only the
    /// original message.
    /// </summary>
    internal sealed class Tih {
        /// <summary>
        /// Reads meta first when a meta table exists. It then reads rows from the named table if
        /// one is given and present, otherwise from the data table if that is present. TaF.S
        /// releases the connection in finally, even when TaF.C failed and the connection is still
        /// null.
        /// </summary>
        public static void q(TrV context, string cachePath, string tableName) {
            Tan connection = null;
            try {
                connection = TaF.C(cachePath);
                TaF.T(connection);
                if (TaF.M(connection, "meta")) {
                    Tih.ReadMeta(connection, context);
                }
                if (tableName != null && tableName.Length > 0 && TaF.M(connection, tableName)) {
                    Tih.ReadItems(connection, context, tableName);
                } else if (TaF.M(connection, "data")) {
                    Tih.ReadItems(connection, context, null);
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            } finally {
                TaF.S(connection);
            }
        }
        /// <summary>
        /// Does nothing for an empty path or an empty list. Without a table name, TaF.a runs on the
        /// meta, data and namespace tables, then entry 0 is written as meta and the rest as data
        /// rows. With a table name only that table is touched, and no meta is written.
        /// </summary>
        public static void M(TrV context, ObjectList items, string cachePath, string tableName) {
            if (cachePath == null || cachePath.Length <= 0 || items == null || items.x() < 1) {
                return;
            }
            Tan connection = null;
            try {
                connection = TaF.C(cachePath);
                TaF.T(connection);
                if (tableName == null || tableName.Length == 0) {
                    TaF.a(connection, "meta");
                    TaF.a(connection, "data");
                    TaF.a(connection, "namespace");
                    Tih.WriteMeta(connection, (TqC)items.T(0));
                    Tih.WriteItems(connection, items, null);
                } else {
                    TaF.a(connection, tableName);
                    Tih.WriteItems(connection, items, tableName);
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            } finally {
                TaF.S(connection);
            }
        }
        /// <summary>
        /// Each matching row of the namespace table gives one prefix/namespace pair, taken by
        /// column name from prefix and xnamespace. The pair is passed to item.IX even when one of
        /// its values is null.
        /// </summary>
        private static void ReadNamespaces(Tan connection, TqC item, string type) {
            try {
                string query = TaF.u("namespace", "type= '" + type + "'");
                connection.k(query);
                connection.g();
                while (connection.e()) {
                    int columnCount = connection.i();
                    string prefix = null;
                    string ns = null;
                    for (int column = 0; column < columnCount; column++) {
                        if (connection.f(column).Equals("prefix")) {
                            prefix = connection.u(column);
                        } else if (connection.f(column).Equals("xnamespace")) {
                            ns = connection.u(column);
                        }
                    }
                    item.IX(prefix, ns);
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            }
        }
        /// <summary>
        /// Each row becomes a new item from context.j holding every non-null column under its
        /// column name. The item is handed to context.tS, and then item.YQ("*") runs with any Tdm
        /// it throws ignored. Namespace pairs are attached only to the first item.
        /// </summary>
        private static void ReadItems(Tan connection, TrV context, string tableName) {
            try {
                string query = TaF.u(tableName != null && tableName.Length > 0 ? tableName : "data", null);
                bool namespacesRead = false;
                connection.k(query);
                connection.g();
                while (connection.e()) {
                    TqC item = context.j();
                    if (!namespacesRead) {
                        if (TaF.M(connection, "namespace")) {
                            Tih.ReadNamespaces(connection, item, "item");
                        }
                        namespacesRead = true;
                    }
                    int columnCount = connection.i();
                    for (int column = 0; column < columnCount; column++) {
                        string value = connection.u(column);
                        if (value != null) {
                            item.Kz(connection.f(column), value);
                        }
                    }
                    context.tS(item);
                    try {
                        item.YQ("*");
                    } catch (Tdm) {
                    }
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            }
        }
        /// <summary>
        /// Fills the context's meta item from the meta table's columns and skips null values. Its
        /// namespace pairs, of type meta, are read first.
        /// </summary>
        private static void ReadMeta(Tan connection, TrV context) {
            TqC meta = context.S();
            try {
                if (TaF.M(connection, "namespace")) {
                    Tih.ReadNamespaces(connection, meta, "meta");
                }
                string query = TaF.u("meta", null);
                connection.k(query);
                connection.g();
                int columnCount = connection.i();
                for (int column = 0; column < columnCount; column++) {
                    string value = connection.u(column);
                    if (value != null) {
                        meta.Kz(connection.f(column), value);
                    }
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            }
        }
        /// <summary>
        /// Creates the namespace table when it is absent, then writes one row per prefix of
        /// item.Go(). The three values are passed in the order NamespaceColumns lists the columns:
        /// type, prefix, namespace.
        /// </summary>
        private static void WriteNamespaces(Tan connection, TqC item, string type) {
            ObjectList columns = Tih.NamespaceColumns();
            if (columns == null || columns.x() <= 0) {
                return;
            }
            try {
                if (!TaF.M(connection, "namespace")) {
                    TaF.V(connection, columns, "namespace");
                }
                string insert = TaF.j("namespace", columns);
                connection.k(insert);
                TOT namespaces = item.Go();
                ListEnumerator keys = TCs.sH(namespaces);
                while (keys.GU()) {
                    string prefix = (string)keys.Gn();
                    string ns = (string)namespaces.j(prefix);
                    connection.l(type);
                    connection.l(prefix);
                    connection.l(ns);
                    connection.w();
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            }
        }
        /// <summary>
        /// Needs at least two entries, because entry 0 is the meta entry and is skipped. The column
        /// set comes from entry 1 alone, so a later entry's attributes outside that set are not
        /// stored.
        /// </summary>
        private static void WriteItems(Tan connection, ObjectList items, string tableName) {
            string table = tableName == null || tableName.Length == 0 ? "data" : tableName;
            if (items == null || items.x() < 2) {
                return;
            }
            TqC first = (TqC)items.T(1);
            ObjectList columns = Tih.a(first);
            if (columns == null || columns.x() <= 0) {
                return;
            }
            try {
                TaF.V(connection, columns, table);
                // Namespace pairs are saved only for the default data table, and only those of
                // entry 1.
                if (tableName == null || tableName.Length == 0) {
                    Tih.WriteNamespaces(connection, first, "item");
                }
                string insert = TaF.j(table, columns);
                connection.k(insert);
                for (int index = 1; index < items.x(); index++) {
                    Tih.j(connection, (TqC)items.T(index), columns);
                    connection.w();
                }
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            }
        }
        /// <summary>
        /// The cached date is added before the columns are computed again, so it becomes a column
        /// of the meta row. If the meta entry had no columns at first, nothing is written.
        /// </summary>
        private static void WriteMeta(Tan connection, TqC meta) {
            ObjectList columns = Tih.a(meta);
            if (columns == null || columns.x() <= 0) {
                return;
            }
            TOx format = new TOx("EEE, d MMM yyyy HH:mm:ss 'GMT'");
            meta.Kz("mirorel:cached_date", System.DateTime.Now.ToString("r"));
            columns = Tih.a(meta);
            try {
                TaF.V(connection, columns, "meta");
                Tih.WriteNamespaces(connection, meta, "meta");
                string insert = TaF.j("meta", columns);
                connection.k(insert);
                Tih.j(connection, meta, columns);
                connection.w();
            } catch (System.Exception ex) {
                throw new Tdm("mirorel:cache", ex.Message);
            }
        }
        private static ObjectList NamespaceColumns() {
            ObjectList columns = new ObjectList();
            columns.Add((object)"type");
            columns.Add((object)"prefix");
            columns.Add((object)"xnamespace");
            ObjectList result = columns;
            return result;
        }
        public static ObjectList a(TqC item) {
            ObjectList result = Tih.k(item, true);
            return result;
        }
        /// <summary>
        /// With expand set, a name with more than one value is replaced in place by numbered names.
        /// For example, [a, b] with b holding two values becomes [a, b#1, b#2], with the index
        /// stepping past the inserted names. A name whose lookup throws is left unchanged.
        /// </summary>
        public static ObjectList k(TqC item, bool expand) {
            ObjectList names = item.tR(null);
            for (int index = 0; index < names.x() && expand; index++) {
                try {
                    string name = (string)names.S(index);
                    int count = item.tK(name);
                    if (count > 1) {
                        names.r(index);
                        for (int number = 1; number <= count; number++) {
                            names.e((object)(name + "#" + number), index);
                            index++;
                        }
                        // Steps back one so that the loop's increment lands just after the last
                        // inserted name.
                        index--;
                    }
                } catch (System.Exception) {
                }
            }
            ObjectList result = names;
            return result;
        }
        public static void j(Tan connection, TqC item, ObjectList columns) {
            Tih.q(connection, item, columns, ",");
        }
        /// <summary>
        /// Writes one value per column, in column order. A column with more than one value gets its
        /// values joined by separator, so through j the values x and y become "x,y". Otherwise
        /// item.a(name) is written.
        /// </summary>
        public static void q(Tan connection, TqC item, ObjectList columns, string separator) {
            for (int index = 0; index < columns.x(); index++) {
                string name = (string)columns.T(index);
                int count = item.tK(name);
                string value = "";
                if (count > 1) {
                    for (int valueIndex = 0; valueIndex < count; valueIndex++) {
                        if (valueIndex > 0) {
                            value += separator;
                        }
                        value += item.C(name, valueIndex + 1);
                    }
                } else {
                    value = item.a(name);
                }
                connection.l(value);
            }
        }
    }
    internal sealed class TiL {
        /// <summary>
        /// Takes the call from TEg.S() and turns its address into a name through TCs.r. When a dot
        /// follows the first character, the name is replaced by TOh.N(name, 0, dot). With no
        /// current call, or on any error, a fixed fallback name is returned.
        /// </summary>
        internal static string r() {
            if (TEg.S() != null) {
                TrC call = TEg.S().Q();
                try {
                    Tap address = new Tap(call.Y());
                    string name = TCs.r(address.a());
                    int dot = name.IndexOf('.');
                    if (dot > 0) {
                        name = TOh.N(name, 0, dot);
                    }
                    return name;
                } catch (System.Exception) {
                }
            }
            string fallback = "MIRORELCall";
            return fallback;
        }
        public string T(Trs c, TqC e) {
            string serviceUrl = this.GetServiceUrl();
            string ns = "http://www.melmetro.com/ns?MirorelOps/v2/anonymous/";
            string operation = TiL.r();
            string requestName = operation;
            string responseName = operation + "Response";
            TOE t = new TOE();
            t.Yb("<definitions name='MelmeTro' ");
            t.Yb("targetNamespace='").Yb(ns).Yb("' ");
            t.Yb("").Yb(ns).Yb("' ");
            t.Yb("").Yb("http://schemas.xmlsoap.org/wsdl/soap/").Yb("' ");
            t.Yb("").Yb("http://schemas.xmlsoap.org/wsdl/").Yb("'>\r\n");
            t.Yb("<types>\r\n");
            this.WriteSchema(t, requestName, responseName, c.bxk, e);
            t.Yb("</types>\r\n");
            this.WriteMessage(t, "soapReq", "tns:" + requestName);
            this.WriteMessage(t, "soapResp", "tns:" + responseName);
            this.WritePortType(t, operation, "soapReq", "soapResp");
            this.WriteBinding(t, operation);
            this.WriteService(t, operation, c.bxn, serviceUrl + "?@soap=");
            t.Yb("</definitions>");
            string result = t.ToString();
            return result;
        }
        private string GetServiceUrl() {
            string url = TCs.a();
            return url;
        }
        private bool HasMultipleAttributes(TqC item) {
            bool result = item.tR("*").x() > 1;
            return result;
        }
        /// <summary>
        /// Declares document-style, literal SOAP over HTTP, with soapAction formed from the
        /// operation namespace, '#' and the operation name.
        /// </summary>
        private void WriteBinding(TOE c, string e) {
            c.Yb("<binding name='").Yb(e).Yb("Binding' ").Yb("type='").Yb("tns").Yb(':').Yb(e).Yb("PortType'>\r\n").Yb("<soap:binding transport='").Yb("http://schemas.xmlsoap.org/soap/http").Yb("'/>\r\n").Yb("<operation name='").Yb(e).Yb("'>\r\n").Yb("<soap:operation style='document' soapAction='").Yb("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").Yb('#').Yb(e).Yb("'/>\r\n").Yb("<input>").Yb("<soap:body use='literal'/>").Yb("</input>\r\n").Yb("<output>").Yb("<soap:body use='literal'/>").Yb("</output>\r\n").Yb("</operation>\r\n").Yb("</binding>\r\n");
        }
        private void WriteMessage(TOE c, string e, string g) {
            c.Yb("<message name='").Yb(e).Yb("'>\r\n").Yb("<part name='parameters' element='").Yb(g).Yb("'/>\r\n").Yb("</message>\r\n");
        }
        private void WritePortType(TOE c, string e, string g, string l) {
            c.Yb("<portType name='").Yb(e).Yb("PortType'>\r\n").Yb("<operation name='").Yb(e).Yb("'>\r\n").Yb("<input message='").Yb("tns").Yb(':').Yb(g).Yb("'/>\r\n").Yb("<output message='").Yb("tns").Yb(':').Yb(l).Yb("'/>\r\n").Yb("</operation>\r\n").Yb("</portType>\r\n");
        }
        /// <summary>
        /// Declares a request element with one optional string element per input in l, and a
        /// response type holding any number of Item entries. When n has more than one attribute
        /// name, only inputs for which n reports a count above zero are listed. A failed count
        /// lookup counts as zero.
        /// </summary>
        private void WriteSchema(TOE c, string e, string g, ObjectList l, TqC n) {
            bool onlyUsed = this.HasMultipleAttributes(n);
            c.Yb("<schema targetNamespace='").Yb("http://www.melmetro.com/ns?MirorelOps/v2/anonymous/").Yb("' ").Yb("").Yb("http://www.w3.org/2001/XMLSchema").Yb("' ").Yb("elementFormDefault='qualified'>\r\n").Yb("<complexType name='MIRORELAttr'>\r\n").Yb("<sequence>\r\n").Yb("<element name='Name' type='string' />\r\n").Yb("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n").Yb("</sequence>\r\n").Yb("</complexType>\r\n").Yb("<complexType name='MIRORELItem'>\r\n").Yb("<sequence>\r\n").Yb("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n").Yb("</sequence>\r\n").Yb("</complexType>\r\n").Yb("<element name='").Yb(e).Yb("'>\r\n").Yb("<complexType><sequence>\r\n");
            for (int index = 0; index < l.x(); index++) {
                TCU input = (TCU)l.S(index);
                string name = input.a;
                int count = 0;
                try {
                    count = n.tK(name);
                } catch (System.Exception) {
                }
                if (!onlyUsed || count > 0) {
                    string maxOccurs = "1";
                    // An input name with '#' after its first character is replaced by TOh.N(name,
                    // 0, length - 1) and declared with maxOccurs unbounded.
                    if (name.IndexOf('#') > 0) {
                        name = TOh.N(name, 0, name.Length - 1);
                        maxOccurs = "unbounded";
                    }
                    c.Yb("<element name='").Yb(name).Yb("' type='string' minOccurs='0' maxOccurs='").Yb(maxOccurs).Yb("' />\r\n");
                }
            }
            c.Yb("</sequence></complexType>\r\n").Yb("</element>\r\n").Yb("<complexType name='").Yb(g).Yb("'><sequence>\r\n").Yb("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>").Yb("</sequence></complexType>\r\n").Yb("<element name='").Yb(g).Yb("' type='tns:").Yb(g).Yb("' />\r\n").Yb("</schema>\r\n");
        }
        /// <summary>
        /// The documentation text is written as given, and l becomes the SOAP address location.
        /// </summary>
        private void WriteService(TOE c, string e, string g, string l) {
            c.Yb("<service name='").Yb(e).Yb("Service'>\r\n").Yb("<documentation>").Yb(g).Yb("</documentation>\r\n").Yb("<port name='").Yb(e).Yb("Port' binding='").Yb("tns").Yb(':').Yb(e).Yb("Binding'>\r\n").Yb("<soap:address location='").Yb(l).Yb("'/>\r\n").Yb("</port>\r\n").Yb("</service>\r\n");
        }
    }
}
