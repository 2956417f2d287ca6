/*
 * Builds an EDMX metadata document for a data service from the entries a request produces. The
 * first Jh or qd call writes the header and the Schema element. Each Jh then adds either an
 * EntityType, written and flushed at once, or a FunctionImport with an optional ComplexType.
 * EntitySet and FunctionImport lines are collected in containerEntries instead, because they
 * belong inside the EntityContainer that qd writes after all the types. containerName is set in
 * WriteHeader and is used by every later step, so the header must come first. Flush sends the
 * buffer to q, or to the request's bof stream when q is null.
 */
using System;
namespace dyo150f
{
    internal sealed class Srt : SKM, SKw
    {
        private Suv output = new Suv();
        private bool headerWritten = false;
        private bool serverError = false;
        public dyo150f.Srb q = null;
        private SPr info = null;
        /// <summary>
        /// Accumulates EntitySet and FunctionImport markup across Jh calls until qd writes it.
        /// </summary>
        private string containerEntries = "";
        private string containerName = "";
        internal string m = "";
        private static string EdmxVersion = "1.0";
        private static string EdmxNamespace = "http://schemas.microsoft.com/ado/2007/06/edmx";
        private static string DataServicesNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        private static string MetadataNamespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        private static string EdmNamespace = "http://schemas.microsoft.com/ado/2007/05/edm";
        /// <summary>
        /// Indents of 2, 4, 6, 8 and 10 spaces, one per nesting depth of the output.
        /// </summary>
        private static string Indent1 = "  ";
        private static string Indent2 = string.Concat(Indent1, Indent1);
        private static string Indent3 = string.Concat(Indent2, Indent1);
        private static string Indent4 = string.Concat(Indent3, Indent1);
        private static string Indent5 = string.Concat(Indent4, Indent1);

        private void WriteHeader(SiM request)
        {
            // Set before anything can fail, so a failing header is not retried by later Jh or qd
            // calls.
            this.headerWritten = true;
            string header = "";
            try
            {
                if (info == null)
                    info = request.o();
                // The response content type is set only when request.j("") returns an object.
                if (request.j("") != null)
                    request.j("").JZ("Content-Type", "application/xml;charset=utf-8");
                containerName = info.R("odata:container");
                // A missing or empty odata:container falls back to a fixed default container name.
                if (containerName == null || containerName.Length <= 0)
                {
                    containerName = "MelmeTroDB";
                }
                header += "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\" ?>\r\n";
                header += "<edmx:Edmx Version=\"" + EdmxVersion + "\" xmlns:edmx=\"" + EdmxNamespace + "\">\r\n";
                header = header + Indent1 + "<edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n";
                // The schema namespace is "Internal" + containerName + "Schema"; for example,
                // container Sales gives InternalSalesSchema. EntitySet types and ReturnType
                // references reuse the same form.
                header = header + Indent2 + "<Schema Namespace=\"Internal" + containerName + "Schema\" xmlns:d=\"" + DataServicesNamespace + "\" xmlns:m=\"" + MetadataNamespace + "\" xmlns=\"" + EdmNamespace + "\">\r\n";// note that namespace of the db schema has Internal prefix
                output.Nt(header);
            }
            catch (Srj e1)
            {
                // A header failure is turned into an HTTP error status by Ja instead of being
                // thrown.
                Ja(request, e1);
            }
        }

        public void qd(SiM request)
        {
            if (!headerWritten)
                WriteHeader(request);
            // All types have already been written, so the container with every collected EntitySet
            // and FunctionImport comes last.
            output.Nt(Indent3 + "<EntityContainer Name=\"" + containerName + "\" m:IsDefaultEntityContainer=\"true\">\r\n");
            output.Nt(containerEntries);
            output.Nt(Indent3 + "</EntityContainer>\r\n");
            output.Nt(Indent2 + "</Schema>\r\n");
            output.Nt(Indent1 + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
            Flush(request);
        }

        public void Ja(SiM json_req, Srj e)
        {
            // Every exception in this block is swallowed, including one from a null ri, so error
            // reporting never throws.
            SiK ri = SML.H();
            try
            {
                // A status already at 400 or above is kept. Otherwise, 500 is set when serverError
                // is true and 400 when it is false, with the error's S() text.
                if (ri.a().q() < 400)
                {
                    if (serverError)
                        ri.a().p(500, e.S());
                    else
                        ri.a().p(400, e.S());
                }
                ri.a().v();
            }
            catch (Exception)
            {
            }
        }

        private string BuildProperty(string datafield, string type, string length, string iskey)
        {
            // When Stg.l(length) holds, MaxLength becomes Max; otherwise the given length is used
            // as is.
            string length_stmt = (Stg.l(length) ? "Max" : length);
            //'Nullable="false"' !==> user must besure to provide a value
            string strNullable = "true";
            // Key properties get Nullable="false"; every other property is nullable.
            if (iskey.ToLower().Equals("true"))
            {
                // property is a part of the key
                strNullable = "false";
            }
            string result = "", type_lower;
            result = "\t<Property Name=\"" + datafield + "\" Type=\"";
            type_lower = type.ToLower().Trim();
            // Types are matched by prefix on the trimmed lowercase name, the first match wins, and
            // anything unmatched becomes a string. Example: ("Name", "varchar", "50", "false")
            // gives Edm.String, Nullable true, MaxLength 50, FixedLength false; ("Id", "integer",
            // "", "true") gives Edm.Int32, Nullable false.
            if (type_lower.StartsWith("date") || type_lower.StartsWith("datetime"))
            {
                result = result + "Edm.DateTime\" Nullable=\"" + strNullable + "\"";
            }
            else if (type_lower.StartsWith("int") || type_lower.StartsWith("integer"))
            {
                result = result + "Edm.Int32\" Nullable=\"" + strNullable + "\"";
            }
            else if (type_lower.StartsWith("double"))
            {
                result = result + "Edm.Double\" Nullable=\"" + strNullable + "\"";
            }
            else if (type_lower.StartsWith("bool") || type_lower.StartsWith("boolean"))
            {
                // Boolean and decimal properties carry no Nullable attribute.
                result = result + "Edm.Boolean\"";
            }
            else if (type_lower.StartsWith("decimal"))
            {
                result = result + "Edm.Decimal\"";
            }
            else
            {
                result = result + "Edm.String\" Nullable=\"" + strNullable + "\" MaxLength=\"" + length_stmt + "\" ";
                result = result + "FixedLength=\"false\" ";
            }
            result = result + "/>\r\n";
            return result;
        }

        public void qU(SiM request)
        {
        }

        public void Jh(SiM request, SPr element)
        {
            if (!headerWritten)
                WriteHeader(request);
            string elementType = element.R("odata:type");
            // Entries typed action become function imports. Any other entry, including one without
            // odata:type, is treated as a table.
            if (elementType != null && elementType.Equals("action"))
                AddFunctionImport(request, element);
            else
                WriteEntityType(request, element);
        }

        private void WriteEntityType(SiM request, SPr element)
        {
            // Columns come as parallel lists read at the same index: cname, iskey, cdatatype and
            // csize.
            SbO columnNames = element.Jt("odata:cname", false);
            string table = element.R("odata:table");
            string entityType = "";
            string keyfields = "";
            string schemafields = "";
            // An entry without column names adds nothing, not even an EntitySet.
            if (columnNames == null) return;
            containerEntries += Indent4 + "<EntitySet Name=\"" + table + "\" EntityType=\"Internal" + containerName + "Schema." + table + "\" />\r\n";
            for (int i = 0; i < columnNames.w(); i++)
            {
                string columnName = Stg.XR((string)columnNames.n(i));
                string isKey = (string)element.Jt("odata:iskey", false).E(i);
                string dataType = (string)element.Jt("odata:cdatatype", false).E(i);
                string size = (string)element.Jt("odata:csize", false).E(i);
                // Example: columns Id (a key) and Name give one PropertyRef Id inside Key and two
                // Property lines.
                if (isKey.ToLower().Equals("true"))
                {
                    keyfields = keyfields + Indent5 + "<PropertyRef Name=\"" + columnName + "\" />\r\n";
                }
                schemafields += BuildProperty(columnName, dataType, size, isKey);
            }
            entityType = Indent3 + "<EntityType Name=\"" + table + "\">\r\n";
            entityType = entityType + Indent4 + "<Key>\r\n";
            entityType += keyfields;
            entityType = entityType + Indent4 + "</Key>\r\n";
            entityType += schemafields;
            entityType = entityType + Indent3 + "</EntityType>\r\n";
            output.Nt(entityType);

            // This flush also sends any ComplexType that an earlier AddFunctionImport left in the
            // buffer.
            Flush(request);
        }

        private void AddFunctionImport(SiM request, SPr element)
        {
            SbO paramNames = element.Jt("odata:pname", false);
            string action = element.R("odata:action");
            SbO outputParams;
            Suv inputParams;
            if (paramNames == null) return;
            outputParams = new SbO();
            inputParams = new Suv();

            // Parameters are parallel lists read by index: pname, prequired and pmode. Modes other
            // than input and output are ignored.
            for (int i = 0; i < paramNames.w(); i++)
            {
                string paramName = (string)paramNames.n(i);
                string required = (string)element.Jt("odata:prequired", false).E(i);
                string mode = (string)element.Jt("odata:pmode", false).E(i);
                if (Sun.R(mode, "input"))
                {
                    // Every input parameter is typed Edm.String, and Nullable="false" is added
                    // only when prequired is true.
                    inputParams.Nt(Indent5 + "<Parameter Name=\"" + paramName + "\" Type=\"Edm.String\" Mode=\"In\" ");
                    if (required != null && Sun.R(required, "true"))
                        inputParams.Nt("Nullable=\"false\" ");
                    inputParams.Nt("/>\r\n");
                }
                else if (Sun.R(mode, "output"))
                {
                    outputParams.Add(paramName);
                }
            }

            containerEntries += Indent4 + "<FunctionImport Name=\"" + action + "\" ";
            // Example: action Search with a required input q and an output result gives
            // FunctionImport Search returning Collection(Internal<container>Schema.SearchOutput),
            // with one Parameter q marked Nullable="false". It also gives a ComplexType
            // SearchOutput with a Property result.
            if (outputParams.w() > 0)
            {
                containerEntries += "ReturnType=\"Collection(Internal" + containerName + "Schema." + action + "Output)\"";
                Suv complexType = new Suv("<ComplexType Name=\"" + action + "Output\">");
                for (int i = 0; i < outputParams.w(); i++)
                {
                    complexType.Nt("<Property Name=\"" + (string)outputParams.n(i) + "\" Type=\"Edm.String\"/>");
                }
                complexType.Nt("</ComplexType>");
                // The ComplexType goes into the output buffer without a flush, so it is sent by
                // the next Flush from WriteEntityType or qd.
                output.Nt(complexType.ToString());
            }
            containerEntries += ">\r\n";
            containerEntries = containerEntries + Indent5 + inputParams.ToString();
            containerEntries = containerEntries + Indent4 + "</FunctionImport>\r\n";
        }

        private void Flush(SiM request)
        {
            try
            {
                byte[] bytes = null;
                dyo150f.Srb stream = this.q;
                bytes = SFF.w(output.ToString());
                // q takes precedence. With neither q nor request.bof set, the text is dropped, but
                // the buffer is still reset.
                if (stream == null && request.bof != null)
                {
                    stream = request.bof;
                }
                if (stream != null)
                {
                    stream.qW(bytes);
                    stream.qh();
                }
                output = new Suv();
            }
            catch (Exception e)
            {
                throw new dyo150f.Srj("rsb:ds_response",
                        "Unable to write an ATOM feed to the response stream." +
                        "The write failed because of the following error." +
                        dyo150f.SFD.o(e));
            }
        }
    }
}
